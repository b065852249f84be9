/*
 * The one model of an open namespace that every view consumes. It holds the namespace's root
 * concept and, once annotations are imported, the product instances by id. Consumers register
 * through addConsumer, as GraphSelectionModel does for its consumers, and are told when a
 * relation is switched on or off, or when a concept changes.
 */
using System.Collections;
using com.obnetia.ontology.widgets;

namespace com.obnetia.ontology.model
{
	public class GraphChangedEventArgs {
		public enum REASON { MODIFIED, NAME_CHANGED, NEW_CONCEPT }
		public const REASON NAME_CHANGED = REASON.NAME_CHANGED;
		public const REASON NEW_CONCEPT = REASON.NEW_CONCEPT;
		public bool ALL = false;
		public bool ConceptChanged = false;
		public bool RelationChanged = false;
		public Concept Concept;
		public Relation Relation;
		public REASON Reason;
		public GraphChangedEventArgs( Concept con, REASON reason ){
			this.Concept = con;
			this.Reason = reason;
			this.ConceptChanged = true;
		}
		// A relation change carries the concept the relation starts from, whose sub-graph changed.
		public GraphChangedEventArgs( Relation rel, REASON reason ){
			this.Relation = rel;
			this.Concept = rel.fromConcept;
			this.Reason = reason;
			this.RelationChanged = true;
		}
	}

	public class ConceptModel {

		public event GraphChangedEventHandler GraphChangedHandler;

		/// The root concept of the namespace; its AllConcepts holds every concept.
		public Concept Concept;

		/// Product id to ProductInstance, set when annotations are imported.
		public Hashtable ProductInstanceTable;

		public ConceptModel( ConceptMetaInformation meta ) {
			this.Concept = meta.Concept;
		}

		public void disableRelation( Relation rel ) {
			rel.IsNavigable = false;
			notifyConsumers( new GraphChangedEventArgs(rel, GraphChangedEventArgs.REASON.MODIFIED) );
		}

		public void enableRelation( Relation rel ) {
			rel.IsNavigable = true;
			notifyConsumers( new GraphChangedEventArgs(rel, GraphChangedEventArgs.REASON.MODIFIED) );
		}

		public void notifyConsumers( GraphChangedEventArgs args ) {
			if(GraphChangedHandler != null)
				GraphChangedHandler( this, args );
		}

		protected Hashtable consumerTable = new Hashtable();

		public void addConsumer( IConceptBrowser cb ) {
			GraphChangedEventHandler eh = new GraphChangedEventHandler(cb.changeConsumer);
			consumerTable.Add(cb, eh);
			GraphChangedHandler += eh;
		}

		public void removeConsumer( IConceptBrowser cb ) {
			if(consumerTable.ContainsKey(cb)) {
				GraphChangedEventHandler eh =
					(GraphChangedEventHandler)consumerTable[cb];
				consumerTable.Remove(cb);
				GraphChangedHandler -= eh;
			}
		}
	}
}
