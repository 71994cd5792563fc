using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace QuaviLor.Prospect.UI.Controls.Menus
{
	/// <summary>
	/// Context menu holding the colours, font and highlight bitmap that owner-drawn MELLANOMenuItem
	/// entries read from their parent.
	/// </summary>
	public class MELLANOContextMenu : ContextMenu, ISNPMenuBase
	{

		public MELLANOContextMenu(Control cParent)
		{
			// Create item active background bitmap
			CreateActiveBackground(20);
			// Set parent of this menu
			conParent = cParent;
		}

		#region Variables

		private Font fonMyFont;

		private Bitmap bmpBg = null;
		private Control conParent = null;
		private Color startColor = Color.FromArgb(255, 244, 204); 
		private Color endColor = Color.FromArgb(255, 208, 145); 
		private Color sideColor = Color.Orange;
		#endregion

		public Bitmap bmpActiveBackground
		{
			get{ return bmpBg; }
		}

		public Color SideColor
		{
			get { return sideColor; }
			set { sideColor = value; }
		}

		public Color GradientStartColor
		{
			get { return startColor; }
			set { startColor = value; }
		}

		public Color GradientEndColor
		{
			get { return endColor; }
			set { endColor = value; }
		}

		Control ISNPMenuBase.Parent 
		{ 
			get { return conParent; } 
			set { conParent = value; } 
		}

		/// <summary>
		/// Must be set before items are measured, since MELLANOMenuItem passes it to MeasureString and
		/// DrawString.
		/// </summary>
		public Font Font
		{
			get { return fonMyFont; }
			set { fonMyFont = value; }
		}

		public void CreateActiveBackground(int nItemHeight)
		{
			// 500 pixels wide so the bitmap covers typical item widths when drawn stretched to the
			// item bounds.
			bmpBg = new Bitmap(500, nItemHeight);
			Graphics g = Graphics.FromImage(bmpBg);
			Color c1 = Color.FromArgb(255, 244, 204);
			Color c2 = Color.FromArgb(255, 208, 145);
			// The gradient uses fixed colours, so changing GradientStartColor or GradientEndColor
			// does not affect this bitmap.
			LinearGradientBrush lgbBrush = new LinearGradientBrush(new Rectangle(0, 0, 500, nItemHeight), c1, c2, LinearGradientMode.Vertical);
			g.FillRectangle(lgbBrush, 0, 0, 500, nItemHeight);
			lgbBrush.Dispose();
			g.Dispose();
		}
	}
}
