using QuaviLor.Dashboard.Components;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using QuaviLor.Dashboard.Components.Attributes;
using QuaviLor.Dashboard.Components.Controls;
using QuaviLor.Classes;

namespace QuaviLor.Dashboard.QuickLaunch
{
	[ComponentTitle("Quicklaunch"),
		HasPrefs,
		ComponentIcon("quicklaunch.bmp")]
	public class QuickLaunchControl : ComponentControl
	{
		#region Win32 API
		[DllImport("quicklaunchicon.dll")]
		public static extern IntPtr GetIconHandle(String strPath);
		#endregion

		#region Variable Declarations

		//Bitmap for default quicklaunch folder icon
		private Bitmap bmpDefaultFolder = new Bitmap(Path.Combine(Application.StartupPath, "Images/defaultfolder.gif"));

		//Declare the prefs object
		QuickLaunchPrefs pcPrefs = new QuickLaunchPrefs();

		//Since Quicklaunch can come in two main forms there need to be two arrays of buttons - full size & icon size
		ComponentButton[] launchButton = new ComponentButton[50];
		ComponentButton[] launchButtonSmall = new ComponentButton[50];

		//Create an array of tooltip controls
		ToolTip[] launchTip = new ToolTip[50];
		ContextMenu[] launchMenu = new ContextMenu[50];

		//Required designer field
		private System.ComponentModel.Container components = null;

		#endregion

		public QuickLaunchControl()
		{
			//Required designer call
			InitializeComponent();		
		}

		protected override void Dispose( bool disposing ) 
		{
			if( disposing )
			{
				//Remove event handlers for the buttons
				if (launchButton != null) 
				{
					for (int i = 0; i < launchButton.Length; i++)
						launchButton[i].MouseDown -= new MouseEventHandler(LaunchButton_Click);
				}
				if (launchButtonSmall != null) 
				{
					for (int i = 0; i < launchButtonSmall.Length; i++)
						launchButtonSmall[i].MouseDown -= new MouseEventHandler(LaunchButton_Click);
				}
				if (launchTip != null)
				{
					for (int i = 0; i < launchTip.Length; i++)
						launchTip[i].Dispose();
				}
				if (launchMenu != null)
				{
					for (int i = 0; i < launchMenu.Length; i++)
						launchMenu[i].Dispose();
				}

				DragEnter -= new DragEventHandler(this.QuickLaunchControl_DragEnter);
				DragDrop -= new DragEventHandler(this.QuickLaunchControl_DragDrop);

				if(components != null)
					components.Dispose();
			}

			base.Dispose( disposing );
		}

		#region Initializers

