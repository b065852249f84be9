/*
 * Searches all concepts of a ConceptModel for text typed by the user, and picking a result selects
 * that concept. The Search button disables itself and starts search on a new thread, which hands it
 * to the dialog's own thread, where the controls live, so that searches never overlap. The search
 * matches case-insensitively against names and, if that box is checked, definitions; it ranks each
 * hit by how closely it matched, sorts by rank and fills the result list with alternating row
 * colours. Reset sets abortThread, which search checks between steps so that a search started
 * before it ends early, and every exit path re-enables the button. Selecting a row passes its
 * concept to selectionModel.
 */
using System;
using System.Timers;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Threading;
using System.ComponentModel;
using com.obnetia.ontology.model;
namespace com.obnetia.ontology.widgets {
    public class SearchForConceptsDialog : Form {
        private TextBox textBox1;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private ColumnHeader columnHeader1;
        private ArrayList resultList;
        private ArrayList scoreList;
        private Button searchButton;
        /// <summary>
        /// The owner must set this before searching; while it is null, a search ends at once with
        /// no results.
        /// </summary>
        public ConceptModel conceptModel;
        public GraphSelectionModel selectionModel;
        private ListView resultListView;
        private CheckBox conceptNameBox;
        private CheckBox conceptDefinitionBox;
        /// <summary>
        /// Cleared at the start of each search and set by Reset. search checks it after each
        /// concept and again before sorting and filling, and returns without showing results when
        /// it is set.
        /// </summary>
        protected bool abortThread = false;
        private System.ComponentModel.Container components = null;

        public void Reset() {
            abortThread = true;
            textBox1.Text = "";
            searchButton.Enabled = true;
        }
        public SearchForConceptsDialog() {
            InitializeComponent();
        }
        private Color evenColor = Color.AliceBlue;
        private Color oddColor = Color.LightGray;

