/*
 * Draws a clickable panel entirely itself. The mouse events move nState between 0 (normal), 1
 * (highlighted) and 2 (pressed) and repaint. OnPaint uses that state to pick the bitmap or icon to
 * draw, then draws Text after the picture. Bitmaps take priority over icons. Setting Icons clears
 * Images, so the icons are then the ones used.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.Components.Controls
{
	/// <summary>
	/// An owner-drawn button. Images (or Icons) hold the normal, highlighted and pressed states;
	/// Text is drawn beside the picture. A button with no size of its own takes the first image's.
	/// </summary>
	public class ComponentButton : Control
	{
		private Bitmap[] bmpImages;
		private Icon[] icoIcons;
		private Color colExtraBack = Color.Transparent;
		private Color colHighlightText = Color.Empty;
		/// <summary>
		/// The value 0, 1 or 2 is also the index into Images or Icons.
		/// </summary>
		private int nState = 0;

		public ComponentButton()
		{
			// With UserPaint and AllPaintingInWmPaint set, all drawing is done in OnPaint,
			// including the background.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
		}

		public Bitmap[] Images
		{
			get { return bmpImages; }
			set
			{
				bmpImages = value;
				if (value != null && value.Length > 0 && value[0] != null)
				{
					// A size of 1 or less counts as unset, so an explicit size is never overridden
					// by the image.
					if (Width <= 1) Width = value[0].Width;
					if (Height <= 1) Height = value[0].Height;
				}
				Invalidate();
			}
		}

		public Icon[] Icons
		{
			get { return icoIcons; }
			set { icoIcons = value; bmpImages = null; Invalidate(); }
		}

		public int PanelWidth { get { return Width; } set { Width = value; } }
		public int PanelHeight { get { return Height; } set { Height = value; } }
		public Color ExtraBackColor { get { return colExtraBack; } set { colExtraBack = value; Invalidate(); } }
		public Color HighlightTextColor { get { return colHighlightText; } set { colHighlightText = value; Invalidate(); } }

		public override string Text
		{
			get { return base.Text; }
			set { base.Text = value; Invalidate(); }
		}

		protected override void OnMouseEnter(EventArgs e) { nState = 1; Invalidate(); base.OnMouseEnter(e); }
		protected override void OnMouseLeave(EventArgs e) { nState = 0; Invalidate(); base.OnMouseLeave(e); }
		protected override void OnMouseDown(MouseEventArgs e) { nState = 2; Invalidate(); base.OnMouseDown(e); }
		protected override void OnMouseUp(MouseEventArgs e) { nState = 1; Invalidate(); base.OnMouseUp(e); }

		protected override void OnPaint(PaintEventArgs e)
		{
			int nPicture = 0;
			// Transparent and Empty both mean no background fill.
			if (colExtraBack != Color.Transparent && colExtraBack != Color.Empty)
				using (SolidBrush sbBack = new SolidBrush(colExtraBack))
					e.Graphics.FillRectangle(sbBack, 0, 0, Width, Height);
			// A state with no bitmap falls back to the icon for that state. With neither, only the
			// text is drawn.
			if (bmpImages != null && bmpImages.Length > nState && bmpImages[nState] != null)
			{
				Bitmap bmp = bmpImages[nState];
				if (Text == "")
					e.Graphics.DrawImage(bmp, 0, 0, Width, Height);
				else
					e.Graphics.DrawImage(bmp, 1, (Height - 16) / 2, 16, 16);
				nPicture = Text == "" ? 0 : 18;
			}
			else if (icoIcons != null && icoIcons.Length > nState && icoIcons[nState] != null)
			{
				// An icon is at most 16 pixels but shrinks to fit small buttons. On a button 12
				// pixels high it is 12, so the text starts at 12+2+1=15.
				int nSize = Math.Min(16, Math.Min(Width, Height));
				e.Graphics.DrawIcon(icoIcons[nState], new Rectangle(1, (Height - nSize) / 2, nSize, nSize));
				nPicture = nSize + 2;
			}
			if (Text != "")
			{
				// The highlight colour is used only while hovered or pressed, and only if one was
				// set.
				Color colText = (nState != 0 && colHighlightText != Color.Empty) ? colHighlightText : ForeColor;
				using (SolidBrush sbText = new SolidBrush(colText))
					e.Graphics.DrawString(Text, Font, sbText, nPicture + 1, (Height - Font.Height) / 2);
			}
		}
	}
}