		//Initialization
		public override void InitializeControl()
		{
			base.InitializeControl();

			//Check to see if Explorer shortcuts exist
			//If they do not, create a preference file with these shortcuts already stored
			PrefsClass mainPrefs = new PrefsClass();
			// The main prefs are loaded here but not read again in this method.
			PrefsSerializer.Deserialize(ref mainPrefs);
			string strQuickLaunchPrefsDir = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dashboard\\ComponentPrefs\\QuicklaunchPrefs.xml";
			string strQuickLaunchDir = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\Internet Explorer\\Quick Launch";
			// Both listings run before the prefs file check so the same arrays serve the first-run
			// file and the merge below. A missing Quick Launch folder throws
			// DirectoryNotFoundException, which nothing here catches.
			string[] sKeysLNK = Directory.GetFiles(strQuickLaunchDir, "*.lnk");
			string[] sKeysSCF = Directory.GetFiles(strQuickLaunchDir, "*.scf");
			// First run only: writes the file by hand so the deserializer below has something to
			// read. Names and paths go in unescaped, so an '&' in a file name gives XML that the
			// serializer's repair pass has to fix.
			if(!File.Exists(strQuickLaunchPrefsDir))
			{
				// The ComponentPrefs folder has to exist already; StreamWriter does not create
				// directories.
				StreamWriter swrite = new StreamWriter(strQuickLaunchPrefsDir);
				swrite.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
				swrite.WriteLine("<QuicklaunchPrefs>");
				swrite.WriteLine("\t<FullButtons>true</FullButtons>");
				try
				{
					foreach (string strKey in sKeysLNK)
					{
						swrite.WriteLine("\t<ShortCut>");
						swrite.WriteLine("\t\t<Name>" + Path.GetFileNameWithoutExtension(strKey) + "</Name>");
						swrite.WriteLine("\t\t<IconPath>" + strKey + "</IconPath>");
						swrite.WriteLine("\t\t<Command>" + strKey + "</Command>");
						swrite.WriteLine("\t</ShortCut>");
					}
				}
				catch(NullReferenceException){}//It's ok - there just happen to be no Explorer shortcuts
				try
				{
					foreach (string strKey in sKeysSCF)
					{
						swrite.WriteLine("\t<ShortCut>");
						swrite.WriteLine("\t\t<Name>" + Path.GetFileNameWithoutExtension(strKey) + "</Name>");
						swrite.WriteLine("\t\t<IconPath>" + strKey + "</IconPath>");
						swrite.WriteLine("\t\t<Command>" + strKey + "</Command>");
						swrite.WriteLine("\t</ShortCut>");
					}
				}
				catch(NullReferenceException){}//It's ok - there just happen to be no Explorer shortcuts
				swrite.WriteLine("</QuicklaunchPrefs>");
				swrite.Close();
			}
			//Import stored preferences
			QuickLaunchPrefsSerializer.Deserialize(ref pcPrefs);
			if(pcPrefs.Exceptions == null)
				pcPrefs.InitializeExceptions();
			//Add explorer shortcuts - checking first to see if it exists already
			try
			{
				// Matching is by display name, so a shortcut the user renamed is no longer found
				// and its Quick Launch file is added back on the next start.
				foreach (string strKey in sKeysLNK) 
				{
					if(!pcPrefs.FindShortcut(Path.GetFileNameWithoutExtension(strKey)))//If it doesn't exist already
					{
						// Exceptions is a name list the user has excluded.
						if(!pcPrefs.Exceptions.FindException(Path.GetFileNameWithoutExtension(strKey)))//We can't have an exception for it, either
						{
							ShortCutClass sWrite = new ShortCutClass();
							sWrite.Name = Path.GetFileNameWithoutExtension(strKey);
							sWrite.Icon = strKey;
							sWrite.AddCommand(strKey);
							pcPrefs.AddShortcut(sWrite);
						}
					}
				}
			}
			catch(NullReferenceException){}//It's ok - there just happen to be no Explorer shortcuts
			try
			{
				foreach (string strKey in sKeysSCF)
				{
					if(!pcPrefs.FindShortcut(Path.GetFileNameWithoutExtension(strKey)))//If it doesn't exist already
					{
						if(!pcPrefs.Exceptions.FindException(Path.GetFileNameWithoutExtension(strKey)))//We can't have an exception for it, either
						{
							ShortCutClass sWrite = new ShortCutClass();
							sWrite.Name = Path.GetFileNameWithoutExtension(strKey);
							sWrite.Icon = strKey;
							sWrite.AddCommand(strKey);
							pcPrefs.AddShortcut(sWrite);
						}
					}
				}
			}
			catch(NullReferenceException){}//It's ok - there just happen to be no Explorer shortcuts
			// Saved even when nothing was added, so the file always holds the merged list.
			QuickLaunchPrefsSerializer.Serialize(ref pcPrefs);

			//Now add new buttons
			for(int i = 0; i < 50; i++) 
			{
				//Assign button parameters
				launchButton[i] = new ComponentButton();
				launchButton[i].Left = 3;
				launchButton[i].Width = 150;
				launchButton[i].Height = 19;
				// One 19-pixel row per button, starting under the 19-pixel title bar: button 2
				// sits at Top 57.
				launchButton[i].Top = 19 + (i * 19);
				launchButton[i].Parent = this;
				// The Tag is the shortcut index that LaunchButton_Click reads back.
				launchButton[i].Tag = i;
				launchButton[i].Cursor = Cursors.Hand;
				launchButton[i].ForeColor = ComponentTextColor;
				launchButton[i].ExtraBackColor = System.Drawing.Color.White;
				launchButton[i].HighlightTextColor = ComponentTextHighlight;
				launchButton[i].MouseDown += new MouseEventHandler(LaunchButton_Click);
				launchButton[i].Hide();

				launchButtonSmall[i] = new ComponentButton();
				launchButtonSmall[i].Parent = this;
				launchButtonSmall[i].Width = 18;
				launchButtonSmall[i].Height = 18;
				launchButtonSmall[i].Tag = i;
				launchButtonSmall[i].MouseDown += new MouseEventHandler(LaunchButton_Click);
				launchButtonSmall[i].Cursor = Cursors.Hand;
				launchButtonSmall[i].ForeColor = ComponentTextColor;
				launchButtonSmall[i].Hide();

				//Set up the context menu
				launchMenu[i] = new ContextMenu();
				// Each item is inserted at position 0, so the menu reads Edit, Change Icon,
				// Delete, the reverse of the order added. The int passed is the shortcut index
				// that the handlers read from STMenuItem.Tag.
				launchMenu[i].MenuItems.Add(0, new STMenuItem("Delete this Shortcut", new EventHandler(this.Shortcut_Delete), i));
				launchMenu[i].MenuItems.Add(0, new STMenuItem("Change this Shortcut's Icon", new EventHandler(this.Shortcut_IconChange), i));
				launchMenu[i].MenuItems.Add(0, new STMenuItem("Edit this Shortcut", new EventHandler(this.Shortcut_Edit), i));

				//Set up the tooltip
				launchTip[i] = new ToolTip();
				launchTip[i].ShowAlways = true;
			}

			//Load the main labels
			InitializeLabelsMain();
		}

