/*
 * Last wizard page, where each column of the imported file is given a role. Setting Headers builds
 * one row per column: a button with the column name, an "=" label and a drop-down of the roles in
 * possibleHeaders, preselected from mappings. Clicking a button renames that column and shifts its
 * row to fit. On Finish, performTransition copies each drop-down choice into mappings and records
 * the column index of every role in the public *Col fields. It refuses to finish unless an ID and
 * a GO column are chosen.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace com.obnetia.import
{
	public class HeaderForm : WizardMainForm
	{
		protected string[] headers;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Panel headerPanel;

		public string FileName;
		public bool HasHeader=false;
		public char Delimiter = '\t';

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Indices into possibleHeaders; IGNORE is the starting role for every column.
		/// </summary>
		protected static int ID =0;
		protected static int GO =1;
		protected static int DBNAME =2;
		protected static int DESCRIPTION =3;
		protected static int EVIDENCE =4;
		protected static int SCORE =5;
		protected static int IGNORE =6;
		protected static string[] possibleHeaders={"Protein Accession","GO ID","Database Name","Description","Evidence Code","Score","Ignore"};
		/// <summary>
		/// One chosen role per column, in the same order as headers.
		/// </summary>
		protected string[] mappings;
		protected System.Windows.Forms.ComboBox[] cbs;
		protected System.Windows.Forms.Label[] equalLabel;
		public int columnCount = 0;
		/// <summary>
		/// Each stays -1 when no column has that role.
		/// </summary>
		public int idCol=-1;
		public int descriptionCol = -1;
		public int evidenceCol = -1;
		public int goCol = -1;
		public int scoreCol = -1;
		public int dbCol = -1;

		
		public HeaderForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// This page always ends the wizard, so its Next button reads Finish.
			IsLast = true;
		}

		protected override bool performTransition()
		{
			bool idexists=false;
			bool goexists=false;
			columnCount = mappings.Length;
			idCol=-1;
			dbCol=-1;
			descriptionCol=-1;
			evidenceCol=-1;
			scoreCol=-1;
			goCol=-1;
			// When several columns pick the same role, the highest index wins, because later
			// matches overwrite earlier ones.
			for(int i=0;i<mappings.Length;i++)
			{
				mappings[i]=cbs[i].Text;
				if(mappings[i].Equals(possibleHeaders[ID]))				
				{
					idexists=true;
					idCol=i;
				}
				if(mappings[i].Equals(possibleHeaders[DBNAME]))				
				{
					dbCol=i;
				}
				if(mappings[i].Equals(possibleHeaders[DESCRIPTION]))				
				{
					descriptionCol=i;
				}
				if(mappings[i].Equals(possibleHeaders[EVIDENCE]))				
				{
					evidenceCol=i;
				}
				if(mappings[i].Equals(possibleHeaders[SCORE]))				
				{
					scoreCol=i;
				}
				if(mappings[i].Equals(possibleHeaders[GO]))				
				{
					goexists=true;
					goCol=i;
				}
			}
			if(!idexists)
			{
				MessageBox.Show("You need to specify an id column");
				return false;
			}
			if(!goexists)
			{
				MessageBox.Show("You need to specify a GO column");
				return false;
			}
			return true;
		}
		public void alterHeader(object sender, System.EventArgs args)
		{
			if(sender is Button){
				Button b = (Button)sender;
				// Each header button carries its column index in Tag, set by the Headers setter.
				int number = (int)b.Tag;
				using com.obnetia.dialogs.TextBoxDialog d = new com.obnetia.dialogs.TextBoxDialog();
				d.TitleText="New Header";
				d.LabelText=b.Text;
				if(d.ShowDialog()==DialogResult.OK){
					string newHeader = d.LabelText;
					if(newHeader!=null && newHeader.Length>0){
						b.Text=newHeader;
						headers[number]=newHeader;
						// The width is the measured text plus 14 pixels. The label goes 15 pixels
						// right of it and the drop-down 15 pixels past the label, as in the
						// Headers layout, but only this row is moved.
						using Graphics g = base.CreateGraphics();
						int width = (int)(g.MeasureString(headers[number],this.Font).Width)+14;
						b.Size=new System.Drawing.Size(width,b.Height);
						b.Invalidate();
						equalLabel[number].Location=new System.Drawing.Point(width+15,equalLabel[number].Location.Y);
						cbs[number].Location=new System.Drawing.Point(width+30+equalLabel[number].Width,cbs[number].Location.Y);
						base.Invalidate();
						this.Refresh();
					}
				}
			}
		}
		public string[] Headers
		{
			get
			{
				return headers;
			}
			set
			{
				headers = value;
				if(headers==null)
					return;
				this.headerPanel.Controls.Clear();
				Graphics g = headerPanel.CreateGraphics();
				int pos_y =10;
				int i;
				// All roles are reset to Ignore only when there is no earlier mapping or the
				// column count changed, so setting the same number of columns again keeps earlier
				// choices.
				if(mappings==null || mappings.Length!=headers.Length){
					mappings = new string[headers.Length];
					for(i=0;i<mappings.Length;i++){
						mappings[i]=possibleHeaders[IGNORE];
					}
				}
				int maxWidth = 0;
				int spacing = 25;
				// All buttons share the widest header's width so the "=" labels and drop-downs
				// line up. For example, text measuring 60 and 90 pixels gives every button a width
				// of 104.
				for(i=0;i<headers.Length;i++){
					int tmp = (int)(g.MeasureString(headers[i],this.Font).Width)+14;
					if(maxWidth<tmp)
						maxWidth = tmp;
				}
				cbs = new ComboBox[headers.Length];
				equalLabel = new Label[headers.Length];
				for(i=0;i<headers.Length;i++){
					Button b = new Button();
					b.Text=headers[i];
					b.Tag=i;
					b.Location= new Point(10,pos_y);
					int width =maxWidth ;
					b.Size=new System.Drawing.Size(width,20);
					b.RightToLeft = RightToLeft.Yes;
					b.Click+=new System.EventHandler(alterHeader);
					
					equalLabel[i] = new Label();
					equalLabel[i].Text="=";
					equalLabel[i].Location = new Point(width+15,pos_y);
					equalLabel[i].Width = (int)(g.MeasureString("=",this.Font).Width)+4;
					
					cbs[i] = new ComboBox();
					cbs[i].Items.AddRange(possibleHeaders);
					cbs[i].Location = new Point(width+30+equalLabel[i].Width,pos_y);
					cbs[i].DropDownStyle = ComboBoxStyle.DropDownList;
					// Rows are stacked 25 pixels apart from y=10, so the third row sits at y=60.
					pos_y+=spacing;
					headerPanel.Controls.Add(b);
					headerPanel.Controls.Add(equalLabel[i]);
					headerPanel.Controls.Add(cbs[i]);
					
					// Selects the stored role for this column in the drop-down.
					cbs[i].Text=mappings[i];
				}
				g.Dispose();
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.headerPanel = new System.Windows.Forms.Panel();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.headerPanel});
			this.groupBox1.Location = new System.Drawing.Point(8, 16);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(296, 264);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Assign Headers";
			// 
			// headerPanel
			// 
			this.headerPanel.AutoScroll = true;
			this.headerPanel.Location = new System.Drawing.Point(8, 24);
			this.headerPanel.Name = "headerPanel";
			this.headerPanel.Size = new System.Drawing.Size(280, 232);
			this.headerPanel.TabIndex = 0;
			// 
			// HeaderForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(319, 338);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.groupBox1});
			this.Name = "HeaderForm";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
