using System;
namespace com.obnetia.ontology.model
{
	
	[Serializable]
	public class Concept
	{
		
		/// The unique identifier for this concept
		public string acc
		{
			get
			{
				return accNo;
			}
			set
			{
				this.accNo = value;
				try
				{
					this.hc = Int32.Parse(accNo);
				}
				catch (System.Exception)
				{
					this.hc = - 1;
				}
			}
			
		}

		/// The Accession Number of the concept
		public string accNo;
		/// SuperType of this concept
		public System.String[] SuperTypes
		{
			get
			{
				return superTypes;
			}
			set
			{
				superTypes = value;
				if (superTypes == null)
					return ;
				typeMask = new bool[superTypes.Length];
			}
			
		}
		/// name of stuff
		public System.String name;
		/// definition of term
		public System.String definition;
		/// The relations this concept holds with other concepts
		public Relation[] relations;
		/// Climbing Score
		public double Score = 0;
		/// Synonms of this concept
		public System.String[] synonms;
		/// Mapping from acc to concept for all super classified accs.
		public System.Collections.Hashtable accMapping = new System.Collections.Hashtable();
		/// The name of the ontology it was loaded from
		public System.String OntologyName;
		/// Description of ontology
		public System.String OntologyDescription;
		/// The root concept of this ontology
		public Concept RootConcept;
		/// Hash of instances
		public ClassifiedInstance[] instances;
		/// All concepts in this ontology
		public Concept[] AllConcepts;
		/// Visited
		public bool Visited = false;
		/// Is a navigation concept
		public bool isNavigable = false;
		/// becomes the equal to the hashCode of the accession number
		protected int hc = - 1;
		/// Supertypes
		protected System.String[] superTypes;
		/// Flag to say whether or not this concept ahs been explored yet
		protected bool isFlag = false;
		/// Type mask
		protected bool[] typeMask = null;
		/// returns a specific type 
		public bool isType(int pos)
		{
			return TypeMask[pos];
		}
		/// returns the typemask
		public bool[] TypeMask
		{
			get
			{					
				if (typeMask == null)
					typeMask = new bool[superTypes.Length];
				
				return typeMask;
			}
			
		}
		public Concept()
		{
		}
		public static void  flushConcepts(Concept c)
		{
			for (int a = 0; a < c.AllConcepts.Length; a++)
			{
				c.AllConcepts[a].Visited = false;
				c.AllConcepts[a].Score = 0;
				c.AllConcepts[a].isNavigable = false;
			}
		}
		protected static System.Collections.ArrayList getSubConcepts(Concept c, System.Collections.Hashtable walked)
		{
			System.Collections.ArrayList retSet = new System.Collections.ArrayList();
			if (c == null)
				return retSet;
			if (c.relations == null || walked.ContainsKey(c))
				return retSet;
			walked.Add(c, null);
			for (int a = 0; a < c.relations.Length; a++)
			{
				if (c.relations[a].toConcept != null && c.relations[a].fromConcept == c && c.relations[a].IsNavigable)
				{
					retSet.Add(c.relations[a].toConcept);
					retSet.AddRange(getSubConcepts(c.relations[a].toConcept, walked));
				}
			}
			return retSet;
		}
		/// Returns the accessions of the nearest ancestors found in the concept table
		public static System.String[] findClosestConcept(Concept c, System.Collections.Hashtable conceptTable)
		{
			if (c == null)
				return new String[0];
			
			if (conceptTable.ContainsKey(c.acc))
			{
				System.String[] tmp = new System.String[]{c.acc};
				return tmp;
			}
			
			bool isFlat = true;
			int depth = 0;
			System.Collections.ArrayList retConcept = null;
			
			while (isFlat)
			{
				System.Collections.Hashtable visitedTable = new System.Collections.Hashtable();
				retConcept = findClosestConcept(c, conceptTable, visitedTable, depth);
				if (retConcept == null || retConcept.Count > 0)
					break;
				
				depth++;
			}
			if (retConcept == null)
				return new String[0];
			
			System.String[] resultArray = new String[retConcept.Count];
			System.Array.Copy(retConcept.ToArray(), 0, resultArray, 0, resultArray.Length);
			return resultArray;
		}
		protected static System.Collections.ArrayList findClosestConcept(Concept c, System.Collections.Hashtable conceptTable, System.Collections.Hashtable visitedTable, int depth)
		{
			if (visitedTable.ContainsKey(c.acc))
				return null;
			
			visitedTable.Add(c.acc, null);
			
			if (c == null || c.relations == null)
				return null;
			
			System.Collections.ArrayList retCollection = null;
			if (depth == 0)
			{
				retCollection = new System.Collections.ArrayList();
				for (int a = 0; a < c.relations.Length; a++)
				{
					if (c.relations[a].fromConcept != null && c.relations[a].toConcept == c && c.relations[a].IsNavigable && conceptTable.ContainsKey(c.relations[a].fromConcept.acc))
						retCollection.Add(c.relations[a].fromConcept.acc);
				}
			}
			else
			{
				for (int a = 0; a < c.relations.Length; a++)
				{
					if (c.relations[a].fromConcept != null && c.relations[a].toConcept == c && c.relations[a].IsNavigable)
					{
						System.Collections.ArrayList found = findClosestConcept(c.relations[a].fromConcept, conceptTable, visitedTable, depth - 1);
						if (found != null)
						{
							if (retCollection == null)
								retCollection = new System.Collections.ArrayList();
							
							retCollection.AddRange(found);
						}
					}
				}
			}
			return retCollection;
		}
		protected static System.Collections.ArrayList getParentConcepts(Concept c)
		{
			System.Collections.ArrayList retSet = new System.Collections.ArrayList();
			if (c.relations == null)
				return retSet;
			if (c.Visited)
				return retSet;
			c.Visited = true;
			for (int a = 0; a < c.relations.Length; a++)
			{
				if (c.relations[a].fromConcept != null && c.relations[a].toConcept == c && c.relations[a].IsNavigable)
				{
					retSet.Add(c.relations[a].fromConcept);
					retSet.AddRange(getParentConcepts(c.relations[a].fromConcept));
				}
			}
			return retSet;
		}
		public override int GetHashCode()
		{
			if (hc == - 1)
				return base.GetHashCode();
			else
				return hc;
		}
		/// Find all of the child concepts of a start concept.  This is more complicated than 
		/// just stepping down the tree until you reach the bottom (definition.NoNavigableComplexSubTypes)
		/// because of multiple inheritance.  Also because super typed concepts along the way have been missed.
		/// The front end often defined a relations.isNavigable flag in the relation class
		/// so we use that and not the definition.
		public static Concept[] findChildConcepts(Concept startConcept)
		{
			System.Collections.ArrayList subConcepts = new System.Collections.ArrayList();
			//find all relevant concepts throughout all queried trees
			subConcepts.AddRange(getSubConcepts(startConcept, new System.Collections.Hashtable()));
			//eliminate double ups 
			System.Collections.Hashtable singleFindTable = new System.Collections.Hashtable();
			foreach (System.Object resC in subConcepts)
			{
				if (!singleFindTable.ContainsKey(resC))
					singleFindTable.Add(resC, null);
			}
			{
				Concept[] resultArray = new Concept[singleFindTable.Keys.Count];
				{
					int pos = 0;
					{
						System.Collections.IEnumerator enumerator = singleFindTable.Keys.GetEnumerator();
						Concept key;
						while (enumerator.MoveNext())
						{
							key = (Concept) enumerator.Current;
							resultArray[pos++] = key;
						}
					}
					return resultArray;
				}
			}
		}

