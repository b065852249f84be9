using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using com.obnetia.dialogs;
using com.obnetia.import;
using com.obnetia.ontology.connection;
using com.obnetia.ontology.model;
using com.obnetia.ontology.widgets;
using Xunit;

namespace com.obnetia.Tests
{
	/// <summary>
	/// Plays the user's part in modal dialogs: each step waits for a visible form it matches, and
	/// acts on it once, after the timer tick that found it, so that a dialog it opens runs its own loop.
	/// </summary>
	class Driver : IDisposable
	{
		/// <summary>
		/// A Windows Forms timer raises Tick on the thread that created it, and only while that
		/// thread pumps messages (inside a modal dialog's loop, Application.Run or DoEvents), so
		/// every step acts on the UI thread.
		/// </summary>
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		/// <summary>
		/// Each entry pairs a test for a form with the action to take on it; only the head of the
		/// queue is ever tried, so steps run strictly in the order they were added.
		/// </summary>
		readonly Queue<KeyValuePair<Func<Form, bool>, Action<Form>>> steps = new Queue<KeyValuePair<Func<Form, bool>, Action<Form>>>();
		/// <summary>
		/// True from the tick that matched a form until the posted action starts, so ticks in that
		/// gap cannot match the next step against the same form a second time.
		/// </summary>
		bool pending;

		public Driver()
		{
			timer.Interval = 50;
			// Ticks do nothing while an action is posted or after the last step has been taken.
			timer.Tick += delegate {
				if (pending || steps.Count == 0)
					return;
				// The open forms are copied into an array first, so forms opening or closing do
				// not change the collection while it is being walked.
				foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				{
					// Hidden forms are skipped, which is how a test can keep its own hidden window
					// from matching a step meant for another one.
					if (form.Visible && steps.Peek().Key(form))
					{
						Action<Form> act = steps.Dequeue().Value;
						pending = true;
						// BeginInvoke runs the action only after this tick handler has returned;
						// pending is cleared before the action, so if the action shows a modal
						// dialog the timer keeps ticking inside that dialog's loop and the next
						// step can answer it.
						form.BeginInvoke((MethodInvoker)delegate { pending = false; act(form); });
						return;
					}
				}
			};
			timer.Start();
		}

