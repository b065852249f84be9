/*
 * The main window and the program's entry point. It opens an OBO file, lets the user choose one of
 * its namespaces, and gives that namespace one ConceptModel, one GraphSelectionModel and one
 * ScoreModel, shared by the tree on the left and the views in the tabs beside it. Its menus reach
 * the import wizard, the exporters, the search dialog, the bookmarks and the two kinds of score.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using com.obnetia.dialogs;
using com.obnetia.import;
using com.obnetia.ontology.connection;
using com.obnetia.ontology.model;
using com.obnetia.ontology.widgets;
using com.obnetia.util;

namespace com.obnetia
{
	/// <summary>
	/// Holds one namespace at a time: opening a file or choosing another namespace replaces the
	/// three models, the six views and the bookmarks together.
	/// </summary>
	public class OntologyBrowserForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem fileMenu;
		private System.Windows.Forms.MenuItem openMenuItem;
		private System.Windows.Forms.MenuItem importMenuItem;
		private System.Windows.Forms.MenuItem exportOntologyMenuItem;
		private System.Windows.Forms.MenuItem exportAnnotationsMenuItem;
		private System.Windows.Forms.MenuItem separatorMenuItem;
		private System.Windows.Forms.MenuItem exitMenuItem;
		private System.Windows.Forms.MenuItem editMenu;
		private System.Windows.Forms.MenuItem findMenuItem;
		private System.Windows.Forms.MenuItem bookmarksMenu;
		private System.Windows.Forms.MenuItem addBookmarkMenuItem;
		private System.Windows.Forms.MenuItem organiseBookmarksMenuItem;
		private System.Windows.Forms.MenuItem scoreMenu;
		/// <summary>
		/// The two score commands are radio items. Their click handlers and showNamespace each
		/// leave exactly one of them checked, starting with By Relations.
		/// </summary>
		private System.Windows.Forms.MenuItem byRelationsMenuItem;
		private System.Windows.Forms.MenuItem byInstancesMenuItem;
		private System.Windows.Forms.ComboBox namespaceBox;
		private System.Windows.Forms.Panel treePanel;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage detailsPage;
		private System.Windows.Forms.TabPage mapPage;
		private System.Windows.Forms.TabPage subsetPage;
		private System.Windows.Forms.TabPage similarityPage;
		private System.Windows.Forms.TabPage matrixPage;
		/// <summary>
		/// Dispose releases this container only when it has been set.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The three models below are created afresh by showNamespace for each namespace and stay
		/// null until the first one is shown. The import, export and score handlers check for null
		/// before using them.
		/// </summary>
		public ConceptModel conceptModel;
		public GraphSelectionModel selectionModel;
		public ScoreModel scoreModel;
		/// <summary>
		/// The six views are also replaced by showNamespace, and host disposes the ones they
		/// replace.
		/// </summary>
		public GoTreeViewer treeViewer;
		public GraphListViewPanel detailsPanel;
		public GoMap goMap;
		public SubSetViewer subSetViewer;
		public InstanceSimilarityPanel similarityPanel;
		public MatrixViewer matrixViewer;
		/// <summary>
		/// Created by Find on first use and reused until it is disposed; showNamespace points an
		/// open one at the new models.
		/// </summary>
		public SearchForConceptsDialog searchDialog;
		/// Each bookmark is an object[] of the name shown and the concept it selects.
		public ArrayList Bookmarks = new ArrayList();
		/// <summary>
		/// Set only after a file yields at least one namespace; showNamespace puts it in the title.
		/// </summary>
		protected string fileName;

		/// The concept selected last, which the details view shows; the root until one is selected.
		public Concept CurrentConcept
		{
			// Read from the details view that showNamespace creates, so it follows whatever
			// concept that view holds.
			get { return detailsPanel.CurrentConcept; }
		}

		public OntologyBrowserForm()
		{
			InitializeComponent();
			// The title shows the version alone until showNamespace appends the file name.
			this.Text = "Ontology Browser " + Version.getClientVersion();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout. The tab control is added first, so WinForms docking lays it out last
		/// and it fills the space left by the namespace box, the 280-pixel tree panel and the
		/// splitter.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.fileMenu = new System.Windows.Forms.MenuItem();
			this.openMenuItem = new System.Windows.Forms.MenuItem();
			this.importMenuItem = new System.Windows.Forms.MenuItem();
			this.exportOntologyMenuItem = new System.Windows.Forms.MenuItem();
			this.exportAnnotationsMenuItem = new System.Windows.Forms.MenuItem();
			this.separatorMenuItem = new System.Windows.Forms.MenuItem();
			this.exitMenuItem = new System.Windows.Forms.MenuItem();
			this.editMenu = new System.Windows.Forms.MenuItem();
			this.findMenuItem = new System.Windows.Forms.MenuItem();
			this.bookmarksMenu = new System.Windows.Forms.MenuItem();
			this.addBookmarkMenuItem = new System.Windows.Forms.MenuItem();
			this.organiseBookmarksMenuItem = new System.Windows.Forms.MenuItem();
			this.scoreMenu = new System.Windows.Forms.MenuItem();
			this.byRelationsMenuItem = new System.Windows.Forms.MenuItem();
			this.byInstancesMenuItem = new System.Windows.Forms.MenuItem();
			this.namespaceBox = new System.Windows.Forms.ComboBox();
			this.treePanel = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.detailsPage = new System.Windows.Forms.TabPage();
			this.mapPage = new System.Windows.Forms.TabPage();
			this.subsetPage = new System.Windows.Forms.TabPage();
			this.similarityPage = new System.Windows.Forms.TabPage();
			this.matrixPage = new System.Windows.Forms.TabPage();
			this.tabControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.fileMenu, this.editMenu, this.bookmarksMenu, this.scoreMenu});
			this.fileMenu.Text = "&File";
			this.fileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.openMenuItem, this.importMenuItem, this.exportOntologyMenuItem,
				this.exportAnnotationsMenuItem, this.separatorMenuItem, this.exitMenuItem});
			this.openMenuItem.Text = "&Open Ontology...";
			this.openMenuItem.Click += new System.EventHandler(this.openMenuItem_Click);
			this.importMenuItem.Text = "&Import Annotations...";
			this.importMenuItem.Click += new System.EventHandler(this.importMenuItem_Click);
			this.exportOntologyMenuItem.Text = "Export &Ontology...";
			this.exportOntologyMenuItem.Click += new System.EventHandler(this.exportOntologyMenuItem_Click);
			this.exportAnnotationsMenuItem.Text = "Export &Annotations...";
			this.exportAnnotationsMenuItem.Click += new System.EventHandler(this.exportAnnotationsMenuItem_Click);
			this.separatorMenuItem.Text = "-";
			this.exitMenuItem.Text = "E&xit";
			this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
			this.editMenu.Text = "&Edit";
			this.editMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.findMenuItem});
			this.findMenuItem.Text = "&Find...";
			this.findMenuItem.Click += new System.EventHandler(this.findMenuItem_Click);
			this.bookmarksMenu.Text = "&Bookmarks";
			this.bookmarksMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.addBookmarkMenuItem, this.organiseBookmarksMenuItem});
			this.addBookmarkMenuItem.Text = "&Add Bookmark";
			this.addBookmarkMenuItem.Click += new System.EventHandler(this.addBookmarkMenuItem_Click);
			this.organiseBookmarksMenuItem.Text = "&Organise Bookmarks...";
			this.organiseBookmarksMenuItem.Click += new System.EventHandler(this.organiseBookmarksMenuItem_Click);
			this.scoreMenu.Text = "&Score";
			this.scoreMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.byRelationsMenuItem, this.byInstancesMenuItem});
			this.byRelationsMenuItem.Text = "By &Relations";
			this.byRelationsMenuItem.RadioCheck = true;
			this.byRelationsMenuItem.Checked = true;
			this.byRelationsMenuItem.Click += new System.EventHandler(this.byRelationsMenuItem_Click);
			this.byInstancesMenuItem.Text = "By &Instances";
			this.byInstancesMenuItem.RadioCheck = true;
			this.byInstancesMenuItem.Click += new System.EventHandler(this.byInstancesMenuItem_Click);
			// 
			// namespaceBox
			// 
			this.namespaceBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.namespaceBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.namespaceBox.Name = "namespaceBox";
			this.namespaceBox.SelectedIndexChanged += new System.EventHandler(this.namespaceBox_SelectedIndexChanged);
			// 
			// treePanel
			// 
			this.treePanel.AutoScroll = true;
			this.treePanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.treePanel.Name = "treePanel";
			this.treePanel.Size = new System.Drawing.Size(280, 600);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(280, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(4, 600);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.detailsPage, this.mapPage, this.subsetPage, this.similarityPage, this.matrixPage});
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Name = "tabControl1";
			this.detailsPage.Text = "Details";
			this.mapPage.Text = "Map";
			this.subsetPage.Text = "Subsets";
			this.similarityPage.Text = "Similarity";
			this.matrixPage.Text = "Matrix";
			// 
			// OntologyBrowserForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(900, 640);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.tabControl1, this.splitter1, this.treePanel, this.namespaceBox});
			this.Menu = this.mainMenu1;
			this.Name = "OntologyBrowserForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.tabControl1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			// Only a disposing call releases the container; base then disposes the form's
			// controls.
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		/// <summary>
		/// Reads the file, through its cache beside it, and lists its namespaces; the first one is
		/// shown until the user chooses another.
		/// </summary>
		public void openOntology(string name)
		{
			// The second path names a cache file beside the ontology. OboReaderTests shows the
			// cache being read in place of the file while it is newer, and the file being read
			// again once it is newer than the cache.
			ConceptMetaInformation[] metaInformation = OBOReader.loadFromFile(name, name + ".cache");
			// On a null or empty result only the message is shown; the previous file, namespaces
			// and views stay as they were.
			if (metaInformation == null || metaInformation.Length == 0)
			{
				MessageBox.Show("Unable to read an ontology from " + name, "Open Ontology");
				return;
			}
			fileName = name;
			namespaceBox.Items.Clear();
			// The items are the ConceptMetaInformation objects themselves, shown by their
			// ToString, for example "biological_process(6 terms)".
			namespaceBox.Items.AddRange(metaInformation);
			// Setting the index raises SelectedIndexChanged, which shows the first namespace
			// through showNamespace.
			namespaceBox.SelectedIndex = 0;
		}

		private void namespaceBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ConceptMetaInformation meta = (ConceptMetaInformation)namespaceBox.SelectedItem;
			// SelectedItem is null while nothing is selected, and an entry without a root concept
			// is not shown.
			if (meta != null && meta.Concept != null)
				showNamespace(meta);
		}

		/// <summary>
		/// Gives the namespace new models and new views, each hosted in a panel as its aMain
		/// hosts it.
		/// </summary>
		public void showNamespace(ConceptMetaInformation meta)
		{
			conceptModel = new ConceptModel(meta);
			selectionModel = new GraphSelectionModel();
			scoreModel = new ScoreModel(conceptModel);
			// The bookmarks hold concepts of the namespace being left, so the list and its menu
			// are emptied.
			Bookmarks = new ArrayList();
			updateBookmarkMenu();
			// A new ScoreModel scores by relations with no mode chosen, as ScoreModelTests shows,
			// so the menu is set back to match it.
			byRelationsMenuItem.Checked = true;
			byInstancesMenuItem.Checked = false;

			// New views are built each time; host disposes whatever each page held before,
			// including the previous namespace's views.
			treeViewer = new GoTreeViewer();
			detailsPanel = new GraphListViewPanel();
			goMap = new GoMap();
			subSetViewer = new SubSetViewer();
			similarityPanel = new InstanceSimilarityPanel();
			matrixViewer = new MatrixViewer();
			host(treeViewer, treePanel);
			host(detailsPanel, detailsPage);
			host(goMap, mapPage);
			host(subSetViewer, subsetPage);
			host(similarityPanel, similarityPage);
			host(matrixViewer, matrixPage);
			// The matrix gets one type and an empty matrix, so it has something to draw before any
			// import. It gets its model only in importAnnotations.
			matrixViewer.addTypes(new string[] {"Shared products"});
			matrixViewer.setData(new Hashtable(), new Hashtable());

			// The matrix is not among these five views. It gets its model in importAnnotations and
			// learns of selections through selectionChanged.
			IOntologyBrowser[] browsers = new IOntologyBrowser[] {
				treeViewer, detailsPanel, goMap, subSetViewer, similarityPanel};
			foreach (IOntologyBrowser browser in browsers)
			{
				browser.setScoreModel(scoreModel);
				browser.setConceptModel(conceptModel);
				browser.setSelectionModel(selectionModel);
			}
			// The form listens to the new selection model so that it can pass each selection on to
			// the matrix.
			selectionModel.SelectionHandler += new GraphSelectionEventHandler(selectionChanged);
			// Without scored types every relation score is zero. In the sample, the root scores 0
			// and then 5 once the namespace's types are set.
			scoreModel.ScoredRelationTypes = meta.RelationTypes;
			this.Text = "Ontology Browser " + Version.getClientVersion() + " - " + fileName;
			// A search dialog that is still open refers to the old models, so it is pointed at the
			// new ones and reset.
			if (searchDialog != null && !searchDialog.IsDisposed)
			{
				searchDialog.conceptModel = conceptModel;
				searchDialog.selectionModel = selectionModel;
				searchDialog.Reset();
			}
		}

		protected void host(Control view, Control page)
		{
			// Disposing a control removes it from its parent, so this loop empties the page and
			// then ends.
			while (page.Controls.Count > 0)
				page.Controls[0].Dispose();
			Panel panel = new Panel();
			panel.Dock = DockStyle.Fill;
			panel.AutoScroll = true;
			page.Controls.Add(panel);
			// The view starts at the panel's size and, because it is anchored on all four sides,
			// grows and shrinks with the panel.
			view.Size = panel.Size;
			view.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			panel.Controls.Add(view);
		}

		/// <summary>
		/// The matrix, which takes a model only once it holds products, is handed the selected
		/// concept as MatrixViewer.aMain hands it one.
		/// </summary>
		protected void selectionChanged(GraphSelectionModel sender, GraphSelectionEventArgs args)
		{
			// ProductInstanceTable is null before any import and may be empty after one. In either
			// case a selection leaves the matrix alone.
			if (conceptModel.ProductInstanceTable != null && conceptModel.ProductInstanceTable.Count > 0)
				matrixViewer.changeConsumer(conceptModel,
					new GraphChangedEventArgs(CurrentConcept, GraphChangedEventArgs.REASON.MODIFIED));
		}

		private void openMenuItem_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "OBO files (*.obo)|*.obo|All files (*.*)|*.*";
			if (dialog.ShowDialog(this) == DialogResult.OK)
				openOntology(dialog.FileName);
		}

		private void importMenuItem_Click(object sender, EventArgs e)
		{
			// Products are read into the open ConceptModel, so one must exist.
			if (conceptModel == null)
			{
				MessageBox.Show("Open an ontology first", "Import Annotations");
				return;
			}
			OpenFileDialog dialog = new OpenFileDialog();
			if (dialog.ShowDialog(this) == DialogResult.OK)
				importAnnotations(dialog.FileName);
		}

		/// <summary>
		/// Runs the import wizard on the file and, when its last page ends with OK, reads the
		/// products into the open model with the columns it chose.
		/// </summary>
		public void importAnnotations(string name)
		{
			ImportForm importForm = new ImportForm();
			importForm.FileName = name;
			importForm.ShowDialog(this);
			// Mono leaves the owner and the dialogs it owns disabled after the wizard's pages, each a dialog opened by the one before.
			this.Enabled = true;
			foreach (Form owned in OwnedForms)
				owned.Enabled = true;
			// LastForm is null when the wizard closes before its last page, and any result but OK
			// there cancels the import.
			if (importForm.LastForm == null || importForm.LastForm.DialogResult != DialogResult.OK)
				return;
			// The last page is a HeaderForm. Its fields give the zero-based column of each value
			// and the number of fields a row must have; AnnotationTests shows that rows of another
			// width are skipped.
			HeaderForm headerForm = (HeaderForm)importForm.LastForm;
			GOInstanceReader reader = new GOInstanceReader();
			reader.conceptModel = conceptModel;
			reader.FileName = name;
			reader.DatabaseIdColumn = headerForm.idCol;
			reader.DatabaseNameColumn = headerForm.dbCol;
			reader.DescriptionColumn = headerForm.descriptionCol;
			reader.EvidenceColumn = headerForm.evidenceCol;
			reader.GoIdColumn = headerForm.goCol;
			reader.ScoreColumn = headerForm.scoreCol;
			reader.NoColumns = headerForm.columnCount;
			// init reads the whole file into conceptModel. When it returns false, its ErrorMessage
			// (such as "No GO term column" or "No such file") is shown and nothing else here runs.
			if (!reader.init())
			{
				MessageBox.Show(reader.ErrorMessage, "Import Annotations");
				return;
			}
			// Only now does the matrix get the model. The scores are rebuilt for the new products,
			// and every consumer is told that the current concept was modified.
			matrixViewer.setConceptModel(conceptModel);
			scoreModel.init();
			conceptModel.notifyConsumers(new GraphChangedEventArgs(CurrentConcept, GraphChangedEventArgs.REASON.MODIFIED));
		}

		private void exportOntologyMenuItem_Click(object sender, EventArgs e)
		{
			if (conceptModel == null)
				return;
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = "OBO files (*.obo)|*.obo|All files (*.*)|*.*";
			if (dialog.ShowDialog(this) != DialogResult.OK)
				return;
			OBOExporter exporter = new OBOExporter();
			exporter.FileName = dialog.FileName;
			// The whole namespace is written from its root, not from the current concept. The
			// round-trip test checks that it reads back with the same terms and relations.
			exporter.Concept = conceptModel.Concept;
			if (!exporter.initSave())
				MessageBox.Show("Unable to save the ontology to " + dialog.FileName, "Export Ontology");
		}

		private void exportAnnotationsMenuItem_Click(object sender, EventArgs e)
		{
			if (conceptModel == null)
				return;
			SaveFileDialog dialog = new SaveFileDialog();
			if (dialog.ShowDialog(this) != DialogResult.OK)
				return;
			InstanceExporter exporter = new InstanceExporter();
			exporter.FileName = dialog.FileName;
			// Unlike the ontology export, this one starts from the concept currently selected.
			exporter.Concept = CurrentConcept;
			if (!exporter.initSave())
				MessageBox.Show("Unable to save the annotations to " + dialog.FileName, "Export Annotations");
		}

		private void exitMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void findMenuItem_Click(object sender, EventArgs e)
		{
			if (searchDialog == null || searchDialog.IsDisposed)
			{
				searchDialog = new SearchForConceptsDialog();
				// Owning the dialog keeps it above the form, and importAnnotations re-enables
				// owned forms after the wizard.
				searchDialog.Owner = this;
			}
			searchDialog.conceptModel = conceptModel;
			searchDialog.selectionModel = selectionModel;
			searchDialog.Reset();
			// The dialog is placed flush with the form's right edge and top each time Find is
			// chosen.
			searchDialog.Location = new Point(this.Right - searchDialog.Width, this.Top);
			searchDialog.Show();
		}

		private void addBookmarkMenuItem_Click(object sender, EventArgs e)
		{
			if (CurrentConcept == null)
				return;
			// Each bookmark pairs the concept's name with the concept, and the same concept can be
			// added more than once.
			Bookmarks.Add(new object[] {CurrentConcept.name, CurrentConcept});
			updateBookmarkMenu();
		}

		private void organiseBookmarksMenuItem_Click(object sender, EventArgs e)
		{
			OrganiseBookMarkDialog dialog = new OrganiseBookMarkDialog();
			dialog.ItemList = Bookmarks;
			// The list is replaced only on OK, but the menu is rebuilt in either case.
			if (dialog.ShowDialog(this) == DialogResult.OK)
				Bookmarks = dialog.ItemList;
			updateBookmarkMenu();
		}

		/// <summary>
		/// Lists the bookmarks below the menu's two commands, in their order.
		/// </summary>
		protected void updateBookmarkMenu()
		{
			// Keeps Add Bookmark and Organise Bookmarks at indexes 0 and 1 and removes the rest.
			// With three bookmarks the menu becomes those two commands, a separator and three
			// names.
			while (bookmarksMenu.MenuItems.Count > 2)
				bookmarksMenu.MenuItems.RemoveAt(2);
			if (Bookmarks.Count > 0)
				bookmarksMenu.MenuItems.Add("-");
			foreach (object[] bookmark in Bookmarks)
			{
				// The Tag carries the concept that bookmark_Click selects.
				MenuItem item = bookmarksMenu.MenuItems.Add(bookmark[0].ToString(), new EventHandler(bookmark_Click));
				item.Tag = bookmark[1];
			}
		}

		private void bookmark_Click(object sender, EventArgs e)
		{
			// Selecting through the shared selection model moves every view and, through
			// selectionChanged, the matrix.
			selectionModel.setSelection((Concept)((MenuItem)sender).Tag);
		}

		private void byRelationsMenuItem_Click(object sender, EventArgs e)
		{
			// Before a namespace is open the click is ignored, and the check marks stay as they
			// are.
			if (scoreModel == null)
				return;
			byRelationsMenuItem.Checked = true;
			byInstancesMenuItem.Checked = false;
			scoreModel.scoreByRelations();
		}

		private void byInstancesMenuItem_Click(object sender, EventArgs e)
		{
			if (scoreModel == null)
				return;
			byRelationsMenuItem.Checked = false;
			byInstancesMenuItem.Checked = true;
			scoreModel.scoreByInstances();
		}

		/// <summary>
		/// Windows Forms and its dialogs, such as OpenFileDialog, need a single-threaded apartment.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			// Runs before the form is built. LibraryCallTests shows its resolver,
			// LoadComponentAssembly, returning the embedded com.obnetia.ontology library for that
			// name.
			ReadEmbedded.Init();
			OntologyBrowserForm form = new OntologyBrowserForm();
			// Opened once the window has its size, as File > Open does, so that the views fit their pages.
			if (args.Length > 0)
				form.Shown += delegate { form.openOntology(args[0]); };
			Application.Run(form);
		}
	}
}
