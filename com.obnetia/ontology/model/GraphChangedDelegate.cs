
/*
 * Declares handler signatures by which concept, selection and score models pass themselves and
 * event arguments to consumers.
 */
namespace com.obnetia.ontology.model
{
	public delegate void GraphChangedEventHandler(
          ConceptModel sender, GraphChangedEventArgs e);
	public delegate void GraphSelectionEventHandler(
          GraphSelectionModel sender, GraphSelectionEventArgs e);
  public delegate void ScoreModelEventHandler(ScoreModel sender, ScoreModelEventArgs e);
}
