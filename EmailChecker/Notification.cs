using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.EmailChecker
{
	/// <summary>
	/// A small borderless window at the bottom of the screen, beside a bar docked on the right,
	/// that shows a message for a while. ShowWindow returns once it has closed.
	/// </summary>
	public class Notification : System.Windows.Forms.Form
	{
		private int nParentWidth = 0;
		private EventHandler ehClick = null;
		private System.Windows.Forms.Label labelMessage;

		public int ParentWidth
		{
			set { nParentWidth = value; }
		}

		public Color BackgroundColor
		{
			set
			{
				this.BackColor = value;
				labelMessage.ForeColor = (value.GetBrightness() < 0.5F) ? Color.White : Color.Black;
			}
		}

		public Notification()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelMessage = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelMessage
			// 
			this.labelMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelMessage.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelMessage.Click += new System.EventHandler(this.Notification_Click);
			// 
			// Notification
			// 
			this.ClientSize = new System.Drawing.Size(200, 60);
			this.Controls.Add(this.labelMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.ControlBox = false;
			this.Name = "Notification";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "";
			this.TopMost = true;
			this.Click += new System.EventHandler(this.Notification_Click);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Shows strMessage for nDisplayTime milliseconds or until clicked; a click also runs
		/// click when it is not null.
		/// </summary>
		public void ShowWindow(string strMessage, int nDisplayTime, EventHandler click)
		{
			ehClick = click;
			labelMessage.Text = strMessage;
			Rectangle rcArea = Screen.PrimaryScreen.WorkingArea;
			this.Location = new Point(rcArea.Right - nParentWidth - this.Width - 4, rcArea.Bottom - this.Height - 4);
			this.Show();
			DateTime dtEnd = DateTime.Now.AddMilliseconds(nDisplayTime);
			while (this.Visible && DateTime.Now < dtEnd)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			this.Close();
		}

		private void Notification_Click(object sender, System.EventArgs e)
		{
			if (ehClick != null) ehClick(this, e);
			this.Hide();
		}
	}
}
