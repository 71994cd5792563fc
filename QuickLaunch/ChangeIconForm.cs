using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.QuickLaunch
{
	/// <summary>
	/// Picks the icon file of a shortcut. Result is OK only when the user confirmed.
	/// </summary>
	public class ChangeIconForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox textIcon;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.Button buttonDefault;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		//The shortcut's target, whose own icon Default brings back
		private string strPath = "";

		public string ShortcutIcon
		{
			get			{				return textIcon.Text;			}
			set			{				textIcon.Text = value;			}
		}
		public string ShortcutPath
		{
			set			{				strPath = value;			}
		}
		public string ShortcutName
		{
			set			{				labelName.Text = "Icon of " + value + ":";			}
		}
		public DialogResult Result
		{
			get			{				return DialogResult;			}
		}

		public ChangeIconForm()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelName = new System.Windows.Forms.Label();
			this.textIcon = new System.Windows.Forms.TextBox();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.buttonDefault = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.Location = new System.Drawing.Point(8, 12);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(284, 16);
			this.labelName.TabIndex = 0;
			// 
			// textIcon
			// 
			this.textIcon.Location = new System.Drawing.Point(8, 30);
			this.textIcon.Name = "textIcon";
			this.textIcon.Size = new System.Drawing.Size(284, 20);
			this.textIcon.TabIndex = 1;
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonBrowse.Location = new System.Drawing.Point(8, 58);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new System.Drawing.Size(68, 23);
			this.buttonBrowse.TabIndex = 2;
			this.buttonBrowse.Text = "Browse...";
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// buttonDefault
			// 
			this.buttonDefault.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonDefault.Location = new System.Drawing.Point(80, 58);
			this.buttonDefault.Name = "buttonDefault";
			this.buttonDefault.Size = new System.Drawing.Size(56, 23);
			this.buttonDefault.TabIndex = 3;
			this.buttonDefault.Text = "Default";
			this.buttonDefault.Click += new System.EventHandler(this.buttonDefault_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(160, 58);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(64, 23);
			this.buttonOK.TabIndex = 4;
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(228, 58);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(64, 23);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Cancel";
			// 
			// ChangeIconForm
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(300, 90);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.buttonCancel,
																		  this.buttonOK,
																		  this.buttonDefault,
																		  this.buttonBrowse,
																		  this.textIcon,
																		  this.labelName});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChangeIconForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Change Icon";
			this.ResumeLayout(false);

		}
		#endregion

		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog ofdImage = new OpenFileDialog();
			ofdImage.Title = "Choose an icon...";
			ofdImage.Multiselect = false;
			ofdImage.Filter = "Icon Files|*.ico|All Files|*.*";
			if(ofdImage.ShowDialog(this) == DialogResult.OK)
				textIcon.Text = ofdImage.FileName;
		}

		//The same icon a shortcut to this path gets when it is made or edited
		private void buttonDefault_Click(object sender, System.EventArgs e)
		{
			if(Directory.Exists(strPath))
				textIcon.Text = "DefaultFolderIcon";
			else
				textIcon.Text = strPath;
		}
	}
}
