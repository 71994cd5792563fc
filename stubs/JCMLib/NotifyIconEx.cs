// Stand-in for the outside JCMLib library's NotifyIconEx: a tray icon with balloons, here a
// wrapper over the WinForms NotifyIcon. Its events come from this wrapper (callers cast sender).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JCMLib
{
	public class NotifyIconEx
	{
		public enum NotifyInfoFlags { Info = ToolTipIcon.Info }

		private NotifyIcon niIcon = new NotifyIcon();

		public event EventHandler Click;
		public event EventHandler BalloonClick;

		public NotifyIconEx()
		{
			niIcon.Click += new EventHandler(niIcon_Click);
			niIcon.BalloonTipClicked += new EventHandler(niIcon_BalloonTipClicked);
		}

		public Icon Icon
		{
			get { return niIcon.Icon; }
			set { niIcon.Icon = value; }
		}

		public bool Visible
		{
			get { return niIcon.Visible; }
			set { niIcon.Visible = value; }
		}

		public void ShowBalloon(string strTitle, string strText, NotifyInfoFlags nfType, int nTimeout)
		{
			niIcon.ShowBalloonTip(nTimeout, strTitle, strText, (ToolTipIcon)nfType);
		}

		public void Remove()
		{
			niIcon.Visible = false;
		}

		private void niIcon_Click(object sender, EventArgs e)
		{
			if (Click != null)
				Click(this, e);
		}

		private void niIcon_BalloonTipClicked(object sender, EventArgs e)
		{
			if (BalloonClick != null)
				BalloonClick(this, e);
		}
	}
}
