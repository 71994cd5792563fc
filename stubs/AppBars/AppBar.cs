// Stand-in for the outside AppBars library: a Form that registers as an application bar and,
// while registered, docks to the left or right edge of the primary screen's working area.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AppBars
{
	public enum AppBarDockStyle { Left, Right }

	public class AppBar : Form
	{
		private IntPtr hAppBar = IntPtr.Zero;
		private Size szIdeal;
		private AppBarDockStyle dsEdge;

		// A bar has no frame: its whole width is the client area.
		public AppBar()
		{
			FormBorderStyle = FormBorderStyle.None;
		}

		public void RegisterAppBar(IntPtr hWnd)
		{
			hAppBar = hWnd;
		}

		public bool IsAppBarRegistered()
		{
			return hAppBar != IntPtr.Zero;
		}

		public void UnregisterAppBar()
		{
			hAppBar = IntPtr.Zero;
		}

		// Height 0 leaves the height to the docking, which fills the working area's height.
		public Size IdealSize
		{
			get { return szIdeal; }
			set { szIdeal = value; }
		}

		public AppBarDockStyle AppBarDock
		{
			get { return dsEdge; }
			set
			{
				dsEdge = value;
				if (!IsAppBarRegistered())
					return;
				Rectangle rcWork = Screen.PrimaryScreen.WorkingArea;
				int nLeft = (dsEdge == AppBarDockStyle.Right) ? rcWork.Right - szIdeal.Width : rcWork.Left;
				Bounds = new Rectangle(nLeft, rcWork.Top, szIdeal.Width, rcWork.Height);
			}
		}
	}
}
