/*
 * Base page for a chain of modal wizard forms linked by NextForm and PreviousForm. Next runs this
 * page's performTransition hook, then either closes with OK on the last page or passes Tag,
 * position and size to the following page and shows it. Previous asks the earlier page's
 * performBackTransition and shows that page again. Subclasses override the two hooks to check
 * input or hand data forward.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace com.obnetia.import
{
	public class WizardMainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		/// <summary>
		/// The setter walks back through previousForm, so every page linked so far learns the same
		/// final page.
		/// </summary>
		public WizardMainForm LastForm
		{
			get
			{
				return lastForm;
			}
			set
			{
				if(previousForm!=null)
				{
					previousForm.LastForm = value;
				}
				lastForm = value;
			}
		}
		public bool IsLast
		{
			get
			{
				return isLast;
			}
			set
			{
				isLast = value;
				// A last page turns Next into an enabled Finish button regardless of NextForm.
				if(isLast)
				{
					LastForm = this;
					button1.Text = "Finish";
					button1.Enabled=true;
				}
			}
		}
		protected bool isLast = false;
		public WizardMainForm NextForm
		{
			get
			{ return nextForm; }
			set
			{
				nextForm = value;
				if(nextForm==null)
				{
					button1.Enabled=false;
				}else
				{
					button1.Enabled = true;
				}			
			}
		}
		public WizardMainForm PreviousForm
		{
			get
			{ return previousForm; }
			set
			{
				previousForm = value;
				// A page that already knows the last page passes it back to its new predecessor.
				if(lastForm!=null)
				{
					previousForm.LastForm = lastForm;
				}
					
				if(previousForm==null)
				{
					button2.Enabled = false;
				}else
				{
					button2.Enabled = true;
				}			
			}
		}
		protected WizardMainForm nextForm;
		protected WizardMainForm previousForm;
		protected WizardMainForm lastForm;
		public static string NoItem = "<none>";
		public object Tag;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button button3;

		public WizardMainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Closing += new System.ComponentModel.CancelEventHandler(StopClosing);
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
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.Enabled = false;
			this.button1.Location = new System.Drawing.Point(136, 288);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(80, 32);
			this.button1.TabIndex = 0;
			this.button1.Text = "Next >>";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Enabled = false;
			this.button2.Location = new System.Drawing.Point(8, 288);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(88, 32);
			this.button2.TabIndex = 1;
			this.button2.Text = "<< Previous";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(232, 288);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(75, 32);
			this.button3.TabIndex = 2;
			this.button3.Text = "Cancel";
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// WizardMainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(317, 336);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.button3,
																		  this.button2,
																		  this.button1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WizardMainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SeperatorForm";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returning false keeps the user on this page.
		/// </summary>
		protected virtual bool performTransition()
		{
			return true;
		}
		protected virtual bool performBackTransition()
		{
			return true;
		}
		private void button1_Click(object sender, System.EventArgs e)
		{
			if(!performTransition())
				return;
			if(isLast)
			{
				Visible = false;
				DialogResult = DialogResult.OK;
			}else
			{
				DialogResult = DialogResult.None;
				// Tag here is this class's own field, which hides the control's Tag, so it is
				// copied by hand.
				nextForm.Tag=Tag;
				nextForm.PreviousForm = this;
				nextForm.Location = Location;
				nextForm.Size = Size;
				this.Visible=false;
				// The next page runs modally inside this handler, so each step nests one more
				// dialog.
				nextForm.ShowDialog();
			}
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			// Going back is decided by the earlier page's hook, not this page's.
			if(!previousForm.performBackTransition())
				return;
			DialogResult = DialogResult.None;
			previousForm.Location = Location;
			previousForm.Size = Size;
			previousForm.Visible = true;
			this.Visible = false;
		}
		public void StopClosing(object sender, System.ComponentModel.CancelEventArgs args)
		{
			// Every page except the last has DialogResult reset to None while closing.
			if(!IsLast)
			{
				DialogResult = DialogResult.None;
			}
		}

		private void button3_Click(object sender, System.EventArgs e)
		{
			this.Visible=false;
			this.DialogResult = DialogResult.Cancel;
		}


	}
}
