using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Permissions;

using QuaviLor.Dashboard.Components;
using Belravan.Dashboard.Searcher;


namespace Belravan.Dashboard.Searcher
{
	/// <summary>
	/// Edits a working list of the Search objects the prefs hold. On close the list is written back
	/// to pcPrefs.SearchData in its new order. Closing by any path commits the changes; there is no
	/// cancel.
	/// </summary>
	public class SearcherPrefsForm : ComponentForm
	{		
		private ListBox listBoxSearches = new ListBox();
		private Button buttonMoveUp = new Button();
		private Button buttonMoveDown = new Button();
		private Button buttonEdit = new Button();
		private Button buttonDelete = new Button();
		private Button buttonNew = new Button();

		/// <summary>
		/// Holds references, not copies, so an edit changes the prefs' Search objects at once.
		/// </summary>
		private ArrayList		SearchData = new ArrayList();
		private SearcherPrefs	pcPrefs;
		
		/// <summary>
		/// One edit dialog is reused for every edit and new search, and it is disposed with this
		/// form.
		/// </summary>
		private SearcherEditForm	EditForm = new SearcherEditForm();



		[Flags]
		private enum AnimateWindowFlags : int
		{
			/// <summary>
			/// Animates the window from left to right. 
			/// This flag can be used with roll or slide animation. 
			/// It is ignored when used with AW_CENTER or AW_BLEND.
			/// </summary>
			AW_HOR_POSITIVE = 0x00000001, 
			/// <summary>
			/// Animates the window from right to left. 
			/// This flag can be used with roll or slide animation. 
			/// It is ignored when used with AW_CENTER or AW_BLEND.
			/// </summary>
			AW_HOR_NEGATIVE = 0x00000002,
			/// <summary>
			/// Animates the window from top to bottom. 
			/// This flag can be used with roll or slide animation. 
			/// It is ignored when used with AW_CENTER or AW_BLEND.
			/// </summary>
			AW_VER_POSITIVE = 0x00000004,
			/// <summary>
			/// Animates the window from bottom to top. 
			/// This flag can be used with roll or slide animation. 
			/// It is ignored when used with AW_CENTER or AW_BLEND.
			/// </summary>
			AW_VER_NEGATIVE = 0x00000008,
			/// <summary>
			/// Makes the window appear to collapse inward if AW_HIDE is used or expand outward if the AW_HIDE is not used.  
			/// The various direction flags have no effect.
			/// </summary>
			AW_CENTER = 0x00000010,
			/// <summary>
			/// Hides the window. By default, the window is shown.
			/// </summary>
			AW_HIDE = 0x00010000,
			/// <summary>
			/// Activates the window.
			/// </summary>
			AW_ACTIVATE = 0x00020000,
			/// <summary>
			/// Uses slide animation. By default, roll animation is used.
			/// </summary>
			AW_SLIDE = 0x00040000,
			/// <summary>
			/// Uses a fade effect. This flag can be used only if hwnd is a top-level window.
			/// </summary>
			AW_BLEND = 0x00080000
		}

		[DllImport("user32.dll")]  
		private static extern bool AnimateWindow(IntPtr Handle,int Time,AnimateWindowFlags Flags);  


