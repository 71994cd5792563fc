/*
 * Runs dbstart's startup, dashboard.exe's Main and the exception report form, each in a separate
 * process, and checks what they showed, saved and relaunched. Run compiles the Driver source into
 * the bin folder once, launches it with quoted arguments, and returns the driver's printed lines
 * while adding the processes that appeared during the run to the caller's list. The driver's first
 * argument picks the report form or AppStart's Main. Its second names the checklist item to tick
 * or carries the exception text, and an optional third is passed on to Main. Tests that call
 * Rig.FirstRun with "true" call it again with "false" once the run returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Microsoft.Win32;
using QuaviLor.Dashboard;
using Xunit;

namespace Dashboard.Tests.Bar
{
	/// <summary>
	/// dbstart's AppStart, dashboard.exe's Main and the bug report, each run in a process of its
	/// own (they end the message loop and start dbstart again) by a small driver that answers the
	/// dialogs as a user would and prints what they showed.
	/// </summary>
	[Collection("Bar")]
	public class StartTests
	{
		/// <summary>
		/// Every 150 ms the driver looks at the last open form. A modal, visible form not tagged
		/// "busy" is tagged, printed once (its private msgbox_text if it has one, else its
		/// caption), has each checklist item ticked only when it equals the second argument, and
		/// then gets a button pressed. A form still open after an earlier click carries Tag "done",
		/// so it is handled again without printing and without a second Send Report. A form with
		/// neither button is closed with DialogResult.OK and keeps Tag "busy".
		/// </summary>
		const string Driver = @"using System; using System.Reflection; using System.Windows.Forms;
class Driver
{
	[STAThread]
	static void Main(string[] a)
	{
		Console.SetOut(new System.IO.StreamWriter(Environment.GetEnvironmentVariable(""BAR_OUT"")) { AutoFlush = true });
		Timer t = new Timer();
		t.Interval = 150;
		t.Tick += delegate
		{
			Form f = Application.OpenForms.Count > 0 ? Application.OpenForms[Application.OpenForms.Count - 1] : null;
			if (f == null || !f.Modal || !f.Visible || ""busy"".Equals(f.Tag)) return;
			bool bAgain = f.Tag != null;
			f.Tag = ""busy"";
			FieldInfo fi = f.GetType().GetField(""msgbox_text"", BindingFlags.Instance | BindingFlags.NonPublic);
			if (!bAgain) Console.WriteLine(""dialog "" + (fi == null ? f.Text : fi.GetValue(f)));
			foreach (Control c in f.Controls)
			{
				CheckedListBox clb = c as CheckedListBox;
				for (int i = 0; clb != null && i < clb.Items.Count; i++)
				{
					Console.WriteLine(""item "" + clb.Items[i]);
					clb.SetItemChecked(i, clb.Items[i].ToString() == a[1]);
				}
			}
			// Posted, so that a dialog the click opens is answered by the next ticks.
			f.BeginInvoke(new MethodInvoker(delegate
			{
				foreach (Control c in f.Controls)
					if (c is Button && (c.Text == ""OK"" || c.Text == ""Send Report"" && !bAgain)) { ((Button)c).PerformClick(); f.Tag = ""done""; return; }
				f.DialogResult = DialogResult.OK;
			}));
		};
		t.Start();
		if (a[0] == ""report"")
		{
			QuaviLor.Dashboard.ComponentExceptionForm cef = new QuaviLor.Dashboard.ComponentExceptionForm();
			cef.ExceptionText = a[1];
			cef.ShowDialog();
		}
		else
			typeof(QuaviLor.Dashboard.AppStart).GetMethod(""Main"", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { a.Length > 2 ? new string[] { a[2] } : new string[0] });
	}
}";

		static string Run(List<string> relaunched, params string[] args)
		{
			string strExe = Path.Combine(Rig.Bin, Rig.Id + "Driver.exe");
			// The driver is built only when its exe is missing, so later runs reuse it; it
			// references the two executables and the two libraries it reflects into.
			if (!File.Exists(strExe))
			{
				Rig.Build(strExe, Driver, "dbstart.exe", "dashboard.exe", "QuaviLor.dll", "QuaviLor.Dashboard.Components.dll");
				// Send Report reads the bug-report server from the setting dashboard.exe ships with.
				File.Copy(Path.Combine(Rig.Bin, "dashboard.exe.config"), strExe + ".config", true);
			}
			// The processes running before the launch are handed to Rig.Relaunched afterwards, and
			// what that returns is appended to the caller's list.
			List<int> before = Rig.Running();
			// Each argument is wrapped in quotes and joined by spaces, so ("dbstart", "Bar B")
			// becomes "dbstart" "Bar B" and an empty argument still arrives as an empty a[1].
			string strOut = Rig.Mono(strExe, "\"" + string.Join("\" \"", args) + "\"");
			relaunched.AddRange(Rig.Relaunched(before));
			return strOut;
		}

		[Fact]
		public void FirstRunListsTheComponentsSavesTheTickedOneAndRelaunchesLater()
		{
			// With no prefs file the start lists both components, and the driver ticks only "Bar
			// B", so that one alone must be saved.
			File.Delete(Rig.PrefsFile);
			Rig.FirstRun("true");
			List<string> relaunched = new List<string>();
			string strOut = Run(relaunched, "dbstart", "Bar B");
			Rig.FirstRun("false");

			Assert.Contains("item Bar A", strOut);
			Assert.Contains("item Bar B", strOut);
			// The folders and prefs are made under ApplicationData, where every reader looks.
			Assert.True(Directory.Exists(Path.Combine(Path.GetDirectoryName(Rig.PrefsFile), "ComponentPrefs")));
			// The saved unpinned features hold exactly the ticked component's DLL, with its title.
			InstalledFeature[] features = Rig.Saved().igNonePin.ifFeature;
			Assert.Equal(new string[] { Rig.B }, Array.ConvertAll(features, f => f.DLLName));
			Assert.Equal("Bar B", features[0].Title);
			// The relaunch of dbstart carries the argument 1500.
			Assert.Contains("dbstart.exe 1500", relaunched);
		}

		[Fact]
		public void OldPrefsAreReplacedWithTheirMessageThenTheDelayedRelaunchStartsDbstart()
		{
			// Prefs holding component A are marked Version 1, while the run is expected to leave
			// Version 2.
			PrefsClass prefs = Rig.Prefs(new string[0], new string[] { Rig.A }, new string[0]);
			prefs.Version = 1;
			PrefsSerializer.Serialize(ref prefs);
			Rig.FirstRun("true");
			List<string> relaunched = new List<string>();
			// An empty second argument ticks nothing, and "100" is handed to AppStart's Main.
			string strOut = Run(relaunched, "dbstart", "", "100");
			Rig.FirstRun("false");

			Assert.Contains("dialog Dashboard has detected an older version", strOut);
			// The old-version message comes instead of the component list, so no checklist item is
			// printed and the rewritten prefs have no unpinned features.
			Assert.DoesNotContain("item ", strOut);
			Assert.Equal(2, Rig.Saved().Version);
			Assert.True(Rig.Saved().igNonePin.ifFeature == null || Rig.Saved().igNonePin.ifFeature.Length == 0);
			Assert.Contains("dbstart.exe", relaunched);
		}

		[Fact]
		public void WithoutTheInstallersKeyTheStartIsAFirstRunThatKeepsCurrentPrefs()
		{
			Rig.Prefs(new string[0], new string[] { Rig.A }, new string[0]);
			// Current prefs with component A exist, but the dashboard's whole key under the
			// current user's Software hive is removed.
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\STOP Network Productions\Dashboard");
			List<string> relaunched = new List<string>();
			string strOut = Run(relaunched, "dbstart", "", "100");
			Rig.FirstRun("false");

			// No dialog appears and the existing feature list survives, yet dbstart is still
			// relaunched.
			Assert.DoesNotContain("dialog", strOut);
			Assert.Equal(new string[] { Rig.A }, Array.ConvertAll(Rig.Saved().igNonePin.ifFeature, f => f.DLLName));
			Assert.Contains("dbstart.exe", relaunched);
		}

		[Fact]
		public void ThemeErrorRestartsThroughDbstartWithTheDefaultTheme()
		{
			PrefsClass prefs = Rig.Prefs(new string[0], new string[0], new string[0]);
			// A theme name with no matching theme must fall back to V12 in the saved prefs and
			// restart through dbstart with 1500.
			prefs.pnPrefs.strCurrentTheme = "NoSuchTheme";
			PrefsSerializer.Serialize(ref prefs);
			List<int> before = Rig.Running();
			// dashboard.exe is started directly rather than through the driver.
			Rig.Mono(Path.Combine(Rig.Bin, "dashboard.exe"), "");

			Assert.Equal("V12", Rig.Saved().pnPrefs.strCurrentTheme);
			Assert.Contains("dbstart.exe 1500", Rig.Relaunched(before));
		}

		[Fact]
		public void SendReportPostsTheExceptionAndVersionToTheConfiguredServer()
		{
			// A local listener takes one report request on a background thread; strRequest stays
			// null if none arrives.
			HttpListener hl = new HttpListener();
			hl.Prefixes.Add("http://127.0.0.1:18082/");
			hl.Start();
			string strRequest = null;
			Thread th = new Thread(() =>
			{
				HttpListenerContext ctx;
				// GetContext throws once hl.Stop runs, which ends the thread when no request came.
				try { ctx = hl.GetContext(); }
				catch (Exception) { return; }
				// The SOAPAction header and the body are joined so one string can be searched for
				// the method name and its parameters.
				strRequest = ctx.Request.Headers["SOAPAction"] + new StreamReader(ctx.Request.InputStream).ReadToEnd();
				// The reply is an empty SubmitException_B3Up response envelope, which the client
				// must accept for the sent-confirmation dialog to appear.
				byte[] reply = System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><SubmitException_B3UpResponse xmlns=\"http://tempuri.org/\" /></soap:Body></soap:Envelope>");
				ctx.Response.ContentType = "text/xml; charset=utf-8";
				ctx.Response.OutputStream.Write(reply, 0, reply.Length);
				ctx.Response.Close();
			});
			th.Start();
			// In report mode the driver sets ExceptionText, shows the form, clicks Send Report
			// once, and then OK on the confirmation.
			string strOut = Run(new List<string>(), "report", "BarTrace at Somewhere()");
			hl.Stop();

			Assert.Contains("SubmitException_B3Up", strRequest);
			Assert.Contains("<strException>BarTrace at Somewhere()</strException>", strRequest);
			Assert.Contains("<strVersion>2.0.0.0</strVersion>", strRequest);
			Assert.Contains("dialog The report was sent", strOut);
		}
	}
}
