/*
 * Holds the details of one installed component (DLL file name, title, support email and URL, and a
 * bitmap or icon) and builds the controls the list box shows for it. Setting Parent creates link
 * labels for the URL and email only when those strings are not empty, plus a Remove button, all as
 * children of the given control; until then the UrlLink, EmailLink and RemoveButton getters return
 * null. Clicking a link opens the URL or a mailto: address through the shell, and clicking Remove
 * raises RemoveButtonClicked with the DLL name and this object. Dispose frees only these created
 * controls.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// Carries only the DLL name; the list box and the Add/Remove form raise it to their own
	/// listeners.
	/// </summary>
	public delegate void RemoveButtonClickedDelegate(string DLL);

	/// <summary>
	/// Also passes the AssemblyObject whose button was clicked, so the list box can dispose that
	/// item.
	/// </summary>
	public delegate void RemoveButtonClickedWithSenderDelegate(string DLL, object sender);

	/// <summary>
	/// Summary description for AssemblyObject.
	/// </summary>
	public class AssemblyObject : IDisposable
	{
		//event
		public event RemoveButtonClickedWithSenderDelegate RemoveButtonClicked;

		//Selected
		private bool bSelected = false;
		/// <summary>
		/// Set by the list box on selection change; it decides whether the row is measured and
		/// drawn tall with links and button, or as a single title line.
		/// </summary>
		public bool Selected
		{
			get { return bSelected; }
			set { bSelected = value; }
		}

		//ComponentDll
		private string strDll = "";
		public string ComponentDll
		{
			get{ return strDll; }
		}

		//ComponentTitle
		private string strComponentTitle = "";
		public string ComponentTitle
		{
			get{ return strComponentTitle; }
		}

		//SupportEmail
		private string strSupportEmail = "";
		public string SupportEmail
		{
			get{ return strSupportEmail; }
		}

		//SupportUrl
		private string strSupportUrl = "";
		public string SupportUrl
		{
			get{ return strSupportUrl; }
		}

		//ComponentIcon
		private Bitmap bmpComponentBitmap = null;
		private Icon icoComponentIcon = null;

		//UrlLink
		private LinkLabel lnkSupportUrl = null;
		//EmailLink
		private LinkLabel lnkSupportEmail = null;
		//remove button
		private Button btnRemove = null;

		/// <summary>
		/// Must be set before the list box's AddItem, because AddItem calls RemoveButton.Hide() and
		/// the button exists only after this setter has run.
		/// </summary>
		public Control Parent 
		{
			set
			{
				//create the hyperlinks
				if (strSupportUrl != "")
				{
					lnkSupportUrl = new LinkLabel();
					lnkSupportUrl.Parent = value;
					lnkSupportUrl.Text = "Component Website";
					lnkSupportUrl.AutoSize = true;
					lnkSupportUrl.Tag = strSupportUrl;
					lnkSupportUrl.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkSupportUrl_LinkClicked);
				}
				if (strSupportEmail != "")
				{
					lnkSupportEmail = new LinkLabel();
					lnkSupportEmail.Parent = value;
					lnkSupportEmail.Text = "Support Email";
					lnkSupportEmail.AutoSize = true;
					lnkSupportEmail.Tag = strSupportEmail;
					lnkSupportEmail.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkSupportEmail_LinkClicked);
				}

				//create the remove buttons
				btnRemove = new Button();
				btnRemove.Parent = value;
				btnRemove.Text = "Remove";
				btnRemove.FlatStyle = FlatStyle.System;

				//wire up events
				btnRemove.Click += new EventHandler(btnRemove_Click);
			}
		}

		public LinkLabel UrlLink
		{
			get { return lnkSupportUrl; }
		}

		public LinkLabel EmailLink
		{
			get { return lnkSupportEmail; }
		}

		public Button RemoveButton
		{
			get { return btnRemove; }
		}

		/// <summary>
		/// Returns the bitmap if one was stored, otherwise the icon, otherwise null; the list box
		/// tells them apart with an "is Icon" check.
		/// </summary>
		public object ComponentIcon
		{
			get
			{
				if (bmpComponentBitmap != null)
					return bmpComponentBitmap;
				else if (icoComponentIcon != null)
					return icoComponentIcon;

				return null;
			}
		}

		/// <summary>
		/// Only one image is kept: when both bmp and ico are given, the icon is dropped.
		/// </summary>
		public AssemblyObject(string DLL, string Title, string Email, string Url, Bitmap bmp, Icon ico)
		{
			strDll = DLL;
			strComponentTitle = Title;
			strSupportEmail = Email;
			strSupportUrl = Url;

			//setup bitmap/icon
			if (bmp != null)
				bmpComponentBitmap = bmp;
			else if (ico != null)
				icoComponentIcon = ico;
		}

		/// <summary>
		/// Disposing each control also takes it off its parent's Controls collection, which removes
		/// it from the list box.
		/// </summary>
		public void Dispose()
		{
			if (lnkSupportUrl!= null)
				lnkSupportUrl.Dispose();
			if (lnkSupportEmail != null)
				lnkSupportEmail.Dispose();
			if (btnRemove != null)
				btnRemove.Dispose();
		}

		private void lnkSupportUrl_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Win32Exception is what Process.Start throws when the shell has no handler
				// registered for the target.
				System.Diagnostics.Process.Start(strSupportUrl+" ");
			}
			catch (System.ComponentModel.Win32Exception)
			{
				MessageBox.Show("An error occurred trying to launch the support URL. Windows could not find an associated handler.", "Could not launch URL", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void lnkSupportEmail_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// The mailto: prefix makes the shell open the default mail program with the stored
				// address.
				System.Diagnostics.Process.Start("mailto:"+strSupportEmail);
			}
			catch (System.ComponentModel.Win32Exception)
			{
				MessageBox.Show("An error occurred trying to launch the support URL. Windows could not find an associated handler.", "Could not launch URL", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Passes this as the sender so the list box can dispose this item after forwarding the DLL
		/// name.
		/// </summary>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			//throw remove event, so that we get notified in the parent window
			if (RemoveButtonClicked != null)
				RemoveButtonClicked(strDll, this);
		}
	}
}