        protected void search() {
            if (InvokeRequired) {
                Invoke(new MethodInvoker(search));
                return;
            }
            // Results of the previous search are cleared before any early return, so an aborted or
            // empty search leaves the list empty.
            resultListView.Items.Clear();
            bool nameChecked = conceptNameBox.Checked;
            bool defChecked = conceptDefinitionBox.Checked;
            if (abortThread ||
                conceptModel == null) {
                searchButton.Enabled = true;
                return;
            }
            if (!nameChecked && !defChecked) {
                searchButton.Enabled = true;
                return;
            }
            string searchString = textBox1.Text.ToLower();
            if (searchString.Length == 0) {
                searchButton.Enabled = true;
                return;
            }
            resultList = new ArrayList();
            scoreList = new ArrayList();
            for (int i = 0; i < conceptModel.Concept.AllConcepts.Length; i++) {
                Concept concept = conceptModel.Concept.AllConcepts[i];
                // Ranks are 1 for an exact name, 2 for a name prefix, 3 for a name containing the
                // text and 4 for a definition containing it; the else-if chain gives each concept
                // only its best rank. Searching "cell", for example, ranks "Cell" 1, "Cell wall"
                // 2, "Blood cell" 3, and a concept whose definition alone contains "cell" 4.
                if (nameChecked && searchString.Equals(concept.name.ToLower())) {
                    resultList.Add(concept);
                    scoreList.Add(1);
                }
                else if (nameChecked && concept.name.ToLower().StartsWith(searchString)) {
                    resultList.Add(concept);
                    scoreList.Add(2);
                }
                else if (nameChecked && concept.name.ToLower().IndexOf(searchString) != -1) {
                    resultList.Add(concept);
                    scoreList.Add(3);
                }
                else if (defChecked &&
                         concept.definition != null &&
                         concept.definition.ToLower().IndexOf(searchString) != -1) {
                    resultList.Add(concept);
                    scoreList.Add(4);
                }
                if (abortThread) {
                    searchButton.Enabled = true;
                    return;
                }
            }
            Concept[] cons = new Concept[resultList.Count];
            // The ArrayLists of boxed values are copied into typed arrays so that Array.Sort can
            // reorder both arrays together.
            Array.Copy(resultList.ToArray(), 0, cons, 0, cons.Length);
            int[] scores = new int[scoreList.Count];
            Array.Copy(scoreList.ToArray(), 0, scores, 0, scores.Length);
            if (abortThread) {
                searchButton.Enabled = true;
                return;
            }
            // sort first on (scores[], cons[]) together using default
            // comparision because scores[] is an int
            Array.Sort(scores, cons);
            if (abortThread) {
                searchButton.Enabled = true;
                return;
            }
            resultListView.BeginUpdate();
            // Rows alternate in colour, starting with evenColor on the first row.
            bool alternate = true;
            for (int i = 0; i < cons.Length; i++) {
                ListViewItem lvi = resultListView.Items.Add(cons[i].name);
                lvi.Tag = cons[i];
                if (alternate) {
                    lvi.BackColor = evenColor;
                }
                else {
                    lvi.BackColor = oddColor;
                }
                alternate = !alternate;
            }
            resultListView.EndUpdate();
            searchButton.Enabled = true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SearchForConceptsDialog));
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.conceptNameBox = new System.Windows.Forms.CheckBox();
            this.conceptDefinitionBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.searchButton = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.resultListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.Location = new System.Drawing.Point(8, 16);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(144, 20);
            this.textBox1.TabIndex = 0;
            this.textBox1.Text = "";
            // 
            // conceptNameBox
            // 
            this.conceptNameBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.conceptNameBox.Checked = true;
            this.conceptNameBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.conceptNameBox.Location = new System.Drawing.Point(16, 48);
            this.conceptNameBox.Name = "conceptNameBox";
            this.conceptNameBox.Size = new System.Drawing.Size(136, 24);
            this.conceptNameBox.TabIndex = 1;
            this.conceptNameBox.Text = "Concept names";
            // 
            // conceptDefinitionBox
            // 
            this.conceptDefinitionBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.conceptDefinitionBox.Checked = true;
            this.conceptDefinitionBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.conceptDefinitionBox.Location = new System.Drawing.Point(16, 80);
            this.conceptDefinitionBox.Name = "conceptDefinitionBox";
            this.conceptDefinitionBox.Size = new System.Drawing.Size(136, 24);
            this.conceptDefinitionBox.TabIndex = 2;
            this.conceptDefinitionBox.Text = "Concept Definitions";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
                    this.searchButton,
                    this.textBox1,
                    this.conceptDefinitionBox,
                    this.conceptNameBox});
            this.groupBox1.Location = new System.Drawing.Point(8, 16);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(160, 152);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Enter Search Details";
            // 
            // searchButton
            // 
            this.searchButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.searchButton.Location = new System.Drawing.Point(64, 112);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new System.Drawing.Size(80, 24);
            this.searchButton.TabIndex = 4;
            this.searchButton.Text = "Search";
            this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
                    this.resultListView});
            this.groupBox2.Location = new System.Drawing.Point(8, 176);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(160, 344);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Results";
            // 
            // resultListView
            // 
            this.resultListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.resultListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                    this.columnHeader1});
            this.resultListView.FullRowSelect = true;
            this.resultListView.GridLines = true;
            this.resultListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.resultListView.HideSelection = false;
            this.resultListView.Location = new System.Drawing.Point(8, 24);
            this.resultListView.MultiSelect = false;
            this.resultListView.Name = "resultListView";
            this.resultListView.Size = new System.Drawing.Size(144, 304);
            this.resultListView.TabIndex = 0;
            this.resultListView.View = System.Windows.Forms.View.Details;
            this.resultListView.SelectedIndexChanged += new System.EventHandler(this.resultListView_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 120;
            // 
            // SearchForConceptsDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(176, 526);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                    this.groupBox2,
                    this.groupBox1});
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "SearchForConceptsDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Find";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void searchButton_Click(object sender, System.EventArgs e) {
            // The button stays disabled until search ends on any path, which stops a second search
            // from starting alongside it.
            searchButton.Enabled = false;
            // Clearing the flag here undoes any earlier Reset so that the new search runs.
            abortThread = false;
            ThreadStart ts = new ThreadStart(search);
            Thread searchThread = new Thread(ts);
            searchThread.Start();
        }
        private void resultListView_SelectedIndexChanged(object sender, System.EventArgs e) {
            if (resultListView.SelectedItems.Count == 0) {
                return;
            }
            ListViewItem lvi = resultListView.SelectedItems[0];
            Concept concept = (Concept) lvi.Tag;
            // With no selection model, a click only highlights the row.
            if (null != selectionModel) {
                selectionModel.setSelection(concept);
            }

        }
    }
}
