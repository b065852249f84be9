using com.obnetia.ontology.model;

namespace com.obnetia.ontology.widgets
{
	public interface IScoreBrowser
	{
    // used to set which concept's you want to watch or consume information from.
		void setScoreModel(ScoreModel sm);
    // consumer method for when the concept model decides inform
    // consumers (IScoreBrowser) that have registered
    void scoreConsumer(ScoreModel gsm, ScoreModelEventArgs args);

	}
}
