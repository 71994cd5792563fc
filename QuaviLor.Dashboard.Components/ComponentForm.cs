/*
 * A borderless base form for dashboard components that paints its own themed frame: gradient bands
 * at top and bottom, black border and separator lines, and a bold title. The constructor loads
 * saved preferences to find the current theme, then takes the background image, text color and
 * close button images from it and adds a close button that closes the form. If that setup fails,
 * the exception is swallowed and those fields stay unset. Load and Resize both pin the close
 * button 26 pixels in from the right edge.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

using System;
using System.IO;

using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Components.Controls;
using QuaviLor.Dashboard.Themer;

namespace QuaviLor.Dashboard.Components 
{
	public class ComponentForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Starts at -1 until ParentLeft is set; the property has no getter, so derived forms read
		/// the protected field directly.
		/// </summary>
		protected int nParentLeft=-1;

		/// <summary>
		/// Native window animation; the AW_ constants below are flag values that can be OR-ed
		/// together for dwFlags.
		/// </summary>
		[DllImport("user32")]
	
		public static extern bool AnimateWindow(IntPtr hwnd,uint dwTime, uint dwFlags);

		private const uint AW_HOR_POSITIVE=0x00000001;
		private const uint AW_HOR_NEGATIVE=0x00000002;
		private const uint AW_VER_POSITIVE=0x00000004;
		private const uint AW_VER_NEGATIVE=0x00000008;
		private const uint AW_CENTER=0x00000010;
		private const uint AW_HIDE=0x00010000;
		private const uint AW_ACTIVATE=0x00020000;
		private const uint AW_SLIDE=0x00040000;
		private const uint AW_BLEND=0x00080000;
		
		private QuaviLor.Dashboard.Components.Controls.ComponentButton closeButton;

		private Bitmap bmpGradient;
		private Bitmap bmpClose;
		private string strTitle;
		private Color ComponentTextColor;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public String Title
		{
			set {strTitle = value;}
			get {return strTitle;}
		}
		public int ParentLeft
		{
			set { nParentLeft = value; }
		}

		public ComponentForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			PrefsClass pcPrefs = new PrefsClass();
			// The preferences object is filled in place through the ref argument, so the theme
			// name comes from saved settings.
			PrefsSerializer.Deserialize(ref pcPrefs);
			try 
			{
				ThemeClass thTheme = new ThemeClass(pcPrefs.pnPrefs.strCurrentTheme, false);
				bmpGradient = thTheme.V2MainBackground;
				bmpClose = new Bitmap(Path.Combine(Application.StartupPath, "Images/window_close.bmp"));
				ComponentTextColor = thTheme.V2FontColor;
				closeButton = new QuaviLor.Dashboard.Components.Controls.ComponentButton();
				closeButton.Parent = this;
				closeButton.Images = new Bitmap[3] {thTheme.V2CloseButton, thTheme.V2CloseButtonHighlight, thTheme.V2CloseButtonDown};
				closeButton.Top = 13;
				// With the designer width of 304 this gives Left 278, so the 13-pixel button ends
				// 13 pixels short of the right edge.
				closeButton.Left = Width - 26;
				closeButton.Width = 13;
				closeButton.Height = 13;
				closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				closeButton.Click +=new EventHandler(closeButton_Click);
				closeButton.Show();
			}
			catch (Exception) {}
			this.BackColor = Color.White;
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		public virtual void InitializeForm () {}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// ComponentForm
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(304, 150);
			this.ControlBox = false;
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ComponentForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "ComponentPrefsForm";
			this.Resize += new System.EventHandler(this.ComponentForm_Resize);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ComponentForm_Paint);

		}
		#endregion
 
		private void ComponentForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			int nBottom = this.ClientRectangle.Height;
			Pen pen = new Pen(Color.Black, 1);
			Font fnt = new Font("Verdana", 7.5F, FontStyle.Bold);
			SolidBrush brText = new SolidBrush(ComponentTextColor);
			// Background
			try
			{
				// The gradient is stretched to full width in a 34-pixel band at each end; the
				// catch covers a null bitmap from a failed theme load.
				e.Graphics.DrawImage(bmpGradient, 0, 0, Width, 34);
				e.Graphics.DrawImage(bmpGradient, 0, Height-34, Width, 34);
			}
			catch(Exception) {}

			// Borders
			e.Graphics.DrawLine(pen, 0, 0, Width, 0);
			e.Graphics.DrawLine(pen, 0, 0, 0, Height);
			e.Graphics.DrawLine(pen, Width-1, 0, Width-1, Height);
			e.Graphics.DrawLine(pen, 0, Height-1, Width, Height-1);

			// Separators
			e.Graphics.DrawLine(pen, 0, 34, Width, 34);
			// At the default height of 150, the bottom band starts at 116, so this line at 115
			// sits just above it.
			e.Graphics.DrawLine(pen, 0, Height-35, Width, Height-35);

			// Title
			try
			{
				e.Graphics.DrawString(strTitle, fnt, brText, new System.Drawing.Point(10, 13));
			}
			catch(NullReferenceException) {}
			catch(ExternalException) {}
			pen.Dispose();
			fnt.Dispose();
			brText.Dispose();
		}

		private void closeButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}


		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Auto-scaling on load moves the close button with the other controls; put it back.
			ComponentForm_Resize(this, e);
		}

		private void ComponentForm_Resize(object sender, System.EventArgs e)
		{
			// closeButton is null when the constructor's theme setup failed.
			if (closeButton == null) return;
			closeButton.Top = 13;
			closeButton.Left = this.Width - 26;
		}

	}

	internal enum MovingDirectionEnum
	{
		Minimize,
		Maximize,
		None
	}

}
