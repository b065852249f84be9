/*
 * Draws a radial map of an ontology around one concept inside a Windows Forms control and lets the
 * user move through it. recalculateGraph walks the concept's navigable relations with
 * calculateConcept down to maxDepth levels. That walk fills the parallel arrays conceptPoints and
 * visibleConcepts, with index 0 as the centre, and the visibleRelationships table of edges keyed
 * by parent index. doDraw rebuilds an off-screen bitmap and a framing overlay whenever replotData
 * is set, then copies both to the screen, so every layout change sets replotData and invalidates.
 * Mouse clicks, selection-model events and navigateTo all end in animate, which repaints
 * synchronously through several stages before recentring the map.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using com.obnetia.ontology.model;

namespace com.obnetia.ontology.widgets
{    
	
	/// <summary>
	/// Summary description for GoMap.
	/// </summary>
	public class GoMap : System.Windows.Forms.UserControl, IOntologyBrowser, IScoreBrowser, IConceptBrowser
	{
		/// <summary>
		/// Raised with empty arguments each time SelectedConcepts is assigned a non-null array.
		/// </summary>
		public event EventHandler ConceptsHandler; // EventHandler
		/// <summary>
		/// Delegate attached to the parent's Resize by OnResize, kept so ParentOnResize can detach
		/// the same instance.
		/// </summary>
		protected EventHandler parentHandler;
		protected ScoreModel scoreModel;

		public void scoreConsumer( ScoreModel sm, ScoreModelEventArgs args )
		{
		}

		/// <summary>
		/// Any change to the concept model forces a fresh layout on the next paint.
		/// </summary>
		public void changeConsumer (ConceptModel con, GraphChangedEventArgs args)
		{
			replotData = true;
			this.Invalidate(); 
		}

		/// <summary>
		/// Navigates only when the selected relation differs from the last one handled. A null
		/// relation returns the map to the concept model's own concept; otherwise the map moves to
		/// the concept carried by the event.
		/// </summary>
		public void selectionConsumer (GraphSelectionModel gsm, GraphSelectionEventArgs args)
		{
			if (currentRelation == args.Relation)
				return;

			if (args.Relation == null)
				navigateTo(conceptModel.Concept);
			else
				navigateTo(args.Concept);

			// Recorded after navigating, so a repeated event for the same relation is ignored.
			currentRelation = args.Relation;
		}

		public void setScoreModel(ScoreModel sm)
		{
			this.scoreModel = sm;
		}

		/// <summary>
		/// Removes itself from the previous model, if any, before adding itself to the new one.
		/// Passing null throws a NullReferenceException at addConsumer.
		/// </summary>
		public void setSelectionModel( GraphSelectionModel gm ){
			if ( this.selectionModel != null )
			{
				selectionModel.removeConsumer( this );
			}
			this.selectionModel = gm;
			selectionModel.addConsumer( this );
		}
		
		/// <summary>
		/// Same hand-over as setSelectionModel, then recentres on the model's concept through
		/// CurrentConcept, which requests a replot.
		/// </summary>
		public void setConceptModel( ConceptModel cm ){
			if ( this.conceptModel != null )
			{
				conceptModel.removeConsumer( this );
			}
			this.conceptModel = cm;
			conceptModel.addConsumer( this );
			
			CurrentConcept = conceptModel.Concept;
		}
		
		/// <summary>
		/// Radians added to both the start and stop arcs of the layout; animate resets it to 0 so
		/// transitions start unrotated.
		/// </summary>
		private float rotateFactor = 0;
		private Color forwardColor = Color.DarkBlue;
		private Color backwardColor = Color.Green; 
		/// <summary>
		/// Alpha multiplier between 0 and 1, applied to non-central edges and labels while animate
		/// fades them.
		/// </summary>
		protected float fadeFactor = 1.0f;

		//Important data for drawing animations
		protected int AnimationStage = 0;
		/// <summary>
		/// One drawn edge. from and to index into conceptPoints and visibleConcepts, depth is the
		/// depth of the parent concept, and inverse is true when the relation points into the
		/// parent rather than out of it.
		/// </summary>
		public struct VisibleRelationship
		{
			public Relation relation;
			public bool inverse;
			public int from, to, depth;
		}

		/// <summary>
		/// Per-spoke offsets from AnimationCenter drawn during stage 2; animate rewrites them every
		/// frame.
		/// </summary>
		private int[][] AnimationToPoints;
		private Concept [] AnimationConcept;
		private VisibleRelationship[] AnimationRelationship;
		/// <summary>
		/// Pixel point the stage-2 spokes radiate from.
		/// </summary>
		private int[] AnimationCenter;
		private Concept AnimationToConcept;
		/// <summary>
		/// Parent index whose edges stay fully opaque while stage 1 fades the others.
		/// </summary>
		private int AnimatingTo;

		// All concepts should be used but to be safe we will set the
		// default to some value to safe memory and drawing time
		protected int maxDepth = 2;
		protected Concept currentConcept;
		protected int maximumDepth;
		/// <summary>
		/// Radians added to rotateFactor per timer tick while a rotate button is held; 0 means
		/// stopped.
		/// </summary>
		protected float RotateIncrement = 0;
		/// <summary>
		/// Offsets applied to the graphics transform while stages 1 and 3 draw; animate sets both
		/// to 0.
		/// </summary>
		protected float xTrans = 0;
		protected float yTrans = 0;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// important components for drawing my
		// personal model
		protected float maxX, maxY, minX, minY;
		/// <summary>
		/// Pixels per layout unit, set by recalculateGraph so the layout fills the control.
		/// </summary>
		protected float xScale, yScale;
		protected float radius;
		/// <summary>
		/// Pixel position of each visible concept; entry i matches visibleConcepts[i], and entry 0
		/// is the current concept.
		/// </summary>
		protected int[][] conceptPoints;
		/// <summary>
		/// A concept reachable by several paths appears once per path.
		/// </summary>
		protected Concept[] visibleConcepts; 
		/// <summary>
		/// Indices into conceptPoints drawn as red dots by doDraw; cleared when the current concept
		/// changes.
		/// </summary>
		protected ArrayList selectedVisibleConcepts;
		/// <summary>
		/// Maps a parent index to an ArrayList of VisibleRelationship values, one per child edge.
		/// </summary>
		protected Hashtable visibleRelationships;
		/// <summary>
		/// When true, the next doDraw rebuilds the bitmaps and the layout, then clears the flag.
		/// </summary>
		protected bool replotData = true;

		/// <summary>
		/// Holds the laid-out map, so ordinary repaints only copy it.
		/// </summary>
		protected Bitmap offScreenBmp;
		/// <summary>
		/// Textured frame with an elliptical see-through window, drawn over the map on every paint.
		/// </summary>
		protected Bitmap dashBoardBmp;
		protected Graphics offScreenDC;
		protected GraphSelectionModel selectionModel;
		protected ConceptModel conceptModel;
		/// <summary>
		/// True for the whole run of animate. Meanwhile doSelection drops clicks and doDraw paints
		/// through doAnimation.
		/// </summary>
		private bool animating = false;
		/// <summary>
		/// Ensures OnResize subscribes to the parent's Resize only once.
		/// </summary>
		protected bool addedParentResize = false;
		private Image dashBoardTexture;

		// Sizing properties
		protected int minRadius = 15;
		protected int maxRadius = 50;

		// Rotation
		private Timer timer = new Timer();

		/// <summary>
		/// Last relation handled by selectionConsumer.
		/// </summary>
		protected Relation currentRelation = null;
		
		#region GoMap members
		/// <summary>
		/// Loads the button and frame images from the OntologyBrowserForm resources and wires
		/// painting and mouse selection. It also turns on double buffering and places four anchored
		/// buttons in the corners.
		/// </summary>
		public GoMap()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OntologyBrowserForm));
			ImageList imageList = new System.Windows.Forms.ImageList();	
			imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			imageList.ImageSize = new System.Drawing.Size(32, 32);
			imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			imageList.TransparentColor = System.Drawing.Color.Transparent;
			// Image 10 is tiled across dashBoardBmp by doDraw.
			dashBoardTexture = imageList.Images[10];
			
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.doPaint);
			this.MouseUp += new MouseEventHandler(this.doSelection);
			// Double buffering combined with AllPaintingInWmPaint skips the separate background
			// erase, so doPaint draws every pixel of each frame.
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			// ADD TOOLBOX BUTTONS
			Button btnScaleUp = new Button();
			btnScaleUp.Image = imageList.Images[6];
			btnScaleUp.Location = new Point(5, 5);
			btnScaleUp.Size = btnScaleUp.Image.Size;
			btnScaleUp.Anchor = AnchorStyles.Top|AnchorStyles.Left;
			btnScaleUp.Click += new EventHandler(this.ScaleUp);
			this.Controls.Add(btnScaleUp);

			Button btnScaleDown = new Button();
			btnScaleDown.Image = imageList.Images[7];
			// Positions use the control's size at construction; the Right anchor then keeps the
			// 5-pixel margin when the control is resized.
			btnScaleDown.Location = new Point(this.Width - 5 - btnScaleDown.Image.Width, 5);
			btnScaleDown.Size = btnScaleDown.Image.Size;
			btnScaleDown.Anchor = AnchorStyles.Top|AnchorStyles.Right;
			btnScaleDown.Click += new EventHandler(this.ScaleDown);
			this.Controls.Add(btnScaleDown);

			Button btnRotateRight = new Button();
			btnRotateRight.Image = imageList.Images[9];
			// Rotation runs from MouseDown to MouseUp: the first step happens at once and the
			// timer continues it.
			btnRotateRight.MouseDown += new MouseEventHandler(this.RotateRight);
			btnRotateRight.MouseUp += new MouseEventHandler(this.StopRotate);
			btnRotateRight.Location = new Point(this.Width - 5 - btnRotateRight.Image.Width, this.Height - 5 - btnRotateRight.Image.Height);
			btnRotateRight.Size = btnRotateRight.Image.Size;
			btnRotateRight.Anchor = AnchorStyles.Bottom|AnchorStyles.Right;
			this.Controls.Add(btnRotateRight);
			
			Button btnRotateLeft = new Button();
			btnRotateLeft.Image = imageList.Images[8];
			btnRotateLeft.MouseDown += new MouseEventHandler(this.RotateLeft);
			// Leaving this button also stops rotation.
			btnRotateLeft.MouseLeave += new System.EventHandler(this.StopRotate);
			btnRotateLeft.MouseUp += new MouseEventHandler(this.StopRotate);
			btnRotateLeft.Location = new Point(5, this.Height - 5 - btnRotateLeft.Image.Height);
			btnRotateLeft.Size = btnRotateLeft.Image.Size;
			btnRotateLeft.Anchor = AnchorStyles.Bottom|AnchorStyles.Left;
			this.Controls.Add(btnRotateLeft);

			// Half-second ticks drive ContinueRotate.
			this.timer.Interval = 500;
			timer.Tick += new EventHandler(ContinueRotate);
		}

		/// <summary>
		/// Shows one level fewer, with a floor of maxDepth 2. Fewer levels shrink the viewport in
		/// calculateViewport, so each ring is drawn larger.
		/// </summary>
		public void ScaleUp(object sender, EventArgs args)
		{
			if (maxDepth < 3)
				return;

			maxDepth -= 1;
			replotData = true;
			this.Refresh();
		}
		/// <summary>
		/// Adds one level up to 6: the check lets 5 become 6 and stops there.
		/// </summary>
		public void ScaleDown(object sender, EventArgs args)
		{
			if (maxDepth > 5)
				return;

			maxDepth += 1;
			replotData = true;
			this.Refresh();
		}

		public void StopRotate(object sender, EventArgs args)
		{
			RotateIncrement = 0;
			timer.Stop();
		}
		/// <summary>
		/// Overload for MouseUp; both overloads zero the increment and stop the timer.
		/// </summary>
		public void StopRotate(object sender, MouseEventArgs args)
		{
			RotateIncrement = 0;
			timer.Stop();
		}
		/// <summary>
		/// Applies one 0.2-radian step at once, then the timer repeats it every 500 ms. Holding for
		/// 1.6 s gives the first step plus three ticks, 0.8 radians in all.
		/// </summary>
		public void RotateRight(object sender, MouseEventArgs args)
		{
			RotateIncrement = 0.2f;
			rotateFactor += RotateIncrement;
			replotData = true;
			this.Refresh();
			timer.Start();
		}

		/// <summary>
		/// Each tick replots only while a rotate button is held, because StopRotate zeroes
		/// RotateIncrement.
		/// </summary>
		public void ContinueRotate(object sender, EventArgs arg)
		{
			if (RotateIncrement != 0)
			{
				rotateFactor += RotateIncrement;
				replotData = true;
				this.Refresh();
			}
		}

		/// <summary>
		/// Mirror of RotateRight with a negative step.
		/// </summary>
		public void RotateLeft(object sender, MouseEventArgs args)
		{
			RotateIncrement = -0.2f;
			rotateFactor += RotateIncrement;
			replotData = true;
			this.Refresh();
			timer.Start();
		}

		/// <summary>
		/// The getter always returns null.
		/// </summary>
		public Relation[] SelectedConcepts{
			
			get{
				return null;
			}

			// A null array is ignored without raising ConceptsHandler.
			set{
				if ( value== null ){
					return;
				}

				// add all the relations to the active relations
				Relation[] relations = value;

				Hashtable selectedRelations = new Hashtable();
				// Hashtable.Add throws ArgumentException if the same relation appears twice, and
				// then the event is not raised.
				for ( int i = 0; i < relations.Length; ++i ){
					selectedRelations.Add( relations[i], null );
				}
				Invalidate();

				if (ConceptsHandler != null)
					ConceptsHandler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Setting a concept clears the red selection marks and forces a replot. Setting null only
		/// stores it, so doDraw then paints a blank white area.
		/// </summary>
		protected Concept CurrentConcept{
			get{
				return currentConcept;
			}
			set{
				currentConcept = value;
				if (currentConcept == null)
					return;

				// reset the selected concepts
				selectedVisibleConcepts = null;

				// Are there more than 2 components to this viewer?
				maximumDepth = this.getMaximumDepth( currentConcept, 1 );
				if ( maxDepth > maximumDepth )
					maxDepth = maximumDepth;

				replotData = true;
				Invalidate();				
			}
		}

		public void createRelation(Relation rel)
		{

		}

		/// <summary>
		/// Deletion is handed to animateDelete; creation does nothing.
		/// </summary>
		public void deleteRelation(Relation rel)
		{
			animateDelete(rel);
		}

		/// <summary>
		/// Gathers every visible edge whose relation equals rel into a local list.
		/// </summary>
		protected void animateDelete(Relation rel)
		{
			ArrayList visible = new ArrayList();
			foreach (ArrayList relations in this.visibleRelationships.Values)
				foreach (VisibleRelationship vRel in relations)
					if (vRel.relation.Equals(rel))
						visible.Add(vRel);
		}

		/// <summary>
		/// Resolves a mouse-up to a concept or an edge. A concept within 20 pixels wins and
		/// triggers navigation; otherwise the edge with the smallest vertical offset under 100
		/// pixels has both ends marked. Clicks during animation are dropped, and any exception is
		/// written to the console.
		/// </summary>
		protected void doSelection(object sender, MouseEventArgs e){
			if (this.animating)
				return;

			// To speed up performance the concepts are not necessarily in order,
			// so we are forced to serach through them :-(
			try{
				if (visibleConcepts == null || visibleConcepts.Length == 0)
					return;

				selectedVisibleConcepts = new ArrayList();
				int closest = 0;
				// Distances are truncated to whole pixels, starting with the centre at index 0 as
				// the candidate.
				int mindistance = (int) Math.Sqrt((e.X-conceptPoints[0][0])*(e.X-conceptPoints[0][0])+(e.Y-conceptPoints[0][1])*(e.Y-conceptPoints[0][1]));
				for ( int i = 1; i < visibleConcepts.Length; i++ ){
					int distance  = (int) Math.Sqrt((e.X-conceptPoints[i][0])*(e.X-conceptPoints[i][0])+(e.Y-conceptPoints[i][1])*(e.Y-conceptPoints[i][1]));
					if ( distance < mindistance ){
						mindistance = distance;
						closest = i;
					}
				}
				//If the closest is within a certain distance, then select it
				if (mindistance < 20)
				{
					// Reached only when the truncated distance is below 20. A click 12 px right of
					// and 16 px below a point measures 20, so it falls through to the edge search.
					selectedVisibleConcepts.Add(closest);
					// animate installs the clicked concept, so currentConcept is that concept on
					// the next line. Clicking the centre makes animate return at once. A concept
					// with an empty relations array throws at relations[0], and the catch below
					// handles it.
					animate(0, closest, visibleConcepts[closest]);
					//Not sure what the right 1st relation is
					selectionModel.setSelection(currentConcept.relations[0], currentConcept);
					return;
				}

				// bestDist starts at 100, so an edge is picked only when the pointer is closer
				// than that; a tie keeps the earlier edge.
				int bestFrom = -1, bestTo = -1, bestDist = 100;
				foreach (int from in this.visibleRelationships.Keys)
				{
					float distance;
					ArrayList relations = (ArrayList)this.visibleRelationships[from];
					foreach (VisibleRelationship rel in relations)
					{
						int to = rel.to;
						int x1 = this.conceptPoints[to][0];
						int x2 = this.conceptPoints[from][0];
						int y1 = this.conceptPoints[to][1];
						int y2 = this.conceptPoints[from][1];
						
						// After the swaps, (x2,y2) is the top-left and (x1,y1) the bottom-right of
						// the edge's bounding box; clicks outside it skip the edge.
						if (y2 > y1)
						{
							int temp = y1;
							y1 = y2;
							y2 = temp;
						}
						if (x2 > x1)
						{
							int temp = x1;
							x1 = x2;
							x2 = temp;
						}

						if (e.X > x1 || e.X < x2 || e.Y > y1 || e.Y < y2)
							continue;

						//If we have arrows, than we have an infinte slope
						if (this.conceptPoints[to][1] == this.conceptPoints[from][1])
							distance = Math.Abs(this.conceptPoints[to][1]-e.Y);
						else if (this.conceptPoints[to][0] == this.conceptPoints[from][0])
							distance = Math.Abs(this.conceptPoints[to][0]-e.X);
						else //Otherwise we can calculate a regular distance
						{
							// The offset is vertical, not perpendicular. For an edge from (0,0) to
							// (100,50) the slope is 0.5 and b is 0, so a click at (40,30) scores
							// |30 - 20 - 0| = 10.
							double slope = (double)(this.conceptPoints[to][1]-this.conceptPoints[from][1])/(this.conceptPoints[to][0]-this.conceptPoints[from][0]);
								//y = mx + b
							double b = this.conceptPoints[to][1] - this.conceptPoints[to][0]*slope;
							distance = Math.Abs((float)(e.Y - e.X*slope - b));
						}
						
						if (bestDist > distance)
						{
							bestDist = (int)distance;
							bestTo = to;
							bestFrom = from;
						}
					}
				}

				// Both ends of the chosen edge are marked, and the repaint draws them in red
				// without moving the map.
				if (bestFrom > -1)
				{
					selectedVisibleConcepts.Add(bestTo);
					selectedVisibleConcepts.Add(bestFrom);
					Invalidate();
					return;
				}
			}catch(Exception ex){
				Console.WriteLine(ex);
			}
		}

		//Theory for the animation
		// There are four stages
		//  1) STAGE 0 (Optional) -> None Animating 
		//  2) STAGE 1-> Shrink current concept to 0
		//  3) STAGE 2-> Expand new information about concept to full size
		//  4) STAGE 3-> Fade in new relations
		//  5) STAGE 4-> None Animating
		public void navigateTo(Concept toConcept)
		{
			// Once a map is laid out, the target's shallowest visible copy is found and animated
			// to. If it is not on screen, animate gets -1 and builds spokes from the concept's own
			// relations. Before the first layout the concept is simply installed.
			if (this.visibleConcepts != null)
			{
				int[] rv = this.findNearestNode(0, toConcept, 0);
				if (rv != null)
					animate(0, rv[0], toConcept);
				else
					animate (0, -1, toConcept);
			}
			else
				this.CurrentConcept = toConcept;
		}


		/// <summary>
		/// Depth-first search of the visible edge tree from index from. It returns {index, depth}
		/// for the shallowest copy of cc, or null when none is reachable. Each branch stops at its
		/// first match, and a later branch replaces the best only when strictly shallower, so ties
		/// go to the earlier child. The recursion ends because calculateConcept always gives a
		/// child a larger index than its parent.
		/// </summary>
		public int[] findNearestNode(int from, Concept cc, int depth)
		{
			if (visibleConcepts[from].Equals(cc))
			{
				int[] rv = new int[2];
				rv[0] = from;
				rv[1] = depth;
				return rv;
			}

			// A leaf has no key in the table, so the lookup yields null.
			ArrayList relationships = (ArrayList)this.visibleRelationships[from];
			if (relationships == null || relationships.Count == 0)
				return null;

			int best = -1, dist = -1;
			int[] temp;
			foreach (VisibleRelationship rel in relationships)
			{

				temp = this.findNearestNode(rel.to, cc, depth+1);
				if (temp == null)
					continue;

				if (dist == -1)
				{
					dist = temp[1];
					best = temp[0];
				}
				else if (dist > temp[1])
				{
					dist = temp[1];
					best = temp[0];
				}
			}

			if (dist != -1)
			{
				int[] rv = new int[2];
				rv[0] = best;
				rv[1] = dist;
				return rv;
			}

			return null;
		}

        /// <summary>
        /// Runs the whole transition synchronously, one Refresh per frame. Stage 1 fades the old
        /// map; stage 2 slides the target node to the old centre while its spokes swing onto an
        /// even circle; stage 3 installs toConcept and fades its new edges in. from indexes
        /// conceptPoints, and to is the target's index or -1 when it is off screen. Frame counts
        /// come from timing a full repaint, so slower repaints get fewer frames.
        /// </summary>
        protected void animate(int from, int to, Concept toConcept)
		{
			// Navigating to the same index does nothing, which covers a click on the centre.
			if (from == to)
				return;

			animating = true;

			this.rotateFactor = 0;

			AnimationStage = 1;

			DateTime oldtime = DateTime.Now;
			this.Refresh();
			int relations = 0;
			for (int i = 0; i < toConcept.relations.Length; i++)
				if (toConcept.relations[i].IsNavigable)
					relations++;
			DateTime newtime = DateTime.Now;
			TimeSpan ti = newtime.Subtract(oldtime);
			// Elapsed time of one full repaint, in milliseconds, used to size the fade.
			int timespan = ti.Milliseconds + ti.Seconds*1000;


			float variance;

			//if drawing took less than 1.5 seconds, then we
			//don't each lag on shrink, else don't bother
			int fadeloops;
			int[] oldCenter = conceptPoints[from];
			// factor is 1000/timespan capped at 50. A 40 ms repaint gives 25 frames with
			// fadeFactor 25/25, 24/25, down to 1/25; a 0 ms reading gives 500, capped to 50.
			// Repaints of 1500 ms or more skip the fade.
			if (timespan < 1500)
			{
				fadeloops=0;
				int factor;
				if (timespan == 0)
					factor = 500;
				else
					factor = 1000/timespan;

				//If we can draw more than 50 frames per second, chances
				//are that we aren't decreasing the size fast enough, so
				//artificially increase it
				if (factor > 50)
					factor = 50;

				for (this.xTrans=this.yTrans=0,fadeloops=0;fadeloops<factor && animating;fadeloops++)
				{
					fadeFactor = (float)(factor-fadeloops)/factor;
					Refresh();
				}
			}		

			ArrayList newVisibleConcepts = new ArrayList(),newVisibleRelationship = new ArrayList();

			ArrayList connections = (ArrayList)visibleRelationships[to];

			// Default centre is the middle of the control, used when the target is off screen.
			AnimationCenter = new int[]{base.Width/2, base.Height/2};
			// A visible target with no children of its own: its position becomes the centre, and
			// the off-screen path below builds its spokes from the concept's relations.
			if (connections == null && to != -1)
			{
				AnimationCenter[0] = conceptPoints[to][0];
				AnimationCenter[1] = conceptPoints[to][1];
				to = -1;
			}

			//if the new concept isn't on screen anymore, we have to make
			//the center the center of the canvas, not the position of
			//its previous center
			
			Hashtable lookup = new Hashtable();
			int[][] toPoints = null;
			if (to != -1)
			{
				//If the node is visible, then the new center is the
				// "from" for the new animation
				AnimationCenter = conceptPoints[to];

				//Get the set of concepts we will animate too,
				//and the set of relations that will be animated
				foreach (VisibleRelationship rel in connections)
				{
					// Each child of the target becomes a spoke, and lookup maps the child concept
					// to its spoke index. Hashtable.Add throws if the same concept is a child
					// twice.
					newVisibleConcepts.Add(rel.to);
					newVisibleRelationship.Add(rel);
					lookup.Add(visibleConcepts[rel.to], newVisibleConcepts.Count-1);
				}

				//Create a set of points that will our animation end points
				toPoints = new int[newVisibleConcepts.Count][];
				// Start offsets are the children's current offsets from the target, so stage 2
				// begins looking like the existing map around that node.
				for (int i = 0; i < toPoints.Length; i++)
				{
					toPoints[i] = new int[2];
					int [] point = conceptPoints[(int)newVisibleConcepts[i]];
					toPoints[i][0] = point[0]-AnimationCenter[0];
					toPoints[i][1] = point[1]-AnimationCenter[1];
				}

				//Copy the concept id to the AnimationRelationship
				//that we already calculated during the recalculate call
				AnimationRelationship = new VisibleRelationship[newVisibleRelationship.Count];
				Array.Copy(newVisibleRelationship.ToArray(), 0, AnimationRelationship, 0, AnimationRelationship.Length);
			}
			else
			{
				// One spoke per navigable relation, each starting at AnimationCenter's
				// coordinates. A relation is flagged inverse when its toConcept is toConcept, and
				// lookup is keyed by the far concept.
				toPoints = new int[relations][];
				AnimationRelationship = new VisibleRelationship[relations];
				int k = 0;
				for (int i = 0; i < toConcept.relations.Length; i++)
				{
					if (toConcept.relations[i].IsNavigable)
					{
						toPoints[k] = new int[2];
						toPoints[k][0] = AnimationCenter[0];
						toPoints[k][1] = AnimationCenter[1];
						AnimationRelationship[k].depth = 1;
						AnimationRelationship[k].relation = (toConcept.relations[i]);
						if (toConcept.relations[i].toConcept.Equals(toConcept))
						{
							AnimationRelationship[k].inverse = true;
							lookup.Add(toConcept.relations[i].fromConcept, k);
						}
						else
						{
							AnimationRelationship[k].inverse = false;
							lookup.Add(toConcept.relations[i].toConcept, k);
						}
						AnimationRelationship[k].from = 0;
						// Far ends are numbered k+1 so that index 0 stays the centre.
						AnimationRelationship[k].to = k+1;
						k++;
					}
				}
			}

			//Now create the fromPoints
			int[][] fromPoints= new int[toPoints.Length][];
			// End angles are spread evenly over a full turn, one step per navigable relation; 4
			// relations give steps of about 1.571 radians. The factor (maxDepth+1)/(maxDepth+1)
			// below cancels, so each end point lies radius*xScale across and radius*yScale down
			// from the centre.
			variance = (float)(2*Math.PI/relations);

			//recalculate the relative x/y coordinate of the center
			float arc = 0;
			this.AnimationConcept = new Concept[toPoints.Length];

			int j = 0;
			Concept neighbour;
			for (int i = 0; i < toConcept.relations.Length; i++)
			{
				if (toConcept.relations[i].IsNavigable)
				{
					if (!animating)
						break;
					//Calculate the position for this concept
					float relativeX = (float)(Math.Cos(arc)*radius*xScale*(maxDepth+1)/(maxDepth+1));
					float relativeY = (float)(Math.Sin(arc)*radius*yScale*(maxDepth+1)/(maxDepth+1));

					neighbour = toConcept.relations[i].toConcept;
					if (toConcept.Equals(neighbour))
						neighbour = toConcept.relations[i].fromConcept;
					// lookup ties each relation to the spoke built for its far concept, so
					// fromPoints lines up with toPoints and AnimationRelationship. A far concept
					// missing from lookup makes this unboxing throw.
					int key = (int)lookup[neighbour];
					this.AnimationConcept[j] = neighbour;
					//get the relative locations
					fromPoints[key] = new int[2];
					fromPoints[key][0] = (int)(relativeX);
					fromPoints[key][1] = (int)(relativeY);
					arc += variance;
					j++;
				}

			}

			//In the middle of the animation, don't show the related concepts
			this.AnimationStage = 2;
			// Working copy of the spoke offsets; the loop below overwrites it each frame and
			// doAnimation reads it.
			this.AnimationToPoints = new int[fromPoints.Length][];
			for (int i = 0; i < this.AnimationToPoints.Length; i++)
			{
				//calculate all the new lines to draw to
				this.AnimationToPoints[i] = new int[2];
				this.AnimationToPoints[i][0] = toPoints[i][0];
				this.AnimationToPoints[i][1] = toPoints[i][1];
			}

			int fromX = oldCenter[0];
			int fromY= oldCenter[1];
			int toX = AnimationCenter[0];
			int toY = AnimationCenter[1];
			// 21 frames of linear interpolation. At i = 0 the centre sits on the target's position
			// with spokes at their current offsets; at i = 20 it is on oldCenter with spokes on
			// the even circle. At i = 10 each value is the integer average of the two.
			for (int i = 0; i <= 20; i++)			
			{
				if (!animating)
					break;
				AnimationCenter[0] = ((toX*(20-i)) + fromX*i)/20;
				AnimationCenter[1] = ((toY*(20-i)) + fromY*i)/20;
		
				for (int j1 = 0; j1 < AnimationToPoints.Length; j1++)
				{
					if (!animating)
						break;
					AnimationToPoints[j1][0] = (toPoints[j1][0]*(20-i) + fromPoints[j1][0]*i)/20;
					AnimationToPoints[j1][1] = (toPoints[j1][1]*(20-i) + fromPoints[j1][1]*i)/20;
				}
				this.Refresh();
			}

			//With the longer list, now add back all the lines
			AnimationStage = 3;
			// Stage 3 starts fully transparent. The replot triggered here draws only depth-0 edges
			// opaque, and timing this Refresh measures the new layout's cost.
			this.fadeFactor = 0.0f;
			oldtime = DateTime.Now;
			// Installing the concept also clears the selection marks and sets replotData.
			this.CurrentConcept = toConcept;
			this.replotData = true;
			Refresh();
			newtime = DateTime.Now;
			ti = newtime.Subtract(oldtime);
			timespan = ti.Milliseconds + ti.Seconds*1000;
			xTrans=yTrans=0;
			// factor is 1500/timespan capped at 5. A 500 ms repaint gives 3 frames at fadeFactor
			// 1/3, 2/3 and 1; a 0 ms reading gives 5.
			if (timespan <= 1500)
			{
				int factor;
				if (timespan == 0)
					factor = 5;
				else
					factor = 1500/timespan;

				if (factor > 5)
					factor = 5;

				for (int i = 0; i < factor && animating; i++)
				{
					fadeFactor = 1.0f*(i+1)/factor;
					Refresh();
				}
			}
			// Full opacity and the cleared flag make the next normal paint rebuild the off-screen
			// map with every edge visible.
			fadeFactor = 1.0f;
			animating = false;
			this.replotData = true;
			Invalidate();
		}

		/// <summary>
		/// Recurses through the same angular sectors as calculateConcept, stopping at maxDepth, a
		/// null concept or null relations. It tests whether (relativeX, relativeY) lies inside each
		/// edge's bounding box padded by one pixel. Child offsets here use radius times the scales
		/// without the per-level shrink.
		/// </summary>
		protected  void findSelections(Concept con, float relativeX, float relativeY, float radius, float xpos, float ypos, float startArc, float stopArc, int depth)
		{

			if (depth >= maxDepth)
				return;
			if (con == null)
				return;
			if (con.relations == null)
				return;
				
			int count = 0;
			for (int i = 0; i < con.relations.Length; i++)
				if (con.relations[i].IsNavigable)
					count++;
			float variance = (stopArc-startArc)/(count);
			float arc = startArc;
			for (int i = 0; i < con.relations.Length; i++)
			{
				if (con.relations[i].IsNavigable && con.relations[i].fromConcept == con && con.relations[i].toConcept != null)
				{
					//Calculate the new ellipse coordinates
					float x1 = (float)(Math.Cos(arc)*radius*xScale)+xpos;
					float y1 = (float)(Math.Sin(arc)*radius*yScale)+ypos;

					
					//The 1s are to round the edges a little bit
					int minY = (int)ypos -1, maxY = (int)y1 +1;
					if (ypos > y1)
					{
						minY = (int)y1 -1;
						maxY = (int)ypos +1;
					}

					int minX = (int)xpos -1, maxX = (int)x1 +1;
					if (xpos > x1)
					{
						minX = (int)x1 -1;
						maxX = (int)xpos +1;
					}

					if (relativeX <= maxX && relativeX >= minX && relativeY <= maxY && relativeY >= minY)
					{

						//subtracts the new position with the old position
						//relative X = Y Coordinates

						int dx = ((int)x1 - (int)xpos);
						int dy = ((int)y1 - (int)ypos);

						if (dx == 0 || dy == 0)
						{
							//Vertical or horizontal line
						}
						else
						{
							//Calculate the slope
							float m = (float)dy/(float)dx;

							//Slope intercept equation to calculate b
							float b = ypos - m*xpos;
						}
					}

					findSelections(con.relations[i].toConcept, relativeX, relativeY, radius, x1, y1, arc-variance/2.0f, arc+variance/2.0f, depth+1);
					arc += variance;
				}
				else if (con.relations[i].IsNavigable && con.relations[i].toConcept == con && con.relations[i].fromConcept != null)
				{
					//Calculate the new ellipse coordinates
					float x1 = (float)(Math.Cos(arc)*radius*xScale)+xpos;
					float y1 = (float)(Math.Sin(arc)*radius*yScale)+ypos;

					
					//The 1s are to round the edges a little bit
					int minY = (int)ypos -1, maxY = (int)y1 +1;
					if (ypos > y1)
					{
						minY = (int)y1 -1;
						maxY = (int)ypos +1;
					}

					int minX = (int)xpos -1, maxX = (int)x1 +1;
					if (xpos > x1)
					{
						minX = (int)x1 -1;
						maxX = (int)xpos +1;
					}

					if (relativeX <= maxX && relativeX >= minX && relativeY <= maxY && relativeY >= minY)
					{

						//subtracts the new position with the old position
						//relative X = Y Coordinates

						int dx = ((int)x1 - (int)xpos);
						int dy = ((int)y1 - (int)ypos);

						if (dx == 0 || dy == 0)
						{
							//Vertical or horizontal line
						}
						else
						{
							//Calculate the slope
							float m = (float)dy/(float)dx;

							//Slope intercept equation to calculate b
							float b = ypos - m*xpos;
						}
					}

					findSelections(con.relations[i].fromConcept, relativeX, relativeY, radius, x1, y1, arc-variance/2.0f, arc+variance/2.0f, depth+1);
					arc += variance;
				}
			} // For
		} //Function

		/// <summary>
		/// Keeps the map at least 500 by 500 pixels. A parent side below 500 fixes that side at 500
		/// and drops the matching anchor; otherwise the map takes the parent's full size, anchored
		/// on all sides. With no parent it detaches from the sender's Resize; with no concept it
		/// does nothing.
		/// </summary>
		public void ParentOnResize( Object sender, EventArgs e ){

			if(this.Parent == null )
			{
				((Control)sender).Resize -= parentHandler;
				return;
			}
			if ( this.CurrentConcept == null )
			{
				return;
			}
			
			// Example: a parent 400 wide and 700 high has only its width below 500, so the map
			// becomes 500 wide, keeps its own height and stays anchored left, top and bottom.
			int height = 500, width = 500;
			if (this.Parent.Height < height && this.Parent.Width < width)
			{
				this.Size = new Size(width, height);
				this.Anchor = AnchorStyles.Top|AnchorStyles.Left;
			}
			else if (this.Parent.Height < height)
			{
				this.Size = new Size(this.Width, height);
				this.Anchor = AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			}
			else if (this.Parent.Width < width)
			{
				this.Size = new Size(width,this.Height);
				this.Anchor = AnchorStyles.Left|AnchorStyles.Bottom|AnchorStyles.Top;
			}
			else
			{
				this.Size = new Size(this.Parent.Width, this.Parent.Height);
				this.Anchor = AnchorStyles.Left|AnchorStyles.Bottom|AnchorStyles.Right|AnchorStyles.Top;
			}
			Invalidate();
		}
		
		/// <summary>
		/// Returns maxDepth as it stands; neither argument is read.
		/// </summary>
		protected int getMaximumDepth( Concept c, int depth){
			return maxDepth;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.BackColor = System.Drawing.SystemColors.Highlight;
			this.Name = "GoViewer";
		}
		
		/// <summary>
		/// Every paint goes through doDraw with the event's Graphics.
		/// </summary>
		protected void doPaint( object source, PaintEventArgs e ){
			doDraw( e.Graphics );
		}
		
		/// <summary>
		/// Paints one animation frame straight to the screen: first an AliceBlue ellipse
		/// background. Stages 1 and 3 then draw the current edge table through drawConcepts; stage
		/// 2 draws the spokes from AnimationCenter with relation and concept labels. The frame
		/// overlay goes last, so doDraw must have built dashBoardBmp first.
		/// </summary>
		protected void doAnimation( Graphics g )
		{			
			g.FillEllipse( System.Drawing.Brushes.AliceBlue, 0, 0, base.Width, base.Height );

			if (AnimationStage == 1 || AnimationStage == 3)
			{
				if (animating)
					g.TranslateTransform(this.xTrans, this.yTrans);
				drawConcepts(this.visibleRelationships, g);
				if (animating)
					g.TranslateTransform(-this.xTrans, -this.yTrans);
			}

			if (AnimationStage == 2)
			{
				Color tempNavy = Color.Navy;
				Color darkBlue = this.forwardColor;
				Color green = this.backwardColor;

				//Pens to draw lines with
				Pen greenpen = new Pen(green);
				Pen darkbluePen = new Pen(darkBlue);

				
				//Brushes to paint things
				Brush textBrush = new SolidBrush(tempNavy);


				//set the arrow head for lines that are not "inverted"
				AdjustableArrowCap acap = new AdjustableArrowCap(6.0f, 6.0f, true);
				darkbluePen.CustomEndCap = acap;
				greenpen.CustomEndCap = acap;

				

				int fromX = this.AnimationCenter[0];
				int fromY = this.AnimationCenter[1];

				for (int i = 0; i < this.AnimationToPoints.Length; i++)
				{
					int drawX = fromX+this.AnimationToPoints[i][0];
					int drawY = fromY+this.AnimationToPoints[i][1];

					// The end cap lands on the last point given: inverse spokes point outward in
					// backwardColor, the others inward in forwardColor.
					if (this.AnimationRelationship[i].inverse)
						g.DrawLine( greenpen, fromX, fromY, drawX, drawY); //Change the direction to that we choose the arrow
					else 
						g.DrawLine( darkbluePen, drawX, drawY, fromX, fromY); //Change the direction to that we choose the arrow

					String relationship = "(" + AnimationRelationship[i].relation.ToString() +")";
					String concept = AnimationConcept[i].name;
					SizeF relationSize = g.MeasureString(relationship, this.Font, (int)(radius*this.xScale));
					SizeF conceptSize = g.MeasureString(concept, this.Font, (int)(radius*this.xScale));

					
					// Relation label is centred on the spoke's midpoint; the concept name is
					// centred horizontally just below the spoke's end.
					RectangleF r = new RectangleF((fromX+drawX)/2-(int)relationSize.Width/2,(fromY + drawY)/2-(int)relationSize.Height/2, relationSize.Width, relationSize.Height);
					g.DrawString(relationship, this.Font, textBrush, r);
					r = new RectangleF(drawX-(int)conceptSize.Width/2, drawY, conceptSize.Width, conceptSize.Height);
					g.DrawString(concept, this.Font, textBrush, r);
				}
				greenpen.Dispose(); darkbluePen.Dispose(); textBrush.Dispose(); acap.Dispose();
			}
			g.DrawImage(this.dashBoardBmp, 0,0);
		}
		
		/// <summary>
		/// Fits the layout to the control. calculateViewport gives the half-extent delta around the
		/// control centre, the scales stretch that extent over the control, and calculateConcept
		/// places concepts outward from the centre. With maxDepth 2 and minRadius 15, delta is 15 +
		/// 10 = 25, so a 500-pixel width gives xScale 500/50 = 10 and the root x 25*10 = 250. A
		/// straight chain with offsets of 150 and 100 then reaches the edge exactly.
		/// </summary>
		protected void recalculateGraph(){
			
			radius = this.minRadius;
			this.calculateViewport( radius );

			float width = maxX - minX;
			float height = maxY - minY;

			//Just in case we get a widgth/height of 0....should never happen
			//but I DON'T EVER WANT TO SEE NAN AGAIN!!!!
			if (width == 0)
				width = 1;
			if (height == 0)
				height = 1;

			xScale = (float)base.Width/width;
			yScale = (float)base.Height/height;

			if (xScale == Single.NaN)
				xScale = 1;
			if (yScale == Single.NaN)
				yScale = 1;
			
			ArrayList p = new ArrayList();
			ArrayList v = new ArrayList();
			p.Add(new int[]{(int)((base.Width/2f - minX) * this.xScale), (int)((base.Height/2f - minY)*this.yScale)});
			v.Add(CurrentConcept);
			visibleRelationships = new Hashtable();
			// Angles cover a full turn shifted by rotateFactor. p and v receive each placed
			// concept in the same order, so their indices match the keys of visibleRelationships.
			calculateConcept(visibleRelationships, p, v, this.offScreenDC, CurrentConcept, radius, (base.Width/2f - minX) * this.xScale, (base.Height/2f - minY)*this.yScale, 0+this.rotateFactor, (float)(2*Math.PI+this.rotateFactor), 0);
			conceptPoints = new int[p.Count][];
			Array.Copy(p.ToArray(), 0, conceptPoints, 0, conceptPoints.Length);
			visibleConcepts= new Concept[v.Count];
			Array.Copy(v.ToArray(), 0, visibleConcepts, 0, visibleConcepts.Length);
		}
		
		/// <summary>
		/// Paints a placeholder in the designer and a blank white area when there is no concept.
		/// Otherwise it draws the cached map and overlay, rebuilding both first when replotData is
		/// set, and hands frames to doAnimation during animate. Exceptions, such as Bitmap's for a
		/// zero-sized control, go to the console and leave the frame as drawn so far.
		/// </summary>
		protected void doDraw( Graphics g ){
			try{
				if ( DesignMode ){
					g.FillRectangle( System.Drawing.Brushes.White, 0, 0, base.Width, base.Height );
					g.DrawString( "Some Graph", this.Font, System.Drawing.Brushes.Black, 10.0f, 10.0f );
					return;
				}

				g.FillRectangle( System.Drawing.Brushes.White, 0, 0, base.Width, base.Height );

				if ( this.CurrentConcept == null ){
					return;
				}

				if(replotData){

					// The previous images are released before they are drawn again.
					if (offScreenBmp != null) { offScreenDC.Dispose(); offScreenBmp.Dispose(); dashBoardBmp.Dispose(); }
					// The bitmaps take the screen's resolution from a temporary Graphics.
					Graphics screen = this.CreateGraphics();
					offScreenBmp = new Bitmap (base.Width, base.Height, screen);
					dashBoardBmp = new Bitmap (base.Width, base.Height, screen);
					screen.Dispose();
					TextureBrush dashBoardBrush = new TextureBrush(dashBoardTexture);

					Graphics dashBoardDC = Graphics.FromImage(this.dashBoardBmp);
					offScreenDC = Graphics.FromImage(this.offScreenBmp);

					offScreenDC.FillRectangle( System.Drawing.Brushes.LightGray,0, 0, base.Width, base.Height );
					// Frame overlay: tile the texture, cover an ellipse in black, then an ellipse
					// inset by 4 pixels in cyan. MakeTransparent then clears the cyan, leaving a
					// 4-pixel black rim around a see-through window.
					dashBoardDC.FillRectangle(dashBoardBrush, 0, 0, base.Width, base.Height);
					dashBoardDC.FillEllipse(System.Drawing.Brushes.Black, 0, 0, base.Width, base.Height);
					dashBoardDC.FillEllipse(System.Drawing.Brushes.Cyan, 4, 4, this.Width-8, this.Height-8);
					this.dashBoardBmp.MakeTransparent(Color.Cyan);
					dashBoardDC.Dispose(); dashBoardBrush.Dispose();

					// Layout must run before drawConcepts, which reads conceptPoints and
					// visibleConcepts.
					this.recalculateGraph();
					this.drawConcepts(this.visibleRelationships, offScreenDC);

					replotData = false;
				}
				

				if (animating)	
				{
					this.doAnimation(g);
				}
				else
				{
					if (animating)
						g.TranslateTransform(this.xTrans, this.yTrans);
					g.DrawImage(this.offScreenBmp, 0,0);
					if (animating)
						g.TranslateTransform(-this.xTrans, -this.yTrans);
					g.DrawImage(this.dashBoardBmp, 0,0);
					//So that the selected lines are always drawn on top, but not animated
					if (!animating && selectedVisibleConcepts != null)
					{
						// Each index is drawn as a 4-pixel red dot. An index that is no longer
						// valid is caught and logged without stopping the others.
						foreach (int id in selectedVisibleConcepts)
						{
							try{
								g.FillEllipse(System.Drawing.Brushes.Red, conceptPoints[id][0]-2, conceptPoints[id][1]-2, 4,4);
							}
							catch(Exception e){
								Console.WriteLine(e);
							}
						}
					}
				}
			}catch( Exception ee ){
				Console.WriteLine( ee );
			}
		}

		/// <summary>
		/// Subscribes to the parent's Resize the first time a parent exists, then requests a layout
		/// for the new size once a concept is shown.
		/// </summary>
		protected override void OnResize(EventArgs e) {
			if ( this.Parent != null && !addedParentResize ){
				parentHandler = new EventHandler( this.ParentOnResize );
				this.Parent.Resize += parentHandler;
				addedParentResize = true;
			}
			base.OnResize (e);
			if ( this.CurrentConcept == null ){
				return;
			}
			this.replotData = true;
			Invalidate();
		}
		
		/// <summary>
		/// delta sums the shrinking per-level offsets radius*(maxDepth+1-i)/(maxDepth+1) for i from
		/// 0 to maxDepth-1. That is the farthest a chain of concepts reaches from the centre in
		/// layout units. maxDepth 0 gives delta 0, a degenerate box that recalculateGraph widens to
		/// 1.
		/// </summary>
		protected void calculateViewport( float radius ){
			float delta = 0.0f;
			for (int i = 0; i < this.maxDepth; i++)
				delta += radius*(maxDepth+1-i)/(maxDepth+1);
			maxX = base.Width/2f+delta;
			minX = base.Width/2f-delta;
			maxY = base.Height/2f+delta;
			minY = base.Height/2f-delta;
			if (this.Width > this.Height)
				this.maxRadius = this.Width/2;
			else
				this.maxRadius = this.Height/2;
		}

		/// <summary>
		/// Draws each entry of relationshipTable: a dot for the parent, its edges to every child,
		/// relation labels at depth 0 and concept names at depths 0 and 1. Colours are chosen per
		/// parent from its depth and the animation state, so all edges of one parent share a shade.
		/// Each entry holds at least one edge, because calculateConcept creates a key only when
		/// adding one.
		/// </summary>
		protected void drawConcepts(Hashtable relationshipTable, Graphics g)
		{
			foreach (int from in relationshipTable.Keys)
			{
				ArrayList relations = (ArrayList) relationshipTable[from];
				Color tempNavy = Color.Navy;
				Color darkBlue = this.forwardColor;
				Color green = this.backwardColor;

				//Pens to draw lines with
				Pen darkbluePen = new Pen(darkBlue);
				Pen greenpen = new Pen(green);

				//Brushes to paint things
				Brush textBrush = new SolidBrush(tempNavy);

				int fromX = conceptPoints[from][0];
				int fromY = conceptPoints[from][1];

				// All edges under one key come from the same calculateConcept call and share its
				// depth.
				VisibleRelationship first =  (VisibleRelationship)relations[0];

				//Color the colors differently at differing depth levels
				int depth = first.depth;
				int forwardcolorshade = 0;  //Means that no coloring will be done
				int backwardcolorshade = 155;
				if (depth > 0)
				{
					
					//temporarily set
					int count = relations.Count;
					if (count > 10)
						count = 10;
					int drawinglineshade = 50*((this.maxDepth-depth+1)/maxDepth);
					if (drawinglineshade > 50)
						drawinglineshade = 50;

					// Label alpha grows with the child count, capped at 10: 4 children give
					// 155*4/10 = 62, plus 100 = 162 before fadeFactor.
					backwardcolorshade = (155*count/10);


					//Fade the drawing lines as we go a little bit
					//This way we reduce the number of lines on the screen
					forwardcolorshade = 0;

					// Edge alpha shrinks with depth: maxDepth 3 and depth 1 give 215*2/3 = 143,
					// plus 40 = 183 before fadeFactor. Depth is always below maxDepth, so both
					// alphas stay within 0 to 255.
					forwardcolorshade = (int)((float)(215 * (this.maxDepth-depth)) / (float)maxDepth);
					if (forwardcolorshade > 215)
						forwardcolorshade = 215;
				}
				
				// Outside animation, depth 0 is opaque and deeper levels use the shades. Stage 1
				// keeps only AnimatingTo's edges opaque; stage 3 keeps depth 0 opaque while
				// fadeFactor brings the rest in.
				if (!this.animating)
				{
					if (depth > 0)
					{
						tempNavy = Color.FromArgb((int)((backwardcolorshade+100)*this.fadeFactor), Color.Navy);
						darkBlue = Color.FromArgb((int)((forwardcolorshade+40)*this.fadeFactor), this.forwardColor);
						green = Color.FromArgb((int)((forwardcolorshade+40)*this.fadeFactor), this.backwardColor);
					}
					else
					{
						tempNavy = Color.FromArgb(255, Color.Navy);
						darkBlue = Color.FromArgb(255, this.forwardColor);
						green = Color.FromArgb(255, this.backwardColor);
					}
				}
				else if (AnimationStage == 1)
				{
					//In the first stage, only fade newly opened relations
					//Recently opened are only "from" points
					if (from == AnimatingTo)
					{
						tempNavy = Color.FromArgb(255, Color.Navy);
						darkBlue = Color.FromArgb(255, this.forwardColor);
						green = Color.FromArgb(255, this.backwardColor);
					}
					else
					{
						tempNavy = Color.FromArgb((int)((backwardcolorshade+100)*this.fadeFactor), Color.Navy);
						darkBlue = Color.FromArgb((int)((forwardcolorshade+40)*this.fadeFactor), this.forwardColor);
						green = Color.FromArgb((int)((forwardcolorshade+40)*this.fadeFactor), this.backwardColor);
					}
				}
				else if (AnimationStage == 3)
				{
					if (depth == 0)
					{
						tempNavy = Color.FromArgb(255, Color.Navy);
						darkBlue = Color.FromArgb(255, this.forwardColor);
						green = Color.FromArgb(255, this.backwardColor);
					}
					else
					{
						tempNavy = Color.FromArgb((int)((backwardcolorshade+100)*this.fadeFactor), Color.Navy);
						darkBlue = Color.FromArgb((int)((forwardcolorshade+40)*this.fadeFactor), this.forwardColor);
						green = Color.FromArgb((int)((forwardcolorshade+40)*this.fadeFactor), this.backwardColor);
					}
				}
				
				//Brushes to paint things
				darkbluePen.Dispose(); textBrush.Dispose(); greenpen.Dispose();
				darkbluePen = new Pen(darkBlue);
				textBrush = new SolidBrush(tempNavy);
				greenpen = new Pen(green);

				
				
				g.FillEllipse(textBrush, fromX-2, fromY-2, 4, 4);
				
				// Arrow heads appear only on the two innermost levels: 6 pixels at depth 0, 3 at
				// depth 1.
				if (depth < 2)
				{
					//set the arrow head for lines that are not "inverted"
					AdjustableArrowCap acap = new AdjustableArrowCap(6.0f, 6.0f, true);
					if (depth == 1)
						acap = new AdjustableArrowCap(3.0f, 3.0f, true);
					darkbluePen.CustomEndCap = acap;
					greenpen.CustomEndCap = acap;
				}
				
				foreach (VisibleRelationship rel in relations)
				{
					int drawX = conceptPoints[rel.to][0];
					int drawY = conceptPoints[rel.to][1];

					// The end cap lands on the last point given: inverse edges point at the child
					// in backwardColor, the others at the parent in forwardColor.
					if (rel.inverse)
						g.DrawLine( greenpen, fromX, fromY, drawX, drawY); //Change the direction to that we choose the arrow
					else 
						g.DrawLine( darkbluePen, drawX, drawY, fromX, fromY); //Change the direction to that we choose the arrow

					if (rel.depth == 0)
					{
						String relationship = "(" + rel.relation.ToString() +")";
						SizeF relationSize = g.MeasureString(relationship, this.Font, (int)(radius*this.xScale));
						RectangleF r1;
						//Prevent the relationships from overlapping
						if (Math.Abs(drawY) < 1 && Math.Abs(fromY) < 1)
						{
							// When both ends lie within a pixel of y = 0, the label is lifted
							// above the parent instead of centred on the line.
							r1 = new RectangleF((fromX+drawX)/2-(int)relationSize.Width/2,(fromY - (int)relationSize.Height), relationSize.Width, relationSize.Height);
						}
						else
						{
							r1 = new RectangleF((fromX+drawX)/2-(int)relationSize.Width/2,(fromY + drawY)/2-(int)relationSize.Height/2, relationSize.Width, relationSize.Height);
						}
						if (!this.animating)
							g.FillRectangle(System.Drawing.Brushes.LightGray, r1);
						g.DrawString("(" + rel.relation.ToString() +")", this.Font, textBrush, r1);
					}
				}
				if (depth < 2)
				{
					// The centre's name sits above its dot and depth-1 names sit below. Gray
					// backgrounds are skipped while animating, so the fade shows through.
					SizeF conceptSize = g.MeasureString(visibleConcepts[from].name, this.Font, (int)(radius*this.xScale));
					RectangleF r;
					
					if (depth == 0)
						r = new RectangleF(fromX-(int)conceptSize.Width/2, fromY - conceptSize.Height, conceptSize.Width, conceptSize.Height);
					else
						r = new RectangleF(fromX-(int)conceptSize.Width/2, fromY, conceptSize.Width, conceptSize.Height);
					if (!this.animating)
						g.FillRectangle(System.Drawing.Brushes.LightGray, r);
					g.DrawString(visibleConcepts[from].name, this.Font, textBrush, r);
				}
				darkbluePen.Dispose(); textBrush.Dispose(); greenpen.Dispose();
			}
		}
		/// <summary>
		/// Recursive layout: appends each neighbour of c reached through a navigable relation to
		/// points and vconcepts and records the edge under c's index. It recurses until depth
		/// reaches maxDepth. The caller must add c to vconcepts first, because c's index is taken
		/// as vconcepts.Count-1. Concepts already placed are not skipped, so one concept can appear
		/// under several parents.
		/// </summary>
		protected void calculateConcept(Hashtable relationshipTable, ArrayList points, ArrayList vconcepts, Graphics g, Concept c, float radius, float xpos, float ypos, float startArc, float stopArc, int depth){
			if (c == null)
				return;

			if (depth >= this.maxDepth)
				return;

			int from = vconcepts.Count-1;
			
			//We have to do this explicity since the visible concepts
			//list my contain the concept twice or more
			int count = 0; 
			// count includes navigable relations that do not touch c, and each of those leaves its
			// share of the arc empty.
			for (int i = 0; i < c.relations.Length; i++)
				if (c.relations[i].IsNavigable)
					count++;

			//Pretty colors at different levels	
			Color tempNavy = Color.Navy;
			Color darkBlue = Color.Blue;
			
			if (depth > 0)
			{
				int cappedCount = count;
				if (cappedCount > 10)
					cappedCount = 10;
				int drawinglineshade = 50*((this.maxDepth-depth+1)/maxDepth);
				if (drawinglineshade > 50)
					drawinglineshade = 50;

				int backwardsshade = 155*cappedCount/10;
				int forwardcolorshade = 0;
				if (count > 0)
					forwardcolorshade = 215/count;
				forwardcolorshade *= (maxDepth-depth+1)/maxDepth;
				
				if (forwardcolorshade < 1)
					forwardcolorshade = 1;
				
				tempNavy = Color.FromArgb((int)((backwardsshade+100)*this.fadeFactor), Color.Navy);
				darkBlue = Color.FromArgb((int)((forwardcolorshade+40)*this.fadeFactor), Color.Blue);
			}
			else{
				tempNavy = Color.FromArgb((int)(255*this.fadeFactor), Color.Navy);
				darkBlue = Color.FromArgb((int)(255*this.fadeFactor), Color.Blue);
			}
			//set the arrow head for lines that are not "inverted"
			Pen darkbluePen = new Pen(darkBlue);
			Brush textBrush = new SolidBrush(tempNavy);
			if (depth < 2)
			{
				AdjustableArrowCap acap = new AdjustableArrowCap(6.0f, 6.0f, true);
				if (depth == 1)
					acap = new AdjustableArrowCap(3.0f, 3.0f, true);
				darkbluePen.CustomEndCap = acap;
			}
			
			if (count != 0){
				//draw the ellipse
				float variance = (stopArc-startArc)/(count);
				// A single neighbour gets half the sector as its span. From 0 to 2π it sits at
				// angle 0, and its children share -π/2 to π/2.
				if (count == 1)
					variance = (stopArc-startArc)/2;
				float arc = startArc;
				for ( int i = 0; i < c.relations.Length; i++ ){
					Concept neighbour = null;
					bool inverse = false;
					if (c.relations[i].IsNavigable && c.relations[i].fromConcept == c && c.relations[i].toConcept != null)
					{
						neighbour = c.relations[i].toConcept;
						inverse = false;
					}
					else if (c.relations[i].IsNavigable && c.relations[i].toConcept == c && c.relations[i].fromConcept != null)
					{
						neighbour = c.relations[i].fromConcept;
						inverse = true;
					}

					if (neighbour != null)
					{
						//Calculate the new ellipse coordinates
						float xPosition = (float)(Math.Cos(arc)*radius*xScale*((maxDepth+1-depth))/((maxDepth+1)));
						float yPosition = (float)(Math.Sin(arc)*radius*yScale*((maxDepth+1-depth))/((maxDepth+1)));

						points.Add(new int[]{(int)(xpos + xPosition), (int)(ypos + yPosition)});

						//may need to draw relations multiple times
						if (!relationshipTable.ContainsKey(from))
							relationshipTable.Add(from, new ArrayList());
						VisibleRelationship rel;
						rel.relation = c.relations[i];
						rel.from = from;
						// to is the index the neighbour receives two lines below, keeping points,
						// vconcepts and edge indices aligned.
						rel.to = vconcepts.Count;
						rel.inverse = inverse;
						rel.depth = depth;
						((ArrayList)relationshipTable[from]).Add(rel);
						vconcepts.Add(neighbour);
						
						// Each child gets a sector of width variance centred on its own angle.
						calculateConcept( relationshipTable, points, vconcepts, g, neighbour, radius,  xpos+xPosition, ypos + yPosition, arc-variance/2.0f, arc+variance/2.0f, depth+1);
						arc += variance;
					}
					
				} // For
			}
		} //Function
		#endregion
	} // Class
} // NameSpace