		public SearcherPrefsForm()
		{
			
			// listBoxSearches
			listBoxSearches.Location = new Point(16, 48);
			listBoxSearches.Size = new Size(208, 160);
			listBoxSearches.Name = "listBoxSearches";
			listBoxSearches.SelectedIndexChanged += new EventHandler(listBoxSearches_SelectedIndexChanged);

			// buttonMoveUp
			buttonMoveUp.Location = new Point(232, 104);
			buttonMoveUp.Size = new Size(72, 24);
			buttonMoveUp.Name = "buttonMoveUp";
			buttonMoveUp.Text = "Move Up";
			buttonMoveUp.FlatStyle = FlatStyle.System;
			buttonMoveUp.Click += new EventHandler(buttonMoveUp_Click);
			buttonMoveUp.Enabled = false;

			// buttonMoveDown
			buttonMoveDown.Location = new Point(232, 144);
			buttonMoveDown.Size = new Size(72, 24);
			buttonMoveDown.Name = "buttonMoveDown";
			buttonMoveDown.Text = "Move Down";
			buttonMoveDown.FlatStyle = FlatStyle.System;
			buttonMoveDown.Click += new EventHandler(buttonMoveDown_Click);
			buttonMoveDown.Enabled = false;

			// buttonEdit
			buttonEdit.Location = new Point(16, 224);
			buttonEdit.Size = new Size(64, 24);
			buttonEdit.Name = "buttonEdit";
			buttonEdit.Text = "Edit";
			buttonEdit.FlatStyle = FlatStyle.System;
			buttonEdit.Click += new EventHandler(buttonEdit_Click);
			buttonEdit.Enabled = false;

			// buttonDelete
			buttonDelete.Location = new Point(88, 224);
			buttonDelete.Size = new Size(64, 24);
			buttonDelete.Name = "buttonDelete";
			buttonDelete.Text = "Delete";
			buttonDelete.FlatStyle = FlatStyle.System;
			buttonDelete.Click += new EventHandler(buttonDelete_Click);
			buttonDelete.Enabled = false;

			// buttonNew
			buttonNew.Location = new Point(160, 224);
			buttonNew.Size = new Size(64, 24);
			buttonNew.Name = "buttonNew";
			buttonNew.Text = "New";
			buttonNew.FlatStyle = FlatStyle.System;
			buttonNew.Click += new EventHandler(buttonNew_Click);

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(312, 296);
			this.TopMost = true;
			this.Name = "SearcherPrefsForm";
			
			// add components
			this.Controls.Add(listBoxSearches);
			this.Controls.Add(buttonMoveUp);
			this.Controls.Add(buttonMoveDown);
			this.Controls.Add(buttonEdit);
			this.Controls.Add(buttonDelete);
			this.Controls.Add(buttonNew);
		}

		/// <summary>
		/// FormPrefs must be set before this runs. Entries are appended to SearchData, not
		/// replaced.
		/// </summary>
		public override void InitializeForm()
		{
			base.InitializeForm();

			this.Title = "Searcher Preferences";
			
			if (pcPrefs.SearchData != null)
			{
				for (int x=0;x<pcPrefs.SearchData.Length;x++)
				{
					SearchData.Add(pcPrefs.SearchData[x]);
				}
			}

			PopulateListBox(0);
		}

		internal SearcherPrefs FormPrefs
		{
			set
			{
				pcPrefs = value;
			}
		}


		/// <summary>
		/// A select of -1 clears the selection, and a value past the end leaves nothing selected.
		/// Setting the index fires SelectedIndexChanged, which sets the buttons.
		/// </summary>
		private void PopulateListBox(int select)
		{
			listBoxSearches.BeginUpdate();
			listBoxSearches.Items.Clear();
			
			for (int x=0;x<SearchData.Count;x++)
			{
				listBoxSearches.Items.Add((SearchData[x] as Search).name);	
			}
			
			if (listBoxSearches.Items.Count != 0 && listBoxSearches.Items.Count > select)
			{
				listBoxSearches.SelectedIndex = select;
			}
			
			listBoxSearches.EndUpdate();
		}


