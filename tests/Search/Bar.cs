using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Components;

namespace Dashboard.Tests.Search
{
	/// <summary>
	/// Sets a component up as the bar's container does, in three nested panels (the depth of an
	/// unpinned panel on the bar) with container calls off, and reaches its menu and dialogs.
	/// </summary>
	static class Bar
	{
		public static readonly string Stubs = Path.GetFullPath(Path.Combine(Application.StartupPath, "../stubs"));
		public static readonly string PrefsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Dashboard/ComponentPrefs");

		static Bar()
		{
			// The component DLLs live in Downloaded Components, as on the bar.
			AppDomain.CurrentDomain.AssemblyResolve += delegate(object s, ResolveEventArgs a)
			{
				string strDll = Path.Combine(Application.StartupPath, "Downloaded Components/" + new AssemblyName(a.Name).Name + ".dll");
				return File.Exists(strDll) ? Assembly.LoadFrom(strDll) : null;
			};
			Directory.CreateDirectory(PrefsDir);
			if (!File.Exists(Path.Combine(PrefsDir, "../prefs.xml")))
			{
				PrefsClass pcPrefs = new PrefsClass();
				PrefsSerializer.Serialize(ref pcPrefs);
			}
		}

		public static void Ready() { }

		public static T Start<T>(T c) where T : ComponentControl
		{
			Control host = new Panel();
			new Panel().Controls.Add(host);
			new Panel().Controls.Add(host.Parent);
			host.Controls.Add(c);
			c.SuppressContainerCalls = true;
			c.IsDesigning = false;
			c.Width = 156;
			c.CreateComponentMenu();
			c.InitializeControl();
			return c;
		}

		public static MenuItem Item(ComponentControl c, string strText)
		{
			ContextMenu menu = (ContextMenu)typeof(ComponentControl).GetField("thisComponentMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
			foreach (MenuItem mi in menu.MenuItems)
				if (mi.Text == strText)
					return mi;
			return null;
		}

		/// <summary>Raises a control's event as Windows Forms does, through its protected On method.</summary>
		public static void Raise(Control c, string strEvent, EventArgs e)
		{
			typeof(Control).GetMethod("On" + strEvent, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { e.GetType() }, null).Invoke(c, new object[] { e });
		}

		/// <summary>
		/// Runs one step per timer tick on the newest open form, so modal dialogs opened by the
		/// component (and dialogs they open) are worked through like a user would.
		/// </summary>
		public static Timer Steps(params Action<Form>[] steps)
		{
			Timer t = new Timer();
			int n = 0;
			t.Interval = 300;
			t.Tick += delegate
			{
				if (n == steps.Length) { t.Stop(); return; }
				// Posted, so a step that opens a dialog does not hold up the ticks that work it.
				Form f = Application.OpenForms[Application.OpenForms.Count - 1];
				Action<Form> step = steps[n++];
				f.BeginInvoke((MethodInvoker)delegate { step(f); });
			};
			t.Start();
			return t;
		}

		public static void Click(Form f, string strButton)
		{
			((Button)f.Controls[strButton]).PerformClick();
		}

		public static string[] Wait(string strLog, int nLines)
		{
			for (int n = 0; n < 100 && (!File.Exists(strLog) || File.ReadAllLines(strLog).Length < nLines); n++)
				System.Threading.Thread.Sleep(50);
			return File.Exists(strLog) ? File.ReadAllLines(strLog) : new string[0];
		}
	}
}
