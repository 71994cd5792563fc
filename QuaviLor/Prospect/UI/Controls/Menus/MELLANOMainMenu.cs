using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QuaviLor.Prospect.UI.Controls.Menus
{
	/// <summary>
	/// Main menu counterpart of MELLANOContextMenu, supplying the same colours, font and highlight
	/// bitmap to owner-drawn items.
	/// </summary>
	public class MELLANOMainMenu : MainMenu, ISNPMenuBase
	{

		public MELLANOMainMenu(Control cParent)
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
		/// Must be set before items are measured or drawn, since MELLANOMenuItem uses it for text.
		/// </summary>
		public Font Font
		{
			get { return fonMyFont; }
			set { fonMyFont = value; }
		}

		public void CreateActiveBackground(int nItemHeight)
		{
			// 500 pixels wide so stretching onto an item rarely has to enlarge it.
			bmpBg = new Bitmap(500, nItemHeight);
			Graphics g = Graphics.FromImage(bmpBg);
			Color c1 = Color.FromArgb(255, 244, 204);
			Color c2 = Color.FromArgb(255, 208, 145);
			// Fixed colours are used here, so the gradient colour properties do not change this
			// bitmap.
			LinearGradientBrush lgbBrush = new LinearGradientBrush(new Rectangle(0, 0, 500, nItemHeight), c1, c2, LinearGradientMode.Vertical);
			g.FillRectangle(lgbBrush, 0, 0, 500, nItemHeight);
			lgbBrush.Dispose();
			g.Dispose();
		}
	}
}
