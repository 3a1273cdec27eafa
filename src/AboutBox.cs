/*
 * Builds a fixed, centered dialog with a title label and an OK button; when shown modally, OK
 * closes it.
 */
using System;
using System.Windows.Forms;

namespace BaseCalc
{
	/// <summary>
	/// The modal box that File > About... shows; OK closes it.
	/// </summary>
	public class AboutBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		/// <summary>
		/// Being the AcceptButton, it is also pressed by Enter.
		/// </summary>
		private System.Windows.Forms.Button btnOK;

		public AboutBox()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(8, 16);
			this.lblName.Size = new System.Drawing.Size(200, 20);
			this.lblName.Text = "Stereo Base Calculator";
			this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(76, 48);
			this.btnOK.Size = new System.Drawing.Size(64, 24);
			this.btnOK.Text = "OK";
			// 
			// AboutBox
			// 
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(216, 84);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About Stereo Base Calculator";
		}
	}
}