		#endregion

		#region Preferences Control

		public override void ShowPreferences()
		{
			//Halt automatic hiding
			base.HaltAutoHide();

			//Create the Prefs class
			MainPrefsForm prefsForm = new MainPrefsForm();

			//Set the fom's location
			prefsForm.Location = this.CalculateFormLocation(prefsForm.Width, prefsForm.Height);

			//Assign the prefs
			prefsForm.FormPrefs = pcPrefs;

			//Open the window
			prefsForm.Title = "Quicklaunch Preferences";
			prefsForm.InitializeForm();
			prefsForm.ShowDialog(this);

			//Assign the prefs
			pcPrefs = prefsForm.FormPrefs;

			//Save prefs
			QuickLaunchPrefsSerializer.Serialize(ref pcPrefs);

			//Load new labels
			InitializeLabelsMain();

			//Resume automatic hiding
			base.ResumeAutoHide();
		}
		#endregion

		#region Preferences Response

		public override void CheckThemeElements()
		{
			//Called to check if the theme has changed
			base.CheckThemeElements();

			// Walks the whole pool, including hidden buttons, so a button shown later already has
			// the theme colours.
			for(int i = 0; i < 50; i++)
			{
				launchButton[i].ForeColor = ComponentTextColor;
				launchButton[i].ExtraBackColor = this.v2colTitleColor;
				launchButtonSmall[i].ExtraBackColor = this.v2colTitleColor;
			}
		}

		#endregion

		#region Component Menu Actions
		public override void CreateComponentMenu()
		{
			base.CreateComponentMenu();
		}
		#endregion

		#region Private Functions
		private void InitializeComponent()
		{
			this.AllowDrop = true;
			//
			// QuickLaunchControl
			// 
			this.Name = "QuickLaunchControl";
			this.Size = new System.Drawing.Size(156, 150);
			this.DragEnter += new DragEventHandler(this.QuickLaunchControl_DragEnter);
			this.DragDrop += new DragEventHandler(this.QuickLaunchControl_DragDrop);
		}