		/// Test to see if there is a match on the synonm strings provided.
		protected static bool areSynonymsEqual(Concept g, System.String acc)
		{
			if (g.synonms == null)
				return false;
			if (acc == null)
				return false;
			{
				System.String[] synonyms = g.synonms;
				int count = synonyms.Length;
				for (int i = 0; i < count; i++)
				{
					System.String s = synonyms[i];
					if (s.Equals(acc))
						return true;
				}
			}
			return false;
		}

		/// Crawl up and set the navigation scores
		public static void setNavigationScores(Concept from)
		{
			flushConcepts(from);
			findNavigationScores(from);
		}
		protected static void  findNavigationScores(Concept c)
		{
			if (c.Visited || c.relations == null)
				return ;
			
			c.Visited = true;
			for (int a = 0; a < c.relations.Length; a++)
			{
				if (c.relations[a].fromConcept != null && c.relations[a].toConcept == c)
				{
					if (!c.relations[a].fromConcept.Visited)
					{
						c.relations[a].fromConcept.Score = c.Score + 1;
						findNavigationScores(c.relations[a].fromConcept);
					}
					else if (c.Score + 1 < c.relations[a].fromConcept.Score)
					{
						c.relations[a].fromConcept.Visited = false;
						c.relations[a].fromConcept.Score = c.Score + 1;
						findNavigationScores(c.relations[a].fromConcept);
					}
				}
				else if (c.relations[a].fromConcept == c && c.relations[a].toConcept != null)
				{
					if (!c.relations[a].toConcept.Visited)
					{
						c.relations[a].toConcept.Score = c.Score + 1;
						findNavigationScores(c.relations[a].toConcept);
					}
					else if (c.Score + 1 < c.relations[a].toConcept.Score)
					{
						c.relations[a].toConcept.Visited = false;
						c.relations[a].toConcept.Score = c.Score + 1;
						findNavigationScores(c.relations[a].toConcept);
					}
				}
			}
		}

