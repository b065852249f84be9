using System;
namespace com.obnetia.ontology.model
{
	[Serializable]
	public class ConceptMetaInformation
	{
		/// the root concept
		public Concept RootConcept;
		/// all available bio types.
		public Concept[] SuperTypes;
		/// Default name space
		public System.String DefaultNameSpace;
		/// The main concept that ties everything together.
		public Concept Concept;
		/// Any relation types associated with this data structure
		public RelationType[] RelationTypes;
		public override System.String ToString()
		{
			try
			{
				return RootConcept.name + "(" + RootConcept.AllConcepts.Length + " terms)";
			}
			catch (System.Exception)
			{
				return "No namespace";
			}
		}
	}
}
