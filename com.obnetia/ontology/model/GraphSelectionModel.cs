/*
 * Relays graph selections to registered browsers. Each setSelection overload works out a relation
 * and concept pair, wraps it in GraphSelectionEventArgs and raises SelectionHandler. addConsumer
 * and removeConsumer keep a table from each browser to the delegate built from its
 * selectionConsumer method, so that same delegate instance can later be detached. When no handler
 * is attached, none of the overloads does any work.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using com.obnetia.ontology.widgets;

namespace com.obnetia.ontology.model
{
	/// <summary>
	/// Only Relation and Concept are filled by the constructor; the other fields keep their
	/// defaults (ALL false, Nspace and the arrays null) unless a caller sets them.
	/// </summary>
	public class GraphSelectionEventArgs {
		public String Nspace;
		public Concept Concept;
		public Relation Relation;
		public bool ALL = false;
		public bool MULTIPLE;
		public Relation[] Relations;
		public Concept[] Concepts;
		public GraphSelectionEventArgs( Relation rel, Concept con ){
			this.Relation = rel;
			this.Concept = con;
		}
	}

	public class GraphSelectionModel {

		public event GraphSelectionEventHandler SelectionHandler;

		public void setSelection(Relation rel, Concept con) {
			if(SelectionHandler != null) {
				// as Relation gives the Concept, if it is not given and there is a Relation, add that Concept accordingly
				if(con == null && rel != null)
					con = rel.toConcept;
				SelectionHandler( this, new GraphSelectionEventArgs(rel, con) );
			}
		}

		public void setSelection(Relation rel) {
			if(SelectionHandler != null) {
				if(rel != null) {
					SelectionHandler( this, new GraphSelectionEventArgs(rel, rel.toConcept) );
				} else {
					SelectionHandler( this, new GraphSelectionEventArgs(null, null) );
				}
			}
		}
		
		/// <summary>
		/// Picks a relation to pair with the concept in order of preference: an outgoing navigable
		/// one, then an incoming navigable one, then any relation touching it, with the first match
		/// in array order winning. The concept must not be null. With no match, an empty selection
		/// of two nulls is raised instead.
		/// </summary>
		public void setSelection(Concept con) {
			if(SelectionHandler != null) {
				// Try to find an outgoing, navigable relation first
				Relation rel = null;
				for(int i=0; i < con.relations.Length; ++i) {
					if(con.relations[i].IsNavigable == true &&
						con.relations[i].fromConcept == con) {
						rel = con.relations[i];
						break;
					}
				}
				// Try to find an incoming, navigable relation next
				if(rel == null) {
				for(int i=0; i < con.relations.Length; ++i) {
						if(con.relations[i].IsNavigable == true &&
							con.relations[i].toConcept == con) {
							rel = con.relations[i];
							break;
						}
					}
				}
				// Fall back to any relation of the concept
				if(rel == null) {
					for(int i=0; i < con.relations.Length; ++i) {
						if(con.relations[i].fromConcept == con ||
							con.relations[i].toConcept == con) {
							rel = con.relations[i];
							break;
						}
					}
				}
				if(rel != null) {
					SelectionHandler( this, new GraphSelectionEventArgs(rel, con) );
				} else {
					SelectionHandler( this, new GraphSelectionEventArgs(null, null) );
				}
			}
		}

		protected Hashtable consumerTable = new Hashtable();

		public void addConsumer( IOntologyBrowser ob ) {
			GraphSelectionEventHandler eh = new GraphSelectionEventHandler(ob.selectionConsumer);
			// Hashtable.Add throws on a browser that is already registered, so each browser can be
			// added only once until removed.
			consumerTable.Add(ob, eh );
			SelectionHandler += eh;
		}

		public void removeConsumer( IOntologyBrowser ob ) {
			if(consumerTable.ContainsKey(ob)) {
				GraphSelectionEventHandler eh = 
					(GraphSelectionEventHandler)consumerTable[ob];
				consumerTable.Remove(ob);
				SelectionHandler -= eh;
			}
		}

	}
}
