using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Components.Attributes;
using System.Xml.Serialization;
using System.IO;
using System.Diagnostics;

namespace QuaviLor.Dashboard.Notepad
{
	/// <summary>
	/// Summary description for NotepadControl.
	/// </summary>
	[HasPrefs()]
	[ComponentIcon("notepad.bmp")]
	[ComponentTitle("Notepad")]
	[InitialHeight(150)]
	public class NotepadControl : QuaviLor.Dashboard.Components.ComponentControl
	{
		private System.Windows.Forms.PictureBox[] imgTabs;
		private System.Windows.Forms.TextBox textBox1;
		private int nCurrentNote = 0;
		/// <summary>
		/// Both bitmaps are loaded when the control is constructed, so a missing Images folder
		/// fails construction. tab.gif marks the selected tab and tab_uns.gif the others.
		/// </summary>
		private Bitmap bmpTabSelected = new Bitmap(Application.StartupPath + "/Images/tab.gif");
		private Bitmap bmpTabUnselected = new Bitmap(Application.StartupPath + "/Images/tab_uns.gif");

		private NotepadPrefs pcPrefs = new NotepadPrefs();

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public NotepadControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates the six empty note files only when the folder is missing; if the folder exists
		/// but a numbered file is gone, opening that tab fails in the StreamReader.
		/// </summary>
		public override void InitializeControl()
		{
			base.InitializeControl ();

			string strPrefsDir = Environment.GetFolderPath(
				Environment.SpecialFolder.ApplicationData) + 
				"\\Dashboard\\ComponentPrefs\\Notepad";

			string strPrefsFile = Environment.GetFolderPath(
				Environment.SpecialFolder.ApplicationData) + 
				"\\Dashboard\\ComponentPrefs\\Notepad.xml";

			//check if directory doesn't exists and create the files
			if(!Directory.Exists(strPrefsDir))
			{
				Directory.CreateDirectory(strPrefsDir);
				for (int n = 0; n < 6; n++)
				{
					StreamWriter swNote= new StreamWriter(strPrefsDir + "\\" + n.ToString());
					swNote.Close();
				}
			}

			// A first run writes the default prefs, so the Deserialize in InitializeTabs always
			// has a file to read.
			if(!File.Exists(strPrefsFile))
			{
				//save to default
				NoteSerializer.Serialize(ref pcPrefs);
			}

			else
			{
				NoteSerializer.Deserialize(ref pcPrefs);
			}

			// Matches the InitialHeight attribute of 150.
			base.LastHeight = 150;

			InitializeTabs();
		}

		/// <summary>
		/// Writes the visible text back to its file before the prefs are saved; the 0 passed as the
		/// next tab only reselects tab 0 after the save.
		/// </summary>
		public override void ClosingComponent()
		{
			base.ClosingComponent ();
			//save current note
			if (nCurrentNote != -1)
				this.TabImageClick(0, nCurrentNote);

			//serialize user preferences
			NoteSerializer.Serialize(ref pcPrefs);
		}

		public override void CreateComponentMenu()
		{
			//call base class function first.
			base.CreateComponentMenu ();
			
			//here we are adding the "Save Current Tab" menu item
			//to the right click context menu
			this.thisComponentMenu.MenuItems.Add(0, new System.Windows.Forms.MenuItem("-"));
			this.thisComponentMenu.MenuItems.Add(0, new MenuItem("Save Current Tab", new System.EventHandler(this.SaveTextClick)));
			//here we are adding the "Open in Editor" menu item
			//to the right click context menu
			this.thisComponentMenu.MenuItems.Add(0, new System.Windows.Forms.MenuItem("Open in Editor", new System.EventHandler(this.OpenNoteInEditor)));
		}

