/*
 * Lets the user reorder, rename and delete a list of bookmarks shown in a single-column list view.
 * The caller fills the list through ItemList, where each entry is an object[] whose first element
 * is the name shown. The caller then shows the dialog and, after OK, reads ItemList back to get
 * the entries in their new order with deleted ones gone. Every button acts on the first selected
 * row only, and the list allows one selection, so a click with nothing selected does nothing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace com.obnetia.dialogs {
    public class OrganiseBookMarkDialog : System.Windows.Forms.Form {
        private System.Windows.Forms.Button upButton;
        private System.Windows.Forms.Button topButton;
        private System.Windows.Forms.Button downButton;
        private System.Windows.Forms.Button bottomButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button renameButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.ColumnHeader ColName;
        private System.Windows.Forms.Button cancelbutton;
        private System.Windows.Forms.Button okbutton;
        private System.Windows.Forms.ListView itemListView;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public OrganiseBookMarkDialog() {
            // Required designer support
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OrganiseBookMarkDialog));
            this.itemListView = new System.Windows.Forms.ListView();
            this.ColName = new System.Windows.Forms.ColumnHeader();
            this.upButton = new System.Windows.Forms.Button();
            this.topButton = new System.Windows.Forms.Button();
            this.downButton = new System.Windows.Forms.Button();
            this.bottomButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.deleteButton = new System.Windows.Forms.Button();
            this.renameButton = new System.Windows.Forms.Button();
            this.cancelbutton = new System.Windows.Forms.Button();
            this.okbutton = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // itemListView
            // 
            this.itemListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColName});
            this.itemListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.itemListView.HideSelection = false;
            this.itemListView.Location = new System.Drawing.Point(8, 24);
            this.itemListView.MultiSelect = false;
            this.itemListView.Name = "itemListView";
            this.itemListView.Size = new System.Drawing.Size(200, 192);
            this.itemListView.TabIndex = 0;
            this.itemListView.View = System.Windows.Forms.View.Details;
            // 
            // ColName
            // 
            this.ColName.Width = 195;
            // 
            // upButton
            // 
            this.upButton.Image = ((System.Drawing.Bitmap)(resources.GetObject("upButton.Image")));
            this.upButton.Location = new System.Drawing.Point(224, 72);
            this.upButton.Name = "upButton";
            this.upButton.Size = new System.Drawing.Size(40, 40);
            this.upButton.TabIndex = 1;
            this.upButton.Click += new System.EventHandler(this.upButton_Click);
            // 
            // topButton
            // 
            this.topButton.Image = ((System.Drawing.Bitmap)(resources.GetObject("topButton.Image")));
            this.topButton.Location = new System.Drawing.Point(224, 24);
            this.topButton.Name = "topButton";
            this.topButton.Size = new System.Drawing.Size(40, 40);
            this.topButton.TabIndex = 2;
            this.topButton.Click += new System.EventHandler(this.topButton_Click);
            // 
            // downButton
            // 
            this.downButton.Image = ((System.Drawing.Bitmap)(resources.GetObject("downButton.Image")));
            this.downButton.Location = new System.Drawing.Point(224, 112);
            this.downButton.Name = "downButton";
            this.downButton.Size = new System.Drawing.Size(40, 40);
            this.downButton.TabIndex = 3;
            this.downButton.Click += new System.EventHandler(this.downButton_Click);
            // 
            // bottomButton
            // 
            this.bottomButton.Image = ((System.Drawing.Bitmap)(resources.GetObject("bottomButton.Image")));
            this.bottomButton.Location = new System.Drawing.Point(224, 160);
            this.bottomButton.Name = "bottomButton";
            this.bottomButton.Size = new System.Drawing.Size(40, 40);
            this.bottomButton.TabIndex = 4;
            this.bottomButton.Click += new System.EventHandler(this.bottomButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.deleteButton,
            this.renameButton,
            this.bottomButton,
            this.downButton,
            this.upButton,
            this.topButton,
            this.itemListView});
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(272, 264);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Bookmarks";
            // 
            // deleteButton
            // 
            this.deleteButton.Location = new System.Drawing.Point(128, 232);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(72, 24);
            this.deleteButton.TabIndex = 6;
            this.deleteButton.Text = "Delete";
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // renameButton
            // 
            this.renameButton.Location = new System.Drawing.Point(24, 232);
            this.renameButton.Name = "renameButton";
            this.renameButton.Size = new System.Drawing.Size(72, 24);
            this.renameButton.TabIndex = 5;
            this.renameButton.Text = "Rename...";
            this.renameButton.Click += new System.EventHandler(this.renameButton_Click);
            // 
            // cancelbutton
            // 
            this.cancelbutton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelbutton.Location = new System.Drawing.Point(200, 280);
            this.cancelbutton.Name = "cancelbutton";
            this.cancelbutton.Size = new System.Drawing.Size(72, 24);
            this.cancelbutton.TabIndex = 6;
            this.cancelbutton.Text = "Cancel";
            // 
            // okbutton
            // 
            this.okbutton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okbutton.Location = new System.Drawing.Point(104, 280);
            this.okbutton.Name = "okbutton";
            this.okbutton.TabIndex = 7;
            this.okbutton.Text = "OK";
            // 
            // OrganiseBookMarkDialog
            // 
            this.AcceptButton = this.okbutton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelbutton;
            this.ClientSize = new System.Drawing.Size(288, 318);
            this.ControlBox = false;
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.okbutton,
            this.cancelbutton,
            this.groupBox1});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OrganiseBookMarkDialog";
            this.Text = "Organise Bookmarks";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// The getter builds a new ArrayList of the row Tags in current display order, so moves and
        /// deletes show up only in the returned list; the arrays inside it are the same objects
        /// that were passed to the setter.
        /// </summary>
        public ArrayList ItemList {
            get {
                ArrayList li = new ArrayList();
                foreach (ListViewItem lvi in this.itemListView.Items) {
                    li.Add(lvi.Tag);
                }
                return li;
            }
            // The setter appends one row per entry without clearing existing rows, so assigning
            // twice lists every entry twice, and a null list is ignored. Each entry must be an
            // object[] with a non-null first element, or the cast or ToString throws.
            set {
                if (value == null) {
                    return;
                }
                foreach (object[] item in value) {
                    ListViewItem lvi = this.itemListView.Items.Add(item[0].ToString());
                    lvi.Tag = item;
                }
            }
        }

        private void renameButton_Click(object sender, System.EventArgs e) {
            // let user rename the selected bookmark
            try {
                if (itemListView.SelectedItems.Count == 0) {
                    return;
                }
                ListViewItem selected = itemListView.SelectedItems[0];
                // The Tag is the caller's own array, so writing item[0] below changes the bookmark
                // name for the caller as soon as the rename is confirmed, whatever result this
                // dialog later returns.
                object[] item = (object[])selected.Tag;
                string name = (string)item[0];
                using TextBoxDialog dialog = new TextBoxDialog();
                // The current name goes in through LabelText, and the new name is read back from
                // the same property when that dialog returns OK.
                dialog.LabelText = name;
                dialog.TitleText = "Bookmark name";
                if (dialog.ShowDialog() == DialogResult.OK) {
                    item[0] = dialog.LabelText;
                    selected.Text = dialog.LabelText;
                }

            } catch (Exception e1) {
                MessageBox.Show("Unable to rename bookmark as " + e1.ToString(), "Rename error");
            }
        }

        private void deleteButton_Click(object sender, System.EventArgs e) {
            if (itemListView.SelectedItems.Count == 0) {
                return;
            }
            ListViewItem selected = itemListView.SelectedItems[0];
            // Only the row is removed; the bookmark drops out because ItemList is rebuilt from the
            // rows that remain.
            itemListView.Items.Remove(selected);

        }

        private void topButton_Click(object sender, System.EventArgs e) {
            if (itemListView.SelectedItems.Count == 0) {
                return;
            }
            ListViewItem selected = itemListView.SelectedItems[0];
            // BeginUpdate and EndUpdate stop the list from redrawing between the remove and the
            // reinsert.
            itemListView.BeginUpdate();
            itemListView.Items.Remove(selected);
            itemListView.Items.Insert(0, selected);
            itemListView.EndUpdate();
        }

        private void bottomButton_Click(object sender, System.EventArgs e) {
            if (itemListView.SelectedItems.Count == 0) {
                return;
            }
            ListViewItem selected = itemListView.SelectedItems[0];
            itemListView.BeginUpdate();
            itemListView.Items.Remove(selected);
            itemListView.Items.Add(selected);
            itemListView.EndUpdate();
        }

        private void upButton_Click(object sender, System.EventArgs e) {
            if (itemListView.SelectedItems.Count == 0) {
                return;
            }
            ListViewItem selected = itemListView.SelectedItems[0];
            int i = selected.Index;
            // The top row cannot move up, and i - 1 would be -1.
            if (i == 0)
                return;
            // The index is read before removal, so reinserting at i - 1 puts the row one place
            // higher; for example, row 2 of 4 lands at index 1.
            itemListView.Items.Remove(selected);
            itemListView.Items.Insert(i - 1, selected);
        }

        private void downButton_Click(object sender, System.EventArgs e) {
            if (itemListView.SelectedItems.Count == 0) {
                return;
            }
            ListViewItem selected = itemListView.SelectedItems[0];
            int i = selected.Index;
            // The last row cannot move down, and i + 1 would pass the end.
            if (i == itemListView.Items.Count - 1)
                return;
            // After removal the following rows shift up by one, so inserting at i + 1 places the
            // row just after its old neighbour: row 1 of 4 is removed, leaving 3 rows, and is
            // reinserted at index 2.
            itemListView.Items.Remove(selected);
            itemListView.Items.Insert(i + 1, selected);
        }
    }
}
