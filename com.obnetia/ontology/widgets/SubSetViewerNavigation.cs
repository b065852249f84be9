/*
 * The navigation half of SubSetViewer: a double-clicked rectangle grows until it fills the view,
 * drawn by doAnimation, and the double-clicked concept is then drawn at the top of the view.
 */
using System.Drawing;
using com.obnetia.ontology.model;

namespace com.obnetia.ontology.widgets
{
	public partial class SubSetViewer
	{
		protected void navigateTo(Concept fromConcept, Concept toConcept, Rectangle fromRectangle, Rectangle toRectangle)
		{
			const int animationSteps = 10;
			this.animating = true;
			this.oldRectangle = fromRectangle;
			this.newRectangle = fromRectangle;
			this.AnimationStage = 1;
			this.Refresh();
			this.AnimationStage = 2;
			for(int i = 1; i <= animationSteps; i++) {
				this.newRectangle = new Rectangle(
					fromRectangle.X + (toRectangle.X - fromRectangle.X) * i / animationSteps,
					fromRectangle.Y + (toRectangle.Y - fromRectangle.Y) * i / animationSteps,
					fromRectangle.Width + (toRectangle.Width - fromRectangle.Width) * i / animationSteps,
					fromRectangle.Height + (toRectangle.Height - fromRectangle.Height) * i / animationSteps);
				this.Refresh();
			}
			this.AnimationStage = -1;
			this.animating = false;
			this.currentConcept = toConcept;
			this.selectedItems = null;
			this.replotData = true;
			this.Refresh();
		}
	}
}
