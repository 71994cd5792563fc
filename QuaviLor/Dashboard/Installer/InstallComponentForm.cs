using System;
using System.Windows.Forms;
using QuaviLor.Installer;

namespace QuaviLor.Dashboard.Installer
{
	/// <summary>
	/// Shows what a package says about itself; Install closes with DialogResult.OK.
	/// </summary>
	public class InstallComponentForm : BaseForm
	{
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblPublisher;
		private System.Windows.Forms.Label lblURL;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Button button2;

		public InstallComponentForm()
		{
			InitializeComponent();
		}

		public string ComponentName
		{
			set { lblName.Text = value; }
		}

		public string Publisher
		{
			set { lblPublisher.Text = value; }
		}

		public string SupportURL
		{
			set { lblURL.Text = value; }
		}

		public string Description
		{
			set { txtDescription.Text = value; }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.lblPublisher = new System.Windows.Forms.Label();
			this.lblURL = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1, label2, button1
			// 
			this.label1.Text = "Install Component";
			this.label2.Text = "Dashboard is about to install this component. Install only components from publishers you trust.";
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(312, 320);
			this.button1.Text = "Install";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 16);
			this.label3.Text = "Component:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 104);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(80, 16);
			this.label4.Text = "Publisher:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 128);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(80, 16);
			this.label5.Text = "Web site:";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(16, 152);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(80, 16);
			this.label6.Text = "Description:";
			// 
			// lblName
			// 
			this.lblName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblName.Location = new System.Drawing.Point(104, 80);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(360, 16);
			// 
			// lblPublisher
			// 
			this.lblPublisher.Location = new System.Drawing.Point(104, 104);
			this.lblPublisher.Name = "lblPublisher";
			this.lblPublisher.Size = new System.Drawing.Size(360, 16);
			// 
			// lblURL
			// 
			this.lblURL.Location = new System.Drawing.Point(104, 128);
			this.lblURL.Name = "lblURL";
			this.lblURL.Size = new System.Drawing.Size(360, 16);
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(104, 152);
			this.txtDescription.Multiline = true;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.ReadOnly = true;
			this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDescription.Size = new System.Drawing.Size(360, 136);
			this.txtDescription.TabIndex = 5;
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button2.Location = new System.Drawing.Point(392, 320);
			this.button2.Name = "button2";
			this.button2.TabIndex = 4;
			this.button2.Text = "Cancel";
			// 
			// InstallComponentForm
			// 
			this.AcceptButton = this.button1;
			this.CancelButton = this.button2;
			this.Controls.Add(this.button2);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.lblURL);
			this.Controls.Add(this.lblPublisher);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Name = "InstallComponentForm";
			this.Text = "Install Dashboard Component";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
