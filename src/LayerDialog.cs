/*
 * Form that lists candidate objects in three columns (layer name, ID, OID) and lets the user pick
 * the one an error concerns. A ListViewColumnSorter orders the rows: header clicks change its
 * column, order and mode and move the arrow mark between headers, and each Shown event re-sorts. A
 * single click flashes the selected object through Tool. OK, a double click or Enter hides the
 * list and hands the chosen ObjInfo to Tool.DescribeError, while Cancel hides it and calls
 * Tool.DeleteErrObject.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace Visuaalviga {
	/// <summary>
	/// Summary description for LayerDialog.
	/// </summary>
	public class LayerDialog : System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components;
		private VVTool Tool;
		private ListViewColumnSorter ColumnSorter;

		private System.Windows.Forms.Label CCLabel;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.ColumnHeader LayerNameHeader;
		private System.Windows.Forms.ColumnHeader IDHeader;
		private System.Windows.Forms.ColumnHeader OIDHeader;
		public System.Windows.Forms.ListView LayerList;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerDialog));
			this.CCLabel = new System.Windows.Forms.Label();
			this.OKBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.LayerList = new System.Windows.Forms.ListView();
			this.LayerNameHeader = new System.Windows.Forms.ColumnHeader();
			this.IDHeader = new System.Windows.Forms.ColumnHeader();
			this.OIDHeader = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// CCLabel
			// 
			this.CCLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.CCLabel.AutoSize = true;
			this.CCLabel.Location = new System.Drawing.Point(116, 244);
			this.CCLabel.Name = "CCLabel";
			this.CCLabel.Size = new System.Drawing.Size(111, 13);
			this.CCLabel.TabIndex = 0;
			this.CCLabel.Text = "Quadaza 2008, 2011";
			// 
			// OKBtn
			// 
			this.OKBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.OKBtn.Location = new System.Drawing.Point(90, 176);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(64, 25);
			this.OKBtn.TabIndex = 10;
			this.OKBtn.Text = "Vali";
			this.OKBtn.UseVisualStyleBackColor = true;
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(189, 176);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(64, 25);
			this.CancelBtn.TabIndex = 20;
			this.CancelBtn.Text = "Loobu";
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// LayerList
			// 
			this.LayerList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.LayerList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.LayerNameHeader,
            this.IDHeader,
            this.OIDHeader});
			this.LayerList.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
			this.LayerList.FullRowSelect = true;
			this.LayerList.HideSelection = false;
			this.LayerList.Location = new System.Drawing.Point(10, 10);
			this.LayerList.MultiSelect = false;
			this.LayerList.Name = "LayerList";
			this.LayerList.Size = new System.Drawing.Size(320, 140);
			this.LayerList.TabIndex = 1;
			this.LayerList.UseCompatibleStateImageBehavior = false;
			this.LayerList.View = System.Windows.Forms.View.Details;
			this.LayerList.ItemActivate += new System.EventHandler(this.LayerList_ItemActivate);
			this.LayerList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.LayerList_ColumnClick);
			this.LayerList.Click += new System.EventHandler(this.LayerList_Click);
			// 
			// LayerNameHeader
			// 
			this.LayerNameHeader.Text = "Kiht  ▲";
			this.LayerNameHeader.Width = 180;
			// 
			// IDHeader
			// 
			this.IDHeader.Text = "ID";
			this.IDHeader.Width = 65;
			// 
			// OIDHeader
			// 
			this.OIDHeader.Text = "OID";
			this.OIDHeader.Width = 65;
			// 
			// LayerDialog
			// 
			this.AcceptButton = this.OKBtn;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(342, 266);
			this.Controls.Add(this.LayerList);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.CCLabel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(350, 300);
			this.Name = "LayerDialog";
			this.Text = "Objekti valik";
			this.Shown += new System.EventHandler(this.LayerDialog_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public LayerDialog(VVTool ToolRef) {
			this.Tool = ToolRef;

			InitializeComponent();
			// The sorter is attached after InitializeComponent because LayerList does not exist
			// before then; from here on every LayerList.Sort() uses it.
			ColumnSorter = new ListViewColumnSorter();
			LayerList.ListViewItemSorter = ColumnSorter;
		}

		//Tühistamisnuppu vajutamine
		private void CancelBtn_Click(object sender, System.EventArgs e) {
			this.Hide();
			Tool.DeleteErrObject();
		}

		//Valikunupu vajutamine
		private void OKBtn_Click(object sender, System.EventArgs e) {
			Describe();
		}

		private void LayerList_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e) {
			// Esimene vajutus sorteerib veergu nimetatud suunas
			// Teine vajutus sama veeru peal muudab järjekorra vastupidiseks
			// Järgmine erineva veeru valimine algab esmalt tõusvas järjekorras
			if (ColumnSorter.SortColumn != -1)
				LayerList.Columns[ColumnSorter.SortColumn].Text = LayerList.Columns[ColumnSorter.SortColumn].Text.TrimEnd(' ', '▲', '▼');
			// Clicking ID twice: the first click sets SortColumn 1, Ascending and "ID  ▲"; the
			// second trims that back to "ID" and, being the same column, flips to Descending with
			// "ID  ▼".
			if (e.Column == ColumnSorter.SortColumn) {  //Järjekoda muutmine
				if (ColumnSorter.Order == SortOrder.Ascending) {
					ColumnSorter.Order = SortOrder.Descending;
					LayerList.Columns[e.Column].Text += "  ▼";
				} else {
					ColumnSorter.Order = SortOrder.Ascending;
					LayerList.Columns[e.Column].Text += "  ▲";
				}
			} else {  // Muu veeru valimine
				ColumnSorter.SortColumn = e.Column;
				// Column 0 holds layer names and sorts as text; ID and OID sort as numbers.
				if (e.Column == 0)
					ColumnSorter.SortMode = SortingModeType.String;
				else
					ColumnSorter.SortMode = SortingModeType.Numerical;
				ColumnSorter.Order = SortOrder.Ascending;
				LayerList.Columns[e.Column].Text += "  ▲";
			}
			LayerList.Sort();
		}

		private void LayerDialog_Shown(object sender, EventArgs e) {
			// Re-sorts each time the dialog appears, so the rows follow the sorter's current
			// column and order.
			LayerList.Sort();
		}

		// A double click and Enter both activate the item, so this describes it once for either.
		private void LayerList_ItemActivate(object sender, EventArgs e) {
			Describe();
		}

		private void LayerList_Click(object sender, EventArgs e) {
			if (LayerList.SelectedItems.Count == 0)
				return;
			ListViewItem LSelectedItem = LayerList.SelectedItems[0];
			// The item's Name is its key into Tool.ObjDict (layer name and OID). A missing key
			// fails the cast on null.
			ObjInfo ObjInfoData = (ObjInfo) Tool.ObjDict[LSelectedItem.Name];
			Tool.FlashObject(ObjInfoData);
		}

		private void Describe() {
			this.Hide();
			// The dialog is hidden even when nothing is selected; in that case the tool is not
			// called.
			if (LayerList.SelectedItems.Count == 0)	return;
			ListViewItem LSelectedItem = LayerList.SelectedItems[0];
			string key = LSelectedItem.Name;
			ObjInfo ObjInfo = (ObjInfo) Tool.ObjDict[key];
			Tool.DescribeError(ObjInfo);
			// The description dialog ran modally inside this hidden list's own modal loop, and
			// Mono leaves the list disabled after it; a disabled form can't be shown modally again.
			this.Enabled = true;
		}
	} //end public class LayerDialog
} //end namespace Visuaalviga
