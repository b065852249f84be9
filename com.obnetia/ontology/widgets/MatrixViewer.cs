/*
 * A colored matrix control that shows one pixel per cell. Each init method builds a table of
 * columns from the concept model, where each column is a Hashtable mapping row names to bool flag
 * arrays, and hands it to setData. getColorForMap turns the flags that drawMap enables into a t/f
 * key, logs the cell in stats and caches a color for it. The mouse handlers treat a 30-pixel
 * margin as row and column headers: clicks there select a row or column, and drags inside the grid
 * draw a box. Either way the selection is settled by reading pixels back from offScreenBmp and
 * comparing them with backgroundColor. Each selection change raises selectionChangedEvent and
 * repaints, and changeConsumer rebuilds the matrix through init when the model reports a change.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using System.ComponentModel;

using com.obnetia.ontology.connection;
using com.obnetia.ontology.model;
using com.obnetia.widget;



namespace com.obnetia.ontology.widgets
{
	/// <summary>
	/// Shows concepts against product instances as a colored matrix
	/// with selectable rows and columns.
	/// </summary>
	public partial class MatrixViewer : System.Windows.Forms.UserControl, 
        com.obnetia.ontology.widgets.IConceptBrowser
    {
        /// <summary>
        /// Column tables keyed by the ontNames entry of each column; each maps a geneNames row name
        /// to that cell's bool[] flags, which moveBox and endBox look up to decide whether a cell
        /// exists.
        /// </summary>
        Hashtable matrix;

        /// <summary>
        /// Filled by getColorForMap as t/f key, then a Hashtable of position, then an ArrayList of
        /// ontologyPosition values, appended on every call; showPositivesMenu_Click replaces it
        /// with an empty table.
        /// </summary>
        public Hashtable stats = new Hashtable();
        public Hashtable geneStats = new Hashtable();

        public int[] OntologyTermCount;
        protected bool addedParentResize = false;
        protected EventHandler parentHandler;

        /// <summary>
        /// Colors made by makeColor, keyed by t/f string; showPositivesMenu_Click does not clear
        /// it, so a key keeps its color after colorMap is reset.
        /// </summary>
        private Hashtable cacheColorMap = new Hashtable();
        /// <summary>
        /// Key-to-color table consulted first by getColorForMap and filled from makeColor; the
        /// ColorMap property can replace it.
        /// </summary>
        private Hashtable colorMap = new Hashtable();

        public int[] GeneCount;
        /// <summary>
        /// Its key count sets the control's height in ParentOnResize, one pixel per row.
        /// </summary>
        private Hashtable elements;

        /// <summary>
        /// A pixel of exactly this ARGB value counts as empty; every hit test compares all four
        /// channels against it.
        /// </summary>
        public Color backgroundColor = Color.AliceBlue;

        /// <summary>
        /// Row labels; their length bounds every row index computed from a pointer position, and
        /// their entries are the keys inside each column table.
        /// </summary>
        public string[] geneNames;
        /// <summary>
        /// Column labels and the keys of matrix; their length bounds every column index computed
        /// from a pointer position.
        /// </summary>
        public string[] ontNames;
        
        /// <summary>
        /// The drawMap controls which items are turned on. for instance, if the viewer allows one to turn of positive or negative instances,
        /// then this controls which instances are enabled. 
        /// </summary>
        private bool[] drawMap;

        /// <summary>
        /// Header margins: the cell at column c, row r sits at pixel (c + xOffset, r + yOffset), so
        /// with 30 the cell at column 5, row 10 is pixel (35, 40).
        /// </summary>
        private int xOffset = 30;
        private int yOffset = 30;

        private EventHandler selectionChangedHandler;

        /// <summary>
        /// Raised by setSelectedGenes, setSelectedOntology and endBox after they replace the
        /// selection arrays; the Synchronized accessors lock the instance while a handler is added
        /// or removed.
        /// </summary>
        public event EventHandler selectionChangedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { selectionChangedHandler += value;}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { selectionChangedHandler -= value;}
        }

        /// <summary>
        /// Starts at -1; NoItems only reads it.
        /// </summary>
        public int noItems = -1;

        public int NoItems
        {
            get { return noItems;}
        }

        /// <summary>
        /// The names passed to addTypes, one per context menu item.
        /// </summary>
        public string[] Types;
        /// <summary>
        /// Set to true, along with Invalidate, by ColorMap, addTypes and the menu handler whenever
        /// the colors change.
        /// </summary>
        public bool replotData = true;
        
        protected Graphics currentGraphics;
        /// <summary>
        /// setSelectedGenes and setSelectedOntology read its pixels without a null check, so it
        /// must exist before either runs.
        /// </summary>
        protected Bitmap offScreenBmp;
        protected Graphics offScreenDC;

        /// <summary>
        /// Wires painting and the three mouse handlers; a left-button drag runs startBox, then
        /// moveBox for each move, then endBox.
        /// </summary>
        public MatrixViewer()
        {
            InitializeComponent();
            this.Paint += new PaintEventHandler(doPaint);
            this.MouseDown += new MouseEventHandler(startBox);
            this.MouseMove += new MouseEventHandler(moveBox);
            this.MouseUp += new MouseEventHandler(endBox);
        }

        /// <summary>
        /// Normalizes two corners so DrawRectangle always gets a non-negative width and height:
        /// (50, 40) to (35, 60) becomes x = 35, w = 15, y = 40, h = 20.
        /// </summary>
        protected void drawBoundingBox(Graphics g, Pen p, int x1, int y1, int x2, int y2)
        {
            int x, y, w, h;
            if(x1 > x2)
            {
                x = x2;
                w = x1 - x2;
            }
            else
            {
                x = x1;
                w = x2 - x1;
            }

            if(y1 > y2)
            {
                y = y2;
                h = y1 - y2;
            }
            else
            {
                y = y1;
                h = y2 - y1;
            }
            g.DrawRectangle(p, x, y, w, h);
        }

        protected void doPaint(Object source, PaintEventArgs e)
        {
            // A null event argument is ignored instead of drawing.
            if (e != null)
                doDraw(e.Graphics);
        }

        /// <summary>
        /// Builds one row per product instance, keyed by product name with its ProductInstance in
        /// currentOntology; the row collects, once each, the ToString of every product instance of
        /// any concept classifying it, flagged {true}. Example: a product under concepts A and B,
        /// where A has products p and q and B has q and r, gets entries p, q and r.
        /// </summary>
        public void init4()  
        {
            Hashtable currentOntology = new Hashtable();
            Hashtable finalMatrix = new Hashtable();
            foreach (string product in conceptModel.ProductInstanceTable.Keys)
            {
                ProductInstance pi = (ProductInstance)conceptModel.ProductInstanceTable[product];
             

                // Products with zero or one classification get no row.
                if (pi.classifiedInstances.Length > 1)
                {
                    currentOntology.Add(product, pi);
                    Hashtable columnList = new Hashtable();

                    finalMatrix.Add(product, columnList);

                    ArrayList classifiedElementsWithTerm = new ArrayList();
                    ArrayList possiblePositiveElements = new ArrayList();
                    
                    for (int k = 0; k < pi.classifiedInstances.Length; k++)
                    {
                        Concept c = pi.classifiedInstances[k].concept;

                        for (int j = 0; j < c.instances.Length; j++)
                        {
                            // The guard matters because Hashtable.Add throws on a duplicate key,
                            // and several concepts can share a product.
                            if (!columnList.ContainsKey(c.instances[j].productInstance.ToString()))
                            {
                                columnList.Add(c.instances[j].productInstance.ToString(),
                                    new bool[] { true });
                            }

                        }
                    }
                    
                }
            }
            setData(finalMatrix, currentOntology);
        }

        /// <summary>
        /// currentOntology gets CurrentConcept and those of its children that have instances, keyed
        /// by name. The matrix covers every concept in the model with instances: each row, keyed by
        /// concept name, lists the concept itself and every other concept that classifies any of
        /// its product instances, all flagged {true}. CurrentConcept must be set, since it is
        /// dereferenced.
        /// </summary>
        public void init()
        {
            Hashtable currentOntology = new Hashtable();
            Concept[] childConcepts =  Concept.findChildConcepts(CurrentConcept);


            if (CurrentConcept.instances != null &&
                CurrentConcept.instances.Length > 0)
            {
                currentOntology.Add(CurrentConcept.name, CurrentConcept);
            }
            

            for (int i = 0; i < childConcepts.Length; i++)
            {
                if (childConcepts[i].instances != null
                    && childConcepts[i].instances.Length > 0)
                {
                    currentOntology.Add(childConcepts[i].name, childConcepts[i]);
                }
            }


            ArrayList conceptsWithInstances = new ArrayList();

            for (int i = 0; i < conceptModel.Concept.AllConcepts.Length; i++)
            {
                Concept c = conceptModel.Concept.AllConcepts[i];

                if (c.instances != null && c.instances.Length > 0)
                {
                    conceptsWithInstances.Add(c);
                }
            }

            Hashtable finalMatrix = new Hashtable();


            foreach (Concept c in conceptsWithInstances)
            {
                Hashtable elementTable = new Hashtable();
                Hashtable childMatrixElements = new Hashtable();

                finalMatrix.Add(c.name, elementTable);
                // Each row holds its own concept first, so a concept with instances never has an
                // empty row.
                elementTable.Add(c.name, new bool[] { true });


                for (int i = 0; i < c.instances.Length; i++)
                {
                    for (int j = 0; j < c.instances[i].productInstance.classifiedInstances.Length; j++)
                    {
                        // The != c test keeps the self entry from being added twice, and
                        // ContainsKey stops the throw Hashtable.Add gives when a concept is
                        // reached through several products.
                        if (c.instances[i].productInstance.classifiedInstances[j].concept
                            != c
                            && !elementTable.ContainsKey
                            (c.instances[i].productInstance.classifiedInstances[j].concept.name))
                        {
                            elementTable.Add
                                (c.instances[i].productInstance.classifiedInstances[j].concept.name,
                                new bool[] { true });
                        }
                    }
                }

            }

            setData(finalMatrix, currentOntology);
        }

        /// <summary>
        /// Makes a matrix representing current concept and any concepts that have encloure
        /// -> ancestor relationships.
        /// Each member is a code of the concept with the flags as to whether it also is a member
        /// of   the concepts in the row.  
        /// </summary>
        public void init2()
        {
            Hashtable products = new Hashtable();
            Hashtable elementTable = new Hashtable();
            // With no instances, setData receives two empty tables and nothing else is built.
            if (CurrentConcept.instances == null || CurrentConcept.instances.Length == 0)
            {
                setData(new Hashtable(), new Hashtable());
                return;
            }

            // elementTable is new here, so this lookup is always null and the row for
            // CurrentConcept is created.
            Hashtable productTable = (Hashtable)elementTable[CurrentConcept];
            if (productTable == null)
            {
                productTable = new Hashtable();
                elementTable.Add(CurrentConcept, productTable);
            }
            for (int i = 0; i < CurrentConcept.instances.Length; i++)
            {
                ClassifiedInstance ci = CurrentConcept.instances[i];
                // Fetched again on each pass because the inner loop below reuses productTable for
                // other concepts' rows.
                productTable = (Hashtable)elementTable[CurrentConcept];
                if (!productTable.ContainsKey(ci.productInstance.ToString()))
                {
                    productTable.Add(ci.productInstance.ToString(), new bool[] { true });
                }
                ProductInstance p = ci.productInstance;
                if (!products.ContainsKey(p.ToString()))
                {
                    products.Add(p.ToString(), p);
                }
                for (int j = 0; j < p.classifiedInstances.Length; j++)
                {
                    ClassifiedInstance u = p.classifiedInstances[j];
                    // Every concept met through a product gets a row, even if nothing is added to
                    // it below.
                    if (elementTable.ContainsKey(u.concept))
                    {
                        productTable = (Hashtable)elementTable[u.concept];
                    }
                    else
                    {
                        productTable = new Hashtable();
                        elementTable.Add(u.concept, productTable);
                    }

                    // Skipping ci leaves the CurrentConcept entry recorded above; every other
                    // classified instance adds its product string to the row of its own concept,
                    // and to products for lookup.
                    if (u != ci && !productTable.ContainsKey(u.productInstance.ToString()))
                    {
                        productTable.Add(u.productInstance.ToString(), new bool[] { true });
                    }
                    if (u != ci && !products.ContainsKey(u.productInstance.ToString()))
                    {
                        products.Add(u.productInstance.ToString(), u.productInstance);

                    }

                }
            }

            setData(elementTable, products);
        }

        /// <summary>
        /// Builds a matrix of every concept with instances against its product instances.
        /// </summary>
        public void init1()
        {
            Hashtable elementTable = new Hashtable();
            for (int i = 0; i < conceptModel.Concept.AllConcepts.Length; i++)
            {
                Concept c = conceptModel.Concept.AllConcepts[i];

                // A null instances array is skipped, but an empty one still gets an empty row.
                if (c.instances != null)
                {
                    Hashtable temp = new Hashtable();
                    for (int j = 0; j < c.instances.Length; j++)
                    {
                        if (!temp.ContainsKey(c.instances[j].productInstance.ToString()))
                        {
                            // Cells carry two flags, {true, false}, so in getColorForMap's key the
                            // second position is always 'f' whatever drawMap says.
                            temp.Add(c.instances[j].productInstance.ToString(),
                                new bool[] { true, false });
                        }
                    }
                    elementTable.Add(c, temp);
                }
            }

            // Columns come from the model's whole product table, not only from the products seen
            // in rows.
            setData(elementTable, conceptModel.ProductInstanceTable);
        }





        public void changeConsumer(ConceptModel con, GraphChangedEventArgs args)
        {
            // When ALL is false, either a concept change or a relation change moves CurrentConcept
            // to args.Concept; an ALL change keeps the current concept, and init runs in every
            // case.
            if (!args.ALL)
            {
                if (args.ConceptChanged)
                {
                    CurrentConcept = args.Concept;
                }
                else if (args.RelationChanged)
                {
                    CurrentConcept = args.Concept;
                }
            }

            init();

        }

        protected Concept CurrentConcept;
        protected ConceptModel conceptModel;

        public void setConceptModel(ConceptModel cm)
        {

            // Only a model whose ProductInstanceTable has at least one key is accepted; the old
            // model stops reporting to this viewer before the new one registers it as consumer.
            // Any other value, null included, clears conceptModel, after which init, init1 and
            // init4 cannot run because they read it.
            if (cm != null && cm.ProductInstanceTable != null
                && cm.ProductInstanceTable.Keys.Count > 0)
            {
                if (conceptModel != null)
                {
                    conceptModel.removeConsumer(this);

                }

                conceptModel = cm;
                conceptModel.addConsumer(this);
            }
            else
            {
                conceptModel = null;
            }
        }



        protected override void OnResize(System.EventArgs e)
        {
            // The first resize that finds a Parent subscribes ParentOnResize to it;
            // addedParentResize prevents a second subscription on later resizes.
            if (Parent != null && !addedParentResize)
            {

                parentHandler = new EventHandler(ParentOnResize);


                Parent.Resize += parentHandler;
                addedParentResize = true;
            }

            base.OnResize(e);

            // Before a matrix exists there is nothing to repaint.
            if (matrix == null)
            {
                return;
            }
            this.Invalidate();

        }

        public void ParentOnResize(Object sender, EventArgs e)
        {
            // Once the control is detached, the handler unhooks itself from the sender, so sender
            // must then be the control that raised Resize.
            if (Parent == null)
            {
                ((Control)sender).Resize -= parentHandler;
                return;
            }

            if (matrix == null)
            {
                return;
            }

            // One pixel per row and column plus margins: 100 row keys in elements and 40 columns
            // in matrix give a height of 100 + 30 = 130 and a width of 40 + 30 + 2 = 72.
            int height = elements.Keys.Count + yOffset;
            int width = matrix.Keys.Count + xOffset + 2;

            Size = new Size(width, height);
            this.Invalidate();
        }



        /// <summary>
        /// This takes in a set of keys and maps them to colors. The code should be separated by
        /// commas. 
        /// Any number of keys can be passed. The colors are then clamped to 
        /// the total number of keys.
        /// The ones after a letter are the exceptions. 
        /// key pattern:  keyString1,keyString2,keys...;;letter1:keyString1,keyString2,keys...,letter2:keyString3,kekyString4
        /// </summary>
        public Hashtable ColorMap
        {
            get
            {
                return colorMap;
            }
            set
            {
                // A null value is ignored and the current table is kept.
                if (value == null)
                {
                    return;
                }
                colorMap = value;

                if (colorMap == null)
                {
                    colorMap = new Hashtable();
                }

                // Keys shared with cacheColorMap get their cached color overwritten, so makeColor
                // returns the new color later; keys only in the cache keep their old color. Every
                // key must be a String or the cast throws.
                foreach (String s in colorMap.Keys)
                {
                    if (cacheColorMap.ContainsKey(s))
                    {
                        cacheColorMap.Remove(s);
                        cacheColorMap.Add(s, colorMap[s]);
                    }
                }
                replotData = true;
                Invalidate();
            }
        }



        /// <summary>
        /// Turns off or on different types given the drawmap
        /// It goes through the types and for each true an appropriate menu item is turned on
        /// </summary>
        /// <param name="types"></param>
        public void addTypes(string[] types)
        {
            // Each type gets a checked menu item toggled by showPositivesMenu_Click; calling this
            // again adds a second set of items instead of replacing the first.
            Types = types;
            for (int i = 0; i < types.Length; i++)
            {
                MenuItem m = contextMenu1.MenuItems.Add(types[i],
                    new EventHandler(showPositivesMenu_Click));

                m.Checked = true;
            }
            replotData = true;
            Invalidate();
        }

        /// <summary>
        /// MAke a color for a map, if a map is used repeatedly  it is ogoing to be
        /// cached. 
        /// key is the string of t = 1 and f = 0. I use the position of the elements to make a unique 
        /// color.
        /// </summary>
        /// <param name="map"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public Color makeColor(bool[] map, String key)
        {
            // A cached color wins. Otherwise the color index is the sum of the positions whose
            // flag is true: {true, false, true} gives 0 + 2 = 2, while {false, true, true, false}
            // and {false, false, false, true} both give 3 and so share a color. All-false gives 0,
            // and any exception, such as from a null map, yields Red.
            try
            {
                if (cacheColorMap.ContainsKey(key))
                {
                    return (Color)cacheColorMap[key];
                }

                int mult = 0;
                for (int i = 0; i < map.Length; i++)
                {
                    if (map[i])
                    {
                        mult += i;
                    }
                }

                Color c = com.obnetia.widget.ColorMap.getColor(mult);
                cacheColorMap.Add(key, c);
                return c;
            }
            catch (Exception)
            {
                return Color.Red;
            }
        }

        /// <summary>
        /// Gets the color 
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public Color getColorForMap(bool[] map, int position, int ontologyPosition)
        {
          
            // One letter per flag, 't' only where the cell's flag and the matching drawMap entry
            // are both on: map {true, true, false} with drawMap {true, false, true} gives "tff".
            // drawMap must be at least as long as map.
            StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < map.Length; i++)
            {
                if (map[i] && drawMap[i])
                {
                    sb.Append("t");
                }
                else
                {
                    sb.Append("f");
                }
            }

            String k = sb.ToString();

            // Each call appends ontologyPosition under the key and position, so drawing the same
            // cell again adds a duplicate entry until stats is replaced.
            if (stats.ContainsKey(k))
            {
                Hashtable t = (Hashtable)stats[k];

                if (!t.ContainsKey(position))
                {
                    ArrayList ar1 = new ArrayList();
                    ar1.Add(ontologyPosition);
                    t.Add(position, ar1);
                }
                else
                {
                    ArrayList ar1 = (ArrayList)t[position];
                    ar1.Add(ontologyPosition);
                }

            }
            else
            {
                Hashtable t = new Hashtable();
                ArrayList ar1 = new ArrayList();
                ar1.Add(ontologyPosition);
                t.Add(position, ar1);
                stats.Add(k, t);
            }


            // colorMap is checked first, so the first map seen for a key fixes its color from then
            // on.
            if (colorMap.ContainsKey(k))
            {
                return (Color)colorMap[k];
            }

            // makeColor receives the unfiltered map, so its index sum counts flags that drawMap
            // left out of the key.
            Color d = makeColor(map, k);

            colorMap.Add(k, d);
            
            
            return d;

            
        }


        /// <summary>
        /// A value of -1 means no cell or header is recorded; endBox needs both set to turn a plain
        /// click into a one-cell selection.
        /// </summary>
        protected int lastGeneToolTip = -1;
        protected int lastOntToolTip = -1;


        /// <summary>
        /// True only while a drag that began inside the grid is in progress; it switches moveBox
        /// from tooltip mode to box mode.
        /// </summary>
        protected bool boxStart = false;



        /// <summary>
        ///   Draw a bounding box and finds which things it includes
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        protected void startBox(Object source, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            // to is set equal to from, so a click without movement reaches endBox as a zero-size
            // box.
            this.fromx = this.tox = e.X;
            this.fromy = this.toy = e.Y;
            
                    
                
            // In the margins, the left margin below the top selects a row and the top margin right
            // of the left selects a column; the top-left corner does nothing.
            if (fromx < xOffset || fromy < yOffset)
            {
             



                if (fromx < xOffset && fromy >= yOffset)
                {
                    // The row index is the pixel offset below the margin, one pixel per row.
                    int index = fromy - yOffset;

                    if(index >= geneNames.Length)
                    {
                        return;
                    }


                    bool[] selection = new bool[geneNames.Length];

                    // An unselected row snaps to a selected one up to four rows away, testing
                    // above before below at each distance. Clicking row 10 when row 8 is
                    // unselected and row 12 is selected moves to 12 at distance 2; with none
                    // found, row 10 is kept. selectedGeneNames must already be sized to geneNames.
                    if (!selectedGeneNames[index])
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            if (index - i >= 0 && selectedGeneNames[index - i])
                            {
                                index = index - i;
                                break;
                            }
                            else if (index + i < selectedGeneNames.Length && selectedGeneNames[index + i])
                            {
                                index = index + i;
                                break;
                            }
                        }
                    }

                    selection[index] = true;

                    setSelectedGenes(selection);

                   
                }
                else if (fromx >= xOffset && fromy < yOffset)
                {
                    int index = fromx - xOffset;

                    if (index >= ontNames.Length)
                    {
                        return;
                    }

                    bool[] selection = new bool[ontNames.Length];


                    // The same snapping as for rows, applied over columns.
                    if (!selectedOntologyTerms[index])
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            if (index - i >= 0 && selectedOntologyTerms[index - i])
                            {
                                index = index - i;
                                break;
                            }
                            else if(index + i < selectedOntologyTerms.Length && selectedOntologyTerms[index + i])
                            {
                                index = index + i;
                                break;
                            }

                        }

                       
                    }


                    selection[index] = true;
                    setSelectedOntology(selection);

                   
                        
                    

                }


               
            }
            else
            {
                // A click inside the grid starts a box drag instead of selecting.
                boxStart = true;
            }

        }


        public bool[] selectedOntologyTerms;
        public bool[] selectedGeneNames;

        /// <summary>
        /// Selects the given rows, then every column with a non-background pixel in any of them,
        /// scanning the full width of offScreenBmp. selection needs one entry per geneNames row
        /// because its positions become pixel rows.
        /// </summary>
        public void setSelectedGenes(bool[] selection)
        {

            this.selectedGeneNames = selection;
            this.selectedOntologyTerms = new bool[ontNames.Length];

            for (int i = 0; i < selection.Length; i++)
            {
                if (selection[i])
                {
                    for (int j = 0; j < ontNames.Length; j++)
                    {
                        Color c = this.offScreenBmp.GetPixel(j + xOffset, i + yOffset);

                        if (c.A != backgroundColor.A
                            ||
                            c.B != backgroundColor.B
                            ||
                            c.G != backgroundColor.G
                            ||
                            c.R != backgroundColor.R)
                        {
                            this.selectedOntologyTerms[j] = true;
                        }
                    }
                }
            }

            // The event fires before Invalidate, so handlers see the new arrays before the
            // repaint.
            if (selectionChangedHandler != null)
            {
                selectionChangedHandler.Invoke(this, EventArgs.Empty);
            }

            this.Invalidate();
        }

        /// <summary>
        /// Mirror of setSelectedGenes: each selected column pulls in every row with a
        /// non-background pixel in it.
        /// </summary>
        public void setSelectedOntology(bool[] selection)
        {
            this.selectedOntologyTerms = selection;
            this.selectedGeneNames = new bool[geneNames.Length];

            for (int i = 0; i < selection.Length; i++)
            {
                if (selection[i])
                {
                    for (int j = 0; j < geneNames.Length; j++)
                    {
                        Color c = this.offScreenBmp.GetPixel(i + xOffset, j + yOffset);

                        if (c.A != backgroundColor.A
                            ||
                            c.B != backgroundColor.B
                            ||
                            c.G != backgroundColor.G
                            ||
                            c.R != backgroundColor.R)
                        {
                            this.selectedGeneNames[j] = true;
                        }
                       
                    }
                   

                }
            }

            if (selectionChangedHandler != null)
            {
                selectionChangedHandler.Invoke(this, EventArgs.Empty);
            }

            this.Invalidate();
        }

        protected void moveBox(Object source, MouseEventArgs e)
        {
            


            // With no drag in progress, the pointer only drives the tooltips.
            if (!boxStart)
            {
                if (offScreenBmp == null)
                {
                    return;
                }

                int geneNameIndex = e.Y - yOffset;
                int ontNameIndex = e.X - xOffset;

                // Header tooltips show only for rows or columns that are already selected, and
                // they record which one the pointer is on.
                if (ontNameIndex < 0 && geneNameIndex >= 0 && geneNameIndex < geneNames.Length)
                {
                    if (selectedGeneNames[geneNameIndex])
                    {
                        mainToolTip.Active = true;
                        this.mainToolTip.SetToolTip(this, this.geneNames[geneNameIndex]);

                        lastOntToolTip = -1;
                        lastGeneToolTip = geneNameIndex;

                    }
                }
                else if(geneNameIndex < 0 && ontNameIndex >= 0 && ontNameIndex < ontNames.Length)
                {
                    if (selectedOntologyTerms[ontNameIndex])
                    {
                        mainToolTip.Active = true;
                        this.mainToolTip.SetToolTip(this, this.ontNames[ontNameIndex]);

                        lastGeneToolTip = -1;
                        lastOntToolTip = ontNameIndex;

                    }
                }


                try
                {

                    // GetPixel throws for a point outside the bitmap; the empty catch turns that
                    // into no change.
                    Color c = this.offScreenBmp.GetPixel(e.X, e.Y);
                    if
                        (
                        c.A != backgroundColor.A
                        ||
                        c.B != backgroundColor.B
                        ||
                        c.G != backgroundColor.G
                        ||
                        c.R != backgroundColor.R
                        )
                    {

                        // A coloured pixel counts as a cell only inside the grid and when the
                        // column's table has that row name; both indexes are then kept for endBox.
                        if (geneNameIndex < geneNames.Length
                            && ontNameIndex < ontNames.Length
                            && geneNameIndex >= 0
                            && ontNameIndex >= 0)
                        {
                            Hashtable column = (Hashtable)matrix[ontNames[e.X - xOffset]];
                            if (column.ContainsKey(geneNames[e.Y - yOffset]))
                            {


                                this.mainToolTip.Active = true;
                                
                                this.mainToolTip.SetToolTip(this,
                                    this.ontNames[e.X - xOffset] + "(" + this.geneNames[e.Y - yOffset] + ")");
                              
                                
                                lastGeneToolTip = e.Y - yOffset;
                                lastOntToolTip = e.X - xOffset;
                            }
                        }
                         
                    }
                    else
                    {
                        // Off a coloured cell, a click no longer picks the last one shown.
                        lastGeneToolTip = -1;
                        lastOntToolTip = -1;
                    }
                }
                catch (Exception)
                {

                }
                return;
            }

            // While dragging, only the left button moves the box corner.
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            this.tox = e.X;
            this.toy = e.Y;

            // The moving corner is clamped to the grid: x to [xOffset, xOffset + ontNames.Length]
            // and y to [yOffset, yOffset + geneNames.Length]. With 40 columns, x = 500 becomes 70.
            if (tox < xOffset)
            {
                tox = xOffset;
            }


            if (toy < yOffset)
            {
                toy = yOffset;
            }

            if(toy > this.geneNames.Length + yOffset)
            {
                toy = this.geneNames.Length + yOffset;
            }

            if(tox > this.ontNames.Length + xOffset)
            {
                tox = this.ontNames.Length + xOffset;
            }
            // Redraws at once through a temporary Graphics, which the using block disposes,
            // instead of waiting for Paint.
            using (Graphics g = CreateGraphics()) doDraw(g);
        }



        protected void endBox(Object source, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }


            // Only a click or drag that began inside the grid is handled here; header clicks were
            // settled in startBox.
            if (boxStart)
            {
                boxStart = false;

               
                if (matrix != null)
                {
                    int x;
                    int y;
                    int width;
                    int height;

                    int xx1 = this.fromx;
                    int xx2 = this.tox;
                    int yy1 = this.fromy;
                    int yy2 = this.toy;



                    // The box is normalized the same way as in drawBoundingBox.
                    if (xx1 > xx2)
                    {
                        x = xx2;
                        width = xx1 - xx2;

                      
                    }
                    else
                    {
                        x = xx1;
                        width = xx2 - xx1;
                    }

                    if (yy1 > yy2)
                    {
                        y = yy2;
                        height = yy1 - yy2;
                    }
                    else
                    {
                        y = yy1;
                        height = yy2 - yy1;
                    }

                    // geneNameIndex holds the column offset and indexes ontNames; ontNameIndex
                    // holds the row offset and indexes geneNames.
                    int geneNameIndex = x - xOffset;
                    int ontNameIndex = y - yOffset;


                   
                    // A click without movement, with a cell recorded by the last tooltip, selects
                    // just that cell.
                    if (height == 0 && width == 0 && lastGeneToolTip >= 0 && lastOntToolTip >= 0)
                    {
                        this.selectedGeneNames = new bool[this.geneNames.Length];
                        this.selectedOntologyTerms = new bool[this.ontNames.Length];

                        this.selectedGeneNames[lastGeneToolTip] = true;
                        this.selectedOntologyTerms[lastOntToolTip] = true;

                        if (selectionChangedHandler != null)
                        {
                            selectionChangedHandler.Invoke(this, EventArgs.Empty);
                        }
                    }
                    else if (ontNameIndex >= 0 && geneNameIndex >= 0)
                    {
                        // Otherwise every cell in the box is tested, edges included: (35, 40) to
                        // (37, 41) covers columns 5 to 7 and rows 10 to 11, six cells. A plain
                        // click with no recorded tooltip tests only the cell under the pointer.
                        this.selectedGeneNames = new bool[this.geneNames.Length];
                        this.selectedOntologyTerms = new bool[this.ontNames.Length];

                        for (int i = geneNameIndex; i <= geneNameIndex + width && i < ontNames.Length; i++)
                        {
                            Hashtable column = (Hashtable)matrix[ontNames[i]];



                            for (int j = ontNameIndex; j <= ontNameIndex + height && j < geneNames.Length; j++)
                            {
                                if (column.ContainsKey(geneNames[j]))
                                {
                                    bool[] map = (bool[])column[geneNames[j]];

                                    bool draw = false;

                                    // A cell qualifies only if one of its flags is on and enabled
                                    // in drawMap; flags beyond drawMap's length are ignored.
                                    for (int k = 0; k < map.Length; k++)
                                    {
                                        if (drawMap.Length <= k)
                                        {
                                            break;
                                        }

                                        if (map[k] && drawMap[k])
                                        {
                                            draw = true;
                                            break;
                                        }
                                    }


                                    if (draw)
                                    {



                                        // The cell must also be drawn in a non-background color in
                                        // offScreenBmp to be selected.
                                        Color c = this.offScreenBmp.GetPixel(i + xOffset, j + yOffset);

                                        if (
                                            c.A != backgroundColor.A
                                            ||
                                            c.B != backgroundColor.B
                                            ||
                                            c.G != backgroundColor.G
                                            ||
                                            c.R != backgroundColor.R
                                          )
                                        {
                                            this.selectedGeneNames[j] = true;
                                            this.selectedOntologyTerms[i] = true;
                                        }


                                    }
                                }
                            }
                        }

                        if (selectionChangedHandler != null)
                        {
                            selectionChangedHandler.Invoke(this, EventArgs.Empty);
                        }
                    }

                }


                using (Graphics g = CreateGraphics()) doDraw(g);

                
            }
            
        }

        #region Component Designer generated code
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Drag corners in control pixels: from is where the left button went down, and to is the
		/// clamped current corner.
		/// </summary>
		protected int fromx = 0;
		protected int fromy = 0;
		protected int tox = 0;
		protected int toy = 0;

        protected int oldtox = 0;
        protected int oldtoy = 0;

		/// <summary>
		/// Holds one checkable item per type passed to addTypes.
		/// </summary>
		private System.Windows.Forms.ContextMenu contextMenu1;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns mainToolTip, so disposing the container releases the tooltip as
			// well.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.mainToolTip = new System.Windows.Forms.ToolTip(this.components);
            // 
            // MatrixViewer
            // 
            this.ContextMenu = this.contextMenu1;
            this.Name = "MatrixViewer";
            this.Size = new System.Drawing.Size(150, 110);

        }
		#endregion


		#region Event Handlers
		

		/// <summary>
		/// Toggles the clicked item's check and swaps colorMap and stats for empty tables before
		/// the repaint that Invalidate requests; cacheColorMap is kept, so a key gets its earlier
		/// color back.
		/// </summary>
		private void showPositivesMenu_Click(Object sender, EventArgs e)
		{
			MenuItem m = (MenuItem) sender;
			m.Checked = !m.Checked;
            colorMap= new System.Collections.Hashtable();
            this.stats = new Hashtable();
			replotData = true;
			Invalidate();
		}

        /// <summary>
        /// Standalone demo: loads an OBO ontology and an association file, attaches a viewer to an
        /// auto-scrolling panel and runs the form.
        /// </summary>
        public static void aMain(String [] args)
        {
            OBOReader or = new OBOReader();

            or.FileName = @"c:\GEOSOFT\gene_ontology.obo.txt";

            or.Init();

            Concept c = or.MetaInformation[(int)DataAspect.BIOLOGICAL].RootConcept;
            GOInstanceReader reader = new GOInstanceReader();

            // The reader gets a model built from the biological aspect and takes its fields from
            // the column numbers set below.
            reader.conceptModel = new ConceptModel(or.MetaInformation[(int)DataAspect.BIOLOGICAL]);
            reader.FileName = @"c:\GEOSOFT\gene_association.goa_human";
            reader.DatabaseIdColumn = 0;
            reader.DatabaseNameColumn = 1;
            reader.GoIdColumn = 4;
            reader.NoColumns = 15;
            reader.init();

            Form f1 = new Form();


            System.Windows.Forms.Panel panel1 = new Panel();
            panel1.Size = new Size(200, 200);
            panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left;

            MatrixViewer mv1 = new MatrixViewer();
            mv1.Size = panel1.Size;
            mv1.addTypes(new string[]{"bark", "woof"});
            // setConceptModel must come before changeConsumer, because the init it triggers reads
            // conceptModel.
            mv1.setConceptModel(reader.conceptModel);
            mv1.changeConsumer(reader.conceptModel,
                new GraphChangedEventArgs(reader.conceptModel.Concept.AllConcepts[39],
                GraphChangedEventArgs.REASON.MODIFIED));

            mv1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            panel1.Controls.Add(mv1);




            f1.Controls.Add(panel1);
            f1.Size = new Size(500, 500);

            panel1.AutoScroll = true;

            // Called by hand once mv1 has a Parent, since no Resize has hooked or sized it yet;
            // the null sender is only used when Parent is null.
            mv1.ParentOnResize(null, EventArgs.Empty);
            panel1.Invalidate();
            Application.Run(f1);

           
        }
		#endregion

 

        

        /// <summary>
        /// One tooltip is shared by header and cell hovers, and each SetToolTip call replaces its
        /// text.
        /// </summary>
        private System.Windows.Forms.ToolTip mainToolTip;

        



    }
}
