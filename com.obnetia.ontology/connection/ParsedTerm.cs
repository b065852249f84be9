using System;
using System.Collections;
namespace com.obnetia.ontology.connection
{
	public class ParsedTerm
	{
		/// concept acc
		public System.String id;
		/// concept name
		public System.String name;
		/// Extra accession numbers
		public System.Collections.ArrayList alt_id;
		/// Its namespace
		public System.String nspace;
		/// Its definition
		public System.String Def;
		/// The references to the definition, if any
		public System.Collections.ArrayList DefRefs;
		/// The comment about this term, if any
		public System.String Comment;
		//All sorts of synonums
		public bool IsSubset;
		public System.String Synonym;
		public System.String SynonymRefs;
		public System.String RelatedSynonym;
		public System.String ExactSynonym;
		public System.String NarrowSynonym;
		public System.String BroadSynonym;
		//Cross references also contains alternative ids
		public System.Collections.ArrayList XrefAnalogs;
		public System.Collections.ArrayList XrefUnknowns;
		//IsA relationship
		public System.Collections.ArrayList IsAs;
		//Hash table of relationship name to an arraylist of accessions
		public Hashtable Relationships;
		//show use the term rather than the term I found
		public System.String UseTerm;
		//Relationship domain
		public System.String Domain;
		//Relationship range
		public System.String Range;
		//relationship is cyclic
		public bool IsCyclic;
		//relationship is transitive
		public bool IsTransitive;
		//relationship is symmetric
		public bool IsSymmetric;
		//OBsolete .. only pick up the namespace.. nothing else
		public bool IsObsolete = false;
	}
}