		public override void ShowPreferences()
		{
			//stop the updating etc
			this.HaltAutoHide();

			//do component specific setup
			MainPrefsForm fPrefs = new MainPrefsForm();
			// Sharing the same prefs instance means the form's Closing handler updates this
			// control's prefs directly; the assignment after ShowDialog only restores the same
			// reference.
			fPrefs.Location = this.CalculateFormLocation(fPrefs.Width, fPrefs.Height);
			fPrefs.FormPrefs = pcPrefs;
			fPrefs.Title = "Notepad Preferences";
			fPrefs.InitializeForm();
			fPrefs.ShowDialog(this);

			pcPrefs = fPrefs.FormPrefs;

			//start the updating and functions again
			this.ResumeAutoHide();
		}

		private void InitializeComponent()
		{
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.BackColor = System.Drawing.Color.White;
			this.textBox1.Location = new System.Drawing.Point(5, 19);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(131, 120);
			this.textBox1.TabIndex = 0;
			this.textBox1.Text = "";
			// 
			// NotepadControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.textBox1});
			this.Name = "NotepadControl";
			this.Size = new System.Drawing.Size(156, 150);
			this.ResumeLayout(false);

		}

		private void InitializeTabs()
		{
			//read preferences from xml first
			NoteSerializer.Deserialize(ref pcPrefs);

			//create the six tab images, each tab's note is stored
			//in a file named after the tab's index
			imgTabs = new PictureBox[6];

			for (int n = 0; n < 6; n++)
			{
				imgTabs[n] = new PictureBox();
				// Tabs stack down the right edge of the text box 20 pixels apart, starting at 19
				// to line up with its top: tab 3 sits at 19 + 60 = 79.
				imgTabs[n].Top = 19 + (n*20);
				imgTabs[n].Left = this.textBox1.Right;
				imgTabs[n].Height= this.bmpTabSelected.Height;
				imgTabs[n].Width = this.bmpTabSelected.Width;

				imgTabs[n].Image = this.bmpTabUnselected;
				// The index in Tag is the note's file name, 0 to 5.
				imgTabs[n].Tag = n;
				imgTabs[n].BackColor = Color.Transparent;
				imgTabs[n].Click += new EventHandler(TabImageClick);
				imgTabs[n].MouseDown +=new MouseEventHandler(TabImageMouseDown);
				imgTabs[n].Parent = this;
				imgTabs[n].Show();
			}

			// Passing -1 as the current tab skips the save step, which on startup would otherwise
			// overwrite note 0 with the empty text box.
			TabImageClick(0, -1);
		}

		private void TabImageClick(Object sender, System.EventArgs e)
		{
			int nNextTab = Convert.ToInt32(((PictureBox)sender).Tag);
			this.TabImageClick(nNextTab, nCurrentNote);
		}
		/// <summary>
		/// Saves nCurrentTab's text to its file unless it is -1, then highlights nNextTab and loads
		/// its file into the text box; both must be 0 to 5.
		/// </summary>
		private void TabImageClick(int nNextTab, int nCurrentTab)
		{
			if (nCurrentTab != -1)
			{
				//save and close current tab
				StreamWriter swNote = new StreamWriter(Environment.GetFolderPath(
					Environment.SpecialFolder.ApplicationData) + "\\Dashboard\\ComponentPrefs\\Notepad\\" + 
					nCurrentTab.ToString());
				
				//this is a bit of a hack. because lines[] returns an extra "" blank line
				//i wrote this to prevent and extra blank line from being written
				for(int n = 0; n < this.textBox1.Lines.Length; n++)
				{
					// Drops only the last line, and only when it is blank or made of spaces and
					// tabs, so a trailing newline does not add a blank line on each save.
					if(this.textBox1.Lines[n].Replace(" ", "").Replace("	", "") == "" 
						&& n == this.textBox1.Lines.Length - 1)
						continue;
					else
						swNote.WriteLine(this.textBox1.Lines[n]);
				}
				swNote.Close();
			}
			
			//open new tab
			for(int n = 0; n < imgTabs.Length; n++)
				//deselect current tab
				imgTabs[n].Image = this.bmpTabUnselected;
			//select new tab
			imgTabs[nNextTab].Image = this.bmpTabSelected;

			StreamReader srNote = new StreamReader(Environment.GetFolderPath(
				Environment.SpecialFolder.ApplicationData) + "\\Dashboard\\ComponentPrefs\\Notepad\\" + 
				nNextTab.ToString());

			//this is a bit of a hack, this is because .net skips the first empty
			//line when it returns a string from textbox1.text
			string strLine = srNote.ReadLine();
			// Seeding with the first line before the loop keeps a leading empty line; an empty
			// file leaves the text box empty.
			textBox1.Text = strLine;

			// The loop appends a newline plus the line just read after every read, so reading
			// "a","b" gives "a\r\nb\r\n": one trailing newline, which the save step later drops.
			for(;strLine != null; textBox1.Text += Environment.NewLine, textBox1.Text += strLine)
				strLine = srNote.ReadLine();
			srNote.Close();
			// Updated last so a failed read keeps the old tab index.
			this.nCurrentNote = nNextTab;
		}

