/*
 * Helpers shared by the QuickLaunch tests. They build prefs in memory, write and read the prefs
 * file through QuickLaunchPrefsSerializer, and start controls through Bar. They also reach private
 * control fields by reflection, fake a file drop and find controls inside dialogs.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dashboard.Tests.Search;
using QuaviLor.Dashboard.QuickLaunch;

namespace Dashboard.Tests.QuickLaunch
{
	using Bar = Dashboard.Tests.Search.Bar;
	/// <summary>
	/// Everything that names a QuickLaunch type outside a test body: xunit reads the signatures of
	/// a public test class before Bar can resolve Downloaded Components.
	/// </summary>
	static class Setup
	{
		/// <summary>
		/// Each shortcut gets only a name, with no command or icon.
		/// </summary>
		public static QuickLaunchPrefs With(params string[] names)
		{
			QuickLaunchPrefs p = new QuickLaunchPrefs();
			foreach (string name in names)
			{
				ShortCutClass s = new ShortCutClass();
				s.Name = name;
				p.AddShortcut(s);
			}
			return p;
		}

		public static string[] Names(QuickLaunchPrefs p) { return p.Shortcut.Select(s => s.Name).ToArray(); }

		public static QuickLaunchControl NewControl()
		{
			return Bar.Start(new QuickLaunchControl());
		}

		public static QuickLaunchPrefs Saved()
		{
			// Deserialize fills the fresh instance passed by ref from the prefs file.
			QuickLaunchPrefs p = new QuickLaunchPrefs();
			QuickLaunchPrefsSerializer.Deserialize(ref p);
			return p;
		}

		public static void Save(params ShortCutClass[] shortcuts)
		{
			// No InitializeExceptions call is made, so the written file carries no Exceptions, the
			// first-run shape the preferences test relies on.
			QuickLaunchPrefs p = new QuickLaunchPrefs();
			p.FullButtons = true;
			foreach (ShortCutClass s in shortcuts)
				p.AddShortcut(s);
			// Overwrites whatever prefs file is already there.
			QuickLaunchPrefsSerializer.Serialize(ref p);
		}

		public static ShortCutClass Shortcut(string strName, string strCommand)
		{
			ShortCutClass s = new ShortCutClass();
			s.Name = strName;
			// The command doubles as the icon path.
			s.Icon = strCommand;
			s.AddCommand(strCommand);
			return s;
		}

		public static T Field<T>(object o, string strName)
		{
			// Looks only on QuickLaunchControl, so strName must be a private instance field there;
			// an unknown name makes GetField return null and this line throw.
			return (T)typeof(QuickLaunchControl).GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		public static void Drop(Control c, params string[] files)
		{
			// Wraps the paths as FileDrop data and raises DragDrop at 0,0 with every effect
			// allowed.
			Bar.Raise(c, "DragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
		}

		public static T Find<T>(Form f, string strName) where T : Control
		{
			// Searches nested controls too and takes the first match; no match throws.
			return (T)f.Controls.Find(strName, true)[0];
		}
	}
}
