/*
 * Shows one focus concept as a details panel: its definition and name, its child and parent
 * relations in two checkable lists, and its classified instances with extra Term columns naming
 * the other concepts each product instance is also classified under. The panel follows a
 * GraphSelectionModel through selectionConsumer and a ConceptModel through changeConsumer, and
 * both paths end in init, which clears and refills every list from currentConcept. User actions go
 * the other way: clicking a name in the relation lists or a Term cell calls setSelection on the
 * selection model, and toggling a check box asks the concept model to enable or disable that
 * relation.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using com.obnetia.ontology.model;

namespace com.obnetia.ontology.widgets
{
	public class GraphListViewPanel : System.Windows.Forms.UserControl, IOntologyBrowser, IScoreBrowser, IConceptBrowser
	{
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.GroupBox instanceGroupBox;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		protected ConceptModel conceptModel;
		protected ScoreModel scoreModel;
		protected GraphSelectionModel selectionModel;
		protected Concept currentConcept;
		protected Relation currentRelation;
		/// <summary>
		/// Row background colours, alternated row by row and applied to each sub-item too because
		/// UseItemStyleForSubItems is turned off.
		/// </summary>
		protected System.Drawing.Color evenColor = Color.AliceBlue;
		protected System.Drawing.Color oddColor = Color.LightGray ;
		/// <summary>
		/// Underlined 8 point font in the control's font family, created in the constructor to mark
		/// clickable names and disposed in Dispose.
		/// </summary>
		protected System.Drawing.Font UNDERLINEDFONT;
		/// <summary>
		/// Term columns that init appended to instanceList, kept so the next init removes exactly
		/// those and leaves the five designer columns.
		/// </summary>
		protected System.Collections.ArrayList extraColumns = new System.Collections.ArrayList();

		#region implemented interface IScoreBrowser

	

			public void setScoreModel(ScoreModel sm) 
		
			{
				this.scoreModel = sm;
			}

			public void scoreConsumer(ScoreModel sm, ScoreModelEventArgs args)
			{

			}
#endregion

			#region implemented interface IOntologyBrowser
			/// <summary>
			/// If selection have been made by a selectionModel this class can
			/// register as a consumer and act on changes.
			/// </summary>
			public void setSelectionModel(GraphSelectionModel sm) {
				// Detaches from the previous model first; sm itself must not be null because
				// addConsumer is called on it.
				if(this.selectionModel != null) {
					this.selectionModel.removeConsumer( this );
				}
				this.selectionModel = sm;
				selectionModel.addConsumer( this );
			}

			/// <summary>
			/// Register this class as a consumer of changes to the ConceptModel. Changes
			/// will happen if the model is edited or if it is a 'sub-tree model' and the users
			/// discloses more of the ontology.
			/// </summary>
			public void changeConsumer( ConceptModel sender, GraphChangedEventArgs args) {
				// A full change rebuilds at once; a concept change rebuilds only when it is the
				// concept on show; a relation change only resyncs the check boxes of rows whose
				// Tag is that same Relation object, in both lists.
				if(args.ALL == true) {
					this.init();
					return;
				}

				if(args.ConceptChanged == true) {
					if(this.currentConcept == args.Concept) {
						this.init();
					}
				}
				else if(args.RelationChanged == true) {
					foreach(ListViewItem lvi in this.childList.Items) {
						if(lvi.Tag == args.Relation) {
							updateRelation( lvi, args.Relation );
						}
					}
					foreach(ListViewItem lvi in this.parentList.Items) {
						if(lvi.Tag == args.Relation) {
							updateRelation( lvi, args.Relation );
						}
					}
				}
			}

			/// <summary>
			/// React to changes in the selected Relation/Concept. This class will act according
			/// to whether it is in Relation to Concept browsing mode or Concept focused browsing mode.
			/// Implements
			/// com.obnetia.ontology.model.GraphSelectionModel.
			/// </summary>
			public void selectionConsumer( GraphSelectionModel sender, GraphSelectionEventArgs args ) {
				// Skips the rebuild when the pair is unchanged. A null Concept in args falls back,
				// through the CurrentConcept setter, to the concept model's own Concept.
				if(this.currentRelation == args.Relation && this.currentConcept == args.Concept)
					return;

				this.currentRelation = args.Relation;
				this.CurrentConcept = args.Concept;
			}

			/// <summary>
			/// Set the conceptModel that this class uses as a data-model.
			/// </summary>
			public void setConceptModel( ConceptModel cm ) {
				if(this.conceptModel != null) {
					this.conceptModel.removeConsumer( this );
				}
				this.conceptModel = cm;
				this.conceptModel.addConsumer( this );
				this.CurrentConcept = cm.Concept;
			}

			/// <summary>
			/// The method to set the current focus concept in this view.
			/// </summary>
			public Concept CurrentConcept {
				get	{
					return this.currentConcept;
				}
				set {
					// Null with no concept model is ignored; null with a model shows the model's
					// Concept. Any accepted value triggers a full init, even when it is the
					// concept already shown.
					if(value == null && this.conceptModel == null)
						return;

					if(value == null) {
						this.currentConcept = this.conceptModel.Concept;
					}
					else {
						this.currentConcept = value;
					}

					init();
				}
			}

			protected void updateRelation( ListViewItem lvi, Relation rel ) {
				// Checked is written only on a real difference; writing it raises ItemCheck, and
				// itemChecked then finds a state that already matches the model.
				if(lvi.Checked != rel.IsNavigable)
					lvi.Checked = rel.IsNavigable;
			}
			
			protected void addRelationToList( Relation rel, Concept con, ListView listView, bool even ) {
				ListViewItem lvi = listView.Items.Add( con.name );
				lvi.Tag = rel;
				lvi.ForeColor = Color.Blue;
				if(even == true) {
					lvi.BackColor = this.evenColor;
				} else {
					lvi.BackColor = this.oddColor;
				}

				lvi.Checked = rel.IsNavigable;
				lvi.Font = this.UNDERLINEDFONT;
				// Lets the per-cell colours below take effect; otherwise the Type cell would take
				// the item's blue underlined style.
				lvi.UseItemStyleForSubItems = false;

				ListViewItem.ListViewSubItem header = lvi.SubItems.Add( rel.ToString() );
				if(even == true) {
					header.BackColor = this.evenColor;
				} else {
					header.BackColor = this.oddColor;
				}
			}

			#endregion

			/// <summary>
			/// ItemCheck fires before the box changes, so CurrentValue is the old state: a box
			/// going from checked to unchecked disables the relation, any other change enables it.
			/// The IsNavigable tests make the handler do nothing when the change only mirrors the
			/// model, as when addRelationToList or updateRelation set Checked.
			/// </summary>
			public void itemChecked( object sender, ItemCheckEventArgs args ) {
				Relation rel = (Relation)((ListView)sender).Items[args.Index].Tag;
				if(rel != null) {
					if(args.CurrentValue == CheckState.Checked) {
						if(rel.IsNavigable == true) {
							this.conceptModel.disableRelation( rel );
						}
					} else {
						if(rel.IsNavigable == false) {
							this.conceptModel.enableRelation( rel );
						}
					}
				}
			}

			/// <summary>
			/// Maps an x position to a column index by adding column widths left to right; with
			/// widths 80, 60 and 150, x = 100 passes 80, falls under 140 and gives 1. Past the last
			/// column it returns -1.
			/// </summary>
			protected int getColumn(int xpos, ListView lv) {
				int pos = 0;
				int header = 0;
				foreach(ColumnHeader ch in lv.Columns) {
					pos += ch.Width;
					if(xpos < pos)
						return header;
					header++;
				}
				return -1;
			}

			public void init() {
				if(this.currentConcept == null)
					return;

                // sets the current description in the description box
				if(this.currentConcept.definition != null &&
				   this.currentConcept.definition.Length > 0) {
					this.descriptionLabel.Text = this.currentConcept.definition;
				} else {
					this.descriptionLabel.Text = "No Description";
				}

                // sets the title of all the items
                this.DetailsBox.Text = this.currentConcept.name + " (" +this.currentConcept.acc+")" ;

                // empties all the lists in preparation for refilling
				this.childList.Items.Clear();
				this.parentList.Items.Clear();
				this.instanceList.Items.Clear();

                // sets up some booleans for alternating colours
				bool even = true;
				// Both flags start true so the first row of each list gets evenColor.
				bool even1 = true;

				// Drops the previous Term columns; they are rebuilt below to fit the new concept's
				// instances.
				foreach(ColumnHeader c in this.extraColumns) {
					this.instanceList.Columns.Remove(c);
				}
				this.extraColumns = new ArrayList();
	 
                // looks through all the relations of a current concept
				for(int i=0; i < this.currentConcept.relations.Length; ++i) {
                    // if the relation navigates to a child 
					if(this.currentConcept.relations[i].fromConcept.Equals(this.currentConcept)) {
						addRelationToList(this.currentConcept.relations[i],
							this.currentConcept.relations[i].toConcept, this.childList, even); 
						even = !even;
                     // navigate to the parent   
					} else {
						addRelationToList(this.currentConcept.relations[i],
							this.currentConcept.relations[i].fromConcept, this.parentList, even1);
						even1 = !even1;
					}
				}
                 
                // Set up the instances
				if(this.currentConcept.instances != null &&
				   this.currentConcept.instances.Length > 0) {
					this.instanceGroupBox.Enabled = true;
					// Flipped before each row, so the first instance row also gets evenColor.
					bool col = false;
					for(int j=0; j < this.currentConcept.instances.Length; ++j) {
						col = !col;
						ClassifiedInstance ci = this.currentConcept.instances[j];
						ProductInstance pi = ci.productInstance;
						ListViewItem lvi = this.instanceList.Items.Add( pi.name );
						if(col == true) {
							lvi.BackColor = this.evenColor;
						} else {
							lvi.BackColor = this.oddColor;
						}   
						lvi.Checked = true;
						lvi.UseItemStyleForSubItems = false;
						lvi.Tag = ci;
						ListViewItem.ListViewSubItem lvsi = lvi.SubItems.Add( pi.database );
						if(col == true) {
							lvsi.BackColor = this.evenColor;
						} else {
							lvsi.BackColor = this.oddColor;
						}
						lvsi = lvi.SubItems.Add( pi.description );
						if(col == true) {
							lvsi.BackColor = this.evenColor;
						} else {
							lvsi.BackColor = this.oddColor;
						}	
						lvsi = lvi.SubItems.Add( ci.evidence );
						if(col == true) {
							lvsi.BackColor = this.evenColor;
						} else {
							lvsi.BackColor = this.oddColor;
						}	
						// A score of zero is shown as an empty cell.
						if(ci.score != 0) {
							lvsi = lvi.SubItems.Add( ci.score.ToString() );
						} else {
							lvsi = lvi.SubItems.Add( "" );
						}
						if(col == true) {
							lvsi.BackColor = this.evenColor;
						} else {
							lvsi.BackColor = this.oddColor;
						}

						// One Term cell is added per other classification of the same product
						// instance, in array order and skipping ci itself. h counts those cells,
						// and a column is added only when h reaches the number already made, so
						// the column count ends at the largest count over all rows; a product
						// classified under three concepts gets two Term cells.
						if(pi.classifiedInstances != null &&
						   pi.classifiedInstances.Length > 1) {
							int h=0;
							for(int k=0; k < pi.classifiedInstances.Length; ++k) {
								ClassifiedInstance classifiedInstance = pi.classifiedInstances[k];
								if(classifiedInstance != ci) {
								if(this.extraColumns.Count <= h) {
									ColumnHeader newColumnHeader = new ColumnHeader();
										newColumnHeader.Text = "Term";
											newColumnHeader.Width = 60;
									this.instanceList.Columns.Add(newColumnHeader);
									this.extraColumns.Add(newColumnHeader);
								}

									lvsi = lvi.SubItems.Add( classifiedInstance.concept.name );
									lvsi.ForeColor = Color.Blue;
									if(col == true) {
										lvsi.BackColor = evenColor;
									} else {
										lvsi.BackColor = oddColor;
									}
									lvsi.Font = UNDERLINEDFONT;
								++h;
								}
							}
						}
					}
				}
			}

		

		private System.Windows.Forms.GroupBox DetailsBox;
		private System.Windows.Forms.Label descriptionLabel;
		private System.Windows.Forms.ListView parentList;
		private System.Windows.Forms.ListView childList;
		private System.Windows.Forms.ListView instanceList;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.ColumnHeader columnHeader9;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GraphListViewPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			UNDERLINEDFONT = new System.Drawing.Font( this.Font.FontFamily,8F , System.Drawing.FontStyle.Underline);

			this.childList.MouseUp += 
				new MouseEventHandler( childClicked );

			this.parentList.MouseUp += 
				new MouseEventHandler( parentClicked );

			this.instanceList.MouseUp += 
				new MouseEventHandler( instanceClicked );
		}

		/// <summary>
		/// Navigates only when the mouse is released over the first, name column with a row
		/// selected: the row's relation and its toConcept become the selection. parentClicked does
		/// the same with fromConcept.
		/// </summary>
		protected void childClicked( object sender, MouseEventArgs args ) {
			if(sender is ListView ) {
				ListView lv = (ListView)sender;
				if(args.X < lv.Columns[0].Width && lv.SelectedItems.Count != 0) {
					ListViewItem lvi = lv.SelectedItems[0];
					Relation rel = (Relation)lvi.Tag;
					this.selectionModel.setSelection( rel, rel.toConcept ); 
				}
			}
		}

		protected void parentClicked( object sender, MouseEventArgs args ) {
			if(sender is ListView ) {
				ListView lv = (ListView)sender;
				if(args.X < lv.Columns[0].Width && lv.SelectedItems.Count != 0) {
					ListViewItem lvi = lv.SelectedItems[0];
					Relation rel = (Relation)lvi.Tag;
					this.selectionModel.setSelection( rel, rel.fromConcept ); 
				}
			}
		}

		protected void instanceClicked( object sender, MouseEventArgs args ) {
			if(this.instanceList.SelectedItems.Count == 0)
				return;

			// Columns 0 to 4 are Name, Database, Description, Evidence and Score, so only column 5
			// onward is a Term cell, and a -1 result also returns here. Subtracting 5 gives an
			// index among the other classifications.
			int column = getColumn( args.X, this.instanceList );
			if(column < 5)
				return;
			column -= 5;
			ListViewItem lvi = this.instanceList.SelectedItems[0];
			ClassifiedInstance ci = (ClassifiedInstance)lvi.Tag;
			int para = 0;
			ProductInstance inst = ci.productInstance;
			if(inst.classifiedInstances == null ||
			   inst.classifiedInstances.Length < 2)
				return;

			Concept cp = null;
			// Walks the classifications in the order init used, skipping ci, so para lines up with
			// the Term columns: for A, ci, B a click in column 6 gives index 1, A counts as 0 and
			// B's concept is chosen.
			for(int k=0; k < inst.classifiedInstances.Length; ++k) {
				ClassifiedInstance classifiedInstance = inst.classifiedInstances[k];
				if(classifiedInstance != ci) {
					if(para == column) {
						cp = classifiedInstance.concept;
						break;
					}
				++para;
				}
			}
			if(cp != null)
				this.selectionModel.setSelection( cp );
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
				UNDERLINEDFONT.Dispose();
				// Unregisters from both models so they stop holding and calling this disposed
				// control.
				if(this.selectionModel != null) this.selectionModel.removeConsumer( this );
				if(this.conceptModel != null) this.conceptModel.removeConsumer( this );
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
			this.DetailsBox = new System.Windows.Forms.GroupBox();
			this.descriptionLabel = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.parentList = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.childList = new System.Windows.Forms.ListView();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.instanceGroupBox = new System.Windows.Forms.GroupBox();
			this.instanceList = new System.Windows.Forms.ListView();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
			this.DetailsBox.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.instanceGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// DetailsBox
			// 
			this.DetailsBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.DetailsBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.descriptionLabel});
			this.DetailsBox.Location = new System.Drawing.Point(5, 5);
			this.DetailsBox.Name = "DetailsBox";
			this.DetailsBox.Size = new System.Drawing.Size(500, 100);
			this.DetailsBox.TabIndex = 1;
			this.DetailsBox.TabStop = false;
			this.DetailsBox.Text = "Details";
			// 
			// descriptionLabel
			// 
			this.descriptionLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.descriptionLabel.Location = new System.Drawing.Point(5, 15);
			this.descriptionLabel.Name = "descriptionLabel";
			this.descriptionLabel.Size = new System.Drawing.Size(490, 75);
			this.descriptionLabel.TabIndex = 2;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.parentList});
			this.groupBox2.Location = new System.Drawing.Point(5, 115);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(250, 150);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Parent Relationships";
			// 
			// parentList
			// 
			this.parentList.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.parentList.BackColor = System.Drawing.SystemColors.Control;
			this.parentList.CheckBoxes = true;
			this.parentList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.columnHeader1,
																						 this.columnHeader2});
			this.parentList.FullRowSelect = true;
			this.parentList.GridLines = true;
			this.parentList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.parentList.Location = new System.Drawing.Point(5, 15);
			this.parentList.MultiSelect = false;
			this.parentList.Name = "parentList";
			this.parentList.Size = new System.Drawing.Size(240, 130);
			this.parentList.TabIndex = 0;
			this.parentList.View = System.Windows.Forms.View.Details;
			this.parentList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.itemChecked);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 164;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Type";
			this.columnHeader2.Width = 51;
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.groupBox3.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.childList});
			this.groupBox3.Location = new System.Drawing.Point(255, 115);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(250, 150);
			this.groupBox3.TabIndex = 3;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Child Relationships";
			// 
			// childList
			// 
			this.childList.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.childList.BackColor = System.Drawing.SystemColors.Control;
			this.childList.CheckBoxes = true;
			this.childList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader5,
																						this.columnHeader6});
			this.childList.GridLines = true;
			this.childList.Location = new System.Drawing.Point(5, 15);
			this.childList.Name = "childList";
			this.childList.Size = new System.Drawing.Size(240, 130);
			this.childList.TabIndex = 0;
			this.childList.View = System.Windows.Forms.View.Details;
			this.childList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.itemChecked);
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Name";
			this.columnHeader5.Width = 154;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Type";
			// 
			// instanceGroupBox
			// 
			this.instanceGroupBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.instanceGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.instanceList});
			this.instanceGroupBox.Enabled = false;
			this.instanceGroupBox.Location = new System.Drawing.Point(5, 275);
			this.instanceGroupBox.Name = "instanceGroupBox";
			this.instanceGroupBox.Size = new System.Drawing.Size(500, 100);
			this.instanceGroupBox.TabIndex = 4;
			this.instanceGroupBox.TabStop = false;
			this.instanceGroupBox.Text = "Instances";
			// 
			// instanceList
			// 
			this.instanceList.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.instanceList.BackColor = System.Drawing.SystemColors.Control;
			this.instanceList.CheckBoxes = true;
			this.instanceList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.columnHeader3,
																							this.columnHeader9,
																							this.columnHeader7,
																							this.columnHeader8,
																							this.columnHeader4});
			this.instanceList.FullRowSelect = true;
			this.instanceList.GridLines = true;
			this.instanceList.Location = new System.Drawing.Point(5, 15);
			this.instanceList.Name = "instanceList";
			this.instanceList.Size = new System.Drawing.Size(490, 75);
			this.instanceList.TabIndex = 0;
			this.instanceList.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Name";
			this.columnHeader3.Width = 80;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Score";
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "Description";
			this.columnHeader7.Width = 150;
			// 
			// columnHeader8
			// 
			this.columnHeader8.Text = "Evidence";
			// 
			// columnHeader9
			// 
			this.columnHeader9.Text = "Database";
			// 
			// GraphListViewPanel
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.instanceGroupBox,
																		  this.groupBox3,
																		  this.groupBox2,
																		  this.DetailsBox});
			this.Name = "GraphListViewPanel";
			this.Size = new System.Drawing.Size(512, 384);
			this.DetailsBox.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.instanceGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion



		/// <summary>
		/// Standalone test entry that loads an ontology with OBOReader, builds a ConceptModel and
		/// GraphSelectionModel from its second MetaInformation entry, and hosts the panel in an
		/// auto-scrolling Panel inside a form. STAThread gives the thread the single-threaded
		/// apartment Windows Forms expects.
		/// </summary>
		[STAThread]
			public static void aMain(string[] args) {
				System.Windows.Forms.Form f = new System.Windows.Forms.Form();
				com.obnetia.ontology.connection.OBOReader r = new com.obnetia.ontology.connection.OBOReader();
				r.FileName = @"c:\GEOSOFT\goslim_generic.obo.txt";
				r.Init();
				Concept c = r.MetaInformation[1].Concept;
				
				Random ran = new Random();
				ConceptModel cmod = new ConceptModel( r.MetaInformation[1] );
				GraphSelectionModel sm = new GraphSelectionModel();
				
				Panel p = new Panel();
				p.Size = new System.Drawing.Size(200,200); 
				p.Anchor = AnchorStyles.Top|AnchorStyles.Left|
					AnchorStyles.Right|AnchorStyles.Bottom;
				
				GraphListViewPanel ot = new GraphListViewPanel();
				sm.addConsumer( ot );
				cmod.addConsumer( ot );
				ot.setConceptModel( cmod );
				ot.setSelectionModel( sm );
				ot.Size = p.Size;
				ot.Anchor = AnchorStyles.Top|AnchorStyles.Left|
					AnchorStyles.Right|AnchorStyles.Bottom;
				
				p.Controls.Add( ot );
				f.Controls.Add( p );
				f.Size = new Size( 500, 500 );
				p.AutoScroll = true;
				p.Invalidate();
				System.Windows.Forms.Application.Run(f);
			}
	}
}
