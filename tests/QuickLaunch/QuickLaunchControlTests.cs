/*
 * Exercises QuickLaunchControl end to end against real files. Each test seeds the Quick Launch
 * folder or the prefs file, starts a control through Setup.NewControl, and drives its buttons,
 * menus, dialogs or drag and drop. It then reads the prefs file back with Setup.Saved. Dialog
 * answers are queued with Bar.Steps before the call that opens the dialog. Launched shortcuts are
 * scripts that append to a log in the per-test work folder, and Bar.Wait returns that log's lines.
 * The constructor empties the Quick Launch folder and deletes the prefs file, so every control
 * starts as on a first run.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dashboard.Tests.Search;
using QuaviLor.Dashboard.Components.Controls;
using QuaviLor.Dashboard.QuickLaunch;
using static Dashboard.Tests.QuickLaunch.Setup;
using Xunit;

namespace Dashboard.Tests.QuickLaunch
{
	using Bar = Dashboard.Tests.Search.Bar;
	/// <summary>
	/// Drives the real control on the Quick Launch folder and the prefs file under the test's
	/// ApplicationData (test.sh points HOME at a temporary folder).
	/// </summary>
	public class QuickLaunchControlTests : IDisposable
	{
		static readonly string PrefsFile = Path.Combine(Bar.PrefsDir, "QuicklaunchPrefs.xml");
		/// <summary>
		/// Controls import new items from this folder on start; the constructor recreates it empty,
		/// so only what a test writes here is imported.
		/// </summary>
		static readonly string QuickLaunchDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft/Internet Explorer/Quick Launch");
		/// <summary>
		/// Unique per instance, and xunit builds a new instance for every test, so no two tests
		/// share a log or scripts.
		/// </summary>
		readonly string strWork = Path.Combine(Path.GetTempPath(), "quicklaunch-" + Guid.NewGuid().ToString("N"));

		public QuickLaunchControlTests()
		{
			// Bar.Ready runs before anything below touches Bar.PrefsDir or a QuickLaunch type.
			Bar.Ready();
			if (Directory.Exists(QuickLaunchDir))
				Directory.Delete(QuickLaunchDir, true);
			Directory.CreateDirectory(QuickLaunchDir);
			// With no prefs file, the next control behaves as on a first run and imports the whole
			// Quick Launch folder.
			File.Delete(PrefsFile);
			Directory.CreateDirectory(strWork);
		}

		public void Dispose()
		{
			Directory.Delete(strWork, true);
			Directory.Delete(QuickLaunchDir, true);
			File.Delete(PrefsFile);
		}

		// An executable that logs "<pid> <word>", so the start order shows
		string Script(string strPath, string strWord)
		{
			// Each run appends the shell's own pid and then the word to the shared log; the single
			// quotes keep the work path one shell word.
			File.WriteAllText(strPath, "#!/bin/sh\necho \"$$ " + strWord + "\" >> '" + strWork + "/log'\n");
			// WaitForExit makes sure the script is executable before the caller can try to launch
			// it.
			Process.Start("chmod", "+x \"" + strPath + "\"").WaitForExit();
			return strPath;
		}

		[Fact]
		public void ImportsTheQuickLaunchFolderAndLaunchesABatchInOrder()
		{
			// First run writes the prefs file by hand, '&' and all, and the reader repairs it
			Script(Path.Combine(QuickLaunchDir, "Tom & Jerry.lnk"), "tom");
			NewControl();
			// An item added later is imported on the next start
			Script(Path.Combine(QuickLaunchDir, "Later.scf"), "later");
			NewControl();
			QuickLaunchPrefs p = Saved();
			// Imported names lose their extension, and the second start appends Later after Tom &
			// Jerry rather than re-adding or reordering.
			Assert.Equal(new[] { "Tom & Jerry", "Later" }, p.Shortcut.Select(s => s.Name));

			// Batch holds Later's command and then Tom's; it is serialized straight to the prefs
			// file and picked up by the next control.
			ShortCutClass batch = Shortcut("Batch", p.Shortcut[1].Command[0]);
			batch.AddCommand(p.Shortcut[0].Command[0]);
			p.AddShortcut(batch);
			QuickLaunchPrefsSerializer.Serialize(ref p);
			QuickLaunchControl c = NewControl();
			// Buttons follow shortcut order, so index 2 is Batch, the third shortcut.
			ComponentButton button = Field<ComponentButton[]>(c, "launchButton")[2];
			Assert.Equal("Batch", button.Text);
			// A left-button MouseDown launches every command of the shortcut.
			Bar.Raise(button, "MouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			string[] launched = Bar.Wait(Path.Combine(strWork, "log"), 2);
			// Log lines are sorted by their pid, so "later" before "tom" means the commands
			// started in the order they were added.
			Assert.Equal(new[] { "later", "tom" }, launched.OrderBy(l => int.Parse(l.Split(' ')[0])).Select(l => l.Split(' ')[1]));
		}

		[Fact]
		public void DropOneFileAsksItsNameAndSeveralMakeOneShortcutEach()
		{
			string strFile = Script(Path.Combine(strWork, "one.sh"), "one");
			string strFolder = Directory.CreateDirectory(Path.Combine(strWork, "folder")).FullName;
			QuickLaunchControl c = NewControl();

			// A single dropped file opens a name dialog; its answer is queued before the drop
			// raises it.
			Bar.Steps(f => { Find<TextBox>(f, "textName").Text = "One"; f.DialogResult = DialogResult.OK; });
			Drop(c, strFile);
			// "No" to the batch question
			Bar.Steps(f => f.DialogResult = DialogResult.No);
			Drop(c, strFile, strFolder);

			// Several dropped paths become one shortcut each, named by full path; the folder gets
			// DefaultFolderIcon while a file is its own icon.
			ShortCutClass[] s = Saved().Shortcut;
			Assert.Equal(new[] { "One", strFile, strFolder }, s.Select(x => x.Name));
			Assert.Equal(new[] { strFile, strFile, strFolder }, s.Select(x => x.Command.Single()));
			Assert.Equal(new[] { strFile, strFile, "DefaultFolderIcon" }, s.Select(x => x.Icon));
			// Height grows by 19 per shortcut: three shortcuts give 21 + 57 = 78.
			Assert.Equal(21 + 3 * 19, c.Height);
		}

		[Fact]
		public void MoreShortcutsThanButtonsShowTheFirstFifty()
		{
			ShortCutClass[] s = new ShortCutClass[51];
			for (int i = 0; i < s.Length; i++)
				s[i] = Shortcut("S" + i, strWork);
			// Fifty-one shortcuts, one more than the control shows.
			Save(s);
			QuickLaunchControl c = NewControl();
			// Index 49, the fiftieth button, shows S49; S50 gets no button.
			Assert.Equal("S49", Field<ComponentButton[]>(c, "launchButton")[49].Text);
			// 21 + 50 * 19 = 971, so the height counts only the fifty buttons shown.
			Assert.Equal(21 + 50 * 19, c.Height);
			// Starting the control leaves the fifty-first shortcut in the prefs file.
			Assert.Equal(51, Saved().Shortcut.Length);
		}

		[Fact]
		public void ShortcutMenuEditsChangesTheIconAndDeletes()
		{
			string strIcon = Path.Combine(strWork, "new.ico");
			// Writes a real .ico for the icon dialog to point at.
			using (FileStream fs = File.Create(strIcon))
				SystemIcons.Application.Save(fs);
			Save(Shortcut("One", Script(Path.Combine(strWork, "one.sh"), "one")), Shortcut("Two", Script(Path.Combine(strWork, "two.sh"), "two")));
			QuickLaunchControl c = NewControl();
			// One context menu per button; the clicks below use item 0 to edit, item 1 to change
			// the icon and item 2 to delete.
			ContextMenu[] menus = Field<ContextMenu[]>(c, "launchMenu");

			Bar.Steps(f => { Find<TextBox>(f, "textName").Text = "Uno"; Find<TextBox>(f, "textPath").Text = strWork; f.DialogResult = DialogResult.OK; });
			menus[0].MenuItems[0].PerformClick();
			ShortCutClass edited = Saved().Shortcut[0];
			// Pointing the command at a folder also switches the icon to DefaultFolderIcon.
			Assert.Equal(new[] { "Uno", strWork, "DefaultFolderIcon" }, new[] { edited.Name, edited.Command[0], edited.Icon });

			Bar.Steps(f => { Find<TextBox>(f, "textIcon").Text = strIcon; f.DialogResult = DialogResult.OK; });
			// Gives Two the new icon, then deletes One, now named Uno.
			menus[1].MenuItems[1].PerformClick();
			menus[0].MenuItems[2].PerformClick();

			// A fresh start shows the edit and the deletion were written to the prefs file.
			NewControl();
			ShortCutClass left = Saved().Shortcut.Single();
			Assert.Equal(new[] { "Two", strIcon }, new[] { left.Name, left.Icon });
		}

		[Fact]
		public void PreferencesSwitchToIconsReorderAndRemoveForGood()
		{
			// A prefs file without Exceptions, as first run writes it, and a new Quick Launch item
			Save(Shortcut("Y", Script(Path.Combine(strWork, "y.sh"), "y")), Shortcut("Z", Script(Path.Combine(strWork, "z.sh"), "z")));
			// X.lnk is imported on start as a third shortcut, appended after Y and Z.
			Script(Path.Combine(QuickLaunchDir, "X.lnk"), "x");
			QuickLaunchControl c = NewControl();
			Assert.Equal(21 + 3 * 19, c.Height);

			Bar.Steps(f =>
			{
				Find<RadioButton>(f, "radioIcons").Checked = true;
				// Index 2 is the imported X; Up moves it to index 1, and Remove then deletes it.
				Find<ListBox>(f, "listShortcuts").SelectedIndex = 2;
				Find<Button>(f, "buttonUp").PerformClick();
				Find<Button>(f, "buttonRemove").PerformClick();
				f.Close();
			});
			c.ShowPreferences();

			QuickLaunchPrefs p = Saved();
			Assert.False(p.FullButtons);
			Assert.Equal(new[] { "Y", "Z" }, p.Shortcut.Select(s => s.Name));
			// With icons, two shortcuts give 19 + 22 = 41 instead of 21 + 2 * 19 = 59.
			Assert.Equal(19 + 22, c.Height);
			// X.lnk is still in the Quick Launch folder, yet the restart does not import it again.
			NewControl();
			Assert.Equal(new[] { "Y", "Z" }, Saved().Shortcut.Select(s => s.Name));
		}

		[Fact]
		public void ReaderEscapesBareAmpersandsAndRewritesTheFile()
		{
			// Name holds a bare ampersand; Command already holds an escaped one, which must read
			// back as a single &.
			File.WriteAllText(PrefsFile, "<QuicklaunchPrefs>\n<ShortCut><Name>Tom & Jerry</Name><Command>a&amp;b</Command></ShortCut>\n</QuicklaunchPrefs>\n");
			ShortCutClass s = Saved().Shortcut.Single();
			Assert.Equal(new[] { "Tom & Jerry", "a&b" }, new[] { s.Name, s.Command[0] });
			// Reading also rewrites the file with the bare ampersand escaped.
			Assert.Contains("Tom &amp; Jerry", File.ReadAllText(PrefsFile));

			// A truncated document still fails, since the repair only covers bare ampersands; the
			// error surfaces as InvalidOperationException.
			File.WriteAllText(PrefsFile, "<QuicklaunchPrefs><ShortCut>\n");
			Assert.Throws<InvalidOperationException>(() => Saved());
		}
	}
}
