using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace QuaviLor.Dashboard.UI.AssemblyEnumerator
{
	/// <summary>
	/// Summary description for AssemblyListBox.
	/// </summary>
	public class AssemblyListBox : System.Windows.Forms.ListBox
	{
		//event
		public event RemoveButtonClickedDelegate RemoveButtonClicked;

		/// <summary>
		/// Shared by every item draw and set up once, so fuchsia pixels in component bitmaps come
		/// out transparent.
		/// </summary>
		ImageAttributes attr;

		public AssemblyListBox()
		{
			//enable debuffered drawing
			SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
			SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			//enable custom graphics
			this.SelectionMode = SelectionMode.One;
			// Variable mode lets the selected row be measured taller than the others.
			this.DrawMode = DrawMode.OwnerDrawVariable;

			//initialize graphics imageattribs
			attr = new ImageAttributes();
			attr.SetColorKey(System.Drawing.Color.Fuchsia, System.Drawing.Color.Fuchsia);
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes each item's link and button controls. The items' images are left alone.
			if(disposing)
				//get rid of controls!
				for (int i = 0; i < this.Items.Count;i++)
					((AssemblyObject)Items[i]).Dispose();

			base.Dispose (disposing);
		}

		//add an item
		public void AddItem(AssemblyObject item)
		{
			if (item.EmailLink != null)
				item.EmailLink.Hide();
			if (item.UrlLink != null)
				item.UrlLink.Hide();
			// Parent must already be set on the item, since RemoveButton is only created there and
			// Hide would fail on null.
			item.RemoveButton.Hide();
			item.RemoveButtonClicked += new RemoveButtonClickedWithSenderDelegate(item_RemoveButtonClicked);
			this.Items.Add(item);
		}

		//remove an item
		public void RemoveItem(AssemblyObject item)
		{
			this.Items.Remove(item);
		}

		//remove item by index
		public void RemoveItem(int Index)
		{
			Items.RemoveAt(Index);
		}

		//measure height (3 lines if selected)
		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			try
			{
				// A selected row holds the title, the links and the Remove button. With a
				// Font.Height of 13 that is 10+39 = 49 pixels, against 13+4 = 17 for a plain row.
				// Index -1 throws and leaves the default height.
				if (((AssemblyObject)Items[e.Index]).Selected)
					//title + component link +support link + email link
					e.ItemHeight = 2*5 + this.Font.Height*3;
				else
					e.ItemHeight = this.Font.Height + 2*2;
			}
			catch(System.ArgumentOutOfRangeException)
			{
				//fail silently
			}
			base.OnMeasureItem (e);
		}

		//Initiate owner draw
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			//get my item from the e.Index
			AssemblyObject item;
			try
			{
				// e.Index is -1 when there is nothing to draw, which throws here.
				item = (AssemblyObject)this.Items[e.Index];
			}
			catch (System.ArgumentOutOfRangeException)
			{
				//blank out?
				return;
			}
			
			//gets string values
			string strTitle = item.ComponentTitle;
			string strEmail = item.SupportEmail;
			string strUrl = item.SupportUrl;

			//these will be mutually exclusive
			Icon ico = null;
			Bitmap bmp = null;
			LinkLabel lnkUrl = ((AssemblyObject)this.Items[e.Index]).UrlLink;
			LinkLabel lnkEmail = ((AssemblyObject)this.Items[e.Index]).EmailLink;
			Button btnRemove = ((AssemblyObject)this.Items[e.Index]).RemoveButton;


			//determine icon that we need to use
			if (item.ComponentIcon is Icon)
				ico = (Icon)item.ComponentIcon;
			else
				bmp = (Bitmap)item.ComponentIcon;

			Color rowBackColor;

			if (!((AssemblyObject)this.Items[e.Index]).Selected)
			{
				//draw a fill rect in default bg color
				e.Graphics.FillRectangle(System.Drawing.Brushes.White,
					e.Bounds.Left,
					e.Bounds.Top,
					e.Bounds.Width,
					e.Bounds.Height);
				//draw title and description
				e.Graphics.DrawString(strTitle, 
					Font, 
					SystemBrushes.ControlText, 
					e.Bounds.Left+20, 
					e.Bounds.Top+2);

				rowBackColor = Color.White;
			}
			else
			{
				//draw a fill rect in selected bg color
				e.Graphics.FillRectangle(SystemBrushes.Highlight,
					e.Bounds.Left,
					e.Bounds.Top,
					e.Bounds.Width,
					e.Bounds.Height);

				//draw title and 2 more lines
				using (Font fntBold = new Font(Font.FontFamily, Font.Size, FontStyle.Bold))
					e.Graphics.DrawString(strTitle, 			
						fntBold, 
						SystemBrushes.HighlightText, 
						e.Bounds.Left+20, 
						e.Bounds.Top+2);

				rowBackColor = SystemColors.Highlight;
				// Links are real child controls, only moved and shown while their row is selected.
				// A component without a URL or email has null links, hence the catches.
				try
				{
					lnkUrl.Top = e.Bounds.Top+4+Font.Height*2;
					lnkUrl.Left = e.Bounds.Left + 20;
					lnkUrl.BackColor = rowBackColor;
					lnkUrl.Show();
				}
				catch(NullReferenceException)
				{
					//do nothing
				}
				try
				{
					lnkEmail.Top = e.Bounds.Top+4+Font.Height*2;
					// The email link sits 5 pixels right of the URL link, or takes its place when
					// there is no URL link.
					lnkEmail.Left = (lnkUrl != null) ? e.Bounds.Left + 25 + lnkUrl.Width : e.Bounds.Left + 20;
					lnkEmail.BackColor = rowBackColor;
					lnkEmail.Show();
				}
				catch(NullReferenceException)
				{
					//do nothing
				}
				try
				{
					//and foget the last line seeing as we can't have remove buttons for all the items
					btnRemove.Top = e.Bounds.Bottom - (btnRemove.Height+2);
					// Pinned to the row's bottom-right corner with a 2-pixel margin.
					btnRemove.Left = e.Bounds.Right - (btnRemove.Width+2);

					btnRemove.Show();
				}
				catch(NullReferenceException)
				{
					//do nothing
				}
			}

			//draw icon
			if (ico == null)
			{
				// Bitmaps are scaled into 16x16, while icons draw at their own size.
				if (bmp != null)
					e.Graphics.DrawImage(bmp, new Rectangle(e.Bounds.Left+2, e.Bounds.Top+2, 16, 16), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, attr);
			}
			else
				e.Graphics.DrawIcon(ico, e.Bounds.Left+2, e.Bounds.Top+2);			

			base.OnDrawItem (e);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			//de-select all other items and hide their controls
			for (int i = 0; i < Items.Count; i++)
			{
				((AssemblyObject)Items[i]).Selected = false;
				((AssemblyObject)Items[i]).RemoveButton.Hide();
				if (((AssemblyObject)Items[i]).EmailLink != null)
					((AssemblyObject)Items[i]).EmailLink.Hide();
				if (((AssemblyObject)Items[i]).UrlLink != null)
					((AssemblyObject)Items[i]).UrlLink.Hide();
			}
			
			//re-select item indexes
			for (int i = 0; i < SelectedItems.Count; i++)
				((AssemblyObject)SelectedItems[i]).Selected = true;

			//turn of redrawing here and then reenable it
			DrawMode = DrawMode.Normal;
			DrawMode = DrawMode.OwnerDrawVariable;

			//redraw
			Invalidate();
			base.OnSelectedIndexChanged (e);
		}

		#region remove buttons

		private void item_RemoveButtonClicked(string DLL, object sender)
		{
			// The owner is told first. Disposing afterwards removes this item's controls, while
			// the item itself stays in Items until the list is reloaded.
			if (RemoveButtonClicked != null)
				RemoveButtonClicked(DLL);

			//remove myself
			((AssemblyObject)sender).Dispose();
		}

		#endregion
	}
}
