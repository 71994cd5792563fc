using System;
using System.Windows.Forms;
using QuaviLor.Installer;

namespace QuaviLor.Dashboard.Installer
{
	/// <summary>
	/// Asks what to do with a component link: Install gives DialogResult.OK, Save gives
	/// DialogResult.Retry, Cancel gives DialogResult.Cancel.
	/// </summary>
	public class InternetInstallForm : BaseForm
	{
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;

		public InternetInstallForm()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label3 = new System.Windows.Forms.Label();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1, label2, button1
			// 
			this.label1.Text = "Install Component from the Internet";
			this.label2.Text = "A web page asked Dashboard to download and install a component.";
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(232, 320);
			this.button1.Text = "Install";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(448, 64);
			this.label3.Text = "Components from the Internet can harm your computer. Install only components from publishers you trust. Click Install to download and install the component, Save to download its package to a file, or Cancel.";
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.button2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button2.Location = new System.Drawing.Point(312, 320);
			this.button2.Name = "button2";
			this.button2.TabIndex = 4;
			this.button2.Text = "Save";
			// 
			// button3
			// 
			this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button3.Location = new System.Drawing.Point(392, 320);
			this.button3.Name = "button3";
			this.button3.TabIndex = 5;
			this.button3.Text = "Cancel";
			// 
			// InternetInstallForm
			// 
			this.AcceptButton = this.button1;
			this.CancelButton = this.button3;
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.label3);
			this.Name = "InternetInstallForm";
			this.Text = "Install Dashboard Component";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