		/// Get the system.Collections.ArrayList describe under it.
		/// This funckion assumes a navigable tree.
		/// An exclusion list is a series of names that wont be considered
		/// part of this ancestor tree.  (this is a little hard coded)
		public static Concept[] findParentConcepts(Concept g, System.String name)
		{
			return findParentConcepts(g, name, null);
		}
		public static Concept[] findParentConcepts(Concept g, System.String name, System.String[] exclusionList)
		{
			Concept c = findConcept(g, name);
			if (c == null)
				return new Concept[0];
			return findParentConcepts(g, c, exclusionList);
		}
		public static Concept[] findParentConcepts(Concept g, Concept c, System.String[] exclusionList)
		{
			flushConcepts(g);
			System.Collections.Hashtable availableConceptTable = new System.Collections.Hashtable();
			availableConceptTable.Add(c, null);
			System.Collections.ArrayList cs = getParentConcepts(c);
			foreach (Concept parC in cs)
			{
				if (exclusionList != null)
				{
					bool include = true;
					for (int pos = 0; pos < exclusionList.Length; pos++)
					{
						if (parC.name.Equals(exclusionList[pos]))
						{
							include = false;
							break;
						}
					}
					if (!include)
						continue;
				}
				if (!availableConceptTable.ContainsKey(parC))
					availableConceptTable.Add(parC, null);
			}
			{
				Concept[] resultArray = new Concept[availableConceptTable.Count];
				{
					int pos = 0;
					{
						System.Collections.IEnumerator enumerator = availableConceptTable.Keys.GetEnumerator();
						Concept key;
						while (enumerator.MoveNext())
						{
							key = (Concept) enumerator.Current;
							resultArray[pos++] = key;
						}
					}
					return resultArray;
				}
			}
		}
		/// Find a concept corresponding to a particular name.
		public static Concept findConcept(Concept g, System.String name)
		{
			Concept[] concepts = g.AllConcepts;
			for (int pos = 0; pos < concepts.Length; pos++)
			{
				if (concepts[pos].name.Equals(name))
					return concepts[pos];
			}
			return null;
		}
		/// Returns a concept identified by the accession number
		public static Concept getConceptByAcc(Concept g, System.String acc)
		{
			if (g.accMapping == null || g.accMapping.Keys.Count == 0)
			{
				g.accMapping = new System.Collections.Hashtable();
				Concept[] ac = g.AllConcepts;
				for (int a = 0; a < ac.Length; a++)
				{
					try
					{
						g.accMapping.Add(ac[a].acc, ac[a]);
					}
					catch (System.Exception)
					{
						
					}
					try
					{
						if (ac[a].synonms != null)
						{
							System.String[] synonyms = ac[a].synonms;
							for (int b = 0; b < synonyms.Length; b++)
							{
								System.String synonym = synonyms[b];
								if (!g.accMapping.ContainsKey(synonym))
									g.accMapping.Add(synonym, ac[a]);
							}
						}
					}
					catch (System.Exception)
					{
					}
				}
			}
			if (g.accMapping.ContainsKey(acc))
				return (Concept) g.accMapping[acc];
			return null;
		}

        public override System.String ToString()
        {
            return name;
        }
		
		private class ConceptNavigation
		{
			private System.Collections.ArrayList concepts; //List of concepts
			private int depth; //depth from original concept
		}
	}
}
