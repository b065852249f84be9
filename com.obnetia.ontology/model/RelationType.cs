using System;
namespace com.obnetia.ontology.model
{   
    [Serializable]
	public class RelationType
	{
        public RelationType(System.String name, int id)
        {
            this.RelationName = name;
            this.RelationId = id;
        }

		/// Name of the relation.
		public readonly System.String RelationName;
		/// The streaming identifier for this relation.
		public readonly int RelationId;

        public bool isGeneralisation()
        {
            return RelationName.Equals("is_a");
        }
	}
}
