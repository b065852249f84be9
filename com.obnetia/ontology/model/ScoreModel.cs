/*
 * Keeps one integer score per concept of a concept graph and tells listeners when the scores are
 * recomputed. It registers itself as a consumer of a ConceptModel and recomputes when relations
 * change or when the mode or scored types are set. In relation mode a concept's score is how many
 * distinct concepts it reaches over outgoing navigable relations of the chosen types; in instance
 * mode it is the number of instances stored at the concept. Each recomputation replaces
 * currentScoreTable wholesale and then raises scoreChanged, whose subscribers are added and
 * removed through addConsumer and removeConsumer.
 */
using System;
using System.Collections;
using com.obnetia.ontology.widgets;
namespace com.obnetia.ontology.model {

    /// <summary>
    /// Carries no data; receivers call getScore to read the new values.
    /// </summary>
    public class ScoreModelEventArgs : EventArgs {
        public ScoreModelEventArgs() { }
    }

    /// <summary>
    /// Stores and calculates a score (integer) associated with
    /// each node in a concept graph.
    /// </summary>
    public class ScoreModel : IConceptBrowser {
        private ConceptModel conceptModel;
        public event ScoreModelEventHandler scoreChanged;
        protected Hashtable handlerTable = new Hashtable();
        /// <summary>
        /// 0 scores by reachable sub-concepts and 1 by instance count; init computes nothing for
        /// any other value.
        /// </summary>
        private int mode = 0;

        /// if concept has score, it will be stored in this hashtable
        private Hashtable currentScoreTable = new Hashtable();

        /// <summary>
        /// While this is null, isScored rejects every relation, so all relation-mode scores are 0.
        /// </summary>
        protected RelationType[] scoredRelationTypes = null;

        public ScoreModel(ConceptModel cm) {
            setConceptModel(cm);
            // This runs before any relation types can be set, so every concept starts with score
            // 0, and no listeners are notified here.
            calculateChildCount(conceptModel.Concept);
        }

        public void changeConsumer(ConceptModel con, GraphChangedEventArgs args) {
            // Only relation changes trigger recomputation; other graph changes leave the scores as
            // they are.
            if (args.RelationChanged) {
                init();
            }
        }

        public void setConceptModel(ConceptModel cm) {
            // Detaching from the previous model first means only the current model calls
            // changeConsumer on this object.
            if (conceptModel != null) {
                conceptModel.removeConsumer(this);
            }
            conceptModel = cm;
            conceptModel.addConsumer(this);
        }

        public double getScore(Concept con) {
            // Concepts absent from the table, such as ones added since the last recomputation,
            // score 0. The stored int is widened to double.
            if (currentScoreTable.ContainsKey(con)) {
                return (int) (currentScoreTable[con]);
            }
            return 0.0;
        }
        public RelationType[] ScoredRelationTypes {
            get {
                return this.scoredRelationTypes;
            }
            set {
                this.scoredRelationTypes = value;
                // Setting the types recomputes in the current mode at once, so listeners are
                // notified even in instance mode, where the types play no part.
                init();
            }
        }

        public void scoreByRelations() {
            mode = 0;
            init();
        }
        public void scoreByInstances() {
            mode = 1;
            init();
        }

        public void init() {
            if (mode == 0) {
                calculateChildCount(conceptModel.Concept);
                notifyListeners();
            }
            else if (mode == 1) {
                calculateInstanceCount(conceptModel.Concept);
                notifyListeners();
            }
        }

        /// <summary>
        ///  Used by calculateChildCount to decide which relations
        ///  should contribute to the score.
        /// </summary>
        protected bool isScored(RelationType rt) {
            if (ScoredRelationTypes == null) {
                return false;
            }
            for (int i = 0; i < ScoredRelationTypes.Length; i++) {
                if (rt.Equals(ScoredRelationTypes[i])) {
                    return true;
                }
            }
            return false;
        }

        public Concept[] findChildConcepts(Concept startConcept) {
            ArrayList childArray = new ArrayList();
            childArray.AddRange(getSubConcepts(startConcept, new Hashtable()));
            // getSubConcepts lists a concept once per relation that reaches it, and this hashtable
            // keeps each one only once. For example, if A has scored relations to B and C, and B
            // has one to C, the walk gives B, C, C and A's score is 2.
            Hashtable tempHash = new Hashtable();
            foreach (Concept c in childArray) {
                if (!tempHash.ContainsKey(c)) {
                    tempHash.Add(c, null);
                }
            }
            Concept[] children = new Concept[tempHash.Keys.Count];
            int i = 0;
            foreach (Concept c in tempHash.Keys) {
                children[i++] = c;
            }
            return children;
        }

        /// <summary>
        ///  The score associated with each node will be the number of
        ///  instances stored at that node.
        /// </summary>
        protected void calculateInstanceCount(Concept startConcept) {
            currentScoreTable = new Hashtable();
            foreach (Concept c in startConcept.AllConcepts) {
                // A null instances array counts as 0.
                if (c.instances == null) {
                    currentScoreTable.Add(c, 0);
                }
                else {
                    currentScoreTable.Add(c, c.instances.Length);
                }
            }
            return;
        }

        /// <summary>
        /// Recurse through the graph starting at Concept c
        /// and return an array containing all the concepts on a 
        /// path starting at c. Each concept is walked once, so that a cycle ends.
        /// </summary>
        protected ArrayList getSubConcepts(Concept c, Hashtable walked) {
            ArrayList allcons = new ArrayList();
            if (c.relations == null || walked.ContainsKey(c)) {
                return allcons;
            }
            walked.Add(c, null);
            for (int i = 0; i < c.relations.Length; i++) {
                // A relation counts only if it leads out of c to an existing target, is navigable
                // and has one of the scored types; the target's own sub-concepts are then added by
                // recursion.
                if (c.relations[i].toConcept != null &&
                    c.relations[i].fromConcept == c &&
                    c.relations[i].IsNavigable &&
                    isScored(c.relations[i].RelationType)) {
                    allcons.Add(c.relations[i].toConcept);
                    allcons.AddRange(getSubConcepts(c.relations[i].toConcept, walked));
                }
            }
            return allcons;
        }

        protected void calculateChildCount(Concept startConcept) {
            currentScoreTable = new Hashtable();
            foreach (Concept c in startConcept.AllConcepts) {
                // Each concept is walked separately from its own start. The table was just
                // rebuilt, so no scores from the previous mode remain.
                currentScoreTable.Add(c, findChildConcepts(c).Length);
            }
            return;
        }

        public void notifyListeners() {
            if (scoreChanged != null) {
                scoreChanged(this, new ScoreModelEventArgs());
            }
        }

        public void addConsumer(IScoreBrowser ob) {
            ScoreModelEventHandler han = new ScoreModelEventHandler(ob.scoreConsumer);
            // Hashtable.Add throws if the same consumer is added twice; the stored delegate is
            // what removeConsumer later unsubscribes.
            handlerTable.Add(ob, han);
            scoreChanged += han;
        }

        public void removeConsumer(IScoreBrowser ob) {
            // Consumers that were never added are ignored.
            if (handlerTable.ContainsKey(ob)) {
                ScoreModelEventHandler han = (ScoreModelEventHandler) handlerTable[ob];
                handlerTable.Remove(ob);
                scoreChanged -= han;
            }
        }
    }
}