		private void InitializeLabelsMain()
		{
			// The file is reread on every refresh, so it is the single source of truth. Any change
			// made to pcPrefs must be serialized before this is called.
			QuickLaunchPrefsSerializer.Deserialize(ref pcPrefs);

			// Only one layout is visible at a time, and the context menus move to whichever button
			// set is showing.
			if(pcPrefs.FullButtons)
			{
				//Hide the small buttons
				for(int i = 0; i < 50; i++)
				{
					launchButtonSmall[i].Hide();
				}

				//Show the labels
				InitializeLabels();

				//Assign menus to buttons
				for(int i = 0; i < 50; i++)
					launchButton[i].ContextMenu = launchMenu[i];
			}
			else
			{
				//Hide the labels
				for(int i = 0; i < 50; i++)
				{
					launchButton[i].Hide();
				}

				//Show the icons
				InitializeSmallButtons();

				//Assign menus to buttons
				for(int i = 0; i < 50; i++)
					launchButtonSmall[i].ContextMenu = launchMenu[i];
			}

			//Redraw the control
			this.Invalidate();
		}

		private void InitializeSmallButtons()
		{
			Icon icon;
			int nNumButtons = 0;
			try
			{
				// Taken before the loop, so if Shortcut is null the count stays 0 and every button
				// is hidden below. Only the first 50 shortcuts get a button, the size of the pool.
				nNumButtons = Math.Min(pcPrefs.Shortcut.Length, 50);
				for (int i = 0; i < nNumButtons; i++)
				{
					//If a folder shortcut test for a folder icon
					if(pcPrefs.Shortcut[i].Icon == "DefaultFolderIcon")
					{
                        launchButtonSmall[i].Images = new Bitmap[3] { bmpDefaultFolder, bmpDefaultFolder, bmpDefaultFolder };
						launchButtonSmall[i].ExtraBackColor = this.v2colTitleColor;
					}
					else//Otherwise Explorer can extract it
					{
						icon = Shell32.ExtractIcon(pcPrefs.Shortcut[i].Icon);
                        launchButtonSmall[i].Icons = new Icon[3] { icon, icon, icon };
						launchButtonSmall[i].ExtraBackColor = this.v2colTitleColor;
					}
					//Set up the tooltip
					launchTip[i].SetToolTip(launchButtonSmall[i], pcPrefs.Shortcut[i].Name);
                    launchButtonSmall[i].Show();
				}
			}
			catch(NullReferenceException){}
			//Remove any unused buttons
			for(int i = nNumButtons; i < 50; i++)
				launchButtonSmall[i].Hide();

			//Now position the buttons
			int nRowsCols = 0;
			// Ceiling division into rows of five: 12 icons give 3 rows, 10 give 2.
			if(nNumButtons % 5 == 0)
				nRowsCols = nNumButtons / 5;
			else
				nRowsCols = (nNumButtons / 5) + 1;
			int nButtonCounter = 0;
			for(int i = 0; i < nRowsCols; i++)
			{
				if(nButtonCounter >= nNumButtons)
					break;
				for(int j = 0; j < 5; j++)
				{
					if(nButtonCounter >= nNumButtons)
						break;
                    // A 28-pixel column pitch and a 22-pixel row pitch from an 8,19 origin: icon 7
                    // (row 1, column 2) sits at 64,41.
                    launchButtonSmall[nButtonCounter].Left = 8 + (j * 28);
                    launchButtonSmall[nButtonCounter].Top = 19 + (i * 22);
					nButtonCounter++;
				}
			}
			// A height of 19 means the control is collapsed to its title bar by auto-hide. Then
			// only LastHeight is updated, so the control is not expanded while hidden.
			if(Height != 19)
			{
				//Assign new height based on number of buttons
				Height = 19 + (22 * nRowsCols);
				//Enact de component resize
				ComponentResize();
			}
			else
				//Use last height for AutoHide
				LastHeight = 19 + (22 * nRowsCols);
		}

