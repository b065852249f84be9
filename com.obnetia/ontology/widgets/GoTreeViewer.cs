/*
 * A WinForms control that shows an ontology concept and its outgoing relations as a tree, labels
 * nodes with scores, and keeps the tree's selection in step with a shared graph selection model.
 * setConceptModel builds the whole tree at once; each non-root node's Tag holds the Relation
 * leading to it, and the root's Tag stays null. A score change relabels the visible or expanded
 * nodes straight away and leaves the rest to nodeExpanding, with renamedNodes recording what is
 * already done. User selections go out through selectionModel.setSelection and the nodeSelection
 * event, and outside selections come in through selectionConsumer and setRelation. Most members
 * read conceptModel and treeView1.Nodes[0], so setConceptModel must run first.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using com.obnetia.ontology.connection;
using com.obnetia.ontology.model;

namespace com.obnetia.ontology.widgets
{
	/// <summary>
	/// Summary description for GoTreeViewer.
	/// </summary>
	public class GoTreeViewer : UserControl, IOntologyBrowser, IScoreBrowser, IConceptBrowser
	{
		/// <summary>
		/// The last relation and concept applied to the tree; repeats of the same pair are ignored
		/// so selections do not bounce between this control and the selection model.
		/// </summary>
		protected Relation currentRelation = null;
		protected Concept currentConcept = null;
		protected ConceptModel conceptModel = null;
		protected ScoreModel scoreModel = null;
		protected GraphSelectionModel selectionModel= null;
		protected string currentNodeName = null;
		private EventHandler nodeSelectionHandler = null;
		private System.Windows.Forms.TreeView treeView1;
		private System.ComponentModel.Container components = null;

		// geneName to Concepts mapping
		protected Hashtable conceptGeneTable = new Hashtable();
		protected Font hasItemsFont = new Font(FontFamily.GenericSansSerif, 8 ,FontStyle.Bold);
		protected Font hasNoItemsFont = new Font(FontFamily.GenericSansSerif, 8 ,FontStyle.Regular);
		/// <summary>
		/// Used as a set of nodes relabeled since the last score change; the values are always
		/// null.
		/// </summary>
		protected Hashtable renamedNodes = new Hashtable();
		/// <summary>
		/// Stays false after a rebuild because createNodes already writes current scores, and
		/// becomes true once a score change leaves collapsed nodes with stale labels.
		/// </summary>
		protected bool replotData = false;

		public bool UseColor = true;
		protected Hashtable treeTable = null;

		public GoTreeViewer()
		{
			InitializeComponent();
		}

		public event System.EventHandler nodeSelection 
		{
			// Handlers are added and removed under a lock on the control.
			add {lock(this){ nodeSelectionHandler += value; }}
			remove{ lock(this){nodeSelectionHandler -= value; }}
		}


		/// <summary>
		/// The root is relabeled from conceptModel.Concept, so the tree must already be built;
		/// clearing renamedNodes makes every node eligible again, and BeginUpdate/EndUpdate hold
		/// back repainting during the walk.
		/// </summary>
		public void scoreConsumer(ScoreModel sm, ScoreModelEventArgs args)
		{

			// set the root node name
			treeView1.Nodes[0].Text = conceptModel.Concept.name + "(" + 
				sm.getScore(conceptModel.Concept)+ ")";
			renamedNodes = new Hashtable();
			this.replotData = true;
			treeView1.BeginUpdate();
			renameImmediate(treeView1.Nodes[0]);
			treeView1.EndUpdate();
		}

		protected void renameImmediate(TreeNode parent)
		{
			if( parent == null )
				return;
			// A node that is neither visible nor expanded stops the walk, so its subtree is
			// relabeled later by nodeExpanding.
			if( ! parent.IsVisible && ! parent.IsExpanded ) return;
			// Marking the node, the root included, keeps nodeExpanding from relabeling it again.
			if( renamedNodes.ContainsKey(parent) ) return;
			renamedNodes.Add(parent , null);
			Relation rel = (Relation) parent.Tag;
			if( rel != null )
				parent.Text = rel.toConcept.name + "(" + 
					scoreModel.getScore(rel.toConcept)+ ")";
			foreach( TreeNode child in parent.Nodes )
			{
				renameImmediate(child);
			}
			return;

		}

		public Hashtable ConceptGeneTable
		{
			get {
				return conceptGeneTable;
			}
			set{
				conceptGeneTable = value;
			}
		}

		public string CurrentNode
		{
			get{ return currentNodeName; }
			set {
				currentNodeName = value;
				if( value == null )
					return;
				// Selecting a match raises AfterSelect, which runs nodeSelected.
				setNode(treeView1.Nodes, currentNodeName);
			}
		}

		/// <summary>
		/// Depth-first search by concept name, selecting the first match in pre-order; the root
		/// matches on the root concept's name because its Tag is null.
		/// </summary>
		protected bool setNode( TreeNodeCollection tn, string name)
		{
			for(int i=0; i< tn.Count; i++)
			{
				// Any exception for a node is caught, so that node and its subtree are skipped and
				// the search moves on to the next sibling.
				try
				{
					Concept cn = this.conceptModel.Concept;
					if( tn[i].Tag != null )
						cn = ((Relation)tn[i].Tag).toConcept;
					if( cn.name.Equals(name) )
					{
						tn[i].TreeView.SelectedNode = tn[i];
						return true;
					}
					if( setNode( tn[i].Nodes , name) )
						return true;
					
				}catch( Exception pnfe)
				{

				}
			}
			return false;
		}


		public void setScoreModel(ScoreModel sm)
		{
			if( scoreModel != null )
				scoreModel.removeConsumer(this);
			scoreModel = sm;
			scoreModel.addConsumer(this);
		}
		public void Up()
		{
			// Selecting the parent raises AfterSelect, so selection listeners see the move.
			if( canUp() )
				this.treeView1.SelectedNode= this.treeView1.SelectedNode.Parent;
			return;
		}
		public bool canUp()
		{
			if( this.treeView1.SelectedNode == null ) return false;
			if( this.treeView1.SelectedNode.Parent == null ) return false;
			return true;
		}
		public void setSelectionModel(GraphSelectionModel gm)
		{
			if( selectionModel != null )
				selectionModel.removeConsumer(this);
			this.selectionModel = gm;
			gm.addConsumer(this);
		}
		/// <summary>
		/// Passing null only unregisters and leaves the old nodes shown; otherwise the new tree is
		/// built fully before the old nodes are cleared.
		/// </summary>
		public void setConceptModel(ConceptModel cm)
		{
			if( conceptModel != null )
				conceptModel.removeConsumer(this);
			conceptModel = cm;
			if(conceptModel == null ) return;
			cm.addConsumer(this);
			TreeNode rootNode = new TreeNode(conceptModel.Concept.ToString());
			if( scoreModel != null )
				rootNode.Text = rootNode.Text + "(" +
					scoreModel.getScore(conceptModel.Concept) + ")";
			rootNode.Tag = null;
			replotData = false;
			createNodes(conceptModel.Concept, rootNode);
			treeView1.Nodes.Clear();
			treeView1.Nodes.Add(rootNode);
		}
		public void nodeSelected( object tree, TreeViewEventArgs args)
		{
			// Tags are compared by reference. Reselecting the node that already holds
			// currentRelation does nothing, and so does the first root selection, since both are
			// null at start.
			if( this.currentRelation == treeView1.SelectedNode.Tag ) return;
			currentNodeName = conceptModel.Concept.name;
			if( treeView1.SelectedNode.Tag != null )
				currentNodeName = ((Relation)treeView1.SelectedNode.Tag).toConcept.name;
			currentRelation = (Relation)treeView1.SelectedNode.Tag;

			// selectionModel must be set before the user selects a node.
			selectionModel.setSelection(currentRelation);
			if( nodeSelectionHandler != null )
				nodeSelectionHandler(this, EventArgs.Empty);

		}

		public void selectionConsumer(GraphSelectionModel gsm, GraphSelectionEventArgs args)
		{
			if(this.currentRelation == args.Relation && this.currentConcept == args.Concept) return;
			setRelation(args.Relation, args.Concept );
		}

		/// <summary>
		/// Counts steps upward from start until it meets to, or returns -1 if to is not an
		/// ancestor; a grandchild of the root gives 2, the root itself 0.
		/// </summary>
		protected int getDepth(TreeNode start, TreeNode to)
		{
			bool foundOne = false;
			int count = 0;
			TreeNode parent = start;
			while( parent != null )
			{
				if( parent == to ) 
				{
					foundOne= true; break;
				}
				count ++;
				parent = parent.Parent;
			}
			if( foundOne ) return count;
			return -1;
		}
		/// <summary>
		/// A matching node is returned without searching below it; among matches found under
		/// different children, the one with the smallest depth from root wins, and ties keep the
		/// earliest child.
		/// </summary>
		protected TreeNode findNearestNode( TreeNode root, TreeNode node, Concept cc)
		{
			// if we're equal, we're done, return
			if( node.Tag != null && ((Relation)node.Tag).toConcept.Equals(cc) ) return node;
			// otherwise, iterate over children
			int lowestDepth = -1;
			TreeNode nearest = null;
			for(int i=0; i< node.Nodes.Count; i ++)
			{
				TreeNode cn = findNearestNode(root, node.Nodes[i], cc);
				// find the closest of all methods
				if( cn != null )
				{
					if( lowestDepth == -1 )
					{
						lowestDepth = getDepth(cn, root);
						nearest = cn;
					}
					else
					{
						int depth = getDepth(cn,root);
						if( depth!= -1 && depth < lowestDepth)
						{
							lowestDepth = depth;
							nearest = cn;
						}
					}
				}
			}
			return nearest;
		}

		public void changeConsumer(ConceptModel sender, GraphChangedEventArgs args)
		{
			// The root has no Relation tag, so a rename of the root concept is handled apart from
			// the walk over the children.
			if(args.ConceptChanged && args.Reason == GraphChangedEventArgs.NAME_CHANGED)
			{
				if( args.Concept == conceptModel.Concept )
				{
					treeView1.Nodes[0].Text = args.Concept.name;
					if( scoreModel != null )
						treeView1.Nodes[0].Text += "(" + scoreModel.getScore(args.Concept) + ")";
					return;
				}
				else
				{
					updateNodes(args.Concept, treeView1.Nodes[0] );
				}
			}else if( args.RelationChanged )
			{
				// Relation changes only recolor the first node tagged with that relation: black
				// when navigable, light gray otherwise.
				TreeNode tn = getTreeNode(args.Relation, treeView1.Nodes[0] );
				if( tn != null )
				{
					if( args.Relation.IsNavigable )
						tn.ForeColor = Color.Black;
					else
						tn.ForeColor = Color.LightGray;
				}
			}
		}
		/// <summary>
		/// Every descendant is visited, so each node showing the concept is renamed wherever it
		/// occurs in the tree.
		/// </summary>
		public void updateNodes(Concept con, TreeNode node)
		{
			foreach(TreeNode tn in node.Nodes)
			{
				// The cast fails for an untagged node, and the catch lets the walk continue into
				// its children.
				try
				{
					if( ((Relation)tn.Tag).toConcept.Equals(con) )
					{
						tn.Text = con.name;
						if( scoreModel != null )
							tn.Text += "(" + scoreModel.getScore(con) + ")";
					}
				}catch (Exception e)
				{
				}
				updateNodes(con, tn);
			}
			return;
		}

		/// <summary>
		/// With useParent the parent node is selected, which shows the relation's fromConcept; a
		/// match at the top selects itself.
		/// </summary>
		protected bool setSelected(TreeNode tn, Relation rel, bool useParent)
		{
			if( tn.Tag != null && tn.Tag.Equals(rel))
			{
				if( ! useParent )
					treeView1.SelectedNode = tn;
				else
				{
					if( tn.Parent != null )
						treeView1.SelectedNode = tn.Parent;
					else
						treeView1.SelectedNode = tn;
				}
				treeView1.Refresh();
				return true;
			}
			foreach( TreeNode tn2 in tn.Nodes )
			{
				if( this.setSelected(tn2, rel, useParent) )
					return true;
			}
			return false;
		}

		public Relation getRelation()
		{
			return currentRelation;
		}
		public void setRelation(Relation rel, Concept con)
		{
			if( this.conceptModel == null ) return;
			if( this.currentRelation == rel  && this.currentConcept == con)
				return;

			this.currentRelation = rel;
			// A null relation means the root concept, so the root is selected.
			if( this.currentRelation == null )
			{
				this.treeView1.SelectedNode = treeView1.Nodes[0];
				currentConcept = conceptModel.Concept;
				return;
			}
			this.currentConcept = con;
			if( this.currentConcept == null )
				this.currentConcept = rel.toConcept;
			TreeNode rootNode = treeView1.Nodes[0];
			// If the current concept is the relation's source, the parent node showing it is
			// selected; otherwise the node showing toConcept. For a relation A to B with con A,
			// the node for A is selected.
			if( this.currentRelation.fromConcept == currentConcept )
				setSelected(rootNode, this.currentRelation,true);
			else
				setSelected(rootNode, this.currentRelation, false);
		}

		public void setNodeColor(TreeNode parent, Color col)
		{
			parent.ForeColor = col;
			foreach(TreeNode tn in parent.Nodes)
				setNodeColor(tn,col);
		}
		/// <summary>
		/// Finds the first node in pre-order whose Tag is the same reference as rel, or null.
		/// </summary>
		public TreeNode getTreeNode(Relation rel, TreeNode parent)
		{
			if( parent.Tag == rel )
				return parent;
			TreeNode result;
			foreach( TreeNode child in parent.Nodes)
			{
				result = getTreeNode(rel, child);
				if( result != null )
					return result;
			}
			return null;
		}

		public override string ToString()
		{
			// Null until a node is selected or CurrentNode is set.
			return currentNodeName;
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				hasItemsFont.Dispose();
				hasNoItemsFont.Dispose();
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
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			this.treeView1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.treeView1.BackColor = System.Drawing.SystemColors.Window;
			this.treeView1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.treeView1.HideSelection = false;
			this.treeView1.HotTracking = true;
			this.treeView1.ImageIndex = -1;
			this.treeView1.Location = new System.Drawing.Point(8, 8);
			this.treeView1.Name = "treeView1";
			this.treeView1.SelectedImageIndex = -1;
			this.treeView1.Size = new System.Drawing.Size(304, 192);
			this.treeView1.TabIndex = 0;
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler( this.nodeSelected);
			this.treeView1.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler( this.nodeExpanding);
			// 
			// GoTreeViewer
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.treeView1});
			this.Name = "GoTreeViewer";
			this.Size = new System.Drawing.Size(320, 208);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Runs before a node expands and only after a score change; it relabels the node and its
		/// direct children not yet done, leaving grandchildren to their own expansion.
		/// </summary>
		public void nodeExpanding( object tree, TreeViewCancelEventArgs args)
		{
			if( ! replotData ) return;
			// if the Tag is null, this is the root, and we want to set the 
			// score scorefor this.

			if( ! renamedNodes.ContainsKey(args.Node ) )
			{
				Relation rel = (Relation)args.Node.Tag;
				if( rel != null )
				{
					args.Node.Text = rel.toConcept.name + "(" + 
						scoreModel.getScore(rel.toConcept)+ ")";
					renamedNodes.Add(args.Node, null);
				}
			}
			treeView1.BeginUpdate();
			// iterate over the child items, and do
			foreach( TreeNode node in args.Node.Nodes )
			{
				if( ! renamedNodes.ContainsKey(node ) )
				{
					Relation rel = (Relation)node.Tag;
					if( rel != null )
					{
						node.Text = rel.toConcept.name + "(" + 
							scoreModel.getScore(rel.toConcept)+ ")";
						renamedNodes.Add(node, null);
					}
				}
			}
			treeView1.EndUpdate();
		}

		/// <summary>
		/// Adds one child per relation that leaves cn and has a target, then recurses into the
		/// target, so a concept reached along several paths appears once per path.
		/// </summary>
		public void createNodes(Concept cn, TreeNode tn)
		{
			if( cn == null ) return;
			if( cn.relations == null ) return;
			
			// create a new node for each entry
			for(int i=0; i< cn.relations.Length;i++)
			{
				Relation rel = cn.relations[i];
				if( rel.toConcept != null && rel.fromConcept == cn )
				{
					string name = rel.toConcept.ToString();
					if( scoreModel != null )
						name = name + "(" + scoreModel.getScore(rel.toConcept) + ")";
					
					TreeNode tn1 = new TreeNode(name);
					tn1.Tag = rel;
					tn.Nodes.Add(tn1);
					createNodes(rel.toConcept, tn1);
				}
			}
		}


		protected static Color[] colorRamp = new Color[]
			{
				Color.FromArgb(255,255,0),
				Color.FromArgb(255,225,0),
				Color.FromArgb(255,200,0),
				Color.FromArgb(255,175,0),
				Color.FromArgb(255,150,0),
				Color.FromArgb(255,125,0),
				Color.FromArgb(255,100,0),
				Color.FromArgb(255,75,0),
				Color.FromArgb(255,50,0),
				Color.FromArgb(255,25,0),
				Color.FromArgb(255,0,0) };


		protected int rampMin = 0;
		protected int rampMax = 1;

		/// <summary>
		/// Builds a form with a panel, loads an OBO file, shows the second meta-information
		/// concept, and selects the node named "death".
		/// </summary>
		[STAThread]
		static void aMain() 
		{

			OBOReader reader = new OBOReader();
			reader.FileName = "c:\\GEOSOFT\\goslim_generic.obo.txt";
			reader.Init();

			Form f2 = new Form();
			Panel pnl = new Panel();
			pnl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			
			pnl.AutoScroll = true;
			f2.Controls.Add(pnl);
			GoTreeViewer myt = new GoTreeViewer();
			myt.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			pnl.Controls.Add(myt);
			myt.setConceptModel(new ConceptModel(reader.MetaInformation[1]));
			myt.CurrentNode = "death";
			Application.Run(f2);
		}

	}
}
