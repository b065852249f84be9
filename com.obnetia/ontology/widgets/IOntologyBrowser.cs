using com.obnetia.ontology.model;

namespace com.obnetia.ontology.widgets {
  public interface IOntologyBrowser: IScoreBrowser, IConceptBrowser {
    // used to set which graph selection model you want to watch or consume information from. 
    void setSelectionModel(GraphSelectionModel gsm);
      
    // consumer method for when the selection model gets the  invitation to change
    // to selected Concept on this graph.
    void selectionConsumer(GraphSelectionModel gsm, GraphSelectionEventArgs args);
  }
}
