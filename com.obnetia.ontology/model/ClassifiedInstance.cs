using System;
namespace com.obnetia.ontology.model
{
	/// This is an instance of a particular concept
	[Serializable]
	public class ClassifiedInstance
	{
		/// Concept that provides context for instance.
		public Concept concept;
		/// Evidence relating to this classified instance.
		public System.String evidence;
		/// The score relating to this classified instance
		/// ie. the blast score, 1, the pfam score etc.
		public double score;
		/// The product instance associated with this concept
		public ProductInstance productInstance;
        public override System.String ToString()
        {
            return productInstance.ToString();
        }
	}
	/// This is a product instance. 
	[Serializable]
	public class ProductInstance
	{
		/// The classified instance
		public ClassifiedInstance[] classifiedInstances;
		/// The identifier
		public System.String name;
		/// The database the name is relevant to. 
		/// ie, swissprot, EMBL.
		public System.String database;
		/// A helpful description of the product
		public System.String description;
		public override System.String ToString()
		{
			return database + "/" + name;
		}
	}
}
