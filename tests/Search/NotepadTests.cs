/*
 * Tests NotepadControl through its tabs, context menu items and preferences dialog, with its prefs
 * under Bar.PrefsDir. A stub editor logs its command line to the file named in EDITOR_LOG, and
 * Bar.Wait returns those lines. Clean runs before and after each test so no saved tabs carry over.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuaviLor.Dashboard.Notepad;
using Xunit;

namespace Dashboard.Tests.Search
{
	public class NotepadTests : IDisposable
	{
		readonly string strLog = Path.GetTempFileName();
		readonly string strSaved = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");

		public NotepadTests()
		{
			Bar.Ready();
			// Cleaning first as well as in Dispose keeps leftovers from an earlier run out of the
			// restart test.
			Clean();
			Environment.SetEnvironmentVariable("EDITOR_LOG", strLog);
		}

		public void Dispose()
		{
			Clean();
			File.Delete(strSaved);
		}

		void Clean()
		{
			File.Delete(strLog);
			File.Delete(Path.Combine(Bar.PrefsDir, "Notepad.xml"));
			if (Directory.Exists(Path.Combine(Bar.PrefsDir, "Notepad")))
				Directory.Delete(Path.Combine(Bar.PrefsDir, "Notepad"), true);
		}

		static PictureBox Tab(NotepadControl nc, int n)
		{
			// Each tab is a PictureBox whose Tag is its number; Single fails if none or several
			// match.
			return nc.Controls.OfType<PictureBox>().Single(p => (int)p.Tag == n);
		}

		[Fact]
		public void SixTabsAreKeptAcrossARestartAndATabOpensInTheEditorSetInPreferences()
		{
			NotepadControl nc = Bar.Start(new NotepadControl());
			// Clicking a tab makes it current, so textBox1 then edits that tab's text.
			for (int n = 0; n < 6; n++)
			{
				Bar.Raise(Tab(nc, n), "Click", EventArgs.Empty);
				nc.Controls["textBox1"].Text = "note " + n + Environment.NewLine + "line 2";
			}
			// ClosingComponent stores the tabs for the next control to load.
			nc.ClosingComponent();

			nc = Bar.Start(new NotepadControl());
			for (int n = 5; n >= 0; n--)
			{
				Bar.Raise(Tab(nc, n), "Click", EventArgs.Empty);
				// Each text comes back with a newline appended at its end.
				Assert.Equal("note " + n + Environment.NewLine + "line 2" + Environment.NewLine, nc.Controls["textBox1"].Text);
			}

			string strEditor = Path.Combine(Bar.Stubs, "editor/editor");
			Bar.Steps(f => { f.Controls["textBox1"].Text = strEditor; f.Close(); });
			nc.ShowPreferences();
			Bar.Raise(Tab(nc, 3), "Click", EventArgs.Empty);
			Bar.Item(nc, "Open in Editor").PerformClick();
			string strTmp = Path.GetTempPath() + "notepad3.tmp";
			// The editor is run on the tab's text written to notepad<N>.tmp in the temp folder,
			// which is notepad3.tmp for tab 3.
			Assert.Equal(strEditor + " " + strTmp, Bar.Wait(strLog, 1).Single());
			// StartsWith allows for the trailing newline.
			Assert.StartsWith("note 3" + Environment.NewLine + "line 2", File.ReadAllText(strTmp));
			File.Delete(strTmp);
		}

		[Fact]
		public void SaveCurrentTabWritesItsTextToTheChosenFile()
		{
			NotepadControl nc = Bar.Start(new NotepadControl());
			nc.Controls["textBox1"].Text = "saved text";
			// The file name box of the save dialog is its empty combo box.
			Bar.Steps(f => { f.Controls.OfType<ComboBox>().First(c => c.Text == "").Text = strSaved; f.AcceptButton.PerformClick(); });
			Bar.Item(nc, "Save Current Tab").PerformClick();
			Assert.Equal("saved text", File.ReadAllText(strSaved));
		}

		[Fact]
		public void SerializerKeepsTheEditorPath()
		{
			NotepadPrefs pcPrefs = new NotepadPrefs();
			pcPrefs.strFullEditor = "/usr/bin/editor";
			NoteSerializer.Serialize(ref pcPrefs);
			Assert.Contains("<FullEditor>/usr/bin/editor</FullEditor>", File.ReadAllText(Path.Combine(Bar.PrefsDir, "Notepad.xml")));
			// Deserialize is handed null and gives back a new instance.
			pcPrefs = null;
			NoteSerializer.Deserialize(ref pcPrefs);
			Assert.Equal("/usr/bin/editor", pcPrefs.strFullEditor);
		}
	}
}
