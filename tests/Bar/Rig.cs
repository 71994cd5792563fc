using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.UI;
using Xunit;

namespace Dashboard.Tests.Bar
{
	[CollectionDefinition("Bar")]
	public class BarCollection : ICollectionFixture<Rig> { }

	/// <summary>
	/// Test components compiled into Downloaded Components (A and B record what the bar does to
	/// them, T throws while it is made, I while it starts), prefs.xml and the registry put back afterwards, and the
	/// helpers the tests share: the bar itself, dialogs answered as a user would, child processes.
	/// </summary>
	public class Rig : IDisposable
	{
		public static readonly string Bin = Application.StartupPath;
		public static readonly string Folder = Path.Combine(Bin, "Downloaded Components");
		public static readonly string PrefsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Dashboard/prefs.xml");
		public static readonly string Id = "BarT" + Guid.NewGuid().ToString("N").Substring(0, 6);
		public static string A { get { return Id + "A.dll"; } }
		public static string B { get { return Id + "B.dll"; } }
		public static string T { get { return Id + "T.dll"; } }
		public static string I { get { return Id + "I.dll"; } }
		readonly string strOldPrefs;

		const string Source = @"using System; using QuaviLor.Dashboard.Components; using QuaviLor.Dashboard.Components.Attributes;
[ComponentTitle(""Bar NAME""), InitialHeight(HEIGHT), CanSuspend]
public class CLASS : ComponentControl
{
	public string Got = """"; public bool Suspended; bool bInitThrows;
	public CLASS() { THROW }
	public override void InitializeControl() { base.InitializeControl(); if (bInitThrows) throw new InvalidOperationException(""I will not start""); }
	public override ComponentMessageResult ReceiveMessage(string c, ComponentMessage m) { Got = c + "":"" + m.Message; return ComponentMessageResult.MessageReceived; }
	public override void SuspendComponent() { base.SuspendComponent(); Suspended = true; }
	public override void ResumeComponent() { base.ResumeComponent(); Suspended = false; }
	public ComponentMessageResult Ask(string c) { return SendMessage(FindComponent(c), new ComponentMessage(""hi"", null)); }
	public void Hold(bool b) { if (b) HaltAutoHide(); else ResumeAutoHide(); }
}";

		public Rig()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(PrefsFile));
			strOldPrefs = File.Exists(PrefsFile) ? File.ReadAllText(PrefsFile) : null;
			// What the setup stand-in gives a user: the Run key Windows always has, and the
			// program's key after its first run.
			Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").Close();
			FirstRun("false");
			Compile(A, "A", 100, "");
			Compile(B, "B", 100, "");
			Compile(T, "T", 100, "throw new InvalidOperationException(\"T will not load\");");
			Compile(I, "I", 100, "bInitThrows = true;");
			File.WriteAllText(Path.Combine(Folder, T + ".extra"), "<SupportInfo><SupportEmail>help@bar.example</SupportEmail><SupportURL>http://bar.example/help</SupportURL></SupportInfo>");
		}

		public void Dispose()
		{
			foreach (string strFile in Directory.GetFiles(Folder, Id + "*"))
				File.Delete(strFile);
			foreach (string strFile in Directory.GetFiles(Bin, Id + "*"))
				File.Delete(strFile);
			if (strOldPrefs == null) File.Delete(PrefsFile);
			else File.WriteAllText(PrefsFile, strOldPrefs);
		}

		public static void FirstRun(string strValue)
		{
			RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"Software\STOP Network Productions\Dashboard");
			rk.SetValue("FirstRun", strValue);
			rk.Flush();
			rk.Close();
		}

		static void Compile(string strDll, string strName, int nHeight, string strThrow)
		{
			string strClass = Path.GetFileNameWithoutExtension(strDll);
			string strCode = Source.Replace("CLASS", strClass).Replace("NAME", strName).Replace("HEIGHT", nHeight.ToString()).Replace("THROW", strThrow);
			Build(Path.Combine(Folder, strDll), strCode, "QuaviLor.Dashboard.Components.dll");
		}

		/// <summary>Compiles C# source into a DLL or, for an .exe name, a program.</summary>
		public static void Build(string strOut, string strCode, params string[] strRefs)
		{
			CompilerParameters cp = new CompilerParameters(new string[] { "System.dll", "System.Windows.Forms.dll", "System.Drawing.dll" }, strOut);
			cp.GenerateExecutable = strOut.EndsWith(".exe");
			foreach (string strRef in strRefs)
				cp.ReferencedAssemblies.Add(Path.Combine(Bin, strRef));
			CompilerResults cr = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(cp, strCode);
			Assert.False(cr.Errors.HasErrors, cr.Errors.Count > 0 ? cr.Errors[0].ToString() : "");
		}

		/// <summary>Saves prefs.xml with these components pinned top, unpinned and pinned bottom.</summary>
		public static PrefsClass Prefs(string[] strTop, string[] strNone, string[] strBottom)
		{
			PrefsClass prefs = new PrefsClass();
			prefs.Version = 2;
			prefs.pnPrefs.CheckForUpdates = false;
			foreach (string s in strTop) prefs.igTopPin.AddFeature(s, 100, "Dashboard Component");
			foreach (string s in strNone) prefs.igNonePin.AddFeature(s, 100, "Dashboard Component");
			foreach (string s in strBottom) prefs.igBottomPin.AddFeature(s, 100, "Dashboard Component");
			PrefsSerializer.Serialize(ref prefs);
			return prefs;
		}

		public static PrefsClass Saved()
		{
			PrefsClass prefs = new PrefsClass();
			PrefsSerializer.Deserialize(ref prefs);
			return prefs;
		}

		/// <summary>The bar as dashboard.exe's Main makes it, shown (so it loads) with a splash.</summary>
		public static MainForm Bar()
		{
			MainForm mf = new MainForm(new SplashScreen());
			mf.Show();
			Pump(() => false, 300);
			return mf;
		}

		public static object Get(object o, string strField)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo fi = t.GetField(strField, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (fi != null)
					return fi.GetValue(o);
			}
			throw new MissingFieldException(strField);
		}

		public static object Call(object o, string strMethod, params object[] args)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				MethodInfo mi = t.GetMethod(strMethod, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, Array.ConvertAll(args, a => a.GetType()), null);
				if (mi != null)
					return mi.Invoke(o, args);
			}
			throw new MissingMethodException(strMethod);
		}

		/// <summary>The components a container of the bar holds, in stacking order.</summary>
		public static ArrayList Components(MainForm mf, string strContainer)
		{
			object cc = Get(mf, strContainer);
			if (cc is OuterComponentContainer)
				cc = Get(cc, "componentContainer1");
			return (ArrayList)Get(cc, "alComponents");
		}

		public static void Click(MainForm mf, string strMenuItem)
		{
			foreach (MenuItem mi in ((ContextMenu)Get(mf, "contextMenu1")).MenuItems)
				if (mi.Text == strMenuItem)
				{
					mi.PerformClick();
					return;
				}
			throw new ArgumentException(strMenuItem);
		}

		/// <summary>
		/// Disposes the tray icons (failure balloons, the auto-hide icon) left shown: Mono's
		/// NotifyIcon finalizer fails once the X connection is gone at the end of the run.
		/// </summary>
		public static void DisposeTrayIcons()
		{
			Hashtable ht = (Hashtable)typeof(NativeWindow).GetField("window_collection", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			foreach (object nw in new ArrayList(ht.Values))
			{
				object owner = nw.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic) == null ? null : Get(nw, "owner");
				if (owner != null && owner.GetType().Name == "NotifyIconWindow")
					((IDisposable)Get(owner, "owner")).Dispose();
			}
		}

		public static void Pump(Func<bool> done, int nMilliseconds)
		{
			DateTime dtEnd = DateTime.Now.AddMilliseconds(nMilliseconds);
			while (!done() && DateTime.Now < dtEnd)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Runs the action; each modal dialog it opens is handed, newest first, to the next step,
		/// which answers it. Returns the dialogs seen: title, then a message box's text.
		/// </summary>
		public static List<string> Dialogs(Action run, params Action<Form>[] steps)
		{
			List<string> seen = new List<string>();
			List<Form> answered = new List<Form>();
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
			t.Interval = 150;
			t.Tick += delegate
			{
				Form f = Application.OpenForms.Count > 0 ? Application.OpenForms[Application.OpenForms.Count - 1] : null;
				if (f == null || !f.Modal || !f.Visible || answered.Contains(f))
					return;
				answered.Add(f);
				FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
				seen.Add(f.Text + (fi == null ? "" : ": " + fi.GetValue(f)));
				Action<Form> step = seen.Count <= steps.Length ? steps[seen.Count - 1] : (g => g.DialogResult = DialogResult.Cancel);
				// Posted, so that a dialog the step opens is answered by the next ticks.
				f.BeginInvoke(new MethodInvoker(() => step(f)));
			};
			t.Start();
			try { run(); }
			finally { t.Stop(); t.Dispose(); }
			return seen;
		}

		public static void Press(Form f, string strButton)
		{
			foreach (Control c in f.Controls)
				if (c is Button && c.Text == strButton)
				{
					((Button)c).PerformClick();
					return;
				}
			throw new ArgumentException(strButton);
		}

		public static readonly Action<Form> Ok = f => f.DialogResult = DialogResult.OK;

		/// <summary>
		/// Runs mono on a program with these arguments and returns what it wrote to the file named
		/// by BAR_OUT (not its standard output, which a dbstart it starts would hold open).
		/// </summary>
		public static string Mono(string strExe, string strArgs)
		{
			string strFile = Path.GetTempFileName();
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + strExe + "\" " + strArgs);
			psi.UseShellExecute = false;
			psi.EnvironmentVariables["BAR_OUT"] = strFile;
			Process p = Process.Start(psi);
			if (!p.WaitForExit(60000))
				p.Kill();
			string strOut = File.ReadAllText(strFile);
			File.Delete(strFile);
			return strOut;
		}

		/// <summary>
		/// The dbstart.exe processes of this test's profile started since the list given; they are
		/// stopped, so a relaunch does not go on to open a bar.
		/// </summary>
		public static List<string> Relaunched(List<int> before)
		{
			List<string> found = new List<string>();
			string strHome = "HOME=" + Environment.GetEnvironmentVariable("HOME") + "\0";
			foreach (Process p in Process.GetProcesses())
			{
				try
				{
					string strCmd = File.ReadAllText("/proc/" + p.Id + "/cmdline").Replace('\0', ' ').Trim();
					if (before.Contains(p.Id) || !strCmd.Contains("dbstart.exe") || !File.ReadAllText("/proc/" + p.Id + "/environ").Contains(strHome))
						continue;
					found.Add(strCmd.Substring(strCmd.IndexOf("dbstart.exe")));
					p.Kill();
				}
				catch (Exception) { }
			}
			return found;
		}

		public static List<int> Running()
		{
			return new List<Process>(Process.GetProcesses()).ConvertAll(p => p.Id);
		}

		[DllImport("libc")] static extern int dup(int fd);
		[DllImport("libc")] static extern int dup2(int fd, int fd2);
		[DllImport("libc")] static extern int open(string strPath, int nFlags, int nMode);
		[DllImport("libc")] static extern int close(int fd);

		/// <summary>What native code (the stand-ins) prints to standard output while the action runs.</summary>
		public static string NativeOutput(Action run)
		{
			string strFile = Path.GetTempFileName();
			int fdSaved = dup(1), fd = open(strFile, 0x241, 0x1a4);
			dup2(fd, 1);
			close(fd);
			try { run(); }
			finally { dup2(fdSaved, 1); close(fdSaved); }
			string strOut = File.ReadAllText(strFile);
			File.Delete(strFile);
			return strOut;
		}
	}
}
