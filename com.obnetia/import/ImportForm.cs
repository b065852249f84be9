/*
 * First wizard page: it previews up to the first ten lines of the chosen file and lets the user
 * pick the delimiter and whether a header row exists. Each option change is passed at once to the
 * following page, which is created in the constructor. The file name is passed on when Next is
 * pressed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace com.obnetia.import
{
	public class ImportForm : WizardMainForm
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.RadioButton csvCheck;
		private System.Windows.Forms.RadioButton tsvCheck;
		private System.Windows.Forms.CheckBox hasHeaderBox;
		private System.Windows.Forms.GroupBox groupBox1;
		protected string fileName;
		private System.Windows.Forms.Panel panel2;
		
		protected SeperatorForm seperatorForm;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		public ImportForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			seperatorForm = new SeperatorForm();
			NextForm=seperatorForm;
		}

		protected override bool performTransition()
		{
			seperatorForm.FileName = FileName;
			return true;
		}

		public string FileName
		{
			get
			{
				return fileName;
			}

			set
			{
				fileName = value;
				if(fileName==null)
					return;
				if(File.Exists(fileName))
				{
					// At most ten lines are read, fewer when the file ends sooner. A missing file
					// leaves the preview as it was.
					StreamReader reader = File.OpenText(fileName);
					listBox1.Items.Clear();
					for(int i=0; i<10;i++){
						string tmpText = reader.ReadLine();
						if(tmpText==null)
							break;
						listBox1.Items.Add(tmpText);
					}
					reader.Close();
				}
			}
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
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.hasHeaderBox = new System.Windows.Forms.CheckBox();
			this.tsvCheck = new System.Windows.Forms.RadioButton();
			this.csvCheck = new System.Windows.Forms.RadioButton();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.panel2,
																				 this.groupBox1});
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(324, 336);
			this.panel1.TabIndex = 0;
			// 
			// panel2
			// 
			this.panel2.AutoScroll = true;
			this.panel2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.listBox1});
			this.panel2.Location = new System.Drawing.Point(8, 112);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(304, 168);
			this.panel2.TabIndex = 6;
			// 
			// listBox1
			// 
			this.listBox1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.listBox1.HorizontalScrollbar = true;
			this.listBox1.Location = new System.Drawing.Point(1, 1);
			this.listBox1.Name = "listBox1";
			this.listBox1.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.listBox1.Size = new System.Drawing.Size(295, 160);
			this.listBox1.TabIndex = 0;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.hasHeaderBox,
																					this.tsvCheck,
																					this.csvCheck});
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(304, 96);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Format of file";
			// 
			// hasHeaderBox
			// 
			this.hasHeaderBox.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.hasHeaderBox.Checked = true;
			this.hasHeaderBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.hasHeaderBox.Location = new System.Drawing.Point(176, 24);
			this.hasHeaderBox.Name = "hasHeaderBox";
			this.hasHeaderBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.hasHeaderBox.Size = new System.Drawing.Size(112, 24);
			this.hasHeaderBox.TabIndex = 3;
			this.hasHeaderBox.Text = "Includes Header";
			this.hasHeaderBox.CheckedChanged += new System.EventHandler(this.hasHeaderBox_CheckedChanged);
			// 
			// tsvCheck
			// 
			this.tsvCheck.Checked = true;
			this.tsvCheck.Location = new System.Drawing.Point(16, 64);
			this.tsvCheck.Name = "tsvCheck";
			this.tsvCheck.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.tsvCheck.Size = new System.Drawing.Size(120, 24);
			this.tsvCheck.TabIndex = 2;
			this.tsvCheck.TabStop = true;
			this.tsvCheck.Text = "Tab Seperated";
			this.tsvCheck.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tsvCheck.CheckedChanged += new System.EventHandler(this.tsvCheck_CheckedChanged);
			// 
			// csvCheck
			// 
			this.csvCheck.Enabled = false;
			this.csvCheck.Location = new System.Drawing.Point(16, 24);
			this.csvCheck.Name = "csvCheck";
			this.csvCheck.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.csvCheck.Size = new System.Drawing.Size(120, 24);
			this.csvCheck.TabIndex = 1;
			this.csvCheck.Text = "Comma Seperated";
			this.csvCheck.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.csvCheck.CheckedChanged += new System.EventHandler(this.csvCheck_CheckedChanged);
			// 
			// ImportForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(319, 338);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel1});
			this.Name = "ImportForm";
			this.Text = "File Format";
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Runs the page on the file named by the first argument. With no argument it returns
		/// without showing anything.
		/// </summary>
		static void aMain(string[] args)
		{
			ImportForm f = new ImportForm();
			if(args.Length==0){
				return;
			}
			f.FileName=args[0];
			Application.Run(f);
		}
		private void tsvCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			
			// Both radio buttons write TabSeperated, so whichever event fires last decides it. The
			// comma option starts disabled.
			seperatorForm.TabSeperated = tsvCheck.Checked;
		}

		private void csvCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			seperatorForm.TabSeperated = !csvCheck.Checked;
		}

		private void hasHeaderBox_CheckedChanged(object sender, System.EventArgs e)
		{
			seperatorForm.ContainsHeader=hasHeaderBox.Checked;
		}
	}
}
