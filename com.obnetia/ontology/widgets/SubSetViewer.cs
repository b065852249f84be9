/*
 * Draws a concept graph as nested, alternately split rectangles whose shares follow scores from a
 * ScoreModel, and lets the user click and double-click into it. drawConcepts renders into a cached
 * off-screen bitmap and records each rectangle with its concept, relation, orientation and
 * depth-limit flag in five index-aligned lists, which the mouse handlers hit-test by index.
 * Concept, score and selection models push changes through the consumer methods, which mostly set
 * replotData so the next paint rebuilds bitmap and lists. Parent resizes are watched to keep the
 * control at least 300 by 300 pixels.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using com.obnetia.ontology.connection;
using com.obnetia.ontology.model;
using com.obnetia.widget;
using com.obnetia.util;

namespace com.obnetia.ontology.widgets
{
	public partial class SubSetViewer : UserControl, IOntologyBrowser
	{
		/// <summary>
		/// Only values 1 and 2 draw anything in doAnimation; the initial -1 paints nothing while
		/// animating is set.
		/// </summary>
		protected int AnimationStage = -1;
		protected ArrayList relationList = null;
		public GraphSelectionModel selectionModel = null;
		/// <summary>
		/// Indices into rectangleList of the highlighted rectangles; null means none, and it must
		/// be cleared whenever the lists are rebuilt.
		/// </summary>
		protected int[] selectedItems = null;
		protected Relation currentRelation = null;
		/// <summary>
		/// rectangleList, conceptList, orientationList, relationList and magnificationList are
		/// parallel: every entry drawConcepts records, hatch strips included, adds exactly one item
		/// to each, so one index addresses all five.
		/// </summary>
		protected ArrayList rectangleList = null;
		/// <summary>
		/// Frames used by doAnimation; stage 2 shades the part of newRectangle that lies outside
		/// oldRectangle.
		/// </summary>
		protected Rectangle oldRectangle;
		protected Rectangle newRectangle;
		/// <summary>
		/// Created at the control's size the first time stage 2 runs and reused afterward.
		/// </summary>
		protected Bitmap OverLayBitmap = null;
		protected ArrayList conceptList = null;
		protected ArrayList orientationList = null;
		protected ArrayList magnificationList = null;
		/// <summary>
		/// Holds the last full rendering so ordinary repaints and selection highlights only blit it
		/// instead of recursing again.
		/// </summary>
		protected Graphics offScreenDC = null;
		protected Bitmap offScreenBmp = null;
		/// <summary>
		/// Kept so the same delegate instance can later be detached from the parent's Resize event.
		/// </summary>
		protected EventHandler parentHandler = null;
		protected ArrayList forwardHistory = null;
		protected ArrayList backwardHistory = null;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Ensures the parent Resize handler is attached only once.
		/// </summary>
		protected bool addedParentResize = false;
		/// <summary>
		/// When true, the next doDraw rebuilds the bitmap and all hit-test lists.
		/// </summary>
		protected bool replotData = true;
		/// <summary>
		/// Orientation given to the root rectangle: false splits it top to bottom, true left to
		/// right; a double-click copies the clicked rectangle's orientation here.
		/// </summary>
		protected bool STARTORIENTATION = false;
		protected ConceptModel conceptModel = null;
		protected ScoreModel scoreModel = null;
		protected int TotalFreq = 0;
		/// <summary>
		/// Concept drawn as the outermost rectangle; set from the concept model's root or from a
		/// selection event.
		/// </summary>
		public Concept currentConcept = null;
		/// <summary>
		/// Alpha 50 lets nested fills stack, so deeper levels show darker blue and selected areas a
		/// red tint over what lies beneath.
		/// </summary>
		protected System.Drawing.Brush unselectedBrush = new SolidBrush( Color.FromArgb(50,Color.Blue) );
		protected System.Drawing.Brush selectedBrush = new SolidBrush( Color.FromArgb(50,Color.Red) );
		protected bool animating = false;

    
		public SubSetViewer()
		{
			InitializeComponent();
			// A double-click needs both handlers: the first click's MouseUp selects a rectangle,
			// then the second MouseDown, with Clicks equal to 2, navigates into it.
			this.Paint +=new PaintEventHandler(this.doPaint);
			this.MouseUp += new MouseEventHandler( this.doSelection );
			this.MouseDown += new MouseEventHandler( this.navigationSelection );
			// Opaque skips background erasing; doDraw and both animation stages fill the whole
			// client area themselves.
			this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer,true);
			this.SetStyle(System.Windows.Forms.ControlStyles.Opaque,true);
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint,true);
		}

		protected void navigationSelection(object sender, MouseEventArgs e) {
      // Only the second MouseDown of a double-click continues.
      if(e.Clicks != 2) {
        return;
      }
      // Requires the selection left by the first click's MouseUp in doSelection.
      if(selectedItems == null || selectedItems.Length == 0) {
        return;
      }
      Concept selectedConcept = null;
      Relation selectedRelation = null;
      // This local shadows the oldRectangle field; it carries the hit rectangle as the starting
      // frame for navigateTo.
      Rectangle oldRectangle = new Rectangle(0,0,0,0);
      Rectangle select = new Rectangle(e.X-1,e.Y-1,2,2);
      bool orient = false;
      // Scans from the last entry so the deepest, most recently drawn rectangle under the 2x2
      // probe wins, matching doSelection.
      for(int i=rectangleList.Count;i>0;i--) {
        int index = i-1;
        Rectangle r = (Rectangle)rectangleList[index];
        if(r.IntersectsWith(select)) {
          Concept tmpC = (Concept)conceptList[index];
          Relation tmpR = (Relation)relationList[index];
          if( ((bool)orientationList[index]) == false) {
            orient = false;
          } else {
            orient = true;
          }
          selectedConcept = tmpC;
          selectedRelation = tmpR;
          oldRectangle = r;
          // The next plot starts with the clicked rectangle's split direction.
          this.STARTORIENTATION = orient;
          break;
        }
      }
              
      // Passes the model's root concept, the clicked concept, the hit rectangle and the full
      // client area as the target frame.
      if(selectedConcept != null) {
        this.navigateTo(this.conceptModel.Concept,
                        selectedConcept,
                        oldRectangle,
                        new Rectangle(0,0,this.Width,this.Height));
      } 
      // Root entries carry a null relation, so double-clicking the outermost rectangle or its
      // hatch strip notifies nobody; currentRelation is set first, so selectionConsumer returns
      // early for a notification about this same relation.
      if(selectedRelation != null) {
        this.currentRelation = selectedRelation;
        this.selectionModel.setSelection(this.currentRelation);
      }
		}

		protected void doPaint(object source, PaintEventArgs e) {
      if(this.animating) {
        this.doAnimation(e.Graphics);
        return;
      }
			this.doDraw(e.Graphics);
		}

		protected void doAnimation(System.Drawing.Graphics g) {
			// Stage 1 shows the cached plot with newRectangle outlined in black.
			if(this.AnimationStage == 1) {
				g.FillRectangle(System.Drawing.Brushes.White,0,0,this.Width,this.Height);
				g.DrawImage(this.offScreenBmp,0,0);
				g.DrawRectangle(System.Drawing.Pens.Black,this.newRectangle);
			} else if(this.AnimationStage == 2) {
				if(this.OverLayBitmap == null) {
					this.OverLayBitmap = new Bitmap(this.Width,this.Height,this.CreateGraphics());
				}
				// The overlay starts fully cyan, paints newRectangle gray, then resets
				// oldRectangle to cyan; after MakeTransparent only the gray frame between the two
				// rectangles covers the plot.
				System.Drawing.Graphics og = System.Drawing.Graphics.FromImage(this.OverLayBitmap);
				og.FillRectangle(System.Drawing.Brushes.Cyan,0,0,this.Width,this.Height);
				og.FillRectangle(System.Drawing.Brushes.LightGray,this.newRectangle);
				og.FillRectangle(System.Drawing.Brushes.Cyan,this.oldRectangle);
				og.Dispose();
				this.OverLayBitmap.MakeTransparent(System.Drawing.Color.Cyan);
				g.FillRectangle(System.Drawing.Brushes.White,0,0,this.Width,this.Height);
				g.DrawImage(this.offScreenBmp,0,0);
				g.DrawImage(this.OverLayBitmap,0,0);
				g.DrawRectangle(System.Drawing.Pens.Black,this.newRectangle);
			}
		}

		protected void doDraw(System.Drawing.Graphics g) {
			if(replotData) {
				// The bitmap and its Graphics are always created together, so checking the bitmap
				// is enough to release both before replacement.
				if(this.offScreenBmp != null) {
					this.offScreenDC.Dispose();
					this.offScreenBmp.Dispose();
				}
				// The rectangles are laid out anew, so earlier selected indices no longer hold.
				this.selectedItems = null;
				// Sized to the current client area and made compatible with the paint Graphics.
				this.offScreenBmp = new System.Drawing.Bitmap(this.Width,this.Height,g);
				this.offScreenDC = System.Drawing.Graphics.FromImage(this.offScreenBmp);
				offScreenDC.FillRectangle(System.Drawing.Brushes.LightGray,0,0,this.Width,this.Height);
				this.rectangleList = new ArrayList();
				this.conceptList = new ArrayList();
				this.magnificationList = new ArrayList();
				this.relationList = new ArrayList();
				this.orientationList = new ArrayList();
				// Starts at depth 0 with maxDepth 4, so at most five nested levels are drawn, the
				// fifth in solid blue.
				drawConcepts(this.offScreenDC,this.currentConcept,(Relation)null,0,0,this.Width,this.Height,this.STARTORIENTATION,0,4);	
        replotData = false;
			} 
      g.DrawImage(this.offScreenBmp,0,0);
			// Highlights go on the screen Graphics, not the bitmap, so changing the selection
			// needs only a repaint; all fills come before all outlines so no outline is covered by
			// another translucent fill.
			if(this.selectedItems != null) {
				for(int i = 0; i<this.selectedItems.Length; i++) {
					Rectangle select = (Rectangle)this.rectangleList[this.selectedItems[i]];
					g.FillRectangle(this.selectedBrush,select);
				}
				for(int i = 0; i<this.selectedItems.Length; i++) {
					Rectangle select = (Rectangle)this.rectangleList[this.selectedItems[i]];
					g.DrawRectangle(System.Drawing.Pens.Red,select);
				}
			}
		}

		/// <summary>
		/// New scores change every share, so the whole layout is rebuilt on the next paint.
		/// </summary>
		public void scoreConsumer(ScoreModel sm, ScoreModelEventArgs args) {
			this.replotData = true;
			this.Invalidate();
		}

		public void setScoreModel(ScoreModel sm) {
			// Moves the subscription: the old model stops notifying this viewer before the new one
			// starts.
			if(this.scoreModel != null) {
				this.scoreModel.removeConsumer(this);
			}
			this.scoreModel = sm;
			this.scoreModel.addConsumer(this);
		}

		public void selectionConsumer(GraphSelectionModel gsm, GraphSelectionEventArgs args) {
			// Returns for the relation already shown; since navigationSelection assigns
			// currentRelation before calling setSelection, a notification about that same relation
			// does nothing here.
			if(this.currentRelation == args.Relation) {
				return;
			}
			this.currentRelation = args.Relation;
			// A non-null relation roots the plot at the event's concept; a null relation returns
			// to the concept model's root.
			if(this.currentRelation != null) {
				this.currentConcept = args.Concept;
			} else {
				this.currentConcept = this.conceptModel.Concept;
			}
			// Resets selection and orientation; Refresh repaints at once rather than waiting as
			// Invalidate does.
			this.selectedItems = null;
			this.STARTORIENTATION = false;
			this.replotData = true;
			this.Refresh();
		}

		public void setSelectionModel(GraphSelectionModel gm) {
			if(this.selectionModel != null) {
				this.selectionModel.removeConsumer(this);
			}
			this.selectionModel = gm;
			this.selectionModel.addConsumer(this);
		}
    public void setConceptModel(ConceptModel cm) {
      if(this.conceptModel != null) {
        this.conceptModel.removeConsumer(this);
      }
      this.conceptModel = cm;
      this.conceptModel.addConsumer(this);
			// Resets the view to the new model's root with no selection; no repaint is requested
			// here, so the change appears at the next paint.
			this.selectedItems = null;
			this.currentConcept = this.conceptModel.Concept;
			this.currentRelation = null;
			this.replotData = true;
    }

		public void changeConsumer(ConceptModel con, GraphChangedEventArgs args) {
			if(args.ConceptChanged == true) {
        // Only a concept change whose Reason is NEW_CONCEPT triggers a replot; other changes keep
        // the cached plot.
        if(args.Reason == GraphChangedEventArgs.NEW_CONCEPT) {
				  this.replotData = true;
				  this.Invalidate();
        }
			}
		}

		/// <summary>
		/// Depth-first walk upward: returns c followed by every ancestor reached through navigable
		/// relations whose toConcept is c. navChecker, keyed by acc, records visited concepts so
		/// cycles and shared ancestors are listed once; a concept already present yields an empty
		/// list, so a fresh Hashtable gives the full result.
		/// </summary>
		protected static ArrayList getParentConcepts(Concept c, Hashtable navChecker) {
			ArrayList parents = new ArrayList();
			if(navChecker.ContainsKey(c.acc)) {
				return parents;
			}
			navChecker.Add(c.acc,null);
			parents.Add(c);
			for(int i=0; i<c.relations.Length; i++) {
				if(c.relations[i].fromConcept != null && c.relations[i].toConcept == c) {
					if(c.relations[i].IsNavigable) {
						ArrayList relationHolder = getParentConcepts(c.relations[i].fromConcept,
                                                                 navChecker);
						parents.AddRange(relationHolder);
					}
				}
			}
			return parents;
		}

    public class HistoryObject {
      private Rectangle FromRectangle;
      private Rectangle ToRectangle;
      private Concept FromConcept;
      private Concept ToConcept;
    }
    
    /// <summary>
    /// Relation currently shown, or null after setConceptModel or when a selection clears it.
    /// </summary>
    public Relation getRelation() {
      return this.currentRelation;
    }

		/// <summary>
		/// Lays out one concept and, recursively, its children inside the rectangle given by xpos,
		/// ypos, nwidth and nheight: the concept keeps a label strip and each child gets a strip
		/// along the split axis sized by score plus one over the total. vertical means strips run
		/// left to right; each child is drawn with the opposite orientation one level deeper.
		/// </summary>
		protected void drawConcepts(Graphics g,
                                Concept startConcept,
                                Relation rel,
                                int xpos,
                                int ypos,
                                int nwidth,
                                int nheight,
                                bool vertical,
                                int depth,
                                int maxDepth) {
			if(depth > maxDepth) {
				return;
			}
			if(startConcept == null) {
				return;
			}
			double total = 0;
			// Adding one gives a zero score a share of one unit; children whose score is -1 come
			// out as zero and are left out of both the total and the drawing.
			double conceptScore = this.scoreModel.getScore(startConcept) + 1;
			total += conceptScore;
			int relCount = 0;
			// Example: own score 1 and two qualifying children scored 0 and 2 give a total of 2 +
			// 1 + 3 = 6, so with 99 pixels along the split axis the label strip gets 33 and the
			// children 16.5 and 49.5.
			for(int i=0;i<startConcept.relations.Length;i++) {
				double score = this.scoreModel.getScore(startConcept.relations[i].toConcept) + 1;
				if(startConcept.relations[i].fromConcept.Equals(startConcept) &&
                 startConcept.relations[i].IsNavigable &&
                 score != 0) {
					total += score;
					relCount ++;
				}
			}
			int outline = 1;
			System.Drawing.Pen currentPen = System.Drawing.Pens.Black;
			// Border thickness shrinks with depth: 4 pixels at the root, 2 at depth 1, then 1.
			if(depth == 0) {
				outline = 4;
			} else if(depth == 1) {
				outline = 2;
			}
			// The last level is solid; upper levels use the translucent brush so nesting darkens.
			if(depth == maxDepth) {
				g.FillRectangle(System.Drawing.Brushes.Blue,xpos,ypos,nwidth,nheight);
			} else {
				g.FillRectangle(this.unselectedBrush,xpos,ypos,nwidth,nheight);
			}
			// When vertical the thick edges are bottom and right with thin lines along top and
			// bottom; otherwise the thick edges are left and top with thin lines down both sides.
			if(vertical)  {
				g.FillRectangle(System.Drawing.Brushes.Black,xpos,nheight+ypos-outline,nwidth,outline);
				g.FillRectangle(System.Drawing.Brushes.Black,xpos+nwidth-outline,ypos,outline,nheight);
				g.DrawLine(System.Drawing.Pens.Black,xpos,ypos,xpos+nwidth,ypos);
				g.DrawLine(System.Drawing.Pens.Black,xpos,nheight+ypos,nwidth+xpos,nheight+ypos);
			} else {
				g.FillRectangle(System.Drawing.Brushes.Black, xpos, ypos, outline, nheight);
				g.FillRectangle(System.Drawing.Brushes.Black, xpos, ypos, nwidth, outline);
				g.DrawLine(System.Drawing.Pens.Black,xpos,ypos,xpos,nheight+ypos);
				g.DrawLine(System.Drawing.Pens.Black,xpos+nwidth,ypos,xpos+nwidth,ypos+nheight);
			}
			// Moves the start of the split axis in by one pixel, so strips begin inside the
			// parent's leading edge.
			if(vertical) {
			  xpos += 1;
				nwidth -= 1;
			} else {
			  ypos += 1;
			  nheight -= 1;
			}
			// inc is the running position along the split axis where the next strip begins.
			double inc = 0;
			if(vertical) { 
				inc = xpos;
			} else {
				inc = ypos;
			}
			double ratio=0;
			if(vertical) {
				if(conceptScore != 0) {
					ratio = ((double)nwidth*conceptScore/total);
					// At the depth limit the label may use the whole extent, since no children
					// follow.
					if(depth == maxDepth) {
						ratio = nwidth;
					}
					// Labels are tried only in strips wider than 4 pixels and drawn only if the
					// wrapped text height plus the border fits in the available height.
					if(ratio>4) {
            SizeF dimen = g.MeasureString(startConcept.name,
                                          this.Font,
                                          (int)ratio);
						if(dimen.Height + outline < nheight) {
							RectangleF r = new RectangleF(xpos,ypos,(int)ratio,nheight);
							g.DrawString(startConcept.name,
                           this.Font,
                           System.Drawing.Brushes.Black,
                           r);
						}
					}
					inc += ratio;
				}
			} else {
				if(conceptScore != 0) {
					ratio = ((double)nheight*conceptScore/total);
					if(depth == maxDepth) {
						ratio = nheight;
					}
					if(ratio>4) {
            SizeF dimen = g.MeasureString(startConcept.name,
                                          this.Font,
                                          nwidth);
						if(dimen.Height+outline < (int)ratio) {
              RectangleF r = new RectangleF(xpos,ypos,nwidth,(int)ratio);
							g.DrawString(startConcept.name,
                           this.Font,
                           System.Drawing.Brushes.Black,
                           r);
						}
					}
					inc += ratio;
				}
			}
			// Records the whole inset rectangle, not just the label strip, so a click that misses
			// every child resolves to this concept.
			this.rectangleList.Add(
        new Rectangle(xpos,ypos,nwidth,nheight)
      );
			this.conceptList.Add(startConcept);
			this.orientationList.Add(vertical);
			this.relationList.Add(rel);
			// magnificationList marks depth-limit rectangles and hatch strips with true.
			if(depth == maxDepth) {
				this.magnificationList.Add(true);
				return;
			} else {
				this.magnificationList.Add(false);
			}
			double X = conceptScore/total;
			double holdInc = 0;
			// Same filter and share as the totalling loop above, so the strips add up to the
			// extent left after the label.
			for(int i=0;i<startConcept.relations.Length;i++) {
				double score = this.scoreModel.getScore(startConcept.relations[i].toConcept) + 1;
				if(startConcept.relations[i].fromConcept.Equals(startConcept) &&
                 startConcept.relations[i].IsNavigable &&
                 score != 0) {
					double holder = 0;
					double ratio2 = score/total;
					X += ratio2;
					if(vertical) { 
						holder = nwidth * ratio2;
					} else { 
						holder = nheight * ratio2;
					}
					// Children of 4 pixels or less are not drawn and do not advance inc; their
					// shares pile up in holdInc, so the drawn children close up and the skipped
					// space gathers at the end.
					if(holder>4) {
						if(vertical) {
							// A vertical parent gives each child a column at inc across the full
							// height, which the child splits top to bottom.
							this.drawConcepts(g,
                                startConcept.relations[i].toConcept,
                                startConcept.relations[i],
                                (int)inc,
                                ypos,
                                (int)holder,
                                nheight,
                                false,
                                depth+1,
                                maxDepth);
						} else {
							// A horizontal parent gives each child a row at inc across the full
							// width, which the child splits left to right.
							this.drawConcepts(g,
                                startConcept.relations[i].toConcept,
                                startConcept.relations[i],
                                xpos,
                                (int)inc,
                                nwidth,
                                (int)holder,
                                true,
                                depth+1,
                                maxDepth);
						}
						inc += holder;
					} else {
						holdInc += holder;
					}		
				}	
			}
			// Skipped children are shown as one strip of alternating blue and black one-pixel
			// lines from inc to the far end, recorded under the parent concept and relation, so
			// clicking it selects the parent.
			if(holdInc != 0) {
				int begin = (int)inc;
				if(vertical) {
					bool alter = true;
					// Example: xpos 10 and nwidth 90 draw lines from begin up to x 98, stopping
					// two pixels short of the right edge.
					for(int i=begin;i<=xpos+nwidth -2;i++) {
						if(alter) {
							g.DrawLine(System.Drawing.Pens.Blue,i,ypos+1,i,nheight-1+ypos);
						} else {
							g.DrawLine(System.Drawing.Pens.Black,i,ypos+1,i,nheight-1+ypos);
						}
						alter = !alter;
					}
					this.rectangleList.Add(
            new Rectangle(begin,ypos+1,nwidth-(begin-xpos),nheight-1)
          );
				} else {
					bool alter = true;
					for(int i=begin;i<=ypos+nheight-2;i++) {
						if(alter) {
							g.DrawLine(System.Drawing.Pens.Blue,xpos+1,i,xpos+nwidth-1,i);
						} else {
							g.DrawLine(System.Drawing.Pens.Black,xpos+1,i,xpos+nwidth-1,i);
						}
						alter = !alter;
					}
					this.rectangleList.Add(
            new Rectangle(xpos+1,begin,nwidth-1,nheight-(begin-ypos))
          );
				}				
				this.conceptList.Add(startConcept);
				this.magnificationList.Add(true);
				this.orientationList.Add(vertical);
				this.relationList.Add(rel);
			} else {
				// With no skipped children, only the final strip position and the far edge are
				// written to the console.
				if(vertical) {
					System.Console.WriteLine(
            "{0}\t{1}",
            (int)inc,
            nwidth+xpos
          );
				} else {
					System.Console.WriteLine(
            "{0}\t{1}",
            (int)inc,
            nheight+ypos
          );
				}
			}
		}
    


		protected void doSelection(object sender, MouseEventArgs e) {
			// Clicks during an animation change nothing.
			if(this.animating == true) {
				return;
			}
			ArrayList selectionIndices = new ArrayList();
			Rectangle select = new Rectangle(e.X-1,e.Y-1,2,2);
			// Takes only the last-drawn rectangle under the 2x2 probe, so selectedItems ends with
			// zero or one index; a click that hits nothing clears the highlight.
			for(int i=this.rectangleList.Count;i>0;i--) {
				int index = i-1;
				if( ((Rectangle)this.rectangleList[index] ).IntersectsWith(select) == true ) {
					selectionIndices.Add(index);
					break;
				}
			}
			this.selectedItems = new int[selectionIndices.Count];
			// Array.Copy unboxes the ints held by the ArrayList into the int array.
			System.Array.Copy(selectionIndices.ToArray(),0,this.selectedItems,0,this.selectedItems.Length);
			this.Invalidate();
		}

		protected override void OnResize(System.EventArgs e) {
			// The parent Resize subscription is made here because the control has no Parent during
			// construction.
			if(this.Parent != null) {
				if(this.addedParentResize == false) {
					this.parentHandler = new EventHandler(this.ParentOnResize);
					this.Parent.Resize += this.parentHandler;
					this.addedParentResize = true;
				}
			}
			// replotData is set on both sides of base.OnResize, so even if a paint during that
			// call consumes the flag, the Invalidate below still rebuilds at the new size.
			this.replotData = true;
			base.OnResize(e);
			this.replotData = true;
			this.Invalidate();
			this.replotData = true;
		}

		public void ParentOnResize(object sender, EventArgs e) {
			// Once the control has left its parent, the handler removes itself from the sender's
			// Resize event.
			if(this.Parent == null) {
				((Control)sender).Resize -= this.parentHandler;
				return;
			}
			// Keeps the control at least 300 by 300: a too-small parent dimension pins that side
			// at 300 and drops the anchor toward its far edge, while a large enough parent is
			// filled completely. Example: a parent 250 wide and 400 tall gives width 300 with the
			// current height kept, anchored top, bottom and left.
			int heightMinSize = 300;
			int widthMinSize = 300;
			if( (this.Parent.Height < heightMinSize) &&
          (this.Parent.Width < widthMinSize) ) {
				this.Size = new System.Drawing.Size(widthMinSize,heightMinSize);
				this.Anchor = System.Windows.Forms.AnchorStyles.Top|
          System.Windows.Forms.AnchorStyles.Left;
			} else if(this.Parent.Height < heightMinSize) {
				this.Size = new System.Drawing.Size(this.Width, heightMinSize);
				this.Anchor = System.Windows.Forms.AnchorStyles.Top|
          System.Windows.Forms.AnchorStyles.Left|
          System.Windows.Forms.AnchorStyles.Right;
			} else if(this.Parent.Width < widthMinSize) {
				this.Size = new System.Drawing.Size(widthMinSize, this.Height);
				this.Anchor = System.Windows.Forms.AnchorStyles.Top|
          System.Windows.Forms.AnchorStyles.Bottom|
          System.Windows.Forms.AnchorStyles.Left;
			} else {
				this.Size  = new System.Drawing.Size(this.Parent.Width, this.Parent.Height);
				this.Anchor = System.Windows.Forms.AnchorStyles.Right|
          System.Windows.Forms.AnchorStyles.Left|
          System.Windows.Forms.AnchorStyles.Top|
          System.Windows.Forms.AnchorStyles.Bottom;
			}
			this.Invalidate();
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			//
			// SubSetViewer
			//
			this.components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Standalone demo: loads an OBO file, hosts a viewer in a 200 by 200 auto-scrolling panel
		/// inside a 500 by 500 form, applies the minimum-size rule once and runs the message loop.
		/// </summary>
		public static void aMain(string[] args) {
			System.Windows.Forms.Form form = new System.Windows.Forms.Form();
			OBOReader f = new OBOReader();
			f.FileName = @"c:\GEOSOFT\goslim_generic.obo.txt";
			f.Init();
			Concept r = f.MetaInformation[1].RootConcept;
      Random rng = new Random();
      Hashtable scri = new Hashtable();
			Panel p2 = new Panel();
			p2.Size = new System.Drawing.Size(200,200);
			p2.Anchor = System.Windows.Forms.AnchorStyles.Right|
        System.Windows.Forms.AnchorStyles.Left|
        System.Windows.Forms.AnchorStyles.Top|
        System.Windows.Forms.AnchorStyles.Bottom;
			SubSetViewer p = new SubSetViewer();
			p.Size = p2.Size;
			p.Anchor = System.Windows.Forms.AnchorStyles.Right|
        System.Windows.Forms.AnchorStyles.Left|
        System.Windows.Forms.AnchorStyles.Top|
        System.Windows.Forms.AnchorStyles.Bottom;
			p2.Controls.Add(p);
			form.Controls.Add(p2);
			form.Size = new System.Drawing.Size(500,500);
			p2.AutoScroll = true;
			// Called directly because the viewer was added before its parent Resize hook existed;
			// sender is only read when Parent is null.
			p.ParentOnResize(null,System.EventArgs.Empty);
			p2.Invalidate();
			System.Windows.Forms.Application.Run(form);	

		}
		
			
	}
}
