/*
 * Provides a small dashboard search box: the user types text, picks a named search from a
 * drop-down, and the Go button or Enter opens the browser on a URL built from that entry.
 * Preferences are loaded in InitializeControl and handed to the preferences dialog, which edits
 * that same SearcherPrefs object. They are written back in ClosingComponent. A menu item toggles a
 * mini layout that hides the drop-down and shrinks the component from 68 to 44 pixels high.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Web;

using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Components.Attributes;
using QuaviLor.Dashboard.Components.Controls;


namespace Belravan.Dashboard.Searcher
{	
	// Search Holder
	public class Search
	{
		public string	name;
		public string	urlpart1;
		public string	urlpart2;

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to rebuild entries from the saved
		/// file.
		/// </summary>
		public Search()
		{
		}

		public Search(string Name, string UrlPart1, string UrlPart2)
		{
			name = Name;
			urlpart1 = UrlPart1;
			urlpart2 = UrlPart2;
		}

	}
	
	
	[HasPrefsAttribute]
	[ComponentTitleAttribute("Searcher")]
	[ComponentIconAttribute("Searcher.png")]
	[InitialHeightAttribute(68)]
	public class SearcherControl : ComponentControl
	{
		private System.Windows.Forms.TextBox textBoxInput = new System.Windows.Forms.TextBox();
		private System.Windows.Forms.ComboBox comboBoxSearches = new System.Windows.Forms.ComboBox();
		private ComponentButton buttonGo = new ComponentButton();
		private System.Windows.Forms.MenuItem MiniMode;
		private SearcherPrefs		pcPrefs;

		public SearcherControl()
		{
			// PlaceHolder Controls
			textBoxInput.Size = new Size(150, 21);
			textBoxInput.Location = new Point(3, 20);
			textBoxInput.Name = "textBoxInput";
			textBoxInput.KeyPress += new KeyPressEventHandler(textBoxInput_KeyPress);

			comboBoxSearches.Size = new Size(127, 21);
			comboBoxSearches.Location = new Point(3, 44);
			comboBoxSearches.Name = "comboBoxSearches";
			comboBoxSearches.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxSearches.MaxDropDownItems = 10;

			buttonGo.Size = new Size(20, 20);
			buttonGo.Location = new Point(133, 44);
			buttonGo.Name = "buttonGo";
			buttonGo.Cursor = Cursors.Hand;
			buttonGo.Click += new EventHandler(buttonGo_Click);

			this.Size = new Size(156, 68);
			this.Name = "SearcherControl";
			this.Controls.Add(textBoxInput);
			this.Controls.Add(comboBoxSearches);
			this.Controls.Add(buttonGo);
		}


		public override void InitializeControl()
		{
			base.InitializeControl ();
			
			LoadPrefs();
			LoadImages();

			// Needs the MiniMode menu item from CreateComponentMenu to exist already; the resize
			// skips animation so the component starts at its saved size.
			if (pcPrefs.MiniMode)
			{
				comboBoxSearches.Visible = false;
				textBoxInput.Width = 127;
				buttonGo.Location = new Point(133, 20);
				this.ResizeComponentToNoAnim(44);
				MiniMode.Text = "Normal Mode";
			}

		}

		public override void CreateComponentMenu()
		{
			base.CreateComponentMenu ();
			
			// Both inserts go to index 0, so the final order is Mini Mode, then the separator,
			// then the base menu items.
			MiniMode = new MenuItem("Mini Mode", new EventHandler(MiniMode_Click));			
			thisComponentMenu.MenuItems.Add(0, new MenuItem("-"));
			thisComponentMenu.MenuItems.Add(0, MiniMode);
		}


		private void LoadPrefs()
		{
			try
			{
				// Any failure, such as a missing or unreadable file, falls back to the default
				// prefs with the built-in searches.
				pcPrefs = SearcherSerializer.Deserialize();
			}
			catch (Exception)
			{
				pcPrefs = new SearcherPrefs();
			}

			PopulateComboBox();
		}


		private void LoadImages()
		{
			Bitmap	imgButtons = null;
			try
			{
				// The image is a strip of three 20x20 frames side by side; each is cloned out at x
				// = 0, 20 and 40 so the source bitmap can be disposed in the finally block.
				imgButtons = new Bitmap(Application.StartupPath + "/Images/SearcherButtons.png");
				
				buttonGo.Images = new Bitmap[3]{imgButtons.Clone(new Rectangle(0 * 20, 0 * 20, 20, 20), imgButtons.PixelFormat),
													imgButtons.Clone(new Rectangle(1 * 20,0 * 20, 20, 20), imgButtons.PixelFormat),
													imgButtons.Clone(new Rectangle(2 * 20, 0 * 20, 20, 20), imgButtons.PixelFormat)};
			}
			finally
			{
				if (imgButtons != null) imgButtons.Dispose();
			}
		}

		private void PopulateComboBox()
		{
			comboBoxSearches.BeginUpdate();
			comboBoxSearches.Items.Clear();

			// Items are added in SearchData order, so the combo's SelectedIndex indexes SearchData
			// directly when a search runs.
			if (pcPrefs.SearchData != null)
			{
				for (int x=0;x<pcPrefs.SearchData.Length;x++)
				{
					comboBoxSearches.Items.Add(pcPrefs.SearchData[x].name);
				}	
			}

			if (comboBoxSearches.Items.Count != 0)
			{
				comboBoxSearches.SelectedIndex = 0;
			}
			
			comboBoxSearches.EndUpdate();
		}
		

		private void buttonGo_Click(object sender, EventArgs e)
		{
			// Empty input or no selection does nothing. Example: with urlpart1 ending in ?q= and
			// an empty urlpart2, the text red fox is encoded to red+fox and appended, and the
			// result is passed as the argument to the BrowserLocation program.
			if (textBoxInput.Text != "" && comboBoxSearches.SelectedItem != null)
			{
				System.Diagnostics.Process.Start(this.BrowserLocation, pcPrefs.SearchData[comboBoxSearches.SelectedIndex].urlpart1 + HttpUtility.UrlEncode(textBoxInput.Text) + pcPrefs.SearchData[comboBoxSearches.SelectedIndex].urlpart2);
			}
		}
		

		private void textBoxInput_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter (character 13) is marked handled so the text box does not process it, then
			// runs the same search as the Go button.
			if (e.KeyChar == Convert.ToChar(Keys.Enter))
			{
				e.Handled = true;
				buttonGo_Click(null, EventArgs.Empty);
			}

		}


		private void MiniMode_Click(object sender, EventArgs e)
		{
			if (pcPrefs.MiniMode)
			{
				MiniMode.Text = "Mini Mode";
				comboBoxSearches.Visible = true;
				textBoxInput.Width = 150;
				buttonGo.Location = new Point(133, 44);
				this.ResizeComponentTo(68);
				pcPrefs.MiniMode = false;
			}
			else
			{
				MiniMode.Text = "Normal Mode";
				comboBoxSearches.Visible = false;
				textBoxInput.Width = 127;
				buttonGo.Location = new Point(133, 20);
				this.ResizeComponentTo(44);
				pcPrefs.MiniMode = true;
			}

		}


		public override void ShowPreferences()
		{
			base.ShowPreferences();

			SearcherPrefsForm pcForm = new SearcherPrefsForm();

			pcForm.Location = this.CalculateFormLocation(pcForm.Width, pcForm.Height);
			// FormPrefs must be set before InitializeForm, which copies SearchData into the
			// dialog's own list; the dialog writes that list back into pcPrefs when it closes, so
			// PopulateComboBox afterwards shows the edits.
			pcForm.FormPrefs = pcPrefs;
			pcForm.InitializeForm();
			this.HaltAutoHide();

			pcForm.ShowDialog();
			
			this.ResumeAutoHide();
			pcForm.Dispose();

			PopulateComboBox();
		}

		public override void ClosingComponent()
		{
			base.ClosingComponent ();
			
			try
			{
				// A save failure is shown to the user rather than thrown out of the closing path.
				SearcherSerializer.Serialize(pcPrefs);
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show("Your preferences could not been saved.\n\nError Message:\n\n" + e.Message, "Searcher Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}
		}


		protected override void Dispose(bool disposing)
		{
			textBoxInput.KeyPress -= new KeyPressEventHandler(textBoxInput_KeyPress);
			buttonGo.Click -=new EventHandler(buttonGo_Click);
			MiniMode.Click -=new EventHandler(MiniMode_Click);
				
			base.Dispose (disposing);
		}

	}
}