		//Initalize and size the labels
		private void InitializeLabels()
		{
			Icon icon;
			int nNumButtons = 0;
			try
			{
				// Only the first 50 shortcuts get a button, the size of the pool.
				nNumButtons = Math.Min(pcPrefs.Shortcut.Length, 50);
				for (int i = 0; i < nNumButtons; i++)
				{
					//If a folder shortcut test for a folder icon
					if(pcPrefs.Shortcut[i].Icon == "DefaultFolderIcon")
					{
                        launchButton[i].Images = new Bitmap[3] { bmpDefaultFolder, bmpDefaultFolder, bmpDefaultFolder };
					}
					else//Otherwise Explorer can extract it
					{
						icon = Shell32.ExtractIcon(pcPrefs.Shortcut[i].Icon);
                        launchButton[i].Icons = new Icon[3] { icon, icon, icon };
					}
					//Asssign caption
					launchButton[i].Text = pcPrefs.Shortcut[i].Name;
					launchButton[i].Width = 150;
                    launchButton[i].Show();
					//Set up the tooltip
					launchTip[i].SetToolTip(launchButton[i], launchButton[i].Text);
				}
			}
			catch(NullReferenceException){}
			//Remove any unused buttons
			for(int i = nNumButtons; i < 50; i++)
				launchButton[i].Hide();

			if(Height != 19)
			{
				//Assign new height based on number of buttons
				Height = 21 + (nNumButtons * 19);
				//Enact de component resize
				ComponentResize();
			}
			else
				//Use last height for AutoHide
				LastHeight = 21 + (nNumButtons * 19);
		}

		// Execute program when a mouse click occurs
		private void LaunchButton_Click(object sender, MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				int TagValue = -1;
				// Both branches do the same thing. Both button sets carry the same Tag index.
				if (pcPrefs.FullButtons)
					TagValue = Convert.ToInt32((((ComponentButton)sender).Tag));
				else
					TagValue = Convert.ToInt32((((ComponentButton)sender).Tag));

				try
				{
					// A batch shortcut starts each of its commands in turn. A failed command shows
					// its message, and the loop goes on to the next one.
					for (int i = 0; i < pcPrefs.Shortcut[TagValue].Command.Length; i++)
					{
						try
						{
							System.Diagnostics.Process.Start(pcPrefs.Shortcut[TagValue].Command[i]);
							launchTip[TagValue].SetToolTip((Control)sender, this.pcPrefs.Shortcut[TagValue].Name);
						}
						catch(System.ComponentModel.Win32Exception)
						{
							MessageBox.Show("The specified file, " + pcPrefs.Shortcut[TagValue].Command[i] + " could not be found.", "Codename: Dashboard", MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					}
				}
				catch(NullReferenceException){}
			}
		}

		//When a Shortcut is Dragged Over it.....
		private void ShortcutDragEnter(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.All;
		}
		
		//When a Shortcut is Dropped on it...
		private void ShortcutDragDrop(object sender, DragEventArgs e)
		{
			QuickLaunchControl_DragDrop(sender, e);
		}

		//MAIN:  When a Shortcut is Dragged Over it.....
		private void QuickLaunchControl_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.All;
		}
		
