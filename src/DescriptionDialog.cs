/*
 * Form that shows one problem object's fields and collects an error description for it, passing
 * every decision back to the shared VVTool. Its public labels, text boxes and combo boxes can be
 * set and read from outside the class. Saving calls Tool.SaveError and also hides the tool's layer
 * dialog. Cancelling hides the form and calls Tool.DeleteErrObject. The close box only hides the
 * form, so one instance can be shown again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace Visuaalviga {
	public class DescriptionDialog : System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Tool that every button handler calls into; it is assigned only in the constructor.
		/// </summary>
		private VVTool Tool;

		private System.Windows.Forms.Label CClabel;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Label PositionTextLabel;
		public System.Windows.Forms.Label PositionLabel;
		private System.Windows.Forms.GroupBox ObjectGroupBox;
		public System.Windows.Forms.Label CodeLabel;
		public System.Windows.Forms.Label TypeLabel;
		public System.Windows.Forms.Label SubTypeLabel;
		public System.Windows.Forms.Label GlobalIDLabel;
		public System.Windows.Forms.Label IDLabel;
		public System.Windows.Forms.Label OIDLabel;
		private System.Windows.Forms.Label CodeLabel2;
		private System.Windows.Forms.Label TypeLabel2;
		private System.Windows.Forms.Label SubTypeLabel2;
		private System.Windows.Forms.Label GlobalIDLabel2;
		private System.Windows.Forms.Label IDLabel2;
		private System.Windows.Forms.Label OIDLabel2;
		public System.Windows.Forms.Label FeatureClassLabel2;
		public System.Windows.Forms.Button FlashButton;
		public System.Windows.Forms.TextBox FeatureClassText;
		public System.Windows.Forms.Label FeatureClassLabel;
		private System.Windows.Forms.GroupBox ProblemGroupBox;
		public System.Windows.Forms.ComboBox ErrAfterCombo;
		public System.Windows.Forms.ComboBox ErrKindCombo;
		public System.Windows.Forms.ComboBox ErrModeCombo;
		public System.Windows.Forms.TextBox DescriptionText;
		private System.Windows.Forms.Label DescriptionLabel;
		private System.Windows.Forms.Label ErrAfterLabel;
		private System.Windows.Forms.Label ErrKindLabel;
		private System.Windows.Forms.Label ErrModeLabel;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DescriptionDialog));
			this.CClabel = new System.Windows.Forms.Label();
			this.OKBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.PositionTextLabel = new System.Windows.Forms.Label();
			this.PositionLabel = new System.Windows.Forms.Label();
			this.ObjectGroupBox = new System.Windows.Forms.GroupBox();
			this.CodeLabel = new System.Windows.Forms.Label();
			this.TypeLabel = new System.Windows.Forms.Label();
			this.SubTypeLabel = new System.Windows.Forms.Label();
			this.GlobalIDLabel = new System.Windows.Forms.Label();
			this.IDLabel = new System.Windows.Forms.Label();
			this.OIDLabel = new System.Windows.Forms.Label();
			this.CodeLabel2 = new System.Windows.Forms.Label();
			this.TypeLabel2 = new System.Windows.Forms.Label();
			this.SubTypeLabel2 = new System.Windows.Forms.Label();
			this.GlobalIDLabel2 = new System.Windows.Forms.Label();
			this.IDLabel2 = new System.Windows.Forms.Label();
			this.OIDLabel2 = new System.Windows.Forms.Label();
			this.FeatureClassLabel2 = new System.Windows.Forms.Label();
			this.FlashButton = new System.Windows.Forms.Button();
			this.FeatureClassText = new System.Windows.Forms.TextBox();
			this.FeatureClassLabel = new System.Windows.Forms.Label();
			this.ProblemGroupBox = new System.Windows.Forms.GroupBox();
			this.ErrAfterCombo = new System.Windows.Forms.ComboBox();
			this.ErrKindCombo = new System.Windows.Forms.ComboBox();
			this.ErrModeCombo = new System.Windows.Forms.ComboBox();
			this.DescriptionText = new System.Windows.Forms.TextBox();
			this.DescriptionLabel = new System.Windows.Forms.Label();
			this.ErrAfterLabel = new System.Windows.Forms.Label();
			this.ErrKindLabel = new System.Windows.Forms.Label();
			this.ErrModeLabel = new System.Windows.Forms.Label();
			this.ObjectGroupBox.SuspendLayout();
			this.ProblemGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// CClabel
			// 
			this.CClabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.CClabel.AutoSize = true;
			this.CClabel.Location = new System.Drawing.Point(141, 532);
			this.CClabel.Name = "CClabel";
			this.CClabel.Size = new System.Drawing.Size(108, 13);
			this.CClabel.TabIndex = 0;
			this.CClabel.Text = "Quadaza 2008,2011";
			// 
			// OKBtn
			// 
			this.OKBtn.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.OKBtn.Location = new System.Drawing.Point(50, 485);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(94, 25);
			this.OKBtn.TabIndex = 1;
			this.OKBtn.Text = "Salvesta";
			this.OKBtn.UseVisualStyleBackColor = true;
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(248, 485);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(94, 25);
			this.CancelBtn.TabIndex = 2;
			this.CancelBtn.Text = "Loobu";
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// PositionTextLabel
			// 
			this.PositionTextLabel.Location = new System.Drawing.Point(10, 26);
			this.PositionTextLabel.Name = "PositionTextLabel";
			this.PositionTextLabel.Size = new System.Drawing.Size(50, 13);
			this.PositionTextLabel.TabIndex = 3;
			this.PositionTextLabel.Text = "Asukoht";
			// 
			// PositionLabel
			// 
			this.PositionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.PositionLabel.Location = new System.Drawing.Point(70, 26);
			this.PositionLabel.Name = "PositionLabel";
			this.PositionLabel.Size = new System.Drawing.Size(310, 13);
			this.PositionLabel.TabIndex = 4;
			this.PositionLabel.Text = "label2";
			// 
			// ObjectGroupBox
			// 
			this.ObjectGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ObjectGroupBox.Controls.Add(this.CodeLabel);
			this.ObjectGroupBox.Controls.Add(this.TypeLabel);
			this.ObjectGroupBox.Controls.Add(this.SubTypeLabel);
			this.ObjectGroupBox.Controls.Add(this.GlobalIDLabel);
			this.ObjectGroupBox.Controls.Add(this.IDLabel);
			this.ObjectGroupBox.Controls.Add(this.OIDLabel);
			this.ObjectGroupBox.Controls.Add(this.CodeLabel2);
			this.ObjectGroupBox.Controls.Add(this.TypeLabel2);
			this.ObjectGroupBox.Controls.Add(this.SubTypeLabel2);
			this.ObjectGroupBox.Controls.Add(this.GlobalIDLabel2);
			this.ObjectGroupBox.Controls.Add(this.IDLabel2);
			this.ObjectGroupBox.Controls.Add(this.OIDLabel2);
			this.ObjectGroupBox.Controls.Add(this.FeatureClassLabel2);
			this.ObjectGroupBox.Controls.Add(this.FlashButton);
			this.ObjectGroupBox.Controls.Add(this.FeatureClassText);
			this.ObjectGroupBox.Controls.Add(this.FeatureClassLabel);
			this.ObjectGroupBox.Location = new System.Drawing.Point(10, 55);
			this.ObjectGroupBox.Name = "ObjectGroupBox";
			this.ObjectGroupBox.Size = new System.Drawing.Size(370, 265);
			this.ObjectGroupBox.TabIndex = 5;
			this.ObjectGroupBox.TabStop = false;
			this.ObjectGroupBox.Text = "Probleemne objekt";
			// 
			// CodeLabel
			// 
			this.CodeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.CodeLabel.Location = new System.Drawing.Point(90, 200);
			this.CodeLabel.Name = "CodeLabel";
			this.CodeLabel.Size = new System.Drawing.Size(270, 13);
			this.CodeLabel.TabIndex = 14;
			this.CodeLabel.Text = "label12";
			// 
			// TypeLabel
			// 
			this.TypeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.TypeLabel.Location = new System.Drawing.Point(90, 170);
			this.TypeLabel.Name = "TypeLabel";
			this.TypeLabel.Size = new System.Drawing.Size(270, 13);
			this.TypeLabel.TabIndex = 13;
			this.TypeLabel.Text = "label11";
			// 
			// SubTypeLabel
			// 
			this.SubTypeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.SubTypeLabel.Location = new System.Drawing.Point(90, 140);
			this.SubTypeLabel.Name = "SubTypeLabel";
			this.SubTypeLabel.Size = new System.Drawing.Size(270, 13);
			this.SubTypeLabel.TabIndex = 12;
			this.SubTypeLabel.Text = "label10";
			// 
			// GlobalIDLabel
			// 
			this.GlobalIDLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.GlobalIDLabel.Location = new System.Drawing.Point(90, 110);
			this.GlobalIDLabel.Name = "GlobalIDLabel";
			this.GlobalIDLabel.Size = new System.Drawing.Size(270, 13);
			this.GlobalIDLabel.TabIndex = 11;
			this.GlobalIDLabel.Text = "label9";
			// 
			// IDLabel
			// 
			this.IDLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.IDLabel.Location = new System.Drawing.Point(90, 80);
			this.IDLabel.Name = "IDLabel";
			this.IDLabel.Size = new System.Drawing.Size(270, 13);
			this.IDLabel.TabIndex = 10;
			this.IDLabel.Text = "label8";
			// 
			// OIDLabel
			// 
			this.OIDLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.OIDLabel.Location = new System.Drawing.Point(90, 50);
			this.OIDLabel.Name = "OIDLabel";
			this.OIDLabel.Size = new System.Drawing.Size(270, 13);
			this.OIDLabel.TabIndex = 9;
			this.OIDLabel.Text = "label1";
			// 
			// CodeLabel2
			// 
			this.CodeLabel2.AutoSize = true;
			this.CodeLabel2.Location = new System.Drawing.Point(10, 200);
			this.CodeLabel2.Name = "CodeLabel2";
			this.CodeLabel2.Size = new System.Drawing.Size(32, 13);
			this.CodeLabel2.TabIndex = 7;
			this.CodeLabel2.Text = "Kood";
			// 
			// TypeLabel2
			// 
			this.TypeLabel2.AutoSize = true;
			this.TypeLabel2.Location = new System.Drawing.Point(10, 170);
			this.TypeLabel2.Name = "TypeLabel2";
			this.TypeLabel2.Size = new System.Drawing.Size(23, 13);
			this.TypeLabel2.TabIndex = 6;
			this.TypeLabel2.Text = "Liik";
			// 
			// SubTypeLabel2
			// 
			this.SubTypeLabel2.AutoSize = true;
			this.SubTypeLabel2.Location = new System.Drawing.Point(10, 140);
			this.SubTypeLabel2.Name = "SubTypeLabel2";
			this.SubTypeLabel2.Size = new System.Drawing.Size(51, 13);
			this.SubTypeLabel2.TabIndex = 5;
			this.SubTypeLabel2.Text = "Alamtüüp";
			// 
			// GlobalIDLabel2
			// 
			this.GlobalIDLabel2.AutoSize = true;
			this.GlobalIDLabel2.Location = new System.Drawing.Point(10, 110);
			this.GlobalIDLabel2.Name = "GlobalIDLabel2";
			this.GlobalIDLabel2.Size = new System.Drawing.Size(63, 13);
			this.GlobalIDLabel2.TabIndex = 4;
			this.GlobalIDLabel2.Text = "GLOBAL ID";
			// 
			// IDLabel2
			// 
			this.IDLabel2.AutoSize = true;
			this.IDLabel2.Location = new System.Drawing.Point(10, 80);
			this.IDLabel2.Name = "IDLabel2";
			this.IDLabel2.Size = new System.Drawing.Size(49, 13);
			this.IDLabel2.TabIndex = 3;
			this.IDLabel2.Text = "ETAK ID";
			// 
			// OIDLabel2
			// 
			this.OIDLabel2.AutoSize = true;
			this.OIDLabel2.Location = new System.Drawing.Point(10, 50);
			this.OIDLabel2.Name = "OIDLabel2";
			this.OIDLabel2.Size = new System.Drawing.Size(26, 13);
			this.OIDLabel2.TabIndex = 2;
			this.OIDLabel2.Text = "OID";
			// 
			// FeatureClassLabel2
			// 
			this.FeatureClassLabel2.AutoSize = true;
			this.FeatureClassLabel2.Location = new System.Drawing.Point(10, 20);
			this.FeatureClassLabel2.Name = "FeatureClassLabel2";
			this.FeatureClassLabel2.Size = new System.Drawing.Size(65, 13);
			this.FeatureClassLabel2.TabIndex = 1;
			this.FeatureClassLabel2.Text = "Nähtusklass";
			// 
			// FlashButton
			// 
			this.FlashButton.Location = new System.Drawing.Point(10, 230);
			this.FlashButton.Name = "FlashButton";
			this.FlashButton.Size = new System.Drawing.Size(80, 27);
			this.FlashButton.TabIndex = 20;
			this.FlashButton.Text = "Näita kaardil";
			this.FlashButton.UseVisualStyleBackColor = true;
			this.FlashButton.Click += new System.EventHandler(this.FlashButton_Click);
			// 
			// FeatureClassText
			// 
			this.FeatureClassText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.FeatureClassText.Location = new System.Drawing.Point(90, 16);
			this.FeatureClassText.Name = "FeatureClassText";
			this.FeatureClassText.Size = new System.Drawing.Size(270, 20);
			this.FeatureClassText.TabIndex = 3;
			// 
			// FeatureClassLabel
			// 
			this.FeatureClassLabel.Location = new System.Drawing.Point(90, 20);
			this.FeatureClassLabel.Name = "FeatureClassLabel";
			this.FeatureClassLabel.Size = new System.Drawing.Size(270, 13);
			this.FeatureClassLabel.TabIndex = 15;
			this.FeatureClassLabel.Text = "label1";
			// 
			// ProblemGroupBox
			// 
			this.ProblemGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ProblemGroupBox.Controls.Add(this.ErrAfterCombo);
			this.ProblemGroupBox.Controls.Add(this.ErrKindCombo);
			this.ProblemGroupBox.Controls.Add(this.ErrModeCombo);
			this.ProblemGroupBox.Controls.Add(this.DescriptionText);
			this.ProblemGroupBox.Controls.Add(this.DescriptionLabel);
			this.ProblemGroupBox.Controls.Add(this.ErrAfterLabel);
			this.ProblemGroupBox.Controls.Add(this.ErrKindLabel);
			this.ProblemGroupBox.Controls.Add(this.ErrModeLabel);
			this.ProblemGroupBox.Location = new System.Drawing.Point(10, 326);
			this.ProblemGroupBox.Name = "ProblemGroupBox";
			this.ProblemGroupBox.Size = new System.Drawing.Size(370, 137);
			this.ProblemGroupBox.TabIndex = 6;
			this.ProblemGroupBox.TabStop = false;
			this.ProblemGroupBox.Text = "Probleem";
			// 
			// ErrAfterCombo
			// 
			this.ErrAfterCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ErrAfterCombo.FormattingEnabled = true;
			this.ErrAfterCombo.Location = new System.Drawing.Point(80, 76);
			this.ErrAfterCombo.Name = "ErrAfterCombo";
			this.ErrAfterCombo.Size = new System.Drawing.Size(280, 21);
			this.ErrAfterCombo.TabIndex = 7;
			// 
			// ErrKindCombo
			// 
			this.ErrKindCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ErrKindCombo.FormattingEnabled = true;
			this.ErrKindCombo.Location = new System.Drawing.Point(80, 46);
			this.ErrKindCombo.Name = "ErrKindCombo";
			this.ErrKindCombo.Size = new System.Drawing.Size(280, 21);
			this.ErrKindCombo.TabIndex = 6;
			// 
			// ErrModeCombo
			// 
			this.ErrModeCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ErrModeCombo.FormattingEnabled = true;
			this.ErrModeCombo.Location = new System.Drawing.Point(80, 16);
			this.ErrModeCombo.Name = "ErrModeCombo";
			this.ErrModeCombo.Size = new System.Drawing.Size(280, 21);
			this.ErrModeCombo.TabIndex = 5;
			// 
			// DescriptionText
			// 
			this.DescriptionText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.DescriptionText.Location = new System.Drawing.Point(80, 106);
			this.DescriptionText.Name = "DescriptionText";
			this.DescriptionText.Size = new System.Drawing.Size(280, 20);
			this.DescriptionText.TabIndex = 8;
			// 
			// DescriptionLabel
			// 
			this.DescriptionLabel.AutoSize = true;
			this.DescriptionLabel.Location = new System.Drawing.Point(10, 110);
			this.DescriptionLabel.Name = "DescriptionLabel";
			this.DescriptionLabel.Size = new System.Drawing.Size(46, 13);
			this.DescriptionLabel.TabIndex = 3;
			this.DescriptionLabel.Text = "Kirjeldus";
			// 
			// ErrAfterLabel
			// 
			this.ErrAfterLabel.Location = new System.Drawing.Point(10, 80);
			this.ErrAfterLabel.Name = "ErrAfterLabel";
			this.ErrAfterLabel.Size = new System.Drawing.Size(70, 13);
			this.ErrAfterLabel.TabIndex = 2;
			this.ErrAfterLabel.Text = "Järeltegevus";
			// 
			// ErrKindLabel
			// 
			this.ErrKindLabel.AutoSize = true;
			this.ErrKindLabel.Location = new System.Drawing.Point(10, 50);
			this.ErrKindLabel.Name = "ErrKindLabel";
			this.ErrKindLabel.Size = new System.Drawing.Size(23, 13);
			this.ErrKindLabel.TabIndex = 1;
			this.ErrKindLabel.Text = "Liik";
			// 
			// ErrModeLabel
			// 
			this.ErrModeLabel.AutoSize = true;
			this.ErrModeLabel.Location = new System.Drawing.Point(10, 20);
			this.ErrModeLabel.Name = "ErrModeLabel";
			this.ErrModeLabel.Size = new System.Drawing.Size(27, 13);
			this.ErrModeLabel.TabIndex = 0;
			this.ErrModeLabel.Text = "Leid";
			// 
			// DescriptionDialog
			// 
			this.AcceptButton = this.OKBtn;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(392, 555);
			this.Controls.Add(this.ProblemGroupBox);
			this.Controls.Add(this.ObjectGroupBox);
			this.Controls.Add(this.PositionLabel);
			this.Controls.Add(this.PositionTextLabel);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.CClabel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DescriptionDialog";
			this.Text = "Vea kirjeldus";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DescriptionDialog_FormClosing);
			this.ObjectGroupBox.ResumeLayout(false);
			this.ObjectGroupBox.PerformLayout();
			this.ProblemGroupBox.ResumeLayout(false);
			this.ProblemGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// The tool reference must not be null, since every handler dereferences it without a
		/// check.
		/// </summary>
		public DescriptionDialog(VVTool ToolRef) {
			this.Tool = ToolRef;

			InitializeComponent();
		}

		//Tühistamisnuppu vajutamine
		private void CancelBtn_Click(object sender, System.EventArgs e) {
			this.Hide();
			Tool.DeleteErrObject();
		}

		//Salvestamisnuppu vajutamine
		private void OKBtn_Click(object sender, System.EventArgs e) {
			// The error is saved while the form is still visible. Then this form and the layer
			// list, if it is showing, are both hidden.
			Tool.SaveError();
			this.Hide();
			if (Tool.LayerDialog.Visible)
				Tool.LayerDialog.Hide();
		}

		private void FlashButton_Click(object sender, System.EventArgs e) {
			Tool.FlashErrObject();
		}

		// Ikoon X katsub dialoogi peita, mitte sulgeda
		private void DescriptionDialog_FormClosing(object sender, FormClosingEventArgs e) {
			this.Hide();
			// Cancelling the close keeps the form and its controls undisposed, so the same
			// instance can be shown again for the next error.
			e.Cancel = true;
		}

	} //end public class DescriptionDialog

} //end namespace Visuaalviga
