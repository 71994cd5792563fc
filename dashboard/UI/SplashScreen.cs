using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.UI
{
	/// <summary>
	/// Shown while the containers load; each component's icon is added as it loads.
	/// </summary>
	public class SplashScreen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;
		private ArrayList alIcons = new ArrayList();

		public SplashScreen()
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
			this.components = new System.ComponentModel.Container();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// SplashScreen
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(32)), ((System.Byte)(48)), ((System.Byte)(80)));
			this.ClientSize = new System.Drawing.Size(320, 112);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashScreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Dashboard";
			this.TopMost = true;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.SplashScreen_Paint);
			this.ResumeLayout(false);

		}
		#endregion

		public void AddIcon(Icon icon)
		{
			AddIcon(icon.ToBitmap());
		}

		public void AddIcon(Bitmap bitmap)
		{
			alIcons.Add(bitmap);
			// Loading runs on the UI thread, so the splash repaints now rather than later.
			Refresh();
		}

		/// <summary>
		/// The splash stays a moment over the bar, then closes.
		/// </summary>
		public void BeginClose()
		{
			timer1.Start();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Tried again on each tick until it closes: a dialog open at the time (the update
			// message) can hold the close back; closing disposes the timer.
			Close();
		}

		private void SplashScreen_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Drawn here rather than by child labels, which would not paint while loading keeps
			// the UI thread busy.
			e.Graphics.DrawString("Codename: Dashboard", new Font(Font.FontFamily, 14F, FontStyle.Bold), Brushes.White, 16, 16);
			e.Graphics.DrawString("Loading components...", Font, Brushes.White, 16, 56);
			for (int i = 0 ; i < alIcons.Count ; i ++)
				e.Graphics.DrawImage((Bitmap)alIcons[i], 16 + i * 20, 84, 16, 16);
		}
	}
}
