/*
 * Collects one POP3 account in a fixed dialog. Its fields can be prefilled through Account. OK
 * builds an AccountClass from the five text boxes, adds it to the form's own EmailCheckerPrefs and
 * closes with DialogResult.OK. Callers read the result from CheckerPrefs.theData.Account[0].
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.EmailChecker
{
	/// <summary>
	/// Asks for the first account when the component is installed (and for an added or edited
	/// account in the preferences). CheckerPrefs is never null: closed without OK it holds
	/// default settings and no account.
	/// </summary>
	public class InstallationForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Each dialog gets its own prefs object, so its account list starts with only what OK
		/// adds.
		/// </summary>
		private EmailCheckerPrefs ecPrefs = new EmailCheckerPrefs();

		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Label labelServer;
		private System.Windows.Forms.Label labelUsername;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.Label labelPort;
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.TextBox textBoxServer;
		private System.Windows.Forms.TextBox textBoxUsername;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.TextBox textBoxPort;
		private System.Windows.Forms.Button buttonOK;

		public EmailCheckerPrefs CheckerPrefs
		{
			get { return ecPrefs; }
		}

		/// <summary>
		/// Fills the fields with an account to edit.
		/// </summary>
		public AccountClass Account
		{
			// This setter only fills the text boxes. The port is text and defaults to 110 when no
			// account is set.
			set
			{
				textBoxName.Text = value.AccountName;
				textBoxServer.Text = value.POPServer;
				textBoxUsername.Text = value.POPUsername;
				textBoxPassword.Text = value.POPPassword;
				textBoxPort.Text = value.POPPort;
			}
		}

		public InstallationForm()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelInfo = new System.Windows.Forms.Label();
			this.labelName = new System.Windows.Forms.Label();
			this.labelServer = new System.Windows.Forms.Label();
			this.labelUsername = new System.Windows.Forms.Label();
			this.labelPassword = new System.Windows.Forms.Label();
			this.labelPort = new System.Windows.Forms.Label();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.textBoxServer = new System.Windows.Forms.TextBox();
			this.textBoxUsername = new System.Windows.Forms.TextBox();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.textBoxPort = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(12, 9);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(264, 30);
			this.labelInfo.Text = "Enter the POP3 account the Email Checker should check.";
			// 
			// labelName
			// 
			this.labelName.Location = new System.Drawing.Point(12, 45);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(90, 20);
			this.labelName.Text = "Account Name:";
			// 
			// labelServer
			// 
			this.labelServer.Location = new System.Drawing.Point(12, 73);
			this.labelServer.Name = "labelServer";
			this.labelServer.Size = new System.Drawing.Size(90, 20);
			this.labelServer.Text = "POP3 Server:";
			// 
			// labelUsername
			// 
			this.labelUsername.Location = new System.Drawing.Point(12, 101);
			this.labelUsername.Name = "labelUsername";
			this.labelUsername.Size = new System.Drawing.Size(90, 20);
			this.labelUsername.Text = "Username:";
			// 
			// labelPassword
			// 
			this.labelPassword.Location = new System.Drawing.Point(12, 129);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(90, 20);
			this.labelPassword.Text = "Password:";
			// 
			// labelPort
			// 
			this.labelPort.Location = new System.Drawing.Point(12, 157);
			this.labelPort.Name = "labelPort";
			this.labelPort.Size = new System.Drawing.Size(90, 20);
			this.labelPort.Text = "Port:";
			// 
			// textBoxName
			// 
			this.textBoxName.Location = new System.Drawing.Point(108, 42);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size(168, 20);
			this.textBoxName.TabIndex = 0;
			// 
			// textBoxServer
			// 
			this.textBoxServer.Location = new System.Drawing.Point(108, 70);
			this.textBoxServer.Name = "textBoxServer";
			this.textBoxServer.Size = new System.Drawing.Size(168, 20);
			this.textBoxServer.TabIndex = 1;
			// 
			// textBoxUsername
			// 
			this.textBoxUsername.Location = new System.Drawing.Point(108, 98);
			this.textBoxUsername.Name = "textBoxUsername";
			this.textBoxUsername.Size = new System.Drawing.Size(168, 20);
			this.textBoxUsername.TabIndex = 2;
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(108, 126);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(168, 20);
			this.textBoxPassword.TabIndex = 3;
			// 
			// textBoxPort
			// 
			this.textBoxPort.Location = new System.Drawing.Point(108, 154);
			this.textBoxPort.Name = "textBoxPort";
			this.textBoxPort.Size = new System.Drawing.Size(48, 20);
			this.textBoxPort.TabIndex = 4;
			this.textBoxPort.Text = "110";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(201, 188);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 5;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// InstallationForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(288, 223);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.labelServer);
			this.Controls.Add(this.labelUsername);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.labelPort);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.textBoxServer);
			this.Controls.Add(this.textBoxUsername);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.textBoxPort);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InstallationForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Email Checker Setup";
			this.ResumeLayout(false);
		}
		#endregion

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// The port is kept as the typed text, so it is not checked to be a number here.
			ecPrefs.theData.AddAccount(new AccountClass(textBoxName.Text, textBoxServer.Text, textBoxUsername.Text, textBoxPassword.Text, textBoxPort.Text));
			// Setting OK is what lets ShowDialog report success. Closing by the title bar returns
			// Cancel, and no account is added.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
