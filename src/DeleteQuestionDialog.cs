/*
 * A fixed-size modal form with a message label and three buttons whose DialogResult values close
 * ShowDialog without any click handlers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Visuaalviga {
	/// <summary>
	/// Asks which of several markers near the click to delete. ShowDialog ends with Yes (all),
	/// No (the nearest) or Cancel.
	/// </summary>
	public class DeleteQuestionDialog : System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Public so the caller can replace the placeholder text before showing the dialog.
		/// </summary>
		public System.Windows.Forms.Label MsgLabel;
		private System.Windows.Forms.Button AllBtn;
		private System.Windows.Forms.Button NearestBtn;
		private System.Windows.Forms.Button CancelBtn;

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
			this.MsgLabel = new System.Windows.Forms.Label();
			this.AllBtn = new System.Windows.Forms.Button();
			this.NearestBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// MsgLabel
			// 
			this.MsgLabel.Location = new System.Drawing.Point(10, 10);
			this.MsgLabel.Name = "MsgLabel";
			this.MsgLabel.Size = new System.Drawing.Size(300, 40);
			this.MsgLabel.TabIndex = 0;
			this.MsgLabel.Text = "label1";
			// 
			// AllBtn
			// 
			this.AllBtn.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.AllBtn.Location = new System.Drawing.Point(20, 60);
			this.AllBtn.Name = "AllBtn";
			this.AllBtn.Size = new System.Drawing.Size(80, 25);
			this.AllBtn.TabIndex = 1;
			this.AllBtn.Text = "Kõik";
			this.AllBtn.UseVisualStyleBackColor = true;
			// 
			// NearestBtn
			// 
			this.NearestBtn.DialogResult = System.Windows.Forms.DialogResult.No;
			this.NearestBtn.Location = new System.Drawing.Point(120, 60);
			this.NearestBtn.Name = "NearestBtn";
			this.NearestBtn.Size = new System.Drawing.Size(80, 25);
			this.NearestBtn.TabIndex = 2;
			this.NearestBtn.Text = "Lähim";
			this.NearestBtn.UseVisualStyleBackColor = true;
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(220, 60);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(80, 25);
			this.CancelBtn.TabIndex = 3;
			this.CancelBtn.Text = "Loobu";
			this.CancelBtn.UseVisualStyleBackColor = true;
			// 
			// DeleteQuestionDialog
			// 
			this.AcceptButton = this.NearestBtn;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(320, 100);
			this.Controls.Add(this.MsgLabel);
			this.Controls.Add(this.AllBtn);
			this.Controls.Add(this.NearestBtn);
			this.Controls.Add(this.CancelBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DeleteQuestionDialog";
			this.Text = "Punktide kustutamine";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Enter chooses the nearest marker and Esc cancels, since the designer code sets
		/// AcceptButton and CancelButton.
		/// </summary>
		public DeleteQuestionDialog() {
			InitializeComponent();
		}
	} //end public class DeleteQuestionDialog
} //end namespace Visuaalviga
