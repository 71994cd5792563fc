using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.QuickLaunch
{
	/// <summary>
	/// Edits the name and the path of a single-command shortcut.
	/// </summary>
	public class EditShortcutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox textName;
		private System.Windows.Forms.Label labelPath;
		private System.Windows.Forms.TextBox textPath;
		private System.Windows.Forms.Button buttonOK;

		public string ShortcutName
		{
			get			{				return textName.Text;			}
			set			{				textName.Text = value;			}
		}
		public string ShortcutPath
		{
			get			{				return textPath.Text;			}
			set			{				textPath.Text = value;			}
		}

		public EditShortcutForm()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelName = new System.Windows.Forms.Label();
			this.textName = new System.Windows.Forms.TextBox();
			this.labelPath = new System.Windows.Forms.Label();
			this.textPath = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.Location = new System.Drawing.Point(8, 12);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(40, 16);
			this.labelName.TabIndex = 0;
			this.labelName.Text = "Name:";
			// 
			// textName
			// 
			this.textName.Location = new System.Drawing.Point(52, 8);
			this.textName.Name = "textName";
			this.textName.Size = new System.Drawing.Size(240, 20);
			this.textName.TabIndex = 1;
			// 
			// labelPath
			// 
			this.labelPath.Location = new System.Drawing.Point(8, 40);
			this.labelPath.Name = "labelPath";
			this.labelPath.Size = new System.Drawing.Size(40, 16);
			this.labelPath.TabIndex = 2;
			this.labelPath.Text = "Path:";
			// 
			// textPath
			// 
			this.textPath.Location = new System.Drawing.Point(52, 36);
			this.textPath.Name = "textPath";
			this.textPath.Size = new System.Drawing.Size(240, 20);
			this.textPath.TabIndex = 3;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(217, 64);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 4;
			this.buttonOK.Text = "OK";
			// 
			// EditShortcutForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(300, 96);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.buttonOK,
																		  this.textPath,
																		  this.labelPath,
																		  this.textName,
																		  this.labelName});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditShortcutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Edit Shortcut";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