		private void listBoxSearches_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listBoxSearches.SelectedItem != null)
			{
				// The first item cannot move up and the last cannot move down. A single item is
				// both, so neither move is enabled.
				if (listBoxSearches.SelectedIndex == 0)
				{
					buttonMoveUp.Enabled = false;
					
					if (listBoxSearches.Items.Count > 1)
					{
						buttonMoveDown.Enabled = true;
					}
					else
					{
						buttonMoveDown.Enabled = false;
					}

					buttonEdit.Enabled = true;
					buttonDelete.Enabled = true;
				}
					
				else if (listBoxSearches.SelectedIndex == listBoxSearches.Items.Count -1)
				{
					buttonMoveDown.Enabled = false;
					
					if (listBoxSearches.Items.Count > 1)
					{
						buttonMoveUp.Enabled = true;
					}
					else
					{
						buttonMoveUp.Enabled = false;
					}

					buttonEdit.Enabled = true;
					buttonDelete.Enabled = true;				
				}

				else
				{
					buttonMoveUp.Enabled = true;
					buttonMoveDown.Enabled = true;
					buttonEdit.Enabled = true;
					buttonDelete.Enabled = true;						
				}
							
			}
			else
			{
				buttonMoveUp.Enabled = false;
				buttonMoveDown.Enabled = false;
				buttonEdit.Enabled = false;
				buttonDelete.Enabled = false;
			}

		}


		private void buttonMoveUp_Click(object sender, EventArgs e)
		{
			if (listBoxSearches.SelectedItem != null && listBoxSearches.Items.Count > 1)
			{
				if (listBoxSearches.SelectedIndex != 0)
				{
					// Reversing the two-item range swaps the selection with the item above: at
					// index 3 it swaps 2 and 3, then 2 is reselected. SelectedIndex still holds
					// the old value because the list box is rebuilt only afterwards.
					SearchData.Reverse(listBoxSearches.SelectedIndex -1, 2);

					PopulateListBox(listBoxSearches.SelectedIndex -1);     
				}
			}
		}


		private void buttonMoveDown_Click(object sender, EventArgs e)
		{
			if (listBoxSearches.SelectedItem != null && listBoxSearches.Items.Count > 1)
			{
				if (listBoxSearches.SelectedIndex != listBoxSearches.Items.Count -1)
				{
					// Swaps the selection with the item below, then reselects it at its new index.
					SearchData.Reverse(listBoxSearches.SelectedIndex, 2);

					PopulateListBox(listBoxSearches.SelectedIndex +1);     
				}
			}
		}


		private void buttonEdit_Click(object sender, EventArgs e)
		{
			if (listBoxSearches.SelectedItem != null)
			{
				// send data to form, show
				EditForm.FormSearch = SearchData[listBoxSearches.SelectedIndex] as Search;
				// On OK the dialog has already written into the shared Search, so only the
				// displayed name needs refreshing.
				EditForm.ShowDialog();			

				// if hit ok
				if (EditForm.DialogResult == DialogResult.OK)
				{					
					// update the listbox
					PopulateListBox(listBoxSearches.SelectedIndex);
				}	

			}

		}


		private void buttonDelete_Click(object sender, EventArgs e)
		{
			if (listBoxSearches.SelectedItem != null)
			{
				// Get rid of data
				SearchData.RemoveAt(listBoxSearches.SelectedIndex);
				
				// Fix selected index
				if (listBoxSearches.SelectedIndex == listBoxSearches.Items.Count -1)
				{					
					// Items still holds the old count here. Removing the last entry selects the
					// one before it; otherwise the next entry slides into the same index. Removing
					// the only entry passes -1, leaving nothing selected.
					PopulateListBox(listBoxSearches.SelectedIndex -1);
				}
				else
				{
					PopulateListBox(listBoxSearches.SelectedIndex);
				}

				if (listBoxSearches.Items.Count == 0)
				{
					buttonEdit.Enabled = false;
					buttonDelete.Enabled = false;
				}
			}
		}


		private void buttonNew_Click(object sender, EventArgs e)
		{
			// create new item
			Search newSearch = new Search();			

			// show edit form
			EditForm.FormSearch = newSearch;
			// The shared dialog's title is switched for this use and restored afterwards.
			EditForm.Text = "New Search";
			if (EditForm.ShowDialog() == DialogResult.OK)
			{
				// The search is added only on OK; a cancelled new search is dropped.
				SearchData.Add(newSearch);
				
				// Items.Count still holds the old count, which is the new entry's index: with 8
				// items the new one is at 8.
				PopulateListBox(listBoxSearches.Items.Count);			
			}
			EditForm.Text = "Edit Search";
		}


		protected override void OnClosed(EventArgs e)
		{			
			// Runs on every close, so reorders and deletions are always written to the prefs.
			pcPrefs.SearchData = (SearchData.ToArray(typeof(Search)) as Search[]);
			
			base.OnClosed (e);
		}

		protected override void Dispose(bool disposing)
		{
			EditForm.Dispose();
			
			base.Dispose (disposing);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// Fades the form in over 1000 ms.
			AnimateWindow(
				Handle,
				1000, 
				AnimateWindowFlags.AW_ACTIVATE | AnimateWindowFlags.AW_BLEND);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);
			// Fades the form out over 1000 ms before it closes.
			AnimateWindow(Handle, 1000, 
				AnimateWindowFlags.AW_HIDE | AnimateWindowFlags.AW_BLEND);
		}

	}
}
