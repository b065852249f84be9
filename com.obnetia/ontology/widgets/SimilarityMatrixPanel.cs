/*
 * Draws an interactive grid that relates the instances of one concept to the other concepts their
 * products are also classified under, with clickable rows, columns and cells. Setting
 * CurrentConcept runs initCalc, which builds the related concepts (columns), the related instances
 * (rows) and a boolean matrix, sorts both axes, scores them and sizes the grid through
 * calcMinDimensions. Painting goes from doPaint to doDraw, which lays out columns and rows from
 * the pixel sizes in GridXScores and GridYScores. The mouse handlers use the same running sums to
 * turn a pointer position back into column and row indexes, then update the selection arrays and
 * raise events. ParentOnResize keeps the control sized against its parent.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Hashtable = System.Collections.Hashtable;
using com.obnetia.ontology.model;
using System.Collections;

namespace com.obnetia.ontology.widgets
{
	/// <summary>
	/// Matrix state lives in public and protected fields; outside code reads the selection arrays
	/// after a selection event fires, because every event carries EventArgs.Empty.
	/// </summary>
	public class SimilarityMatrixPanel : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Only checked for null before painting; the matrix itself is built from CurrentConcept,
		/// not from this model.
		/// </summary>
		public ConceptModel ConceptModel;
		/// <summary>
		/// Handler subscribed to the parent's Resize, kept so ParentOnResize can unsubscribe it
		/// once the control has no parent.
		/// </summary>
		protected System.EventHandler parentHandler;
		/// <summary>
		/// Set after the first subscription, so repeated OnResize calls do not add ParentOnResize
		/// to the parent again.
		/// </summary>
		protected bool addedParentResize=false;

		/// <summary>
		/// Brushes for the strip above each column, indexed by the depth findDepth returns: index 0
		/// is black, the next entries step from pure blue toward cyan, and the rest lighten to
		/// white.
		/// </summary>
		public Brush[] GradientBrush= new Brush[] {
							Brushes.Black,
							new SolidBrush(Color.FromArgb(0,0,255)),
							new SolidBrush(Color.FromArgb(0,50,255)),
							new SolidBrush(Color.FromArgb(0,100,255)),
							new SolidBrush(Color.FromArgb(0,150,255)),
							new SolidBrush(Color.FromArgb(0,200,255)),
							new SolidBrush(Color.FromArgb(0,255,255)),
							new SolidBrush(Color.FromArgb(50,255,255)),
							new SolidBrush(Color.FromArgb(100,255,255)),
							new SolidBrush(Color.FromArgb(150,255,255)),
							new SolidBrush(Color.FromArgb(200,255,255)),
							new SolidBrush(Color.FromArgb(255,255,255))};

        /// <summary>
        /// All five events are raised with EventArgs.Empty, so subscribers read selectedRows,
        /// selectedColumns or selectedCells and the Related arrays on the control to learn what was
        /// hit.
        /// </summary>
        public event EventHandler cellSelectionHandler;
        public event EventHandler rowSelectionHandler;
        public event EventHandler columnSelectionHandler;
        public event EventHandler columnDoubleClickedHandler;
        public event EventHandler cellDoubleClickedHandler;

        /// <summary>
        /// Pixel sums of GridXScores and GridYScores, set by calcMinDimensions; they bound the cell
        /// area for both drawing and hit testing.
        /// </summary>
        private int GridWidth=0;
        private int GridHeight=0;
        
        /// <summary>
        /// Pixels per score unit along each axis: the available size divided by the score total,
        /// computed in calcMinDimensions.
        /// </summary>
        protected  float xFactor=1f;
        protected  float yFactor=1f;
        /// <summary>
        /// Each entry is the share of a related concept's instances that also appear among the
        /// rows, so 4 of 10 gives 0.4. It scales the column width and the darker bar inside the
        /// header.
        /// </summary>
        protected  float[] xScores; //list of individual concept size
        /// <summary>
        /// Each entry is 100 divided by the number of concepts the row's product is classified
        /// under. A product in 4 concepts gets 25, so widely classified products get thinner rows.
        /// </summary>
        protected  float[] yScores; //list of individual instance size

        /// <summary>
        /// Pixel width of each column and height of each row, never below 3, rebuilt by
        /// calcMinDimensions.
        /// </summary>
        protected  int[] GridXScores;
        protected  int[] GridYScores;

        /// <summary>
        /// Tooltip text for columns and rows, built by initCalc alongside the scores.
        /// </summary>
        public string[] XLabels;//list of labels for x axis
        public string[] YLabels;//list of labels for y axis

        /// <summary>
        /// The grid starts at (xoffset, yoffset) and has header strips headerSize wide on all four
        /// sides. With the defaults, the left and top headers span pixels 15 to 30, and the
        /// gradient strip fills the space above the top header.
        /// </summary>
        private int headerSize=15;
        private int xoffset=30;
        private int yoffset=30;

        /// <summary>
        /// Start at 300; calcMinDimensions replaces them with the grid size plus both margins.
        /// </summary>
        protected int minHeight=300;
        protected int minWidth=300;

		/// <summary>
		/// At most one row, one column or one cell is marked at a time, because doSelection
		/// replaces all three arrays before setting a single entry. Cells are indexed [column,
		/// row], that is [concept, instance].
		/// </summary>
		public bool[] selectedColumns;
        public bool[] selectedRows;
        public bool[,] selectedCells;

        /// <summary>
        /// Assigning this field directly skips the recalculation that the CurrentConcept setter
        /// performs.
        /// </summary>
        public Concept currentConcept;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip mainToolTip;
       
        /// <summary>
        /// Setting a concept rebuilds all matrix data and repaints at once; null is ignored, so the
        /// previous concept stays shown.
        /// </summary>
        public Concept CurrentConcept
        {
            get { return currentConcept; }
            set
            {
                if (value == null)
                    return;
                currentConcept = value;
                this.initCalc();
                replotData = true;
                this.Refresh();
            }
        }

        /// <summary>
        /// Set on resize and on concept change. doDraw uses it only to allocate the selection
        /// arrays that initCalc cleared, then resets it.
        /// </summary>
        protected bool replotData = true;

        /// <summary>
        /// The first time a parent is present, hooks ParentOnResize to the parent's Resize so later
        /// parent size changes resize this control.
        /// </summary>
        protected override void OnResize(System.EventArgs e)
        {
            if (Parent!=null && !addedParentResize)
            {
                parentHandler=new EventHandler(ParentOnResize);
                Parent.Resize+=parentHandler;
                addedParentResize=true;
            }

            this.replotData=true;
            base.OnResize(e);
            this.Invalidate();
        }
		protected Graphics offScreenDC;
		protected Bitmap offScreenBmp; 
        /// <summary>
        /// Per-column depth of the concept relation found by findDepth, or -1 when there is none.
        /// doDraw paints a gradient strip above a column only when its value isn't -1.
        /// </summary>
        protected int[] horizontalMarks;

        /// <summary>
        /// Columns of the matrix, sorted by how many rows they share, largest first.
        /// </summary>
        public Concept[] RelatedConcepts;
        /// <summary>
        /// Rows: instances of the current concept whose product is classified under more than one
        /// concept, sorted by column membership.
        /// </summary>
        public ClassifiedInstance[] RelatedInstances;
        /// <summary>
        /// True at [i, j] when the product of row j is also classified under column i's concept.
        /// </summary>
        protected bool[,] RelatedMatrix;

        /// <summary>
        /// UserPaint with double buffering lets doPaint draw the whole control without flicker.
        /// MouseUp drives selection and MouseMove drives tooltips, while the designer code wires
        /// MouseDown to doubleClicked.
        /// </summary>
        public SimilarityMatrixPanel()
        {
            InitializeComponent();
            this.Paint += new System.Windows.Forms.PaintEventHandler(doPaint);
            this.MouseUp+= new System.Windows.Forms.MouseEventHandler(this.doSelection);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(mouseMoved);
            this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
        }
        /// <summary>
        /// A negative depth gives white, and depths beyond the table give its last brush; for
        /// example, depth 3 returns the (0,100,255) brush.
        /// </summary>
        public Brush getGradientBrush(int depth)
        {
            if (depth < 0) return Brushes.White;
            if (depth >= GradientBrush.Length)
                return GradientBrush[GradientBrush.Length - 1];
            return GradientBrush[depth];
        }

        /// <summary>
        /// Shows the label under the pointer: the row label over the left or right header, the
        /// column label over the top or bottom header, and "instance / concept" over a related
        /// cell.
        /// </summary>
        protected void mouseMoved(object source, System.Windows.Forms.MouseEventArgs args)
        {
            try
            {
                if (GridXScores == null || xScores == null) return;
                // Finds the column by adding widths from xoffset until the running edge passes X.
                // With columns of 160 and 80, X=200 passes the edge at 190 and stops at 270,
                // giving column 1. The checks below read i only when X lies within the grid's
                // width.
                int i = 0;
                int offset = xoffset;
                for (i = 0; i < GridXScores.Length; i++)
                {
                    offset += GridXScores[i];
                    if (args.X < offset) break;
                }
                // Rows are found the same way starting from yoffset, but k stays 0 when Y is below
                // every row.
                int j = yoffset;
                int k = 0;
                for (int offset2 = 0; offset2 < GridYScores.Length; offset2++)
                {
                    j += GridYScores[offset2];
                    if (args.Y < j)
                    {
                        k = offset2;
                        break;
                    }
                }
                // Left or right header strip, within the grid's height.
                if ((args.X <= xoffset && args.X >= (xoffset - headerSize)
                       && args.Y > yoffset && args.Y < (GridHeight + yoffset)) ||
                    (args.X >= (GridWidth + xoffset) && args.X <= (GridWidth + xoffset + headerSize) &&
                        args.Y > yoffset && args.Y < (GridHeight + yoffset)))
                {
                    mainToolTip.Active = true;
                    mainToolTip.SetToolTip(this, YLabels[k]);
                }
                else if ((args.Y <= yoffset && args.Y >= (yoffset - headerSize) &&
                             args.X > xoffset && args.X < (GridWidth + xoffset)) ||
                        (args.Y >= (GridHeight + yoffset) &&
                            args.Y <= (GridHeight + yoffset + headerSize) &&
                            args.X > xoffset && args.X < (GridWidth + xoffset)))
                {
                    // Top or bottom header strip, within the grid's width.
                    mainToolTip.Active = true;
                    mainToolTip.SetToolTip(this, XLabels[i]);
                }
                else if (args.Y > yoffset && args.Y < (GridHeight + yoffset)
                        && args.X > xoffset && args.X < (GridWidth + xoffset))
                {
                    // Unrelated cells hide the tooltip instead of showing a label.
                    if (RelatedMatrix[i, k])
                    {
                        mainToolTip.Active = true;
                        mainToolTip.SetToolTip(this, RelatedInstances[k].ToString() + " / " + RelatedConcepts[i].ToString());
                    }
                    else mainToolTip.Active = false;
                }
                else
                {
                    mainToolTip.Active = false;
                }
            }
            catch (Exception e)
            {
                // Any failure during the lookup just hides the tooltip.
                mainToolTip.Active = false;
            }
        }
        /// <summary>
        /// Wired to MouseDown, so it acts on the second press of a double click, after the first
        /// click's MouseUp has already updated the selection through doSelection; subscribers read
        /// that selection. A row header double click raises nothing, and a cell double click fires
        /// whether or not the cell is related.
        /// </summary>
        public void doubleClicked(object sender,System.Windows.Forms.MouseEventArgs args)
        {
            if (args.Clicks != 2) return;
            if (GridXScores == null) return;
            if ((args.X <= xoffset && args.X >= (xoffset - headerSize)
                   && args.Y > yoffset && args.Y < (GridHeight + yoffset)) ||
                (args.X >= (GridWidth + xoffset) && args.X <= (GridWidth + xoffset + headerSize) &&
                    args.Y > yoffset && args.Y < (GridHeight + yoffset)))
            {
                ;
            }
            else if ((args.Y <= yoffset && args.Y >= (yoffset - headerSize) &&
                         args.X > xoffset && args.X < (GridWidth + xoffset)) ||
                    (args.Y >= (GridHeight + yoffset) &&
                        args.Y <= (GridHeight + yoffset + headerSize) &&
                        args.X > xoffset && args.X < (GridWidth + xoffset)))
            {
                if(columnDoubleClickedHandler!=null)
                    this.columnDoubleClickedHandler(this,EventArgs.Empty);
            }
            else if (args.Y > yoffset && args.Y < (GridHeight + yoffset)
                    && args.X > xoffset && args.X < (GridWidth + xoffset))
            {
                if (cellDoubleClickedHandler != null)
                    this.cellDoubleClickedHandler(this, EventArgs.Empty);
            }
            // Repaints even when no event was raised.
            this.Refresh();

        }

        /// <summary>
        /// Handles MouseUp: hit tests like mouseMoved, then a click on a row header, column header
        /// or related cell marks the one item hit and raises the matching event. Clicks on
        /// unrelated cells or outside the grid leave the selection unchanged. Exceptions are
        /// swallowed, which also skips the repaint.
        /// </summary>
        public void doSelection(object sender,System.Windows.Forms.MouseEventArgs args)
        {
            try
            {
                if (GridXScores == null) return;
                int i = 0;
                int offset = xoffset;
                for (i = 0; i < GridXScores.Length; i++)
                {
                    offset += GridXScores[i];
                    if (args.X < offset) break;
                }
                int j = yoffset;
                int k = 0;
                for (int offset2 = 0; offset2 < GridYScores.Length; offset2++)
                {
                    j += GridYScores[offset2];
                    if (args.Y < j)
                    {
                        k = offset2;
                        break;
                    }
                }
                if ((args.X <= xoffset && args.X >= (xoffset - headerSize)
                       && args.Y > yoffset && args.Y < (GridHeight + yoffset)) ||
                    (args.X >= (GridWidth + xoffset) && args.X <= (GridWidth + xoffset + headerSize) &&
                        args.Y > yoffset && args.Y < (GridHeight + yoffset)))
                {
                    // do row selection
                    selectedRows = new bool[RelatedInstances.Length];
                    selectedColumns = new bool[RelatedConcepts.Length];
                    selectedCells = new bool[RelatedMatrix.GetLength(0), RelatedMatrix.GetLength(1)];
                    // The fresh arrays make the selection exclusive, dropping the previous row,
                    // column or cell.
                    selectedRows[k] = true;
                    if (rowSelectionHandler != null) this.rowSelectionHandler(this, EventArgs.Empty);
                }
                else if ((args.Y <= yoffset && args.Y >= (yoffset - headerSize) &&
                             args.X > xoffset && args.X < (GridWidth + xoffset)) ||
                        (args.Y >= (GridHeight + yoffset) &&
                            args.Y <= (GridHeight + yoffset + headerSize) &&
                            args.X > xoffset && args.X < (GridWidth + xoffset)))
                {

                    // do column select
                    selectedRows = new bool[RelatedInstances.Length];
                    selectedColumns = new bool[RelatedConcepts.Length];
                    selectedCells = new bool[RelatedMatrix.GetLength(0), RelatedMatrix.GetLength(1)];

                    selectedColumns[i] = true;
                    if (columnSelectionHandler != null) this.columnSelectionHandler(this, EventArgs.Empty);
                }
                else if (args.Y > yoffset && args.Y < (GridHeight + yoffset)
                        && args.X > xoffset && args.X < (GridWidth + xoffset)
                        && RelatedMatrix[i, k] == true)
                {
                    // do cell selection
                    selectedRows = new bool[RelatedInstances.Length];
                    selectedColumns = new bool[RelatedConcepts.Length];
                    selectedCells = new bool[RelatedMatrix.GetLength(0), RelatedMatrix.GetLength(1)];

                    // Only related cells reach this point, because of the RelatedMatrix test in
                    // the condition.
                    selectedCells[i, k] = true;
                    if (cellSelectionHandler != null)
                        this.cellSelectionHandler(this, EventArgs.Empty);
                }
                this.Refresh();

            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Paints only when a model and a concept are set and the concept has at least two
        /// instances.
        /// </summary>
        protected void doPaint(object source, System.Windows.Forms.PaintEventArgs e)
        {
            if (ConceptModel == null) return;
            if (CurrentConcept == null) return;
            if (CurrentConcept.instances == null ||
                CurrentConcept.instances.Length < 2) 
                return;
            doDraw(e.Graphics);
        }

        /// <summary>
        /// Recomputes the grid for the control's current size, then fits it to the parent. Where
        /// the parent is smaller than the grid needs, the control keeps the needed size and drops
        /// that anchor; otherwise it takes the parent's size and anchors to that side. For example,
        /// with the parent 250 high, minHeight 300 and enough width, the size becomes (Width, 300),
        /// anchored left, top and right.
        /// </summary>
        public void ParentOnResize(object sender, System.EventArgs e)
        {
            if (Parent == null)
            {
                ((System.Windows.Forms.Control)sender).Resize -= parentHandler;
                return;
            }
            // Uses this control's size, not the parent's, so minWidth and minHeight follow the
            // current size apart from truncation and the 3-pixel floor.
            calcMinDimensions(this.Width,this.Height);
            if (Parent.Height < minHeight && Parent.Width < minWidth)
            {
                this.Size = new System.Drawing.Size(minWidth, minHeight);
                this.Anchor = System.Windows.Forms.AnchorStyles.Left| System.Windows.Forms.AnchorStyles.Top;
            }
            else if (Parent.Height < minHeight)
            {
                this.Size = new System.Drawing.Size(this.Width, minHeight);
                this.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            }
            else if (Parent.Width < minWidth)
            {
                this.Size = new System.Drawing.Size(minWidth,this.Height);
                this.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom;
            }
            else
            {
                this.Size = new System.Drawing.Size(Parent.Width, Parent.Height);
                this.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top|  System.Windows.Forms.AnchorStyles.Bottom |System.Windows.Forms.AnchorStyles.Right;
            }
            this.Invalidate();
        }
       
        /// <summary>
        /// Turns scores into pixels: each axis's space (size minus both offsets) is divided by the
        /// score total to get a factor, and each score times the factor is truncated with a floor
        /// of 3. For example, width 300 leaves 240; xScores of 0.4 and 0.2 total 0.6, so the factor
        /// is 400, the columns are 160 and 80, GridWidth is 240 and minWidth is 300.
        /// </summary>
        protected void calcMinDimensions(int width, int height)
        {
            // Returns before initCalc has produced scores.
            if (this.xScores == null) return;
            float wtot = 0;
            int i;
            for (i = 0; i < xScores.Length; i++)
                wtot += xScores[i];
            float htot = 0;
            for (i = 0; i < yScores.Length; i++)
                htot += yScores[i];

            xFactor = (float)(width - 2 * xoffset) / wtot;
            yFactor = (float)(height - 2 * yoffset) / htot;

            // compute grid parameters
            this.GridXScores = new int[xScores.Length];
            this.GridWidth = 0;
            for (i = 0; i < this.GridXScores.Length; i++)
            {
                int score = (int)(xFactor * xScores[i]);
                // The 3-pixel floor keeps tiny scores visible and clickable, and can push the grid
                // past the available space.
                if (score < 3) score = 3;
                GridXScores[i] = score;
                this.GridWidth += score;
            }

            this.GridYScores = new int[yScores.Length];
            this.GridHeight = 0;
            for (i = 0; i < this.GridYScores.Length; i++)
            {
                int score = (int)(this.yFactor * this.yScores[i]);
                if (score < 3) score = 3;
                GridYScores[i] = score;
                this.GridHeight += score;
            }

            this.minHeight = GridHeight + 2 * yoffset;
            this.minWidth = GridWidth + 2 * xoffset;
        }
        /// <summary>
        /// Draws in layers: cells, then selected-cell overlays, then per column the depth strip,
        /// top and bottom headers and column highlight, then per row the side headers and row
        /// highlight. This order puts highlights on top of cells. Positions are running sums of
        /// GridXScores (offset2) and GridYScores (offset).
        /// </summary>
        protected void doDraw(System.Drawing.Graphics g)
        {
            if (this.xScores == null) return;
            // initCalc leaves the selection arrays null, and allocating them here sizes them to
            // the new matrix before any lookup.
            if (replotData)
            {
				if(selectedRows == null) selectedRows= new bool[RelatedInstances.Length];
				if(selectedColumns == null) selectedColumns = new bool[RelatedConcepts.Length];
                if(selectedCells==null) selectedCells=new bool[RelatedMatrix.GetLength(0),RelatedMatrix.GetLength(1)];
                replotData = false;
            }

			g.Clear(this.BackColor);

            g.DrawRectangle(Pens.Gray, 1, 1, this.Width - 2, this.Height - 2);

            HatchBrush hshBrush = new HatchBrush(
                HatchStyle.DarkDownwardDiagonal,
                Color.Blue,
                Color.Black);
            HatchBrush hselectedBrush = new HatchBrush(
                HatchStyle.LightUpwardDiagonal,
                Color.Red,
                Color.Black);
            // Semi-transparent red (alpha 150), so highlighted cells still show their pattern
            // underneath.
            Brush colBrush = new SolidBrush(Color.FromArgb(150, Color.Red));

            int offset = 0;
            int offset2 = 0;
            for (int i = 0; i < RelatedConcepts.Length; i++)
            {
                offset = 0;
                for (int j = 0; j < RelatedInstances.Length; j++)
                {
                    // Related cells get a blue hatch and the rest plain light blue; white outlines
                    // separate them.
                    if (RelatedMatrix[i, j])
                        g.FillRectangle(hshBrush,
                            xoffset + offset2,
                            yoffset + offset,
                            GridXScores[i],
                            GridYScores[j]);
                    else
                        g.FillRectangle(Brushes.LightBlue,
                            xoffset + offset2,
                            yoffset + offset,
                            GridXScores[i],
                            GridYScores[j]);

                    g.DrawRectangle(Pens.White,
                        xoffset + offset2,
                        yoffset + offset,
                        GridXScores[i],
                        GridYScores[j]);

                    offset += GridYScores[j];
                }
                offset2 += GridXScores[i];
            }
            // A second pass over the same positions draws the selected-cell overlays above every
            // cell.
            offset2 = 0;
            offset = 0;
            for (int i = 0; i < RelatedConcepts.Length; i++)
            {
                offset = 0;
                for (int j = 0; j < RelatedInstances.Length; j++)
                {
                    if (selectedCells[i, j])
                    {
                        g.FillRectangle(colBrush,
                            xoffset + offset2,
                            yoffset + offset,
                            GridXScores[i],
                            GridYScores[j]);
                        g.DrawRectangle(Pens.Red,
                            xoffset + offset2,
                            yoffset + offset,
                            GridXScores[i],
                            GridYScores[j]);
                    }
                    offset += GridYScores[j];
                }
                offset2 += GridXScores[i];
            }
            HatchBrush shBrush = new HatchBrush(
                HatchStyle.LightUpwardDiagonal,
                Color.LightGray,
                Color.DarkGray);
            HatchBrush sselectedBrush = new HatchBrush(
                HatchStyle.DiagonalCross,
                Color.Gray,
                Color.DarkGray);
            // The blue hatch is no longer needed; from here on, hshBrush switches between the gray
            // header hatch and the red selected hatch.
            hshBrush.Dispose();
            hshBrush = shBrush;
            offset2 = 0;
            offset = 0;
            for (int i = 0; i < RelatedConcepts.Length; i++)
            {
                // fill the vertical grey area representing relation level to target
                if (horizontalMarks[i] != -1)
                {
                    // Strip between the top edge and the top header, 13 pixels high with the
                    // default offsets, colored by depth.
                    g.FillRectangle(this.getGradientBrush(horizontalMarks[i]),
                          xoffset + offset2,
                          2,
                          GridXScores[i],
                          yoffset-headerSize-2);

                }

                // draw the horitzontal and verticaly headers
                if (selectedColumns[i])
                    hshBrush = hselectedBrush;
                else hshBrush = shBrush;
                // The darker bar inside each unselected header is the column width times its
                // score, capped at the column width, so an 80-pixel column with score 0.25 gets 20
                // pixels.
                int gInteriorWidth = (int)(GridXScores[i] * xScores[i]);
                if (gInteriorWidth > GridXScores[i])
                {
                    gInteriorWidth = GridXScores[i];
                }
                // top header
                g.FillRectangle(hshBrush,
                    xoffset + offset2,
                    yoffset - headerSize,
                    GridXScores[i],
                    headerSize);
                if (!selectedColumns[i])
                {
                    g.FillRectangle(sselectedBrush,
                        xoffset + offset2,
                        yoffset - headerSize,
                        gInteriorWidth,
                        headerSize);
                }
                g.DrawRectangle(Pens.Black,
                    xoffset + offset2,
                    yoffset - headerSize,
                    GridXScores[i],
                    headerSize);
                // bottom header
                g.FillRectangle(hshBrush,
                    xoffset + offset2,
                    yoffset + GridHeight,
                    GridXScores[i],
                    headerSize);
                if (!selectedColumns[i])
                {
                    g.FillRectangle(sselectedBrush,
                        xoffset + offset2,
                        yoffset + GridHeight,
                        gInteriorWidth,
                        headerSize);
                }
                g.DrawRectangle(Pens.Black,
                    xoffset + offset2,
                    yoffset + GridHeight,
                    GridXScores[i],
                    headerSize);
                // column select highlight
                if (selectedColumns[i])
                {
                    // The column highlight covers the full grid height over the cells.
                    g.FillRectangle(colBrush,
                        xoffset + offset2,
                        yoffset,
                        GridXScores[i],
                        GridHeight);
                    g.DrawRectangle(Pens.Red,
                        xoffset + offset2,
                        yoffset,
                        GridXScores[i],
                        GridHeight);
                }
                offset2 += GridXScores[i];

            }
            // left header
            for (int i = 0; i < RelatedInstances.Length; i++)
            {
                // Rows start at the top of the grid, because offset is still 0 after the column
                // loop.
                if (this.selectedRows[i])
                    hshBrush = hselectedBrush;
                else hshBrush = shBrush;

                g.FillRectangle(hshBrush,
                    xoffset - headerSize,
                    yoffset + offset,
                    headerSize,
                    GridYScores[i]);
                g.DrawRectangle(Pens.Black,
                    xoffset - headerSize,
                    yoffset + offset,
                    headerSize,
                    GridYScores[i]);
                // right header
                g.FillRectangle(hshBrush,
                    xoffset + GridWidth,
                    yoffset + offset,
                    headerSize,
                    GridYScores[i]);
                g.DrawRectangle(Pens.Black,
                    xoffset + GridWidth,
                    yoffset + offset,
                    headerSize,
                    GridYScores[i]);
                 // row select higlight
                if (this.selectedRows[i])
                {
                    g.FillRectangle(colBrush,
                        xoffset,
                        yoffset + offset,
                        GridWidth,
                        GridYScores[i]);
                    g.DrawRectangle(Pens.Red,
                        xoffset,
                        yoffset + offset,
                        GridWidth,
                        GridYScores[i]);
                }

                offset += GridYScores[i];
            }
            // Disposes the brushes created in this call; hshBrush points at one of them.
            hselectedBrush.Dispose(); colBrush.Dispose(); shBrush.Dispose(); sselectedBrush.Dispose();
        }

        /// <summary>
        /// Rebuilds the matrix for CurrentConcept. It gathers instances whose product sits in more
        /// than one concept, maps each other such concept to the set of those instances, sorts
        /// columns and rows and fills RelatedMatrix. It then computes scores, labels and depth
        /// marks and sizes the control. Any exception in the scoring part leaves xScores null,
        /// which stops drawing and layout.
        /// </summary>
        public void initCalc()
        {
            // Without instances, xScores is cleared so doDraw and calcMinDimensions do nothing.
            if (this.CurrentConcept.instances== null)
            {
                this.xScores = null;
                return;
            }
            // Keys are related concepts; each value is a Hashtable used as a set of the current
            // concept's instances whose product is also under that concept.
            Hashtable GOtoInstanceTable = new Hashtable();
            ArrayList relIList = new ArrayList();
            // Old selections would not fit the new sizes, so they are cleared here and doDraw
            // reallocates them.
            selectedCells = null;
            selectedColumns = null;
            selectedRows = null;


            for(int i=0;i<CurrentConcept.instances.Length;i++)
            {
                ProductInstance ir=CurrentConcept.instances[i].productInstance;

                // Products classified only under the current concept relate to nothing and are
                // left out.
                if (ir.classifiedInstances != null && ir.classifiedInstances.Length > 1)
                {
                    relIList.Add(CurrentConcept.instances[i]);

                    for (int j = 0; j < ir.classifiedInstances.Length; j++)
                    {
                        if (ir.classifiedInstances[j].concept != CurrentConcept)
                        {
                            if (!GOtoInstanceTable.ContainsKey(ir.classifiedInstances[j].concept))
                                GOtoInstanceTable.Add(ir.classifiedInstances[j].concept, new Hashtable());
                            ((Hashtable)GOtoInstanceTable[ir.classifiedInstances[j].concept]).Add(CurrentConcept.instances[i], null);
                        }
                    }
                }
            }
            // With no related concepts, the matrix is empty and the row and column arrays are not
            // rebuilt.
            if (GOtoInstanceTable.Keys.Count == 0)
                this.RelatedMatrix = new bool[0,0];
            else
            {
                this.RelatedInstances = new ClassifiedInstance[relIList.Count];
                Array.Copy(relIList.ToArray(), 0, RelatedInstances, 0, RelatedInstances.Length);

                this.RelatedMatrix = new bool[GOtoInstanceTable.Keys.Count,RelatedInstances.Length];
                this.RelatedConcepts = new Concept[GOtoInstanceTable.Keys.Count];
                int k = 0;
                foreach (Concept ir in GOtoInstanceTable.Keys)
                    RelatedConcepts[k++] = ir;
                // Columns sort by shared-instance count, largest first; rows then sort by which
                // columns they fall in, weighted toward the earliest columns.
                Array.Sort(RelatedConcepts, new ConceptInstanceComparer(GOtoInstanceTable));
                Array.Sort(RelatedInstances, new ClassifiedInstanceComparer(RelatedConcepts,GOtoInstanceTable));
                for (int i = 0; i < RelatedConcepts.Length; i++)
                {
                    Hashtable ht = (Hashtable)GOtoInstanceTable[RelatedConcepts[i]];
                    for (int j = 0; j < RelatedInstances.Length; j++)
                    {
                        RelatedMatrix[i,j] = ht.ContainsKey(RelatedInstances[j]);
                    }
                }
            }
            try
            {
                this.xScores = new float[RelatedConcepts.Length];
                XLabels = new string[RelatedConcepts.Length];
                this.horizontalMarks = new int[RelatedConcepts.Length];

                for (int i = 0; i < RelatedConcepts.Length; i++)
                {
                    // The score is the shared count over the concept's own instance count: 4 of 10
                    // gives 0.4 and a label of the name followed by (4/10).
                    int totInstances = ((Hashtable)GOtoInstanceTable[RelatedConcepts[i]]).Keys.Count;
                    xScores[i] = (float)totInstances / RelatedConcepts[i].instances.Length;
                    this.XLabels[i] = RelatedConcepts[i].name + " (" +
                        totInstances +
                        "/" + RelatedConcepts[i].instances.Length + ")";
                     // determine if concept has relationship to relation column reference
                    // we will mark it if parents on instance level are related
                    for (int j = 0; j < RelatedConcepts[i].relations.Length; j++)
                    {
                        Relation rel = RelatedConcepts[i].relations[j];
                        // && binds tighter than ||, so a relation whose toConcept is the current
                        // concept marks the column even when it is not navigable.
                        if (rel.IsNavigable && rel.fromConcept == this.CurrentConcept ||
                            rel.toConcept == this.CurrentConcept)
                        {
                            this.horizontalMarks[i] = 1;
                            break;
                        }
                    }
                }
                // now, determine parentage of row marker
                for (int i = 0; i < RelatedConcepts.Length; i++)
                {
                    if (horizontalMarks[i] != -1)
                    {
                        int depth = this.findDepth(this.CurrentConcept, RelatedConcepts[i]);
                            this.horizontalMarks[i] = depth;
                    }
                }
                
                this.yScores = new float[RelatedInstances.Length];
                YLabels = new string[RelatedInstances.Length];
                for (int i = 0; i < yScores.Length; i++)
                {
                    // The row label shows the product and its classification count.
                    yScores[i] = 100f / RelatedInstances[i].productInstance.classifiedInstances.Length;
                    this.YLabels[i] = RelatedInstances[i].productInstance + " (" +
                                        RelatedInstances[i].productInstance.classifiedInstances.Length + ")";
                }

                // Without a parent yet, the matrix is sized to itself until one resizes it.
                Size hostSize = this.Parent == null ? this.Size : this.Parent.Size;
                // Sizes the grid from the host, then shrinks the control to the computed minimum
                // if it is larger and lets ParentOnResize fit it to the parent. With no parent,
                // that call only unsubscribes from this control and returns.
                this.calcMinDimensions(hostSize.Width, hostSize.Height);
                int myHeight = this.Height;
                int myWidth = this.Width;
                if (this.Height > this.minHeight) myHeight = minHeight;
                if (this.Width > this.minWidth) myWidth = minWidth;
                this.Size = new Size(myWidth, myHeight);
                ParentOnResize(this, EventArgs.Empty);

            }
            catch (Exception ex)
            {
                xScores = null;
            }
        }
        /// <summary>
        /// Searches from c2 for c1 first and, if that fails, from c1 for c2. Returns the number of
        /// steps, 0 for the same concept, or -1 when neither search succeeds.
        /// </summary>
        protected int findDepth(Concept c1, Concept c2)
        {
            int depth = findDepth(0, c1, c2);
            if (depth != -1) return depth;
            return findDepth(0, c2, c1);
        }

        /// <summary>
        /// Depth-first walk: from parent, follows each navigable relation stored on parent whose
        /// toConcept is parent to its fromConcept, adding 1 per step, and returns the first depth
        /// at which target is met. For example, if B holds a relation from A to B and A holds one
        /// from T to A, findDepth(0, T, B) returns 2.
        /// </summary>
        protected int findDepth(int depth, Concept target, Concept parent)
        {
            if (target == parent) return depth;
            for (int i = 0; i < parent.relations.Length; i++)
            {
                
                if (parent.relations[i].IsNavigable &&
                    parent.relations[i].fromConcept != null &&
                    parent.relations[i].toConcept == parent)
                {
                    int temp = findDepth(depth + 1, target, parent.relations[i].fromConcept);
                    if (temp != -1) return temp;
                }
            }
            return -1;
        }

        /// <summary>
        /// Disposes the designer container, which owns the tooltip.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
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
            this.components = new System.ComponentModel.Container();
            this.mainToolTip = new System.Windows.Forms.ToolTip(components);
            this.Name = "SimilarityMatrixPanel";
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.doubleClicked);
        }
		#endregion

        /// <summary>
        /// Orders concepts by the size of their instance sets, largest first; a concept missing
        /// from the table compares equal to anything.
        /// </summary>
        private class ConceptInstanceComparer : IComparer
        {
            Hashtable matchTable;

            public ConceptInstanceComparer(Hashtable mt)
            {
                matchTable = mt;
            }
            public int Compare(object obj1, object obj2)
            {
                try
                {
                    Hashtable h1 = (Hashtable)matchTable[obj1];
                    Hashtable h2 = (Hashtable)matchTable[obj2];
                    return -(h1.Keys.Count - h2.Keys.Count);
                }
                catch (Exception e)
                {

                }
                return 0;
            }
        }

        /// <summary>
        /// Ranks instances by a binary weight. Walking the columns from last to first with weights
        /// 1, 2, 4 and so on, it sums the weights of the columns holding each instance, and the
        /// larger sum sorts first. With three columns, an instance in columns 0 and 2 scores 4+1=5
        /// and precedes one only in column 1, which scores 2, so rows group under the leftmost
        /// columns.
        /// </summary>
        private class ClassifiedInstanceComparer : IComparer
        {
            Concept[] concepts;
            Hashtable matchTable;

            public ClassifiedInstanceComparer(Concept[] cons, Hashtable mt)
            {
                concepts = cons;
                matchTable = mt;
            }
            public int Compare(object obj1, object obj2)
            {
                try
                {
                    double val1 = 0;
                    double val2 = 0;
                    double expon = 1;
                    for (int i = concepts.Length - 1; i >= 0; i--)
                    {
                        Hashtable h1 = (Hashtable)matchTable[concepts[i]];

                        if (h1.ContainsKey(obj2))
                        {
                            val2 += 1.0 * expon;
                        }
                        if (h1.ContainsKey(obj1))
                        {
                            val1 += 1.0 * expon;
                        }
                        expon *= 2;
                    }
                    // Returning 1 when obj2 is heavier places obj1 after it, which gives
                    // descending order.
                    if (val2 > val1) return 1;
                    else if (val2 < val1) return -1;
                    return 0;
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Plain holder with public fields and no behavior.
        /// </summary>
        public class DrawingObject {
			public Concept RelatedConcept;
			public ClassifiedInstance Product;
			public double score;
			public System.Drawing.Point[] screenCoordinates;
		}

        /// <summary>
        /// Standalone demo: loads an ontology and an annotation file and shows the matrix for the
        /// third concept in the model. The matrix sits in an auto-scrolling 300 by 300 panel on a
        /// 500 by 500 form, and the method then runs the message loop.
        /// </summary>
        public static void aMain(string[] args)
        {
            
            com.obnetia.ontology.connection.OBOReader or = new com.obnetia.ontology.connection.OBOReader();
            or.FileName = "c:\\GEOSOFT\\goslim_generic.obo.txt";
            or.Init();
            Concept c = or.MetaInformation[(int)DataAspect.BIOLOGICAL].RootConcept;

            com.obnetia.ontology.connection.GOInstanceReader feedSource = new com.obnetia.ontology.connection.GOInstanceReader();
            feedSource.conceptModel = new ConceptModel(or.MetaInformation[(int)DataAspect.BIOLOGICAL]);
            feedSource.FileName = "c:\\GEOSOFT\\gene_association.goa_human";
            feedSource.DatabaseIdColumn = 0;
            feedSource.DatabaseNameColumn = 1;
            feedSource.GoIdColumn = 4;
            feedSource.NoColumns = 15;
            feedSource.init();

            SimilarityMatrixPanel tm = new SimilarityMatrixPanel();
            tm.ConceptModel = feedSource.conceptModel;
            // Set before the control has a parent, so initCalc sizes the grid from the control's
            // own default size.
            tm.CurrentConcept = feedSource.conceptModel.Concept.AllConcepts[2];
            System.Console.WriteLine("woof");
            System.Windows.Forms.Form f = new System.Windows.Forms.Form();
            System.Windows.Forms.Panel p = new System.Windows.Forms.Panel();
            p.Size = new Size(300, 300);
            p.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right |
                System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom;
            tm.Size = p.Size;
            tm.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right |
                System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom;
            p.Controls.Add(tm);
            f.Controls.Add(p);
            f.Size = new Size(500, 500);
            p.AutoScroll = true;
            // Called directly with a null sender. Since the panel is now the parent, the sender is
            // never touched and the control is fitted to the panel.
            tm.ParentOnResize(null, EventArgs.Empty);

            System.Windows.Forms.Application.Run(f);
        }
    }

}
