using com.obnetia.ontology.model;

namespace com.obnetia.ontology.widgets
{
	public interface IConceptBrowser
	{
		// used to set which concept model it's going to watch or consume information from.
		void setConceptModel(ConceptModel cm);

		// consumer method for when the concept model decides to change the graph
		void changeConsumer(ConceptModel con, GraphChangedEventArgs args);
	}
}
