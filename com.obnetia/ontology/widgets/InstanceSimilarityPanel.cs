/*
 * A WinForms user control that shows a list view of product instances above a similarity matrix
 * held in a scrolling panel. Changing the current concept, whether set directly, through a graph
 * selection or through a concept model change, reruns init(). init() rebuilds the list from one
 * instance and passes the concept on to the matrix. Cell and row selections in the matrix refill
 * the list with the related instances, and double-clicks push a related concept into the shared
 * selection model. Each list row gets extra "Term" cells for the other concepts its product is
 * classified under, and clicking one of those cells selects that concept.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using com.obnetia.ontology.model;
using com.obnetia.ontology.connection;
using com.obnetia.ontology.widgets;

namespace com.obnetia.ontology.widgets{
	/// <summary>
	/// Summary description for InstanceSimilarityPanel.
	/// </summary>
	public class InstanceSimilarityPanel : System.Windows.Forms.UserControl, IOntologyBrowser, IScoreBrowser, IConceptBrowser
	{
		private System.Windows.Forms.Panel panel1;
		private SimilarityMatrixPanel similarityMatrixPanel1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;

        /// <summary>
        /// Underlined size-8 font for the "Term" cells; it is created in the constructor and
        /// disposed in Dispose.
        /// </summary>
        protected System.Drawing.Font UNDERLINEDFONT;


		protected ConceptModel conceptModel;
		protected ScoreModel scoreModel;
		protected GraphSelectionModel selectionModel;
		protected Concept currentConcept;
		protected Relation currentRelation;

        /// <summary>
        /// Adds one row whose item text and four sub-items fill the five designer columns (name,
        /// database, description, evidence, score), so the extra term cells start at column index
        /// 5, which instanceClicked relies on.
        /// </summary>
        protected void addItemToList(ClassifiedInstance ci) {

            ProductInstance pi = ci.productInstance;

            ListViewItem lvi = listView1.Items.Add(pi.name);
            lvi.Checked = true;
            // Without this, the per-cell ForeColor and Font set on the term cells below would be
            // ignored in favour of the row style.
            lvi.UseItemStyleForSubItems = false;
            // The classified instance is kept on the row so instanceClicked can recover which
            // classification the row shows.
            lvi.Tag = ci;
            ListViewItem.ListViewSubItem lvsi = lvi.SubItems.Add(pi.database);
            lvsi = lvi.SubItems.Add(pi.description);
            lvsi = lvi.SubItems.Add(ci.evidence);
            // A score of 0 is shown as an empty cell rather than "0".
            if (ci.score != 0) {
                lvsi = lvi.SubItems.Add(ci.score.ToString());
            } else {
                lvsi = lvi.SubItems.Add("");
            }

			// Add more ontologies ?
			//
            if ((pi.classifiedInstances != null) && (pi.classifiedInstances.Length > 1)) {

				// cnt counts the other classifications seen so far and doubles as the index of the
				// extra column the next cell falls into.
				int cnt = 0;

				for (int idx = 0; idx < pi.classifiedInstances.Length; idx++) {

					ClassifiedInstance ci2 = pi.classifiedInstances[idx];

					// Reference comparison skips the classification this row represents, so a
					// product classified under 3 concepts gets 2 term cells.
					if (ci2 != ci) {
						// We need to add extra columns.
						//
						if (extraColumns.Count <= cnt) {

							ColumnHeader ch = new ColumnHeader();
							ch.Text = "Term";
							ch.Width = 60;
							listView1.Columns.Add(ch);
                       		extraColumns.Add(ch);
						}

                        lvsi = lvi.SubItems.Add(ci2.concept.name);
						lvsi.ForeColor = Color.Blue;
						lvsi.Font = UNDERLINEDFONT;

						cnt++;
					}
				}
			} 
		}




		/// <summary>
		/// Rebuilds the list for a cell selection: every selected cell (i, j) adds the instance at
		/// column index j, so an instance appears once for each selected cell in its column.
		/// </summary>
		protected void cellSelected(object sender, EventArgs args) {

			listView1.Items.Clear();

			foreach(ColumnHeader ch in extraColumns) {
				listView1.Columns.Remove(ch);
			}
			// A fresh list replaces the old one only after its columns are removed from the view,
			// which keeps the view and extraColumns in step.
			extraColumns = new ArrayList();

            for (int i = 0; i < similarityMatrixPanel1.selectedCells.GetLength(0); i++)
                for (int j = 0; j < similarityMatrixPanel1.selectedCells.GetLength(1); j++)
                    if (similarityMatrixPanel1.selectedCells[i, j]) {
                        addItemToList(similarityMatrixPanel1.RelatedInstances[j]);
                    }
		}

        /// <summary>
        /// Scans row by row and selects the concept at the row index of the first selected cell
        /// found; later selected cells are ignored.
        /// </summary>
        protected void cellDoubleClicked(object sender, EventArgs args) {
            for (int i = 0; i < similarityMatrixPanel1.selectedCells.GetLength(0); i++)
                for (int j = 0; j < similarityMatrixPanel1.selectedCells.GetLength(1); j++)
                    if (similarityMatrixPanel1.selectedCells[i, j]) {
                        selectionModel.setSelection(similarityMatrixPanel1.RelatedConcepts[i]);
                        return;
                    }
        }
        /// <summary>
        /// For a column double-click the column index, not a row index, picks the concept.
        /// </summary>
        protected void columnDoubleClicked(object sender, EventArgs args) {
            for (int i = 0; i < similarityMatrixPanel1.selectedColumns.Length; i++)
                if (similarityMatrixPanel1.selectedColumns[i])
                {
                    selectionModel.setSelection(similarityMatrixPanel1.RelatedConcepts[i]);
                    return;
                }
        }
        /// <summary>
        /// Maps an x pixel position to a column by summing widths left to right: with widths 60, 60
        /// and 80, x = 130 passes 60 and 120 and stops at 200, giving column 2; a position past
        /// every column gives -1.
        /// </summary>
        protected int getColumn(int xpos, ListView lv) {

            int pos = 0;
            int cnt = 0;
            foreach (ColumnHeader ch in lv.Columns) {
                pos += ch.Width;
                if (xpos < pos) return cnt;
                cnt++;
            }
            return -1;
        }
        protected void instanceClicked(Object sender, MouseEventArgs args) {
            if (listView1.SelectedItems.Count == 0) return;
            int col = getColumn(args.X, listView1);
            // Clicks on the five fixed columns return here, as do clicks past every column (-1);
            // what is left is turned into an index among the term cells.
            if (col < 5) return;
            col -= 5;
            ListViewItem lvi = listView1.SelectedItems[0];
            ClassifiedInstance ci = (ClassifiedInstance)lvi.Tag;
            // Walks the other classifications in the same order and with the same skip as
            // addItemToList, so c lines up with the term cell that was clicked.
            int c = 0;
            ProductInstance pi = ci.productInstance;
            if ((pi.classifiedInstances != null) && (pi.classifiedInstances.Length > 1)) {
                Concept nc = null;
                for (int idx = 0; idx < pi.classifiedInstances.Length; idx++) {
                    ClassifiedInstance ci2 = pi.classifiedInstances[idx];
                    if (ci2 != ci) {
                        if (c == col) {
                            nc = ci2.concept;
                            break;
                        }
                        c++;
                    }
                }
                // Nothing is selected when the click lies beyond this row's own term cells or no
                // selection model is set.
                if ((nc != null) && (selectionModel != null)) selectionModel.setSelection(nc);
            }
        }
		/// <summary>
		/// Same rebuild as cellSelected, but each selected row index picks the related instance
		/// directly.
		/// </summary>
		protected void rowSelected(object sender, EventArgs args) {

			listView1.Items.Clear();

			foreach(ColumnHeader ch in extraColumns) {
				listView1.Columns.Remove(ch);
			}
			extraColumns = new ArrayList();

			for (int i=0;i<similarityMatrixPanel1.selectedRows.Length;i++)
				if (similarityMatrixPanel1.selectedRows[i]) {
                    addItemToList(similarityMatrixPanel1.RelatedInstances[i]);
				} 
		}
		#region ScoreBrowser Implementation
		/// <summary>
		/// The score model is only stored, and score events are received but not acted on.
		/// </summary>
		public void setScoreModel(ScoreModel sm) {
			scoreModel = sm;
		}
		public void scoreConsumer(ScoreModel sm, ScoreModelEventArgs args) {

		}
		#endregion
		#region ConceptBrowser Implementation

		/// <summary>
		/// The previous model is unsubscribed before switching; sm must be non-null because
		/// addConsumer is called on it.
		/// </summary>
		public void setSelectionModel(GraphSelectionModel sm) {
			if (selectionModel != null) selectionModel.removeConsumer(this);
			selectionModel = sm;
			selectionModel.addConsumer(this);
		}

		/// <summary>
		/// Reinitialises on a full change, or when the changed concept is the one shown; relation
		/// changes have no effect here.
		/// </summary>
		public void changeConsumer(ConceptModel sender, GraphChangedEventArgs args) {
			if (args.ALL) {
				init();
			} else if( args.ConceptChanged ) {
				if (currentConcept == args.Concept) {
					init();
				} 
			} else if (args.RelationChanged) {
			}
		}

		/// <summary>
		/// Nothing happens when both relation and concept match the current ones; otherwise the
		/// property setter below reruns init().
		/// </summary>
		public void selectionConsumer(GraphSelectionModel sender, GraphSelectionEventArgs args) {
			if ((currentRelation == args.Relation) && (currentConcept == args.Concept)) {
			} else {
				currentRelation = args.Relation;
				// Set the current concept.
				//
				CurrentConcept = args.Concept;
			}
		}
		/// <summary>
		/// Setting CurrentConcept runs init() first, and that already hands the concept to the
		/// matrix before the matrix receives the model on the next lines.
		/// </summary>
		public void setConceptModel( ConceptModel cm) {
			if( conceptModel != null ) conceptModel.removeConsumer(this);
			conceptModel = cm;
			conceptModel.addConsumer(this);
			// Set the current concept.
			//
			CurrentConcept = cm.Concept;
            similarityMatrixPanel1.ConceptModel = cm;
            similarityMatrixPanel1.CurrentConcept = cm.Concept;
		}
		/// <summary>
		/// A null value falls back to the model's root concept and is ignored when there is no
		/// model; every set reruns init(), even for the same concept.
		/// </summary>
		public Concept CurrentConcept {
			set {
                if ((value == null) && (conceptModel == null)) return;
				if (value == null) {
					currentConcept = conceptModel.Concept;
				} else {
					currentConcept = value;
				}

				this.init();
			}
			get {
				return currentConcept;
			}
		}

		#endregion

        /// <summary>
        /// The columns added beyond the five designer columns; they are removed and the list
        /// replaced whenever the list view is rebuilt.
        /// </summary>
        protected ArrayList extraColumns = new ArrayList();

        private System.ComponentModel.Container components = null;

		/// <summary>
		/// Shows a single row: the first instance of the concept whose product has more than one
		/// classification, else instances[0]. With instances [A classified once, B classified three
		/// times], B is shown with two term cells. CurrentConcept must be non-null here.
		/// </summary>
		protected void init() {

			listView1.Items.Clear();
			foreach(ColumnHeader ch in extraColumns) {
				listView1.Columns.Remove(ch);
			}
            extraColumns = new ArrayList();

			if ((CurrentConcept.instances != null) 
                && (CurrentConcept.instances.Length > 0)) {

                ClassifiedInstance c = currentConcept.instances[0];
                for (int i = 0; i < currentConcept.instances.Length; i++) {
                    if (currentConcept.instances[i].productInstance.classifiedInstances != null
                        && currentConcept.instances[i].productInstance.classifiedInstances.Length > 1) {
                        c = currentConcept.instances[i];
                        break;
                    }
                }
                this.addItemToList(c);
			} 
            // The matrix is updated even when the concept has no instances.
            similarityMatrixPanel1.CurrentConcept = CurrentConcept;
		}

		/// <summary>
		/// Lets a parent control forward its own resize event to this panel.
		/// </summary>
		public void ParentOnResize(System.Object sender, System.EventArgs e) {
            this.OnResize(e);
		}
		/// <summary>
		/// Keeps the list as a 60-pixel strip at the top, with the matrix panel starting at y = 65
		/// and filling the rest less a 10-pixel margin: a 415 by 400 control gives a 405 by 325
		/// panel.
		/// </summary>
		protected override void OnResize(EventArgs e) {
			listView1.Size = new Size(this.Width,60);
            listView1.Location = new Point(0, 0);
            panel1.Location = new Point(0, 65);
			base.OnResize (e);
            base.OnResize(e);
            this.SuspendLayout();
            int height = this.Height - 10;
            int width = this.Width - 10;
            panel1.Width = width;
            panel1.Height = height - 65;
            listView1.Width = width;
            listView1.Height = 60;
            panel1.Location = new Point(0, 65);
            listView1.Location = new Point(0, 0);
            similarityMatrixPanel1.Location = new Point(0, 0);
            this.ResumeLayout();
            this.Invalidate();
		}
		
		/// <summary>
		/// The matrix events are hooked only after InitializeComponent, because the matrix panel
		/// does not exist before it.
		/// </summary>
		public InstanceSimilarityPanel() {
			InitializeComponent();

			UNDERLINEDFONT = new System.Drawing.Font(this.Font.FontFamily,8,System.Drawing.FontStyle.Underline);

            similarityMatrixPanel1.cellSelectionHandler += new EventHandler(cellSelected);
            similarityMatrixPanel1.rowSelectionHandler += new EventHandler(rowSelected);
            similarityMatrixPanel1.cellDoubleClickedHandler += new EventHandler(cellDoubleClicked);
            similarityMatrixPanel1.columnDoubleClickedHandler += new EventHandler(columnDoubleClicked);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Unsubscribing from both models stops them from calling back into a disposed control.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
				UNDERLINEDFONT.Dispose();
				if (selectionModel != null) selectionModel.removeConsumer(this);
				if (conceptModel != null) conceptModel.removeConsumer(this);
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.panel1 = new System.Windows.Forms.Panel();
            this.similarityMatrixPanel1 = new com.obnetia.ontology.widgets.SimilarityMatrixPanel();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panel1.AutoScroll = true;
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                  this.similarityMatrixPanel1
                                                                              });
            this.panel1.Location = new System.Drawing.Point(0, 60);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(400, 325);
            this.panel1.TabIndex = 0;
            // 
            // similarityMatrixPanel1
            // 
            this.similarityMatrixPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.similarityMatrixPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.similarityMatrixPanel1.CurrentConcept = null;
            this.similarityMatrixPanel1.Name = "similarityMatrixPanel1";
            this.similarityMatrixPanel1.Size = new System.Drawing.Size(400, 325);
            this.similarityMatrixPanel1.TabIndex = 0;
            // 
            // listView1
            // 
            this.listView1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.listView1.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                         this.columnHeader1,
                                                                                         this.columnHeader2,
                                                                                         this.columnHeader3,
                                                                                         this.columnHeader4,
                                                                                         this.columnHeader5});
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(415, 58);
            this.listView1.TabIndex = 1;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.instanceClicked);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Database";
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Description";
            this.columnHeader3.Width = 80;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Evidence";
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Score";
            // 
            // InstanceSimilarityPanel
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.listView1,
                                                                          this.panel1});
            this.Name = "InstanceSimilarityPanel";
            this.Size = new System.Drawing.Size(415, 400);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Builds a demo: reads an ontology file, builds a concept model from its biological
        /// aspect, loads gene association instances using the given column indices, and hosts the
        /// panel in a form.
        /// </summary>
        public static void aMain(string[] args) {
            OBOReader reader = new OBOReader();
            reader.FileName = "c:\\GEOSOFT\\gene_ontology.obo.txt";
            reader.Init();
            Concept cr0 = reader.MetaInformation[(int)DataAspect.BIOLOGICAL].RootConcept;

            GOInstanceReader gor = new GOInstanceReader();
            gor.conceptModel = new ConceptModel(reader.MetaInformation[(int)DataAspect.BIOLOGICAL]);
            gor.FileName = "c:\\GEOSOFT\\gene_association.goa_human";
            gor.DatabaseIdColumn = 0;
            gor.DatabaseNameColumn = 1;
            gor.GoIdColumn = 4;
            gor.NoColumns = 15;
            gor.init();

            GraphSelectionModel gsm = new GraphSelectionModel();

            InstanceSimilarityPanel ispa = new InstanceSimilarityPanel();
            Console.WriteLine("woof");

            Form f  = new Form();
            Panel p = new Panel();
            p.Size = new Size(300, 300);
            p.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;

            ispa.Size = p.Size;
            ispa.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
            p.Controls.Add(ispa);
            f.Controls.Add(p);
            f.Size = new Size(520, 520);

            // The concept model must be set before CurrentConcept, since the setter and init()
            // read from it.
            ispa.setConceptModel(gor.conceptModel);
            ispa.setSelectionModel(gsm);
            ispa.CurrentConcept = gor.conceptModel.Concept.AllConcepts[2];
            // Forces the layout in OnResize to run once before the form is shown.
            ispa.ParentOnResize(null, new EventArgs());
            Application.Run(f);

        }
	}
}
