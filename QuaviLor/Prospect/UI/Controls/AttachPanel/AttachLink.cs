/*
 * Shows one attachment as an icon followed by a clickable name, and turns link clicks and its
 * right-click menu into events that carry the stored file name. The file-name constructor asks the
 * shell for the small icon of the name's extension. The text-and-bitmap constructor takes a bitmap
 * instead, and OnPaint draws whichever of the two is set to the left of the label. The Open, Save
 * and Delete menu is built only once the window handle exists. AttachPanel lays these controls out
 * and re-raises their events.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using QuaviLor.Prospect.UI.Controls.Menus;

namespace QuaviLor.Prospect.UI.Controls.AttachPanel
{
	public delegate void AttachLinkClickedHandler(string Filename);
	public delegate void AttachLinkOpenedHandler(string Filename);
	public delegate void AttachLinkSavedHandler(string Filename);
	public delegate void AttachLinkDeletedHandler(string Filename);

	public class AttachLink : System.Windows.Forms.Control
	{
		/// <summary>
		/// Created in OnHandleCreated rather than in a constructor, so it stays null until the
		/// control has a handle; the right-button handler shows it.
		/// </summary>
		private QuaviLor.Prospect.UI.Controls.Menus.MELLANOContextMenu menu;
		private LinkLabel label = new LinkLabel();		
		/// <summary>
		/// Each event passes strFilename, which for the text-and-bitmap constructor is the display
		/// text.
		/// </summary>
		public event AttachLinkClickedHandler AttachLinkClicked;
		public event AttachLinkDeletedHandler AttachLinkDeleted;
		public event AttachLinkOpenedHandler AttachLinkOpened;
		public event AttachLinkSavedHandler AttachLinkSaved;

		private string strText = "";
		private string strFilename = "";
		private Bitmap bmpIcon = null;
		private Icon icoIcon = null;

		public AttachLink()
		{
		}

		/// <summary>
		/// Only the name part of the path is displayed, while the full path is kept as Filename and
		/// sent with every event.
		/// </summary>
		public AttachLink(string Filename)
		{
			strFilename = Filename;
            strText = System.IO.Path.GetFileName(Filename);
            // Get temp directory and create empty temp file
            string strTempFile = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString("N") + System.IO.Path.GetExtension(strText);
            // The shell icon is taken by file extension, so a throwaway file of a new name with the
            // same extension is written to the temp folder just to query it and deleted again.
            StreamWriter sw = new StreamWriter(strTempFile);
            sw.WriteLine("");
            sw.Close();
            // Get small icon from tempfile
            icoIcon = QuaviLor.Classes.Shell32.ExtractIcon(strTempFile, QuaviLor.Classes.IconSize.Small);
            // Remove tempfile
            File.Delete(strTempFile);

			// The label sits 20 pixels in, leaving room for the 16-pixel icon drawn at x 2. The
			// control is sized to the label plus 25, so a 60-pixel label gives an 85-pixel-wide
			// control.
			label.Text=strText;
			label.Top=0;
			label.Left=20;
			label.AutoSize=true;
			label.Parent=this;
			// Only this constructor hooks MouseDown, so only links made from a file name offer
			// Open, Save and Delete.
			label.LinkClicked+=new LinkLabelLinkClickedEventHandler(label_LinkClicked);
			label.MouseDown+=new MouseEventHandler(label_MouseDown);
			label.ContextMenu=menu;
			label.Show();
			this.Width=25+label.Width;
			this.Height=label.Height;
		}

		/// <summary>
		/// Text also becomes the Filename, so every event from such a link carries the display
		/// text.
		/// </summary>
		public AttachLink(string Text, Bitmap bmpImage)
		{
			strText=Text;
			strFilename=Text;
			bmpIcon=bmpImage;
			label.Text=Text;
			label.Top=0;
			label.Left=20;
			label.AutoSize=true;
			label.Parent=this;
			label.LinkClicked+=new LinkLabelLinkClickedEventHandler(label_LinkClicked);
			label.Show();
			this.Width=25+label.Width;
			this.Height=label.Height;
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

		public Icon Icon
		{
			get
			{
				return icoIcon;
			}
		}

		public Bitmap Bitmap
		{
			get
			{
				return bmpIcon;
			}
		}

		/// <summary>
		/// The menu takes the control's Font as it is when the handle is created.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			menu = new QuaviLor.Prospect.UI.Controls.Menus.MELLANOContextMenu(this);
			InitializeMenu();
			base.OnHandleCreated (e);
		}


		protected override void OnPaint(PaintEventArgs e)
		{

			// With no shell icon, the whole bitmap is scaled into an 18 by 16 area at x 2, and
			// fuchsia pixels are left transparent.
			if (icoIcon==null)
			{
				System.Drawing.Imaging.ImageAttributes imgAttr = new System.Drawing.Imaging.ImageAttributes();
				imgAttr.SetColorKey(Color.Fuchsia,Color.Fuchsia);
				e.Graphics.DrawImage(bmpIcon,new Rectangle(2,0,18,16),0,0,bmpIcon.Width,bmpIcon.Height,GraphicsUnit.Pixel,imgAttr);
			}
			else
				e.Graphics.DrawIcon(icoIcon,2,0);

			base.OnPaint (e);
		}

		/// <summary>
		/// Each handler raises its event only when something has subscribed.
		/// </summary>
		private void label_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (AttachLinkClicked!=null) AttachLinkClicked(strFilename);
		}

		private void InitializeMenu()
		{
			// The items measure and draw their text with the menu's font.
			menu.Font = this.Font;
			menu.MenuItems.Add(new MELLANOMenuItem(menu, "Open", new EventHandler(Menu_OpenClick)));
			menu.MenuItems.Add(new MELLANOMenuItem(menu, "Save", new EventHandler(Menu_SaveClick)));
			menu.MenuItems.Add(new MELLANOMenuItem(menu, "Delete", new EventHandler(Menu_DeleteClick)));
		}

		private void Menu_OpenClick(object sender, EventArgs e)
		{
			if (AttachLinkOpened!=null) AttachLinkOpened(strFilename);
		}

		private void Menu_SaveClick(object sender, EventArgs e)
		{
			if (AttachLinkSaved!=null) AttachLinkSaved(strFilename);
		}

		private void Menu_DeleteClick(object sender, EventArgs e)
		{
			if (AttachLinkDeleted!=null) AttachLinkDeleted(strFilename);
		}

		private void label_MouseDown(object sender, MouseEventArgs e)
		{
			// Only the right button opens the menu; left clicks reach the label through
			// LinkClicked.
			if (e.Button==MouseButtons.Right)
				menu.Show(this,new Point(e.X,e.Y));
		}
	}
}
