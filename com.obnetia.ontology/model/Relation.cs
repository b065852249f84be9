using System;
namespace com.obnetia.ontology.model
{
	[Serializable]
	public class Relation
	{
		/// From parent to child
		public Concept fromConcept;
		/// From child to parent
		public Concept toConcept;
		/// Someones cost..
		public double cost;
		/// Relation Type
		public RelationType RelationType;
        public override System.String ToString()
        {
            return this.RelationType.RelationName;
        }
		/// True if this is a revertable navigation, (ie. transitive, symmetric)
		public bool IsNavigable = true;
	}
}
