/*
 * Previews a delimited text file as one page of a wizard. Setting FileName reads a header row, or
 * builds F1, F2… names when there is no header, plus up to 21 data rows through getLine, and shows
 * them in the list view. If reading fails, the user can choose to have changeFile rewrite the file
 * line by line with cleaned header names, and FileName is then set once more. performTransition
 * passes the file name, column names, header flag and delimiter to the HeaderForm page that
 * follows.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace com.obnetia.import
{
	public class SeperatorForm : WizardMainForm
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox hasHeaderBox;
		private System.Windows.Forms.RadioButton tsvCheck;
		private System.Windows.Forms.RadioButton csvCheck;
		/// <summary>
		/// Column captions for the preview and the next page: either the file's first row or names
		/// from generateHeaders.
		/// </summary>
		protected string[] colNames;
		protected string fileName;
		protected HeaderForm headerForm;
		private System.Windows.Forms.ListView listView1;
		private System.ComponentModel.IContainer components = null;
		public bool tabSeperated=true;
		public bool containsHeader=true;
		/// <summary>
		/// Stays true until the user accepts a conversion; after that a read failure only shows a
		/// message, so the setter cannot prompt and convert in a loop.
		/// </summary>
		protected bool checkFile=true;

		public SeperatorForm()
		{
			InitializeComponent();
			headerForm=new HeaderForm();
			NextForm=headerForm;
		}

		/// <summary>
		/// The delimiter chosen here must match the one getLine used for the preview, or the next
		/// page would split columns differently.
		/// </summary>
		protected override bool performTransition()
		{
			headerForm.FileName=FileName;
			headerForm.Headers=colNames;
			headerForm.HasHeader=containsHeader;
			if(tabSeperated)
			{
				headerForm.Delimiter='\t';
			}else
			{
				headerForm.Delimiter=',';
			}
			return true;
		}

		public bool TabSeperated
		{
			set
			{
				tabSeperated=value;
				tsvCheck.Checked=tabSeperated;
				csvCheck.Checked=!tabSeperated;
			}
			get
			{
				return tabSeperated;
			}
		}

		public bool ContainsHeader
		{
			set
			{
				containsHeader=value;
				hasHeaderBox.Checked=containsHeader;
			}
			get
			{
				return containsHeader;
			}
		}

		/// <summary>
		/// Returns null at end of stream, otherwise the trimmed fields. Example with commas: "a,,
		/// b" gives delimiter hits at 1 and 2, so the first pass counts 3 fields and the second
		/// pass yields "a", "", "b".
		/// </summary>
		protected string[] getLine(StreamReader sr)
		{
			string line=sr.ReadLine();
			if(line==null)
			{
				return null;
			}
			string delimiter=",";
			if(tabSeperated)
			{
				delimiter="\t";
			}

			// lastChar starts just before the line, so that a delimiter at its start opens an empty first field.
			int lastChar=-1;
			int size=0;
			// The first pass only counts fields, which is always one more than the number of
			// delimiters, so the array can be sized exactly.
			while(lastChar!=-1 || size==0)
			{
				int newlc=line.IndexOf(delimiter,lastChar+1);
				lastChar=newlc;
				size++;
			}
			string[] ret=new String[size];
			size=0;
			lastChar=-1;
			while(lastChar!=-1 || size==0)
			{
				int newlc=line.IndexOf(delimiter,lastChar+1);
				// Start is just past the previous delimiter; for the first field lastChar is -1,
				// so with a one-character delimiter it is 0.
				int start=lastChar+delimiter.Length;
				if(newlc!=-1)
				{
					ret[size]=line.Substring(start,newlc-start).Trim();
				}else
				{
					ret[size]=line.Substring(start).Trim();
				}
				lastChar=newlc;
				size++;
			}
			return ret;
		}

		/// <summary>
		/// For example, len 3 gives F1, F2, F3.
		/// </summary>
		public string[] generateHeaders(int len)
		{
			string[] ret=new string[len];
			for(int i=0;i<ret.Length;i++)
			{
				ret[i]="F"+(i+1);
			}
			return ret;
		}

		/// <summary>
		/// Keeps only letters and digits, and puts "a" before a leading digit. For example "1st
		/// Qty-%" becomes "a1stQty". Any other leading character is dropped.
		/// </summary>
		protected string rewriteHeader(string oldHeader)
		{
			StringBuilder build=new StringBuilder();
			for(int i=0;i<oldHeader.Length;i++)
			{
				if(i==0)
				{
					if(Char.IsLetter(oldHeader[i]))
					{
						build.Append(oldHeader[i]);
					}else
						if(Char.IsDigit(oldHeader[i]))
						{					
							build.Append("a"+oldHeader[i]);
						}
				}else
				{
					if(Char.IsLetterOrDigit(oldHeader[i]))
					{
						build.Append(oldHeader[i]);
					}
				}
			}
			return build.ToString();
		}

		/// <summary>
		/// ReadLine accepts \n, \r\n or \r, so the copy is written with uniform line endings. The
		/// temporary file name is relative, so it is created in the current working directory.
		/// </summary>
		protected bool changeFile(string fileName)
		{
			try
			{
				using StreamReader read=File.OpenText(fileName);
				Random r=new Random();
				char delim=',';
				if(tabSeperated)
				{
					delim='\t';
				}
				
				string targetFileName="target"+r.Next()+".txt";

				using StreamWriter outs=File.CreateText(targetFileName);

				bool forward=true;

				if(ContainsHeader)
				{
					string head=read.ReadLine();
					// Skips blank lines and lines starting with !, ^ or # that come before the
					// real header.
					while(head.StartsWith("!") || head.StartsWith("^") || head.StartsWith("#")  || head.Length==0)
					{
						head=read.ReadLine();
					}
					bool first=true;
					foreach(string s in head.Split(delim)){
						if(first)
						{
							first=false;
						}else
						{
							outs.Write(delim);
						}
						string x=rewriteHeader(s);
						outs.Write(x);
					}
					outs.Write("\n");
				}

				
				while(forward==true)
				{
					string data=read.ReadLine();
					if(data==null)
					{
						forward=false;
					}else
					{
						outs.WriteLine(data);
					}
				}
				// Both streams are closed here, before the file is deleted and moved; the using
				// declarations would otherwise keep the files open until the method returns.
				read.Close();

				outs.Flush();
				outs.Close();

				File.Delete(fileName);
				File.Move(targetFileName,fileName);
				return true;
			}catch(Exception e)
			{
				MessageBox.Show("Failed to update file as: "+e,"File update error");
				return false;
			}
		}

		/// <summary>
		/// Restores the column captions when the user returns to this page; a missing or short
		/// colNames is ignored.
		/// </summary>
		protected override bool performBackTransition()
		{
			try
			{
				for(int i=0;i<listView1.Columns.Count;i++)
				{
					listView1.Columns[i].Text=colNames[i];
				}
			}catch(Exception)
			{				
			}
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
				try
				{
					fileName=value;
					if(fileName==null)
					{
						return;
					}
					try
					{
						if(File.Exists(fileName) )
						{
							using StreamReader read=File.OpenText(fileName);

							colNames=getLine(read);
							string[] firstLine;
							if(!ContainsHeader)
							{
								firstLine=colNames;
								// With no header, the first row is data, and names are generated
								// to match its field count.
								colNames=generateHeaders(colNames.Length);
							}else
							{
								firstLine=getLine(read);
							}
							listView1.Clear();
							for(int i=0;i<colNames.Length;i++)
							{
								listView1.Columns.Add(colNames[i],100,HorizontalAlignment.Left);
							}
							// The first data row is AliceBlue, so the loop starts with LightGray
							// and then alternates.
							ListViewItem toAdd=listView1.Items.Add(firstLine[0]);
							toAdd.BackColor=Color.AliceBlue;
							for(int i=1;i<firstLine.Length;i++)
							{
								
								toAdd.SubItems.Add(firstLine[i]);
							}
							bool blue=false;
							for(int q=0;q<20;q++)
							{
								string[] l=getLine(read);
								if(l==null)
								{
									break;
								}
								toAdd=listView1.Items.Add(l[0]);
								if(blue)
								{
									toAdd.BackColor=Color.AliceBlue;
									blue=false;

								}else
								{
									toAdd.BackColor=Color.LightGray;
									blue=true;
								}
								for(int i=1;i<l.Length;i++)
								{									
									toAdd.SubItems.Add(l[i]);
								}
							}
							read.Close();
						}
					}catch(Exception readError)
					{
						Console.WriteLine(readError.StackTrace);
						// The outer handler offers to convert the file.
						throw;
					}
				}catch(Exception)
				{
					if(!checkFile)
					{
						MessageBox.Show("Unable to read or convert this file");
					}
					if(checkFile)
					{
						if(MessageBox.Show("File read error, possible a unix text file. Do you wish to try and convert?","Convert file?",MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
						{
							// This is cleared before converting, so if the re-read also fails, the
							// user sees a plain message instead of being asked again.
							checkFile=false;
							if(changeFile(fileName))
							{			
								FileName=fileName;
							}
						}
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components!=null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			groupBox1 = new System.Windows.Forms.GroupBox();
			hasHeaderBox = new System.Windows.Forms.CheckBox();
			tsvCheck = new System.Windows.Forms.RadioButton();
			csvCheck = new System.Windows.Forms.RadioButton();
			listView1 = new System.Windows.Forms.ListView();
			groupBox1.SuspendLayout();
			SuspendLayout();
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(hasHeaderBox);
			groupBox1.Controls.Add(tsvCheck);
			groupBox1.Controls.Add(csvCheck);
			groupBox1.Location = new System.Drawing.Point(8, 16);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(304, 96);
			groupBox1.TabIndex = 5;
			groupBox1.TabStop = false;
			groupBox1.Text = "Format of file";
			// 
			// hasHeaderBox
			// 
			hasHeaderBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			hasHeaderBox.Checked = true;
			hasHeaderBox.CheckState = System.Windows.Forms.CheckState.Checked;
			hasHeaderBox.Enabled = false;
			hasHeaderBox.Location = new System.Drawing.Point(176, 24);
			hasHeaderBox.Name = "hasHeaderBox";
			hasHeaderBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			hasHeaderBox.Size = new System.Drawing.Size(112, 24);
			hasHeaderBox.TabIndex = 3;
			hasHeaderBox.Text = "Includes Header";
			// 
			// tsvCheck
			// 
			tsvCheck.Checked = true;
			tsvCheck.Enabled = false;
			tsvCheck.Location = new System.Drawing.Point(16, 64);
			tsvCheck.Name = "tsvCheck";
			tsvCheck.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			tsvCheck.Size = new System.Drawing.Size(120, 24);
			tsvCheck.TabIndex = 2;
			tsvCheck.TabStop = true;
			tsvCheck.Text = "Tab Seperated";
			tsvCheck.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// csvCheck
			// 
			csvCheck.Enabled = false;
			csvCheck.Location = new System.Drawing.Point(16, 24);
			csvCheck.Name = "csvCheck";
			csvCheck.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			csvCheck.Size = new System.Drawing.Size(120, 24);
			csvCheck.TabIndex = 1;
			csvCheck.Text = "Comma Seperated";
			csvCheck.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// listView1
			// 
			listView1.GridLines = true;
			listView1.Location = new System.Drawing.Point(8, 120);
			listView1.Name = "listView1";
			listView1.Size = new System.Drawing.Size(296, 152);
			listView1.TabIndex = 6;
			listView1.View = System.Windows.Forms.View.Details;
			// 
			// SeperatorForm
			// 
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(319, 338);
			Controls.Add(listView1);
			Controls.Add(groupBox1);
			Name = "SeperatorForm";
			groupBox1.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion
	}
}