		//MAIN: When a Shortcut is Dropped on it...
		private void QuickLaunchControl_DragDrop(object sender, DragEventArgs e)
		{
			// Only a dropped file list is taken; other drag data is ignored.
			if(e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				//Automatically create new shortcuts!
				string[] strFiles = new string[0];
				strFiles = (string[]) e.Data.GetData(DataFormats.FileDrop);

				try
				{
					//If more than one file is dropped on the component
					//Ask the user if they want to create a batch shortcut or auto-create multiple shortcuts
					if(strFiles.Length > 1)
					{
						DialogResult create = MessageBox.Show("Would you like to create a batch shortcut?", "Codename: Dashboard", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
						if(create == DialogResult.Yes)//Create a batch shortcut
						{
							//Show Form for asking name
							NewNameForm newName = new NewNameForm();
							newName.BringToFront();
							// The name is taken as the form returns it, whether or not the user
							// confirmed.
							newName.ShowDialog(this);

							//Open a file dialog for choosing the icon
							OpenFileDialog ofdImage = new OpenFileDialog();
							ofdImage.Title = "Choose an icon for the batch...";
							ofdImage.Multiselect = false;
							ofdImage.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
							ofdImage.Filter = "Icon Files|*.ico|All Files|*.*";

							//Do it
							if(ofdImage.ShowDialog() == DialogResult.OK)
							{
								//User has chosen a custom icon
								ShortCutClass sWrite = new ShortCutClass();
								sWrite.Name = newName.ShortcutName;
								foreach(string strFile in strFiles)
									sWrite.AddCommand(strFile);
								sWrite.Icon = ofdImage.FileName;
								pcPrefs.AddShortcut(sWrite);
								QuickLaunchPrefsSerializer.Serialize(ref pcPrefs);
							}						
						}
						else//Auto-create shortcuts
						{
							foreach(string strFile in strFiles)
							{
								//Create the info
								ShortCutClass sWrite = new ShortCutClass();
								// In auto-create mode, each shortcut is named by its full path.
								sWrite.Name = strFile;
								sWrite.AddCommand(strFile);
								if(Directory.Exists(strFile))
									sWrite.Icon = "DefaultFolderIcon";
								else
									sWrite.Icon = strFile;
								pcPrefs.AddShortcut(sWrite);
							}
							QuickLaunchPrefsSerializer.Serialize(ref pcPrefs);
						}
					}
					else//Just add the one - we know that there is only 1 file in the array
					{
						//Show a new name dialog
						NewNameForm newName = new NewNameForm();
						newName.BringToFront();
						newName.ShowDialog(this);

						//Add the new shortcut
						ShortCutClass sWrite = new ShortCutClass();
						sWrite.Name = newName.ShortcutName;
						sWrite.AddCommand(strFiles[0]);
						if(Directory.Exists(strFiles[0]))
							sWrite.Icon = "DefaultFolderIcon";
						else
							sWrite.Icon = strFiles[0];
						pcPrefs.AddShortcut(sWrite);
						QuickLaunchPrefsSerializer.Serialize(ref pcPrefs);
					}
				}
				catch(NullReferenceException){}
				// Refreshes even after a cancelled batch, which reloads the unchanged file.
				InitializeLabelsMain();
			}
		}

		//Delete the shortcut
		private void Shortcut_Delete(object sender, EventArgs e)
		{
			//Obtain index of menu
			int nButtonIndex = Convert.ToInt32(((STMenuItem)sender).Tag);

			//Remove it from array
			pcPrefs.RemoveShortcut(nButtonIndex);

			//Serialize Prefs
			QuickLaunchPrefsSerializer.Serialize(ref pcPrefs);

			//Refresh the control
			InitializeLabelsMain();
		}

		//Edit the shortcut
		private void Shortcut_Edit(object sender, EventArgs e)
		{
			//Obtain index of menu
			int nButtonIndex = Convert.ToInt32(((STMenuItem)sender).Tag);

			//Open dialog and show current Shortcut name, path, and icon
			if(pcPrefs.Shortcut[nButtonIndex].Command == null)
			{
				// A shortcut with no command opens with an empty path, and ShowEditForm then adds
				// one.
				ShowEditForm(nButtonIndex, pcPrefs.Shortcut[nButtonIndex].Name, "");
			}
			else if(pcPrefs.Shortcut[nButtonIndex].Command.Length <= 1)
			{
				// Only single-command shortcuts reach here; batch entries are refused below.
				ShowEditForm(nButtonIndex, pcPrefs.Shortcut[nButtonIndex].Name, pcPrefs.Shortcut[nButtonIndex].Command[0]);
			}
			else
			{
				MessageBox.Show("You cannot edit batch shortcuts.", "Codename: Dashboard", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		//Edit shortcut
		private void ShowEditForm(int nTag, string ShortcutName, string ShortcutPath)
		{
			EditShortcutForm form = new EditShortcutForm();
			form.ShortcutName = ShortcutName;
			form.ShortcutPath = ShortcutPath;
			form.BringToFront();
			// Values are applied whatever the form returns, so closing the form still saves.
			form.ShowDialog(this);

			//Assign new values
			pcPrefs.Shortcut[nTag].Name = form.ShortcutName;
			if(pcPrefs.Shortcut[nTag].Command == null)
				pcPrefs.Shortcut[nTag].AddCommand(form.ShortcutPath);
			else
				pcPrefs.Shortcut[nTag].Command[0] = form.ShortcutPath;
			// Repointing resets the icon to the new target, replacing any custom icon.
			if(Directory.Exists(form.ShortcutPath))
				pcPrefs.Shortcut[nTag].Icon = "DefaultFolderIcon";
			else
				pcPrefs.Shortcut[nTag].Icon = form.ShortcutPath;

			//Serialize new perfs
			QuickLaunchPrefsSerializer.Serialize(ref pcPrefs);

			//Refresh
			InitializeLabelsMain();
		}

		//Change the icon for a certain shortcut
		private void Shortcut_IconChange(object sender, EventArgs e)
		{
			//Obtain index of menu
			int nButtonIndex = Convert.ToInt32(((STMenuItem)sender).Tag);

			//Create new form object with params
			ChangeIconForm form = new ChangeIconForm();
			form.ShortcutIcon = pcPrefs.Shortcut[nButtonIndex].Icon;
			// Assumes at least one command; a shortcut without one throws here.
			form.ShortcutPath = pcPrefs.Shortcut[nButtonIndex].Command[0];
			form.ShortcutName = pcPrefs.Shortcut[nButtonIndex].Name;
			form.ShowDialog();
			
			// Only an OK result changes the icon; the form's own Result is read, not the return of
			// ShowDialog.
			if(form.Result == DialogResult.OK)
			{
				pcPrefs.Shortcut[nButtonIndex].Icon = form.ShortcutIcon;
				//Serialize prefs
				QuickLaunchPrefsSerializer.Serialize(ref pcPrefs);
				//Refresh the custom form
				InitializeLabelsMain();
			}
		}
		#endregion
	}

	public class MELLANOButton : System.Windows.Forms.Button
	{
		//Background for third level buttons
		private Bitmap bmpBackground = null;
		public Bitmap Background{set{bmpBackground = value;}}
	
		public MELLANOButton()
			{
			}

		protected override void OnPaint(PaintEventArgs e)
		{
			//Call base functions
			base.OnPaint (e);

			//Draw the outer border of the button to replace the relief
			e.Graphics.DrawImage(bmpBackground, -2,0, this.Width + 4, 1);
			e.Graphics.DrawImage(bmpBackground, -2,this.Height - 1, this.Width + 4, 1);
			e.Graphics.DrawImage(bmpBackground, 0, 0, 1, this.Height);
			e.Graphics.DrawImage(bmpBackground, this.Width - 1, 0, 1, this.Height);
		}
	}

	//Custom derived context menu item with an int property named Tag
	public class STMenuItem : MenuItem
	{
		/// <summary>
		/// The handler is kept so that Dispose can unsubscribe the same delegate.
		/// </summary>
		EventHandler myHandler;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Click -= new EventHandler(myHandler);

			//Call base function
			base.Dispose (disposing);
		}

		int nTag = -1;
		/// <summary>
		/// Hides Component.Tag with an int. Callers that cast to STMenuItem get this value, and -1
		/// means unset.
		/// </summary>
		public int Tag{get{return nTag;} set{nTag = value;}}
		
		public STMenuItem(string Text, EventHandler handler, int ItemTag)
		{
			nTag = ItemTag;
			myHandler = handler;
			Click += new EventHandler(handler);
			this.Text = Text;
		}
	}
}