		private void TabImageMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
				this.thisComponentMenu.Show((Control)sender, new Point(e.X, e.Y));
		}
		
		private void OpenNoteInEditor(object sender, System.EventArgs e)
		{
			// One temp file per tab, overwritten each time; edits made in the external editor are
			// not read back into the note.
			StreamWriter swOutput = new StreamWriter(Path.GetTempPath() + "notepad" + nCurrentNote.ToString() + ".tmp");
			swOutput.WriteLine(this.textBox1.Text);
			swOutput.Close();

			// The path is quoted because the temp folder can contain spaces.
			Process.Start(pcPrefs.strFullEditor, "\"" + Path.GetTempPath() + "notepad" + nCurrentNote.ToString() + ".tmp" + "\"");
		}
		
		private void SaveTextClick(object sender, System.EventArgs e)
		{
			SaveFileDialog oSave = new SaveFileDialog();
			oSave.Title = "Save File...";
			oSave.DefaultExt = ".txt";
			oSave.Filter = "Text Files|*.txt";
			oSave.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if (oSave.ShowDialog(this) == DialogResult.OK)
			{
				StreamWriter swSave = new StreamWriter(oSave.FileName);
				swSave.Write(this.textBox1.Text);
				swSave.Close();
			}
		}
	}

	/*****classes used for serialization/deserialization*/
	[XmlRoot("NotepadPrefs")]
	public class NotepadPrefs
	{
		[XmlElement("FullEditor")]
		public string strFullEditor = "notepad.exe";
	}
	/// <summary>
	/// Both methods use the fixed Notepad.xml under the user's application data; Deserialize
	/// replaces the caller's object with a new instance.
	/// </summary>
	public class NoteSerializer
	{
		public static void Serialize(ref NotepadPrefs pcPrefs)
		{
			string strXMLPath = Environment.GetFolderPath(
				Environment.SpecialFolder.ApplicationData);

			strXMLPath += "\\Dashboard\\ComponentPrefs\\Notepad.xml";

			XmlSerializer xCore = new XmlSerializer(typeof(NotepadPrefs));
			StreamWriter streamWriter = new StreamWriter(strXMLPath);
			xCore.Serialize(streamWriter, pcPrefs);
			streamWriter.Close();
		}
		
		public static void Deserialize(ref NotepadPrefs pcPrefs)
		{
			string strXMLPath = Environment.GetFolderPath(
				Environment.SpecialFolder.ApplicationData);

			strXMLPath += "\\Dashboard\\ComponentPrefs\\Notepad.xml";

			XmlSerializer xCore = new XmlSerializer(typeof(NotepadPrefs));
			StreamReader streamReader = new StreamReader(strXMLPath);
			pcPrefs = (NotepadPrefs)xCore.Deserialize(streamReader);
			streamReader.Close();
		}
	}
}
