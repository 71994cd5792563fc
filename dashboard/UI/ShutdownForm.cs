/*
 * Builds a fixed-size, always-on-top confirmation dialog centred on the screen, whose three
 * buttons close it with Yes, No or Cancel as the DialogResult. The constructor chooses the title,
 * question and captions from the ShutdownType it is given. The caller reads the result to decide
 * what to do.
 */
using System;
using System.Windows.Forms;

namespace QuaviLor.Dashboard
{
	public enum ShutdownType
	{
		Shutdown,
		Restart,
		Standby,
		Logoff
	}

	/// <summary>
	/// Asks before a system button acts. Yes is the button's own action; on the Standby dialog No
	/// means hibernate and on the Logoff dialog No means lock; Cancel does nothing.
	/// </summary>
	public class ShutdownForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// InitializeComponent has to run first, because SetText writes to the label and buttons it
		/// creates. A value outside the four cases leaves every text empty except Cancel.
		/// </summary>
		public ShutdownForm(ShutdownType type)
		{
			InitializeComponent();
			switch(type)
			{
				case ShutdownType.Shutdown:
					SetText("Shut Down", "Are you sure you want to shut down the computer?", "Shut Down", null);
					break;
				case ShutdownType.Restart:
					SetText("Restart", "Are you sure you want to restart the computer?", "Restart", null);
					break;
				case ShutdownType.Standby:
					SetText("Stand By", "Do you want to put the computer on stand by, or hibernate it?", "Stand By", "Hibernate");
					break;
				case ShutdownType.Logoff:
					SetText("Log Off", "Do you want to log off, or lock the computer?", "Log Off", "Lock");
					break;
			}
		}

		/// <summary>
		/// A null strNo hides the No button, so Shutdown and Restart offer only Yes and Cancel.
		/// Enter and Escape still map to Yes and Cancel through AcceptButton and CancelButton.
		/// </summary>
		private void SetText(string strTitle, string strQuestion, string strYes, string strNo)
		{
			this.Text = strTitle;
			this.label1.Text = strQuestion;
			this.button1.Text = strYes;
			if(strNo == null)
				this.button2.Hide();
			else
				this.button2.Text = strNo;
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
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(288, 32);
			this.label1.TabIndex = 0;
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button1.Location = new System.Drawing.Point(64, 64);
			this.button1.Name = "button1";
			this.button1.TabIndex = 1;
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.No;
			this.button2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button2.Location = new System.Drawing.Point(144, 64);
			this.button2.Name = "button2";
			this.button2.TabIndex = 2;
			// 
			// button3
			// 
			this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button3.Location = new System.Drawing.Point(224, 64);
			this.button3.Name = "button3";
			this.button3.TabIndex = 3;
			this.button3.Text = "Cancel";
			// 
			// ShutdownForm
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.button3;
			this.ClientSize = new System.Drawing.Size(314, 100);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ShutdownForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
