/*
 * Holds a set of AttachLink controls, wraps them into rows that fit its width, and sets its own
 * height to match, or to zero when it holds none. Links are added from file names or from text and
 * bitmaps, and are removed one at a time by file name or all at once. Additions and removals
 * reflow the links through OnResize. Events from the links are re-raised unchanged, so callers
 * subscribe once on the panel. LinkClass carries a link's text and file name out through the
 * indexer.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Prospect.UI.Controls.AttachPanel
{
	public class LinkClass
	{
		private string strText="";
		private string strFilename="";

		public LinkClass(string text, string filename)
		{
			strText=text;
			strFilename=filename;
		}
		
		public string Text
		{
			get
			{
				return strText;
			}
		}

		public string Filename
		{
			get
			{
				return strFilename;
			}
		}
	}

	public class AttachPanel : System.Windows.Forms.Panel
	{		
		/// <summary>
		/// Holds only AttachLink objects, which every access casts; their order here is their
		/// layout order.
		/// </summary>
		private ArrayList alLinks=new ArrayList();

		public event AttachLinkClickedHandler AttachLinkClicked;
		public event AttachLinkOpenedHandler AttachLinkOpened;
		public event AttachLinkSavedHandler AttachLinkSaved;
		public event AttachLinkDeletedHandler AttachLinkDeleted;

		public AttachPanel()
		{
		}

		public int LinkCount
		{
			get
			{
				return alLinks.Count;
			}
		}

		/// <summary>
		/// Each read builds a new LinkClass, so changing the result leaves the link untouched.
		/// </summary>
		public LinkClass this[int Index]
		{
			get
			{
				return new LinkClass(((AttachLink)alLinks[Index]).Text,((AttachLink)alLinks[Index]).Filename);
			}
		}

		/// <summary>
		/// Only the first link whose Filename matches exactly is removed, since the loop stops
		/// there. A name with no match changes nothing.
		/// </summary>
		public void RemoveLink(string Filename)
		{
			for (int i=0; i<alLinks.Count; i++)
			{
				if (((AttachLink)alLinks[i]).Filename==Filename)
				{
					((AttachLink)alLinks[i]).Hide();
					((AttachLink)alLinks[i]).Dispose();
					alLinks.RemoveAt(i);
					OnResize(null);
					break;
				}
			}
		}

		/// <summary>
		/// New links are placed side by side from x 0 and appended to any already held, then
		/// OnResize wraps them. A null or empty array only sets Height to 0 and adds no links.
		/// </summary>
		public void AddLabels(string[] Filenames)
		{
			if (Filenames==null) this.Height=0;
			else
			{
				if (Filenames.Length==0) this.Height=0;
				else
				{
					int newLeft=0;
					for (int i=0; i<Filenames.Length; i++)
					{
						AttachLink newLink = new AttachLink(Filenames[i]);
						newLink.Top = 0;
						newLink.Left = newLeft;
						newLink.Parent = this;
						newLink.Show();
						newLink.AttachLinkClicked+=new AttachLinkClickedHandler(AttachPanel_AttachLinkClicked);
						newLink.AttachLinkOpened+=new AttachLinkOpenedHandler(AttachPanel_AttachLinkOpened);
						newLink.AttachLinkSaved+=new AttachLinkSavedHandler(AttachPanel_AttachLinkSaved);
						newLink.AttachLinkDeleted+=new AttachLinkDeletedHandler(AttachPanel_AttachLinkDeleted);

						newLeft+=newLink.Width;
						alLinks.Add(newLink);
					}
					OnResize(null);
				}
			}
		}

		/// <summary>
		/// Images is read at the same index as Text, so it needs at least as many entries. Only
		/// clicks are forwarded from these links, because no open, save or delete handlers are
		/// attached. Null or empty input returns with nothing changed.
		/// </summary>
		public void AddItems(string[] Text, Bitmap[] Images)
		{
			if ((Text==null) | (Images==null)) return;
			if ((Text.Length==0)|(Images.Length==0)) return;
            int newLeft = 0;
			for (int i=0; i<Text.Length; i++)
			{
                AttachLink newLink = new AttachLink(Text[i], Images[i]);
				newLink.Top = 0;
                newLink.Left = newLeft;
                newLink.Parent = this;
				newLink.Show();
				newLink.AttachLinkClicked+=new AttachLinkClickedHandler(AttachPanel_AttachLinkClicked);
                newLeft += newLink.Width;
                alLinks.Add(newLink);
			}
			OnResize(null);
		}

		/// <summary>
		/// Height is set directly here rather than through OnResize.
		/// </summary>
		public void ClearLabels()
		{
			for (int i=0; i<alLinks.Count; i++)
			{
				((AttachLink)alLinks[i]).Hide();
				((AttachLink)alLinks[i]).Dispose();				
			}
			alLinks.Clear();
			this.Height=0;
		}

		private void AttachPanel_AttachLinkClicked(string Filename)
		{
			if (AttachLinkClicked!=null) AttachLinkClicked(Filename);
		}

		protected override void OnResize(EventArgs e)
		{
			//Set the AttachPanel height to 0 if it doesn't contains attachments
			if (alLinks.Count==0)
				this.Height=0;
			else
			{
				// Example: with a panel 100 wide and three links each 40 wide and 16 high, the
				// first two go at x 0 and 40. The third would end at 120, so it moves to y 16 and
				// x 0, and the height becomes 32.
				int newHeight=0;
				int newLeft=0;
				//Reset the postiions of the links
				for (int i=0; i<alLinks.Count; i++)
				{
					// newLeft > 0 keeps a link wider than the panel on a row of its own, rather
					// than starting a new row before it.
					if ((newLeft>0) && (((AttachLink)alLinks[i]).Width + newLeft>this.Width))
					{
						newHeight+=((AttachLink)alLinks[i]).Height;
						newLeft=0;
					}					
					((AttachLink)alLinks[i]).Top=newHeight;
					((AttachLink)alLinks[i]).Left=newLeft;
					newLeft+=((AttachLink)alLinks[i]).Width;					
				}
				// The last link's height closes the last row. Height is assigned only when it
				// differs, since assigning it raises another resize that runs this layout again.
				if (newHeight+((AttachLink)alLinks[(alLinks.Count-1)]).Height!=this.Height) this.Height=newHeight+((AttachLink)alLinks[(alLinks.Count-1)]).Height;
				base.OnResize (e);
			}
		}

		private void AttachPanel_AttachLinkOpened(string Filename)
		{
			if (AttachLinkOpened!=null) AttachLinkOpened(Filename);
		}

		private void AttachPanel_AttachLinkSaved(string Filename)
		{
			if (AttachLinkSaved!=null) AttachLinkSaved(Filename);
		}

		private void AttachPanel_AttachLinkDeleted(string Filename)
		{
			if (AttachLinkDeleted!=null) AttachLinkDeleted(Filename);
		}
	}
}
