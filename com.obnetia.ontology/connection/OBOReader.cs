/*
 * Parses OBO ontology files into one ConceptMetaInformation per namespace and keeps a binary cache
 * of the result next to them. loadFromFile uses the cache when it can be read and is not older
 * than the ontology file; otherwise it runs Init and rewrites the cache. Init reads the file line
 * by line into ParsedTerm records. convertToConcepts then turns each namespace group into Concept
 * objects linked by Relation objects, routing every link through addRelation into a per-acc table
 * that dumpRelations copies into each concept's relations array. MetaInformation holds the result
 * and is set only once Init has finished.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Collections;
using com.obnetia.ontology.model;
namespace com.obnetia.ontology.connection
{
	public class OBOReader
	{
		
		public OBOReader()
		{
		}
		
		/// Only lets the cache hold ontology model types and basic framework types.
		private sealed class CacheBinder : SerializationBinder
		{
			/// <summary>
			/// Resolves a name only when its assembly's full name exactly matches the model
			/// assembly or the core library, so a cache written against another build of either is
			/// rejected. Array types are reduced to their element type, which must be a model type,
			/// a primitive, string, object or Hashtable. For example, Concept[] resolves, while any
			/// other core-library type throws SerializationException, which loadFromFile treats as
			/// a broken cache.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Assembly modelAssembly = typeof(ConceptMetaInformation).Assembly;
				Assembly coreAssembly = typeof(object).Assembly;
				Assembly source = null;
				if (assemblyName == modelAssembly.FullName)
					source = modelAssembly;
				else if (assemblyName == coreAssembly.FullName)
					source = coreAssembly;
				Type type = source == null ? null : source.GetType(typeName, false);
				Type element = type;
				while (element != null && element.IsArray)
					element = element.GetElementType();
				if (element != null && (element.Assembly == modelAssembly || element.IsPrimitive || element == typeof(string) || element == typeof(object) || element == typeof(Hashtable)))
					return type;
				throw new SerializationException("Unexpected type in cache: " + typeName);
			}
		}
		
		/// Load from file and name specified, and check to see if there is a 
		/// cache. 
		public static ConceptMetaInformation[] loadFromFile(System.String fName, System.String cName)
		{
			bool cacheExist = false;
			bool ontologyFileExist = false;
			
			if (System.IO.File.Exists(cName))
				cacheExist = true;
			if (System.IO.File.Exists(fName))
				ontologyFileExist = true;
			if (ontologyFileExist)
			{
				if (cacheExist)
				{
					FileInfo ontologyFile = new FileInfo(fName);
					FileInfo cacheFile = new FileInfo(cName);
					// A cache is stale when the ontology file was written after it. If the
					// ontology file is missing, an existing cache is still used.
					if (ontologyFile.LastWriteTime.CompareTo(cacheFile.LastWriteTime) > 0)
						cacheExist = false;
				}
			}
			if (cacheExist)
			{
				try
				{
					IFormatter si = new BinaryFormatter();
					// The binder applies only while reading; Serialize below writes without it.
					si.Binder = new CacheBinder();
					using (Stream s = System.IO.File.OpenRead(cName))
					{
						ConceptMetaInformation[] concMeta = (ConceptMetaInformation[]) si.Deserialize(s);
						s.Close();
						return concMeta;
					}
				}
				catch (System.Exception)
				{
					// Any read failure deletes the cache and falls through to a full parse. This
					// includes a rejected type or a payload that is not a ConceptMetaInformation
					// array. A failed delete is ignored.
					try
					{
						System.IO.File.Delete(cName);
					}
					catch (System.Exception)
					{
					}
					cacheExist = false;
					System.Console.WriteLine("Error in cache");
				}
			}
			
			if (ontologyFileExist)
			{
				OBOReader fp = new OBOReader();
				fp.FileName = fName;
				// Init runs outside the try, so a parse exception such as a duplicate acc reaches
				// the caller and no cache is written.
				fp.Init();
				try
				{
					using Stream s = System.IO.File.Create(cName);
					IFormatter si = new BinaryFormatter();
					si.Serialize(s, fp.MetaInformation);
					s.Flush();
					s.Close();
				}
				catch (System.Exception)
				{
					// A failed cache write is only logged; the parsed result is still returned.
					System.Console.WriteLine("Unable to save to cache");
				}
				return fp.MetaInformation;
			}
			// Reached only when the ontology file does not exist and no cache was loaded.
			return null;
		}
		/// The file name to read from.
		public System.String FileName;
		
		/// If set to false it will not load comments or refs etc.
		public bool FULLPARSE = true;
		
		/// The resulting meta information, after init has been called
		public ConceptMetaInformation[] MetaInformation;
		
		
		public void  Init()
		{
			// Returns without setting MetaInformation when there is no file to read.
			if (FileName == null || !System.IO.File.Exists(FileName))
				return ;
			
			using StreamReader sreader = System.IO.File.OpenText(FileName);
			
			int linenumber = 0;
			
			//each concept found will apened add into here if its not obsolete.
			ParsedTerm currentTerm = null;
			
			System.Collections.ArrayList parsedConcepts = new System.Collections.ArrayList();
			
			// Used for terms read before any default-namespace header. A header changes the
			// namespace only for terms started after it, and the last value seen becomes the
			// default passed to convertToConcepts.
			System.String nspace = "no_name_space";
			
			bool readToEnd = true;
			
			bool multiLineOn = false;
			StringBuilder mlStrBuilder = null;
			while (readToEnd)
			{
				System.String line = sreader.ReadLine();
				linenumber++;
				
				if (line == null)
					readToEnd = false;
				else if (line.Length == 0)
				{
				}
				else if (line.StartsWith("!"))
				{
				}
				else
				{
					if (line.StartsWith("default-namespace:"))
					{
						System.String[] parts = new System.String[2];
						parts[0] = line.Substring(0, System.Math.Min(line.Length, line.IndexOf(":")));
						parts[0] = parts[0].Trim().ToLower();
						parts[1] = line.Substring(line.IndexOf(":") + 1);
						parts[1] = parts[1].Trim();
						nspace = parts[1];
					}
					else if (line.ToLower().StartsWith("[term]"))
					{
						// The term joins the list as soon as its header is read, before any of its
						// tags.
						currentTerm = new ParsedTerm();
						currentTerm.nspace = nspace;
						parsedConcepts.Add(currentTerm);
					}
					else if (line.ToLower().StartsWith("[typedef]"))
					{
						// Typedef stanzas are not parsed. Clearing currentTerm makes their tag
						// lines fall through every branch until the next [Term].
						currentTerm = null;
					}
                        else if (FULLPARSE && multiLineOn)
                        {
                            // Continues a def whose line ended in a backslash. Blank and ! lines
                            // are skipped without ending it, and every backslash is dropped. For a
                            // def line 'part one' plus a space and a backslash, followed by a line
                            // 'part two', Def becomes 'part one part two'. The space before the
                            // backslash is the only separator, since none is added.
                            multiLineOn = false;
                            if (line.EndsWith("\\"))
                            {
                                multiLineOn = true;
                                mlStrBuilder.Append(line.Substring(0, line.LastIndexOf("\\")).Replace("\\", ""));
                            }
                            else
                            {
                                currentTerm.Def = mlStrBuilder.Append(line.Replace("\\", "")).ToString();
                            }
                        }
                        else if (currentTerm != null)
                        {
                            // Splits the tag at the first colon only. 'id: X:1' gives key 'id' and
                            // value 'X:1', because later colons stay in the value.
                            System.String[] parts = new System.String[2];
                            parts[0] = line.Substring(0, System.Math.Min(line.Length, line.IndexOf(":")));
                            parts[0] = parts[0].Trim().ToLower();
                            parts[1] = line.Substring(line.IndexOf(":") + 1);
                            parts[1] = parts[1].Trim();
                            // Keys are matched by prefix, so order matters. namespace is tested
                            // before name because 'namespace' also starts with 'name'.
                            if (parts[0].ToLower().StartsWith("id"))
                            {
                                currentTerm.id = parts[1];
                            }
                            else if (FULLPARSE && parts[0].ToLower().StartsWith("def"))
                            {
                                // A value ending in a backslash opens a multi-line def. The text
                                // up to the last backslash starts the buffer, and Def is set only
                                // when the final line arrives.
                                if (line.EndsWith("\\"))
                                {
                                    multiLineOn = true;
                                    mlStrBuilder = new StringBuilder();
                                    System.String tmpLine = parts[1].Substring(0, System.Math.Min(parts[1].Length, parts[1].LastIndexOf("\\")));

                                    tmpLine = tmpLine.Replace("\\", "");

                                    mlStrBuilder.Append(tmpLine);
                                }
                                else
                                {
                                    currentTerm.Def = parts[1].Replace("\\", "");
                                }
                            }
                            else if (parts[0].StartsWith("namespace"))
                            {
                                currentTerm.nspace = parts[1];
                            }
                            else if (parts[0].StartsWith("name"))
                            {
                                currentTerm.name = parts[1];
                            }
                            else if (FULLPARSE && parts[0].StartsWith("alt_id"))
                            {
                                if (currentTerm.alt_id == null)
                                    currentTerm.alt_id = new System.Collections.ArrayList();
                                currentTerm.alt_id.Add(parts[1]);
                            }
                            else if (FULLPARSE && parts[0].StartsWith("is_obsolete"))
                            {
                                // Read only under FULLPARSE; with it off, obsolete terms are kept
                                // and become concepts.
                                currentTerm.IsObsolete = true;
                            }
                            else if (parts[0].StartsWith("relationship"))
                            {
                                // The value is split at its first space: 'part_of X:1' gives type
                                // 'part_of' and target 'X:1'. Targets are grouped per type name,
                                // and duplicates are kept.
                                System.String relname = parts[1].Substring(0, System.Math.Min(parts[1].Length, parts[1].IndexOf(" ")));
                                relname = relname.Trim();
                                System.String acc = parts[1].Substring(parts[1].IndexOf(" ") + 1).Trim();
                                if (currentTerm.Relationships == null)
                                    currentTerm.Relationships = new Hashtable();
                                if (!currentTerm.Relationships.ContainsKey(relname))
                                    currentTerm.Relationships.Add(relname, new System.Collections.ArrayList());
                                ((System.Collections.ArrayList) currentTerm.Relationships[relname]).Add(acc);
                            }
                            else if (!parts[0].StartsWith("exact_synonym") && parts[0].StartsWith("is_a"))
                            {
                                if (currentTerm.IsAs == null)
                                    currentTerm.IsAs = new System.Collections.ArrayList();
                                // The whole trimmed value after the colon is stored as the parent
                                // acc.
                                currentTerm.IsAs.Add(parts[1]);
                            }
                        }
				}
            }
			sreader.Close();
			ParsedTerm[] ct = new ParsedTerm[parsedConcepts.Count];
			System.Array.Copy(parsedConcepts.ToArray(), 0, ct, 0, ct.Length);
			System.Console.WriteLine(ct.Length);
			// Every namespace group receives the last default-namespace value seen.
			convertToConcepts(ct, nspace);
		}

		/// Increases the size of the array relation by one, and adds 
		/// it to the supplied array
		public void  addRelation(Relation rel, Hashtable ht)
		{
			// Files the relation under both endpoint accs, so each concept's list holds links to
			// its parents and to its children. A relation whose two ends are the same concept is
			// added twice to that one list.
			if (ht.ContainsKey(rel.toConcept.acc))
			{
				((System.Collections.ArrayList) ht[rel.toConcept.acc]).Add(rel);
			}
			else
			{
				System.Collections.ArrayList cal = new System.Collections.ArrayList();
				cal.Add(rel);
				ht.Add(rel.toConcept.acc, cal);
			}
			if (ht.ContainsKey(rel.fromConcept.acc))
			{
				((System.Collections.ArrayList) ht[rel.fromConcept.acc]).Add(rel);
			}
			else
			{
				System.Collections.ArrayList cal = new System.Collections.ArrayList();
				cal.Add(rel);
				ht.Add(rel.fromConcept.acc, cal);
			}
		}
		/// <summary>
		/// Replaces each concept's relations array with its collected list. A key without a
		/// matching concept makes the assignment throw, and that key is silently skipped.
		/// </summary>
		protected void  dumpRelations(Hashtable relTable, Hashtable conceptTable)
		{
			System.Collections.IEnumerator enumerator = relTable.Keys.GetEnumerator();
			System.String key;
			while (enumerator.MoveNext())
			{
				key = (System.String) enumerator.Current;
				try
				{
					System.Collections.ArrayList cr = (System.Collections.ArrayList) relTable[key];
					Concept c = (Concept) conceptTable[key];
					c.relations = new Relation[cr.Count];
					System.Array.Copy(cr.ToArray(), 0, c.relations, 0, c.relations.Length);
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// Increase the size of the relations array, add this relation to it. Both 
		/// form concept and to concept MUST exist for this to work, or it will do 
		/// nothing.
		protected void  formRelation(Relation rel)
		{
			if (rel.toConcept == null || rel.fromConcept == null)
				return ;
			
			if (rel.toConcept.relations == null)
				rel.toConcept.relations = new Relation[]{rel};
			else
			{
				Relation[] tmp = rel.toConcept.relations;
				rel.toConcept.relations = new Relation[tmp.Length + 1];
				System.Array.Copy(tmp, 0, rel.toConcept.relations, 0, tmp.Length);
				rel.toConcept.relations[tmp.Length] = rel;
			}
			if (rel.fromConcept.relations == null)
				rel.fromConcept.relations = new Relation[]{rel};
			else
			{
				Relation[] tmp = rel.fromConcept.relations;
				rel.fromConcept.relations = new Relation[tmp.Length + 1];
				System.Array.Copy(tmp, 0, rel.fromConcept.relations, 0, tmp.Length);
				rel.fromConcept.relations[tmp.Length] = rel;
			}
		}
		
		/// Takes a list of parsed terms, and based on the default name space, converts 
		/// them to concepts.
		protected void  convertToConcepts(ParsedTerm[] parsedTerms, System.String defaultNameSpace)
		{
			// Groups terms by their own namespace, which a namespace tag may have set differently
			// from the file default.
			Hashtable nspaceTable = new Hashtable();
			for (int a = 0; a < parsedTerms.Length; a++)
			{
				if (!nspaceTable.ContainsKey(parsedTerms[a].nspace))
					nspaceTable.Add(parsedTerms[a].nspace, new System.Collections.ArrayList());
				((System.Collections.ArrayList) nspaceTable[parsedTerms[a].nspace]).Add(parsedTerms[a]);
			}
			System.Collections.ArrayList metaInfoTable = new System.Collections.ArrayList();
			//there can be many namespaces
			System.Collections.IEnumerator enumerator = nspaceTable.Keys.GetEnumerator();
			System.String key;
			while (enumerator.MoveNext())
			{
				key = (System.String) enumerator.Current;
				{
					// Ids are per namespace: is_a is always id 0, and other relation types take 1,
					// 2, ... in the order they are first met. is_a enters relTypes only if some
					// term in the namespace has an is_a line.
					int relCount = 0;
					bool foundRelationship = false;
					// One array shared by every concept of this namespace. Assigning it through
					// SuperTypes gives each concept a one-slot type mask, whose slot is set below.
					System.String[] superType = new System.String[]{key};
					Hashtable relTypes = new Hashtable();
					RelationType stdRelTyp = new RelationType("is_a", relCount++); //Standard type always added
					System.Collections.ArrayList parseTermCollection = (System.Collections.ArrayList) nspaceTable[key];
					
					Hashtable totalConceptTable = new Hashtable();
					// Holds relations whose parent acc has not been formed yet, keyed by that acc.
					Hashtable nonFormTermCollection = new Hashtable();
					Hashtable collationTable = new Hashtable();
					System.Collections.ArrayList tmpTotalConceptCollection = new System.Collections.ArrayList();
					foreach (ParsedTerm pt in parseTermCollection)
					{
						// Obsolete terms produce no concept, so links that name them as parent
						// stay unresolved.
						if (!pt.IsObsolete)
						{
							//Form concept
							Concept tmpConcept = new Concept();
							tmpTotalConceptCollection.Add(tmpConcept);
							tmpConcept.acc = pt.id;
							tmpConcept.name = pt.name;
							tmpConcept.definition = pt.Def;
							tmpConcept.OntologyName = pt.nspace;
							tmpConcept.SuperTypes = superType;
							
							if (pt.alt_id != null && pt.alt_id.Count > 0)
							{
								tmpConcept.synonms = new System.String[pt.alt_id.Count];
								System.Array.Copy(pt.alt_id.ToArray(), 0, tmpConcept.synonms, 0, tmpConcept.synonms.Length);
							}
							
							tmpConcept.TypeMask[0] = true;
							// A second term with the same id in this namespace, or a term without
							// an id, makes Add throw, and the exception leaves Init.
							totalConceptTable.Add(tmpConcept.acc, tmpConcept); //There should be 0 overlap acc numbers amongst namespaces
							//Isas
							if (pt.IsAs != null)
							{
								System.Collections.IEnumerator isAs = pt.IsAs.GetEnumerator();
								System.String isaname;
								while (isAs.MoveNext())
								{
									isaname = (System.String) isAs.Current;
									if (!foundRelationship)
									{
										foundRelationship = true;
										relTypes.Add("is_a", stdRelTyp);
									}
									Relation tmpRel = new Relation();
									// The current term is the child (toConcept) and the named acc
									// is the parent (fromConcept).
									tmpRel.toConcept = tmpConcept;
									tmpRel.RelationType = stdRelTyp;
									if (totalConceptTable.ContainsKey(isaname))
									{
										tmpRel.fromConcept = (Concept) totalConceptTable[isaname];
										addRelation(tmpRel, collationTable);
									}
									else
									{
										// The parent is not formed yet, so the relation waits
										// under its acc. For 'B is_a A' read before A, the
										// relation is parked under A and completed when A is
										// formed. A parent in another namespace, or one never
										// defined, leaves the relation parked, and it is dropped.
										if (!nonFormTermCollection.ContainsKey(isaname))
											nonFormTermCollection.Add(isaname, new System.Collections.ArrayList());
										((System.Collections.ArrayList) nonFormTermCollection[isaname]).Add(tmpRel);
									}
								}
							}
							//other relationships
							if (pt.Relationships != null)
							{
								System.Collections.IEnumerator enumerator3 = pt.Relationships.Keys.GetEnumerator();
								System.String relName;
								while (enumerator3.MoveNext())
								{
									relName = (System.String) enumerator3.Current;
									System.Collections.ArrayList tmp = (System.Collections.ArrayList) pt.Relationships[relName];
									if (!relTypes.ContainsKey(relName))
										relTypes.Add(relName, new RelationType(relName,relCount++));
									RelationType tmpRelType = (RelationType) relTypes[relName];
									
									foreach (System.String sr in tmp)
									{
										Relation tmpRel = new Relation();
										tmpRel.toConcept = tmpConcept;
										tmpRel.RelationType = tmpRelType;
										if (totalConceptTable.ContainsKey(sr))
										{
											tmpRel.fromConcept = (Concept) totalConceptTable[sr];
											
											addRelation(tmpRel, collationTable);
										}
										else
										{
											if (!nonFormTermCollection.ContainsKey(sr))
												nonFormTermCollection.Add(sr, new System.Collections.ArrayList());
											((System.Collections.ArrayList) nonFormTermCollection[sr]).Add(tmpRel);
										}
									}
								}
							}
							// Completes links from earlier terms that named this concept as their
							// parent.
							if (nonFormTermCollection.ContainsKey(tmpConcept.acc))
							{
								System.Collections.ArrayList nfcc = (System.Collections.ArrayList) nonFormTermCollection[tmpConcept.acc];
								nonFormTermCollection.Remove(tmpConcept.acc);
								foreach (Relation rr in nfcc)
								{
									rr.fromConcept = tmpConcept;
									addRelation(rr, collationTable);
								}
							}
						}
					}
					
					// Concepts that never took part in a relation keep a null relations array.
					dumpRelations(collationTable, totalConceptTable);
					Concept rootConcept = null;
					
					//Set the root concept
					Concept[] allConcept = new Concept[tmpTotalConceptCollection.Count];
					System.Array.Copy(tmpTotalConceptCollection.ToArray(), 0, allConcept, 0, allConcept.Length);
					
					System.Collections.ArrayList foundSuperTypes = new System.Collections.ArrayList();
					for (int a = 0; a < allConcept.Length; a++)
					{
						// All concepts of the namespace share this one array.
						allConcept[a].AllConcepts = allConcept;
						// The root is the first concept in file order that has relations but none
						// where it is the child. Only one is kept, so SuperTypes below holds zero
						// or one concept. rootConcept stays null if every related concept has a
						// parent.
						if (rootConcept == null && allConcept[a].relations != null)
						{
							bool test = true;
							for (int b = 0; b < allConcept[a].relations.Length; b++)
							{
								if (allConcept[a].relations[b].toConcept.Equals(allConcept[a]))
								{
									test = false;
									break;
								}
							}
							
							if (test)
							{
								rootConcept = allConcept[a];
								
								foundSuperTypes.Add(allConcept[a]);
							}
						}
					}
					
					System.Collections.IEnumerator conceptKeys = totalConceptTable.Keys.GetEnumerator();
					System.String ackey;
					while (conceptKeys.MoveNext())
					{
						ackey = (System.String) conceptKeys.Current;
						((Concept) totalConceptTable[ackey]).RootConcept = rootConcept;
					}
					
					ConceptMetaInformation metaInfo = new ConceptMetaInformation();
					metaInfo.RootConcept = rootConcept;
					metaInfo.SuperTypes = new Concept[foundSuperTypes.Count];
					System.Array.Copy(foundSuperTypes.ToArray(), 0, metaInfo.SuperTypes, 0, metaInfo.SuperTypes.Length);
					//This is so we can input custom relation types.
					metaInfo.RelationTypes = new RelationType[relTypes.Keys.Count];
					int pos = 0;
					System.Collections.IEnumerator relTypeKeys = relTypes.Keys.GetEnumerator();
					System.String rkey;
					while (relTypeKeys.MoveNext())
					{
						rkey = (System.String) relTypeKeys.Current;
						metaInfo.RelationTypes[pos++] = (RelationType) relTypes[rkey];
					}
					metaInfo.DefaultNameSpace = defaultNameSpace;
					// Concept and RootConcept point at the same root.
					metaInfo.Concept = rootConcept;
					
					metaInfoTable.Add(metaInfo);
				}
			}
			// Namespace order in the result follows Hashtable enumeration, not file order.
			MetaInformation = new ConceptMetaInformation[metaInfoTable.Count];
			System.Array.Copy(metaInfoTable.ToArray(), 0, MetaInformation, 0, MetaInformation.Length);
		}
	}
}
