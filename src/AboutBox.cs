using System.Windows.Forms;

namespace DiskAudit
{
	/// <summary>
	/// A dialog showing the name and version of the application.
	/// </summary>
	public class AboutBox : Form
	{
		private System.Windows.Forms.Label productLabel;
		private System.Windows.Forms.Button okButton;

		/// <summary>
		/// Instantiates an AboutBox object.
		/// </summary>
		public AboutBox()
		{
			InitializeComponent();
			this.Text = "About " + Application.ProductName;
			productLabel.Text = string.Format("{0}\nVersion {1}", Application.ProductName, typeof(AboutBox).Assembly.GetName().Version);
		}

		/// <summary>
		/// Sets up the label, and the OK button that closes the dialog.
		/// </summary>
		private void InitializeComponent()
		{
			this.productLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// productLabel
			// 
			this.productLabel.Location = new System.Drawing.Point(12, 12);
			this.productLabel.Name = "productLabel";
			this.productLabel.Size = new System.Drawing.Size(250, 40);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(187, 60);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.Text = "OK";
			// 
			// AboutBox
			// 
			this.AcceptButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(274, 95);
			this.Controls.Add(this.productLabel);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
