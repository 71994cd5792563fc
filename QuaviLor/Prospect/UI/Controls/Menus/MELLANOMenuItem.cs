/*
 * An owner-drawn menu item that measures and paints itself using the font, colours and highlight
 * bitmap of the ISNPMenuBase menu it was given. Text "-" makes a thin separator. The top-level
 * flag selects a bar style with centred text and a drop shadow. Other items get a side strip, an
 * optional icon or bitmap, and a gradient highlight when selected. The parent menu's Font must be
 * set before measuring, since both OnMeasureItem and OnDrawItem pass it to the text calls. The
 * constructors that take a parent differ only in which of image, icon, click handler and top-level
 * flag they store.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QuaviLor.Prospect.UI.Controls.Menus
{
	public class MELLANOMenuItem : MenuItem
	{
		#region Construcors
		/// <summary>
		/// Leaves the parent unset, so Parent must be assigned before the item is measured or
		/// drawn.
		/// </summary>
		public MELLANOMenuItem()
		{
			OwnerDraw = true;
		}
		public MELLANOMenuItem(ISNPMenuBase parent, string Text, Image Img)
		{
			menuParent = parent;
			OwnerDraw = true;
			strText = Text;
			// Img must be a Bitmap or null, as the cast throws for any other Image type.
			bmpImage = (Bitmap)Img;
		}
		public MELLANOMenuItem(ISNPMenuBase parent, string Text, Image Img, EventHandler e)
		{
			menuParent = parent;
			OwnerDraw = true;
			strText = Text;
			bmpImage = (Bitmap)Img;
			this.Click+=e;
		}
		public MELLANOMenuItem(ISNPMenuBase parent, string Text, System.Drawing.Icon Ico)
		{
			menuParent = parent;
			OwnerDraw = true;
			strText = Text;
			icoIcon = Ico;
		}
		public MELLANOMenuItem(ISNPMenuBase parent, string Text, System.Drawing.Icon Ico, EventHandler e)
		{
			menuParent = parent;
			OwnerDraw = true;
			strText = Text;
			icoIcon = Ico;
			this.Click+=e;
		}
		public MELLANOMenuItem(ISNPMenuBase parent, string Text, EventHandler e)
		{
			menuParent = parent;
			OwnerDraw = true;
			strText = Text;
			this.Click+=e;
		}
		public MELLANOMenuItem(ISNPMenuBase parent, string Text)
		{
			menuParent = parent;
			OwnerDraw = true;
			strText = Text;
		}
		
		public MELLANOMenuItem(ISNPMenuBase parent, string Text, bool TopLevel)
		{
			menuParent = parent;
			OwnerDraw = true;
			strText = Text;
			bTopLevel = TopLevel;
		}
		#endregion

		/// <summary>
		/// Supplies font, colours and the highlight bitmap, and, through its own Parent, the
		/// control whose back colour fills unhighlighted top-level items.
		/// </summary>
		ISNPMenuBase menuParent;
		public ISNPMenuBase Parent
		{
			get{return menuParent; }
			set{menuParent = value; }
		}
		private bool bTopLevel = false;
		private Bitmap bmpImage = null;
		private System.Drawing.Icon icoIcon = null;
		private string strText = "";

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			SizeF sf = e.Graphics.MeasureString(strText, Parent.Font);
			// Every item is 20 high except the separator, which is 3 and keeps the width the
			// system gives it. Other items get 25 pixels past the text for strip and icon,
			// top-level ones 10; text measuring 60.4 gives 85 or 70 after rounding.
			e.ItemHeight = 20;
			if (strText == "-")
				e.ItemHeight = 3;
			else
				if(!bTopLevel)
				e.ItemWidth = Convert.ToInt32(sf.Width + 25);
			else
				e.ItemWidth = Convert.ToInt32(sf.Width + 10);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			Rectangle newRect = new Rectangle(e.Bounds.Left,e.Bounds.Top,e.Bounds.Width,e.Bounds.Height);
			StringFormat strFormat = new StringFormat();
			strFormat.LineAlignment = StringAlignment.Center;
			strFormat.Alignment = StringAlignment.Near;
			if (strText == "-")
			{
				e.Graphics.FillRectangle
					(Brushes.White, e.Bounds.Left, 
					e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
				// The width argument is Bounds.Left + 13, which makes the strip 13 pixels wide for
				// an item starting at x 0.
				using (SolidBrush sbSide = new SolidBrush(Parent.SideColor))
					e.Graphics.FillRectangle
						(sbSide, e.Bounds.Left, 
						e.Bounds.Top, e.Bounds.Left + 13, e.Bounds.Height);
				// The separator line is drawn one pixel below the top, starting 15 pixels in, just
				// past the strip.
				e.Graphics.DrawLine(Pens.DarkGray, newRect.Left + 15, 
					newRect.Top + 1, newRect.Width - 2, newRect.Top + 1);
			}
			else
				if(bTopLevel)
			{
				strFormat.Alignment = StringAlignment.Center;
				// States are compared for equality, so only these exact flag combinations are
				// highlighted; a state with any further flag is drawn plainly.
				if((e.State==(DrawItemState.Selected | DrawItemState.NoAccelerator)) || (e.State==(DrawItemState.HotLight | DrawItemState.NoAccelerator)))
				{
					if(e.State==(DrawItemState.Selected | DrawItemState.NoAccelerator))
					{
						// Five horizontal gradients from ControlDark to Control form a stepped
						// shadow in the right-hand 6 pixels. The first is a 5 by 10 block from
						// Top+9, and the rest are one-pixel rows widening from 7 to 13 as they
						// rise from Top+8 to Top+5.
						using (LinearGradientBrush lgbShadow = new LinearGradientBrush
							(new Rectangle(e.Bounds.Right-6, e.Bounds.Top+9, 5, 10),
							SystemColors.ControlDark, SystemColors.Control, LinearGradientMode.Horizontal))
							e.Graphics.FillRectangle(lgbShadow, new Rectangle(e.Bounds.Right-6, e.Bounds.Top+9, 5, 10));
						using (LinearGradientBrush lgbShadow = new LinearGradientBrush
							(new Rectangle(e.Bounds.Right-8, e.Bounds.Top+8, 7, 1),
							SystemColors.ControlDark, SystemColors.Control, LinearGradientMode.Horizontal))
							e.Graphics.FillRectangle(lgbShadow, new Rectangle(e.Bounds.Right-8, e.Bounds.Top+8, 7, 1));
						using (LinearGradientBrush lgbShadow = new LinearGradientBrush
							(new Rectangle(e.Bounds.Right-10, e.Bounds.Top+7, 9, 1),
							SystemColors.ControlDark, SystemColors.Control, LinearGradientMode.Horizontal))
							e.Graphics.FillRectangle(lgbShadow, new Rectangle(e.Bounds.Right-10, e.Bounds.Top+7, 9, 1));
						using (LinearGradientBrush lgbShadow = new LinearGradientBrush
							(new Rectangle(e.Bounds.Right-12, e.Bounds.Top+6, 11, 1),
							SystemColors.ControlDark, SystemColors.Control, LinearGradientMode.Horizontal))
							e.Graphics.FillRectangle(lgbShadow, new Rectangle(e.Bounds.Right-12, e.Bounds.Top+6, 11, 1));
						using (LinearGradientBrush lgbShadow = new LinearGradientBrush
							(new Rectangle(e.Bounds.Right-14, e.Bounds.Top+5, 13, 1),
							SystemColors.ControlDark, SystemColors.Control, LinearGradientMode.Horizontal))
							e.Graphics.FillRectangle(lgbShadow, new Rectangle(e.Bounds.Right-14, e.Bounds.Top+5, 13, 1));	
					}
						
					// Fill and border stop 6 pixels short of the right edge, so the shadow stays
					// visible beside them.
					using (SolidBrush sbEnd = new SolidBrush(Parent.GradientEndColor))
						e.Graphics.FillRectangle
							(sbEnd, 
							e.Bounds.Left, e.Bounds.Top, 
							e.Bounds.Width-6, 
							e.Bounds.Height);
					// A selected item's border has the full item height, while a hot-lit item's
					// border is one pixel shorter.
					if(e.State==(DrawItemState.Selected | DrawItemState.NoAccelerator)) 
						e.Graphics.DrawRectangle(SystemPens.ControlDark, 
							e.Bounds.Left, e.Bounds.Top, 
							e.Bounds.Width-6, 
							e.Bounds.Height);
					else
						e.Graphics.DrawRectangle(SystemPens.ControlDark, 
							e.Bounds.Left, e.Bounds.Top, 
							e.Bounds.Width-6, 
							e.Bounds.Height-1);
					e.Graphics.DrawString(strText, Parent.Font, 
						SystemBrushes.ControlText, 
						newRect, strFormat);
				}
				else
				{
					// Unhighlighted top-level items take the back colour of the control the menu
					// was created for.
					using (SolidBrush sbBack = new SolidBrush(Parent.Parent.BackColor))
						e.Graphics.FillRectangle(
							sbBack, newRect);
					e.Graphics.DrawString(strText, Parent.Font, 
						SystemBrushes.ControlText, 
						newRect, strFormat);
				}
			}
			else
			{
				// Draw item background
				if (e.State == (DrawItemState.Selected | DrawItemState.Checked | DrawItemState.NoAccelerator))
				{
					// The parent's highlight bitmap is stretched over the item bounds. A silver
					// border is drawn 2 pixels short in width and height.
					e.Graphics.DrawImage
						(Parent.bmpActiveBackground, newRect.Left, 
						newRect.Top, e.Bounds.Width, e.Bounds.Height);
					e.Graphics.DrawRectangle
						(Pens.Silver, e.Bounds.Left, e.Bounds.Top, 
							e.Bounds.Width-2, e.Bounds.Height-2);
				}
				else if(e.State==(DrawItemState.Selected | DrawItemState.NoAccelerator))
				{
					// Drawn exactly as in the checked case, so being checked does not change how a
					// selected item looks.
					e.Graphics.DrawImage
						(Parent.bmpActiveBackground, newRect.Left, 
						newRect.Top, e.Bounds.Width, e.Bounds.Height);
					e.Graphics.DrawRectangle
						(Pens.Silver, e.Bounds.Left, e.Bounds.Top, 
						e.Bounds.Width-2, e.Bounds.Height-2);
				}
				else 
				{
					// Unselected items are white, with a SideColor strip whose width argument is
					// newRect.Left + 13.
					e.Graphics.FillRectangle
						(Brushes.White, newRect.Left, 
						newRect.Top, 	
						newRect.Width, 
						newRect.Height);
					using (SolidBrush sbSide = new SolidBrush(Parent.SideColor))
						e.Graphics.FillRectangle
							(sbSide, 
							newRect.Left, newRect.Top, 
							newRect.Left + 13, 
							newRect.Height);
				}
				// Draw text
				e.Graphics.DrawString("       " + strText, Parent.Font, 
					SystemBrushes.ControlText, 
					newRect, strFormat);
				// Draw image or icon if available
				if ((bmpImage==null) & (icoIcon==null)) return;
				// A bitmap takes precedence over an icon. Either is drawn 2 pixels in from the
				// item's corner, left of the text that the seven leading spaces push clear of it.
				if (bmpImage==null)
					e.Graphics.DrawIcon(icoIcon, newRect.Left + 2, newRect.Top + 2);
				else
				{
					System.Drawing.Imaging.ImageAttributes imgAttr = new System.Drawing.Imaging.ImageAttributes();
					imgAttr.SetColorKey(Color.Fuchsia,Color.Fuchsia);
					// Only the top-left 16 by 16 pixels of the bitmap are drawn, at full size,
					// with fuchsia treated as transparent.
					e.Graphics.DrawImage(bmpImage, new Rectangle(newRect.Left + 2, newRect.Top + 2, 16, 16),0,0,16,16,GraphicsUnit.Pixel,imgAttr);
					imgAttr.Dispose();
				}
			}
		}
	}
}
