using System;
using System.Configuration;
using System.Windows.Forms;

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// Shown when a component throws while it loads: the exception, the component's support
	/// contacts, and a button that sends the report to the bug-report service.
	/// </summary>
	public class ComponentExceptionForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.ComponentModel.Container components = null;

		public string DLL
		{
			set { label1.Text = "The component " + value + " caused an error while loading and was removed from Dashboard."; }
		}

		public string ExceptionText
		{
			get { return textBox1.Text; }
			set { textBox1.Text = value; }
		}

		public string SupportEmail
		{
			set { label2.Text = "Support e-mail: " + value; }
		}

		public string Website
		{
			set { label3.Text = "Support site: " + value; }
		}

		public ComponentExceptionForm()
		{
			InitializeComponent();
		}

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
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(432, 32);
			this.label1.TabIndex = 0;
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(8, 44);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox1.Size = new System.Drawing.Size(432, 140);
			this.textBox1.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 192);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(432, 16);
			this.label2.TabIndex = 2;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 212);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(432, 16);
			this.label3.TabIndex = 3;
			// 
			// button1
			// 
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button1.Location = new System.Drawing.Point(272, 236);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(88, 23);
			this.button1.TabIndex = 4;
			this.button1.Text = "Send Report";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button2.Location = new System.Drawing.Point(365, 236);
			this.button2.Name = "button2";
			this.button2.TabIndex = 5;
			this.button2.Text = "Close";
			// 
			// ComponentExceptionForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(448, 268);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ComponentExceptionForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Component Error";
			this.ResumeLayout(false);

		}
		#endregion

		private void button1_Click(object sender, System.EventArgs e)
		{
			QuaviLor.Dashboard.BugSubmissionService.BugSubmissionService bss = new QuaviLor.Dashboard.BugSubmissionService.BugSubmissionService();
			try
			{
				// The server is the one dashboard.exe.config names, not the client's built-in address.
				bss.Url = ConfigurationManager.AppSettings["BugSubmissionService"];
				bss.SubmitException_B3Up(textBox1.Text, typeof(ComponentExceptionForm).Assembly.GetName().Version.ToString());
			}
			catch (Exception ex)
			{
				MessageBox.Show("The report could not be sent: " + ex.Message, "Send Report", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			button1.Enabled = false;
			MessageBox.Show("The report was sent. Thank you.", "Send Report", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