		/// <summary>
		/// The type test uses "is", so a form of a subclass of T matches too; calls chain, and each
		/// call adds one step.
		/// </summary>
		public Driver On<T>(Action<T> act) where T : Form
		{
			steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T, f => act((T)f)));
			return this;
		}

		public Driver OnMessageBox()
		{
			// Matches any form whose type name contains "MessageBox" and closes it without
			// pressing any of its buttons.
			steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f.GetType().Name.Contains("MessageBox"), f => f.Close()));
			return this;
		}

		/// <summary>
		/// Number of steps not yet taken; tests assert zero to show that every expected dialog
		/// actually appeared.
		/// </summary>
		public int Left { get { return steps.Count; } }

		/// <summary>
		/// Stops the timer; any steps still queued are dropped.
		/// </summary>
		public void Dispose() { timer.Dispose(); }
	}

	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets a freshly opened window and
	/// Dispose tears it down afterwards.
	/// </summary>
	public class WindowTests : IDisposable
	{
		readonly OntologyBrowserForm window = new OntologyBrowserForm();

		public WindowTests()
		{
			window.Show();
			window.openOntology(Data.Obo);
			ComboBox namespaces = Find<ComboBox>(window, "namespaceBox");
			// Starts every test on the biological_process namespace; First throws if the loaded
			// file has no such namespace.
			namespaces.SelectedItem = namespaces.Items.Cast<ConceptMetaInformation>().First(m => m.Concept.name == "biological_process");
			// Handles window messages that opening and selecting left queued before any test body
			// runs.
			Application.DoEvents();
		}

		public void Dispose()
		{
			// The setting is static and process-wide, so it is turned off again here after a test
			// such as the search test turned it on.
			Control.CheckForIllegalCrossThreadCalls = false;
			window.Dispose();
		}

		static T Find<T>(Control root, string name) where T : Control
		{
			// Searches all nested controls by Name; Single throws if there is no match or more
			// than one.
			return (T)root.Controls.Find(name, true).Single();
		}

		static object Field(object target, string name)
		{
			// Walks up the base types because GetField does not return private fields declared in
			// a base class; if no type in the chain declares the field, MissingFieldException is
			// thrown.
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (f != null)
					return f.GetValue(target);
			}
			throw new MissingFieldException(name);
		}

		static void Mouse(Control control, string handler, int x, int y, int clicks)
		{
			// Calls Control's protected handler such as OnMouseUp through reflection;
			// MethodInfo.Invoke dispatches virtually, so a control's own override runs just as for
			// a real mouse event, with the wheel delta set to 0.
			typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(control, new object[] {new MouseEventArgs(MouseButtons.Left, clicks, x, y, 0)});
		}

		static Button Button(Control root, string text)
		{
			// Matches by the button's caption and returns the first match in depth-first order;
			// throws if none matches.
			return Descendants(root).OfType<Button>().First(b => b.Text == text);
		}

		static IEnumerable<Control> Descendants(Control root)
		{
			// Yields lazily in pre-order: each control comes before its own children.
			foreach (Control c in root.Controls)
			{
				yield return c;
				foreach (Control d in Descendants(c))
					yield return d;
			}
		}

		Concept Concept(string name)
		{
			// Looks the name up starting from the model's root concept.
			return com.obnetia.ontology.model.Concept.findConcept(window.conceptModel.Concept, name);
		}

		TreeNode SelectedTreeNode()
		{
			// Takes the first child control of the tree viewer as its TreeView.
			return ((TreeView)window.treeViewer.Controls[0]).SelectedNode;
		}

		void Show(int tab, Control view)
		{
			// Selects the tab by index; Refresh then paints the view at once, and DoEvents handles
			// what the tab switch queued, before a test reads the view's fields.
			Find<TabControl>(window, "tabControl1").SelectedIndex = tab;
			view.Refresh();
			Application.DoEvents();
		}

		void Import()
		{
			// Scripts the three wizard pages in order: two Next presses, then the column roles and
			// Finish.
			using (Driver driver = new Driver()
				.On<ImportForm>(f => Button(f, "Next >>").PerformClick())
				.On<SeperatorForm>(f => Button(f, "Next >>").PerformClick())
				.On<HeaderForm>(f => {
					string[] roles = {"Protein Accession", "Database Name", "GO ID", "Evidence Code", "Description", "Score"};
					// Boxes are taken in Descendants order and the i-th box gets the i-th role, so
					// the form may hold no more than six combo boxes.
					ComboBox[] boxes = Descendants(f).OfType<ComboBox>().ToArray();
					for (int i = 0; i < boxes.Length; i++)
						boxes[i].SelectedItem = roles[i];
					Button(f, "Finish").PerformClick();
				}))
			{
				// The wizard dialogs this call shows are answered by the driver's timer while the
				// call is still in progress.
				window.importAnnotations(Data.Annotations);
				Assert.Equal(0, driver.Left);
			}
		}

		[Fact]
		public void StartOpensItsFileWithTheVersionInTheTitleAndFitsTheDetails()
		{
			// Hiding the fixture's window keeps it from matching the step, because the driver only
			// looks at visible forms; so only the window that Main opens is matched.
			window.Hide();
			string title = null;
			List<string> outside = new List<string>();
			using (Driver driver = new Driver().On<OntologyBrowserForm>(f => {
				// Lets pending layout finish before the detail boxes' bounds are measured.
				Application.DoEvents();
				OntologyBrowserForm started = (OntologyBrowserForm)f;
				title = started.Text;
				foreach (Control box in started.detailsPanel.Controls)
					if (!started.detailsPanel.Parent.ClientRectangle.Contains(box.Bounds))
						outside.Add(box.Name);
				// Closing the started window here is the step's last action; the assertions below
				// run only after Main has returned.
				started.Close();
			}))
				OntologyBrowserForm.Main(new[] {Data.Obo});
			Assert.Contains(Version.getClientVersion(), title);
			Assert.EndsWith(Data.Obo, title);
			Assert.Empty(outside);
		}

		[Fact]
		public void OpeningListsTheNamespacesAndShowsTheChosenOne()
		{
			ComboBox namespaces = Find<ComboBox>(window, "namespaceBox");
			// Item order is not fixed, so the texts are sorted before comparing; each text carries
			// the namespace's term count, e.g. biological_process with 6 terms.
			Assert.Equal(new[] {"biological_process(6 terms)", "cellular_component(3 terms)"},
				namespaces.Items.Cast<object>().Select(o => o.ToString()).OrderBy(s => s));
			// Opening the file leaves a cache file next to it, named by adding ".cache" to its
			// path.
			Assert.True(File.Exists(Data.Obo + ".cache"));
			namespaces.SelectedItem = namespaces.Items.Cast<ConceptMetaInformation>().First(m => m.Concept.name == "cellular_component");
			Assert.Equal("cellular_component", window.CurrentConcept.name);
			Assert.Equal("cellular_component(2)", ((TreeView)window.treeViewer.Controls[0]).Nodes[0].Text);
		}

		[Fact]
		public void SelectingAConceptMovesTheTreeAndTheDetails()
		{
			// Selection goes through the shared selection model, and DoEvents lets the tree and
			// details views handle the change.
			window.selectionModel.setSelection(Concept("sugar metabolism"));
			Application.DoEvents();
			Assert.Equal("sugar metabolism(1)", SelectedTreeNode().Text);
			Assert.Equal("\"The chemical reactions of sugars.\" [GOC:go_curators]", Find<Label>(window, "descriptionLabel").Text);
			Assert.Equal(new[] {"metabolism"}, Find<ListView>(window, "parentList").Items.Cast<ListViewItem>().Select(i => i.Text));
			Assert.Equal(new[] {"glycolysis"}, Find<ListView>(window, "childList").Items.Cast<ListViewItem>().Select(i => i.Text));
		}

		[Fact]
		public void ClickingAChildInDetailsSelectsIt()
		{
			ListView children = Find<ListView>(window, "childList");
			// The fixture starts on biological_process, so metabolism is among its children;
			// selecting the item and then raising mouse-up is what moves the window to it.
			children.Items.Cast<ListViewItem>().First(i => i.Text == "metabolism").Selected = true;
			Mouse(children, "OnMouseUp", 5, 5, 1);
			Assert.Equal("metabolism", window.CurrentConcept.name);
			Assert.Equal("metabolism(3)", SelectedTreeNode().Text);
		}

		[Fact]
		public void UncheckingARelationGreysItDropsItFromTheMapAndRescores()
		{
			window.selectionModel.setSelection(Concept("metabolism"));
			Show(1, window.goMap);
			// Each child item's Tag holds the Relation it shows.
			ListViewItem sugar = Find<ListView>(window, "childList").Items.Cast<ListViewItem>().First(i => i.Text == "sugar metabolism");
			Relation rel = (Relation)sugar.Tag;
			// Unchecking the item turns the relation off: it is no longer navigable, its tree node
			// goes light grey, metabolism's score drops from 3 to 1, and the map stops showing
			// sugar metabolism.
			sugar.Checked = false;
			window.goMap.Refresh();
			Assert.False(rel.IsNavigable);
			Assert.Equal(System.Drawing.Color.LightGray, window.treeViewer.getTreeNode(rel, ((TreeView)window.treeViewer.Controls[0]).Nodes[0]).ForeColor);
			Assert.Equal(1, window.scoreModel.getScore(Concept("metabolism")));
			Assert.DoesNotContain(Concept("sugar metabolism"), (Concept[])Field(window.goMap, "visibleConcepts"));
			// deleteRelation is called while the relation is unchecked; re-checking the item
			// afterwards still restores navigation, the score of 3 and the map entry.
			window.goMap.deleteRelation(rel);

			sugar.Checked = true;
			window.goMap.Refresh();
			Assert.True(rel.IsNavigable);
			Assert.Equal(3, window.scoreModel.getScore(Concept("metabolism")));
			Assert.Contains(Concept("sugar metabolism"), (Concept[])Field(window.goMap, "visibleConcepts"));
		}

		[Fact]
		public void ClickingANodeOnTheMapSelectsItEverywhere()
		{
			Show(1, window.goMap);
			// visibleConcepts and conceptPoints are parallel arrays: point i holds the x and y of
			// concept i, so clicking there hits that concept.
			Concept[] visible = (Concept[])Field(window.goMap, "visibleConcepts");
			int[][] points = (int[][])Field(window.goMap, "conceptPoints");
			int target = Array.FindIndex(visible, c => c.name == "cell growth");
			Mouse(window.goMap, "OnMouseUp", points[target][0], points[target][1], 1);
			// One click updates the map's own current concept, the window's current concept and
			// the tree's selected node.
			Assert.Equal("cell growth", ((Concept)Field(window.goMap, "currentConcept")).name);
			Assert.Equal("cell growth", window.CurrentConcept.name);
			Assert.Equal("cell growth(1)", SelectedTreeNode().Text);
		}

		[Fact]
		public void DoubleClickingASubsetZoomsIntoItAndSelectsIt()
		{
			Show(2, window.subSetViewer);
			// rectangleList and conceptList are parallel, so the index of a concept in one gives
			// its rectangle in the other; the click lands 2 pixels inside the rectangle's top left
			// corner.
			System.Collections.ArrayList rectangles = (System.Collections.ArrayList)Field(window.subSetViewer, "rectangleList");
			System.Collections.ArrayList concepts = (System.Collections.ArrayList)Field(window.subSetViewer, "conceptList");
			System.Drawing.Rectangle r = (System.Drawing.Rectangle)rectangles[concepts.IndexOf(Concept("cell growth"))];
			Mouse(window.subSetViewer, "OnMouseUp", r.X + 2, r.Y + 2, 1);
			// Menu 3 is the score menu; switching to its second entry and repainting clears the
			// viewer's selection.
			window.Menu.MenuItems[3].MenuItems[1].PerformClick();
			window.subSetViewer.Refresh();
			Assert.Null(Field(window.subSetViewer, "selectedItems"));
			window.Menu.MenuItems[3].MenuItems[0].PerformClick();
			window.subSetViewer.Refresh();
			// Both lists are read again after switching back and repainting, because the old list
			// objects may no longer match the new layout.
			rectangles = (System.Collections.ArrayList)Field(window.subSetViewer, "rectangleList");
			concepts = (System.Collections.ArrayList)Field(window.subSetViewer, "conceptList");
			r = (System.Drawing.Rectangle)rectangles[concepts.IndexOf(Concept("cell growth"))];
			Mouse(window.subSetViewer, "OnMouseUp", r.X + 2, r.Y + 2, 1);
			// A mouse-up followed by a mouse-down with a click count of 2 acts as a double click,
			// which selects the subset and zooms into it, so cell growth becomes the first entry
			// of conceptList.
			Mouse(window.subSetViewer, "OnMouseDown", r.X + 2, r.Y + 2, 2);
			Assert.Equal("cell growth", window.subSetViewer.currentConcept.name);
			Assert.Equal("cell growth", window.CurrentConcept.name);
			window.subSetViewer.Refresh();
			Assert.Same(Concept("cell growth"), ((System.Collections.ArrayList)Field(window.subSetViewer, "conceptList"))[0]);
		}

		[Fact]
		public void ScoreMenuSwitchesTreeLabelsBetweenRelationsAndInstances()
		{
			Import();
			TreeNode root = ((TreeView)window.treeViewer.Controls[0]).Nodes[0];
			MenuItem score = window.Menu.MenuItems[3];
			// With the second score entry the root reads 0 and sugar metabolism scores 2; the
			// first entry puts the root back at 5.
			score.MenuItems[1].PerformClick();
			Assert.Equal("biological_process(0)", root.Text);
			Assert.Equal(2, window.scoreModel.getScore(Concept("sugar metabolism")));
			score.MenuItems[0].PerformClick();
			Assert.Equal("biological_process(5)", root.Text);
		}

		[Fact]
		public void ImportedProductsShowInDetailsSimilarityAndMatrix()
		{
			window.selectionModel.setSelection(Concept("sugar metabolism"));
			// The selection is made before importing, so the details list fills as soon as the
			// products arrive; column 1 of each row holds the product id.
			Import();
			Assert.Equal(new[] {"P1", "P2"}, Find<ListView>(window, "instanceList").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));

			SimilarityMatrixPanel similarity = Descendants(window.similarityPanel).OfType<SimilarityMatrixPanel>().Single();
			// Names are sorted because the panel's order of related concepts is not asserted.
			Assert.Equal(new[] {"cell growth", "glycolysis"}, similarity.RelatedConcepts.Select(c => c.name).OrderBy(n => n));

			Assert.Equal(new[] {"glycolysis", "sugar metabolism"}, window.matrixViewer.geneNames);
			Assert.Equal(new[] {"cell growth", "glycolysis", "metabolism", "sugar metabolism"}, window.matrixViewer.ontNames);
		}

		[Fact]
		public void WizardRefusesToFinishWithoutAnIdColumn()
		{
			using (Driver driver = new Driver()
				.On<ImportForm>(f => Button(f, "Next >>").PerformClick())
				.On<SeperatorForm>(f => Button(f, "Next >>").PerformClick())
				.On<HeaderForm>(f => Button(f, "Finish").PerformClick())
				.OnMessageBox()
				.On<HeaderForm>(f => Button(f, "Cancel").PerformClick()))
			{
				window.importAnnotations(Data.Annotations);
				Assert.Equal(0, driver.Left);
			}
			// After cancelling, no product table exists and the main window is enabled again.
			Assert.Null(window.conceptModel.ProductInstanceTable);
			Assert.True(window.Enabled);
		}

		[Fact]
		public void WizardPreviewShowsEmptyFirstFieldsAndOffersToConvertAFileItCannotRead()
		{
			string file = Data.Temp("short.txt");
			// A header row and two data rows with three tab-separated fields each; the first data
			// row has an empty first field.
			File.WriteAllText(file, "ID\tDB\tGO ID\n\tUniProt\tGO:0000004\nP2\tUniProt\tGO:0000005\n");
			using (SeperatorForm form = new SeperatorForm())
			{
				// Setting FileName fills the preview: the header gives three columns and the empty
				// first field is kept as an empty cell.
				form.FileName = file;
				ListView preview = Find<ListView>(form, "listView1");
				Assert.Equal(3, preview.Columns.Count);
				Assert.Equal(new[] {"|UniProt|GO:0000004", "P2|UniProt|GO:0000005"}, preview.Items.Cast<ListViewItem>()
					.Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
				string empty = Data.Temp("empty.txt");
				File.WriteAllText(empty, "");
				// Setting an empty file raises a message box, which the driver closes.
				using (Driver driver = new Driver().OnMessageBox())
				{
					form.FileName = empty;
					Assert.Equal(0, driver.Left);
				}
			}
		}

		[Fact]
		public void SimilarityCellListsItsProductsAndDoubleClickSelectsTheTerm()
		{
			window.selectionModel.setSelection(Concept("sugar metabolism"));
			Import();
			Show(3, window.similarityPanel);
			SimilarityMatrixPanel similarity = Descendants(window.similarityPanel).OfType<SimilarityMatrixPanel>().Single();
			int column = Array.FindIndex(similarity.RelatedConcepts, c => c.name == "glycolysis");
			int[] xs = (int[])Field(similarity, "GridXScores");
			int[] ys = (int[])Field(similarity, "GridYScores");
			int row = Array.FindIndex(similarity.RelatedInstances, i => i.productInstance.database == "P2");
			// The grid starts at (30, 30); GridXScores holds column widths and GridYScores row
			// heights, so a cell's corner is 30 plus the sizes before it, plus 1 to land inside.
			// With widths {20, 15} and column 1, x = 30 + 20 + 1 = 51.
			int x = 30 + xs.Take(column).Sum() + 1, y = 30 + ys.Take(row).Sum() + 1;
			// A single click lists only the products in that cell; a double click selects the
			// cell's term.
			Mouse(similarity, "OnMouseUp", x, y, 1);
			ListView products = Descendants(window.similarityPanel).OfType<ListView>().Single();
			Assert.Equal(new[] {"P2"}, products.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
			Mouse(similarity, "OnMouseDown", x, y, 2);
			Assert.Equal("glycolysis", window.CurrentConcept.name);
			Assert.Equal("glycolysis(0)", SelectedTreeNode().Text);

			bool columnSelected = false;
			similarity.columnSelectionHandler += delegate { columnSelected = true; };
			// (31, 25) lies just above the grid's top edge within the first column, so it selects
			// that column and raises columnSelectionHandler.
			Mouse(similarity, "OnMouseUp", 31, 25, 1);
			Assert.True(columnSelected && similarity.selectedColumns[0]);
		}

		[Fact]
		public void MatrixFollowsTheSelectionAndSelectsByBox()
		{
			Import();
			window.selectionModel.setSelection(Concept("metabolism"));
			MatrixViewer matrix = window.matrixViewer;
			// With metabolism selected, the gene names are that term and the terms below it.
			Assert.Equal(new[] {"glycolysis", "metabolism", "sugar metabolism"}, matrix.geneNames);
			Show(4, matrix);
			// Dragging from (30, 30) to (40, 40) draws a box that covers every cell, so all three
			// rows and all four columns end up selected.
			Mouse(matrix, "OnMouseDown", 30, 30, 1);
			Mouse(matrix, "OnMouseMove", 40, 40, 1);
			Mouse(matrix, "OnMouseUp", 40, 40, 1);
			Assert.Equal(new[] {true, true, true}, matrix.selectedGeneNames);
			Assert.Equal(new[] {true, true, true, true}, matrix.selectedOntologyTerms);

			System.Drawing.Bitmap cells = (System.Drawing.Bitmap)Field(matrix, "offScreenBmp");
			// Cells are treated as single pixels from (30, 30): x = 30 + term index, y = 30 + gene
			// index.
			var grid = Enumerable.Range(0, matrix.ontNames.Length).SelectMany(i => Enumerable.Range(0, matrix.geneNames.Length).Select(j => new[] {30 + i, 30 + j}));
			// The first coloured cell and the first background-coloured cell; First throws if the
			// matrix has no cell of either kind.
			int[] full = grid.First(p => cells.GetPixel(p[0], p[1]).ToArgb() != matrix.backgroundColor.ToArgb());
			int[] empty = grid.First(p => cells.GetPixel(p[0], p[1]).ToArgb() == matrix.backgroundColor.ToArgb());
			Mouse(matrix, "OnMouseMove", full[0], full[1], 0);
			Mouse(matrix, "OnMouseMove", empty[0], empty[1], 0);
			// Clicking an empty cell clears the gene selection.
			Mouse(matrix, "OnMouseDown", empty[0], empty[1], 1);
			Mouse(matrix, "OnMouseUp", empty[0], empty[1], 1);
			Assert.DoesNotContain(true, matrix.selectedGeneNames);

			window.selectionModel.setSelection(Concept("sugar metabolism"));
			// init2 rebuilds the matrix from the current selection; its table maps each gene name
			// to an inner table, and sugar metabolism's has two entries.
			matrix.init2();
			Assert.Equal(2, ((System.Collections.Hashtable)((System.Collections.Hashtable)Field(matrix, "matrix"))["sugar metabolism"]).Count);
			window.selectionModel.setSelection(Concept("metabolism"));

			MenuItem type = matrix.ContextMenu.MenuItems[0];
			// The context menu's first entry changes the display type, after which the cell at
			// (30, 31) paints in the background colour.
			type.PerformClick();
			matrix.Refresh();
			Assert.Equal(matrix.backgroundColor.ToArgb(), ((System.Drawing.Bitmap)Field(matrix, "offScreenBmp")).GetPixel(30, 31).ToArgb());
		}

		[Fact]
		public void FindRanksNamesBeforeDefinitionsAndSelectsThePick()
		{
			window.Menu.MenuItems[1].MenuItems[0].PerformClick();
			SearchForConceptsDialog dialog = window.searchDialog;
			Import();
			Assert.True(dialog.Enabled);
			// Turns on the check that throws when a control is touched from a thread other than
			// the one that created it, so results must reach the dialog's controls on the UI
			// thread.
			Control.CheckForIllegalCrossThreadCalls = true;
			Func<string, bool, string[]> search = (text, definitions) => {
				Find<TextBox>(dialog, "textBox1").Text = text;
				Find<CheckBox>(dialog, "conceptDefinitionBox").Checked = definitions;
				Button button = Find<Button>(dialog, "searchButton");
				button.PerformClick();
				// Polls for up to 100 times 20 ms, pumping messages, until the search button is
				// enabled again, and then reads the results.
				for (int i = 0; i < 100 && !button.Enabled; i++) { Thread.Sleep(20); Application.DoEvents(); }
				return Find<ListView>(dialog, "resultListView").Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
			};
			// The search ignores case; with definitions included, glycolysis matches by its
			// definition and ranks after every match by name.
			Assert.Equal(new[] {"metabolism", "metabolism regulation", "sugar metabolism", "glycolysis"}, search("Metabolism", true));
			Assert.Equal(new[] {"metabolism", "metabolism regulation", "sugar metabolism"}, search("metabolism", false));
			Assert.Empty(search("", true));
			search("sugar", true);
			// Selecting a result in the list moves the window's current concept to it.
			Find<ListView>(dialog, "resultListView").Items[0].Selected = true;
			Assert.Equal("sugar metabolism", window.CurrentConcept.name);
		}

		[Fact]
		public void BookmarksAreOrganisedAndSelectTheirConcepts()
		{
			MenuItem bookmarks = window.Menu.MenuItems[2];
			foreach (string name in new[] {"metabolism", "glycolysis", "cell growth"})
			{
				window.selectionModel.setSelection(Concept(name));
				// Adds a bookmark for the current concept, giving metabolism, glycolysis and cell
				// growth in that order.
				bookmarks.MenuItems[0].PerformClick();
			}
			Action<OrganiseBookMarkDialog, int, string> press = (d, row, button) => {
				ListView list = Find<ListView>(d, "itemListView");
				list.Items[row].Selected = true;
				Find<Button>(d, button).PerformClick();
			};
			using (Driver driver = new Driver()
				.On<OrganiseBookMarkDialog>(d => {
					press(d, 0, "upButton");
					press(d, 2, "downButton");
					// Up on the first row and down on the last leave the order as it was; top then
					// gives cell growth, metabolism, glycolysis, bottom gives cell growth,
					// glycolysis, metabolism, and delete leaves cell growth and metabolism.
					press(d, 2, "topButton");
					press(d, 1, "bottomButton");
					press(d, 1, "deleteButton");
					// Rename shows a modal TextBoxDialog while this step is still running; the
					// next step answers it, and the third matches the organiser again once that
					// dialog closes.
					press(d, 0, "renameButton");
				})
				.On<TextBoxDialog>(d => { Find<TextBox>(d, "textBox1").Text = "growth"; Button(d, "OK").PerformClick(); })
				.On<OrganiseBookMarkDialog>(d => Find<Button>(d, "okbutton").PerformClick()))
			{
				bookmarks.MenuItems[1].PerformClick();
				Assert.Equal(0, driver.Left);
			}
			// The first three menu entries are commands; the bookmarks follow in their organised
			// order.
			Assert.Equal(new[] {"growth", "metabolism"}, bookmarks.MenuItems.Cast<MenuItem>().Skip(3).Select(m => m.Text));
			// The renamed bookmark still selects cell growth, so renaming changes only its label.
			bookmarks.MenuItems[3].PerformClick();
			Assert.Equal("cell growth", window.CurrentConcept.name);
		}

		[Fact]
		public void ExportAnnotationsWritesTheSelectedTermAndThoseBelowIt()
		{
			Import();
			window.selectionModel.setSelection(Concept("sugar metabolism"));
			InstanceExporter exporter = new InstanceExporter();
			exporter.FileName = Data.Temp("products.txt");
			exporter.Concept = window.CurrentConcept;
			// initSave returns true once the file is written: a header line, then one line per
			// product and term, sorted here because the row order is not asserted.
			Assert.True(exporter.initSave());
			string[] lines = File.ReadAllLines(exporter.FileName);
			Assert.Equal("GOACCESSION\tID\tDB\tEVIDENCE\tDESCRIPTION\tSCORE", lines[0]);
			Assert.Equal(new[] {"GO:0000004\tP1\tUniProt\tIEA\tHexokinase\t0.9", "GO:0000004\tP2\tUniProt\tIEA\tEnolase\t0",
				"GO:0000005\tP2\tUniProt\tIDA\tEnolase\t1"}, lines.Skip(1).OrderBy(l => l));
			// The directory x under this path does not exist, so initSave returns false instead of
			// writing.
			exporter.FileName = Path.Combine(Data.Temp("missing"), "x", "products.txt");
			Assert.False(exporter.initSave());
		}
	}
}
