/*
 * Runs a real MainForm in this process and reaches its private fields, menus and protected
 * handlers by name through reflection. Results are read from the control tree and from prefs
 * loaded again from disk. Each test writes prefs with Rig.Prefs before Rig.Bar starts the bar, and
 * ends with Done, so the next test starts with no bar and no tray icons. Dialogs raised during an
 * action are answered, in order, by the handlers passed to Rig.Dialogs, which returns what they
 * showed. Tests that need another process build a small program and run it under mono.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Installer.Security;
using QuaviLor.Dashboard.UI;
using Xunit;

namespace Dashboard.Tests.Bar
{
	/// <summary>The bar (MainForm and its containers) driven through its own menus, buttons and messages.</summary>
	[Collection("Bar")]
	public class BarTests
	{
		static readonly Rectangle Work = Screen.PrimaryScreen.WorkingArea;
		/// <summary>
		/// Gives the component's class name, for example x.dll gives x, to compare with
		/// GetType().Name.
		/// </summary>
		static string Class(string strDll) { return Path.GetFileNameWithoutExtension(strDll); }
		static object Field(object o, string strField) { return o.GetType().GetField(strField).GetValue(o); }
		/// <summary>
		/// A null feature array counts as empty, so asserting on an empty pin group does not throw.
		/// </summary>
		static string[] Names(InstalledFeature[] features) { return Array.ConvertAll(features ?? new InstalledFeature[0], f => f.DLLName); }
		/// <summary>
		/// Joins the texts of the form's top-level controls with "|". Text inside nested controls
		/// is not included.
		/// </summary>
		static string Texts(Form f) { return string.Join("|", f.Controls.Cast<Control>().Select(c => c.Text)); }

		/// <summary>
		/// First throws if no item has exactly this text, which fails the test at that point.
		/// </summary>
		static MenuItem Menu(object component, string strItem)
		{
			return ((ContextMenu)Rig.Get(component, "thisComponentMenu")).MenuItems.Cast<MenuItem>().First(mi => mi.Text == strItem);
		}

		/// <summary>
		/// Close is skipped on a form that is already disposed. The 100 ms pump lets the closing
		/// messages run before the tray icons are removed.
		/// </summary>
		static void Done(MainForm mf)
		{
			if (!mf.IsDisposed)
				mf.Close();
			Rig.Pump(() => false, 100);
			Rig.DisposeTrayIcons();
		}

		[Fact]
		public void StartStacksTheSavedPanelsDockedAndLeavesOutWhatFails()
		{
			// The second array becomes the unpinned group (igNonePin), as the later assertions on
			// Saved().igNonePin show. Index 2 is Rig.B because the missing DLL takes index 0.
			PrefsClass prefs = Rig.Prefs(new string[0], new string[] { Rig.Id + "Gone.dll", Rig.A, Rig.B }, new string[0]);
			prefs.igNonePin.ifFeature[2].Minimized = true;
			PrefsSerializer.Serialize(ref prefs);
			MainForm mf = Rig.Bar();
			try
			{
				ArrayList none = Rig.Components(mf, "outerComponentContainer1");
				Control a = (Control)none[0], b = (Control)none[1];
				// A is at 0 with height 100 and the minimized B sits below it at 100 with height
				// 19, so the container below is 100 + 19 = 119 high.
				Assert.Equal(new int[] { 0, 100, 100, 19 }, new int[] { a.Top, a.Height, b.Top, b.Height });
				Assert.Equal(119, a.Parent.Height);
				Assert.Empty(Rig.Components(mf, "componentContainer1"));
				// Docked on the right, the bar is 156 pixels wide, so its left edge is at
				// WorkingArea.Right - 156.
				Assert.Equal(Work.Right - 156, mf.Left);
				Assert.Equal(Rig.Id + "Gone.dll", ((ArrayList)Rig.Get(mf, "alIgnoredComponents"))[0].ToString());

				// The failed component keeps its prefs entry; removing a panel takes out its own.
				Menu(b, "Remove this Component").PerformClick();
				Assert.Equal(new string[] { Rig.Id + "Gone.dll", Rig.A }, Names(Rig.Saved().igNonePin.ifFeature));
			}
			finally { Done(mf); }
		}

		[Fact]
		public void StartMenuCommandsGiveTheirResults()
		{
			Rig.Prefs(new string[0], new string[] { Rig.A }, new string[0]);
			string strTheme = Path.Combine(Rig.Bin, "Themes/" + Rig.Id);
			Directory.CreateDirectory(strTheme);
			foreach (string strFile in Directory.GetFiles(Path.Combine(Rig.Bin, "Themes/V12")))
				File.Copy(strFile, Path.Combine(strTheme, Path.GetFileName(strFile)));
			// The copied theme gets a one-colour background, so one pixel of the panels'
			// background shows whether the theme was applied.
			Color colBack = Color.FromArgb(200, 30, 40);
			using (Bitmap bmp = new Bitmap(156, 3))
			{
				Graphics.FromImage(bmp).Clear(colBack);
				bmp.Save(Path.Combine(strTheme, "MainBackground.bmp"), System.Drawing.Imaging.ImageFormat.Bmp);
			}
			MainForm mf = Rig.Bar();
			object a = Rig.Components(mf, "outerComponentContainer1")[0];
			string strThemes = "";
			try
			{
				// The four handlers answer, in order, Dashboard Update, About, Change Theme and
				// Program Preferences.
				List<string> seen = Rig.Dialogs(() =>
				{
					Rig.Click(mf, "Dashboard Update");
					Rig.Click(mf, "About...");
					Rig.Click(mf, "Change Theme");
					Rig.Click(mf, "Program Preferences");
				}, Rig.Ok, Rig.Ok, f =>
				{
					// The theme list is captured before choosing, so that both the copied theme
					// and V12 can be checked to be offered.
					ListBox lb = (ListBox)Rig.Get(f, "listBox1");
					strThemes = string.Join(",", lb.Items.Cast<string>());
					lb.SelectedItem = Rig.Id;
					Rig.Press(f, "OK");
				}, f =>
				{
					((CheckBox)Rig.Get(f, "checkBox1")).Checked = true;
					((CheckBox)Rig.Get(f, "checkBox7")).Checked = false;
					Rig.Press(f, "OK");
				});
				// No update page can be reached here, so the first dialog reports that the site is
				// not available.
				Assert.StartsWith("Website Not Available: Dashboard Update is not currently available", seen[0]);
				Assert.Equal(new string[] { "About Dashboard", "Change Theme", "Program Preferences" }, seen.Skip(1));
				Assert.Contains(Rig.Id, strThemes.Split(','));
				Assert.Contains("V12", strThemes.Split(','));
				Assert.Equal(Rig.Id, Rig.Saved().pnPrefs.strCurrentTheme);
				Bitmap bmpPanels = (Bitmap)Rig.Get(Rig.Get(Rig.Get(mf, "outerComponentContainer1"), "componentContainer1"), "bmpBackground");
				Assert.Equal(colBack.ToArgb(), bmpPanels.GetPixel(0, 0).ToArgb());
				Assert.False(mf.TopMost);
				Assert.True(Rig.Saved().pnPrefs.bStartWithWindows);
				// Start-with-Windows is checked through the HKCU Run key value "Dashboard2", which
				// points at dbstart.exe.
				Assert.EndsWith("dbstart.exe", (string)Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").GetValue("Dashboard2"));

				Rig.Click(mf, "Suspend all Components");
				Assert.True((bool)Field(a, "Suspended"));
				Rig.Click(mf, "Resume all Components");
				Assert.False((bool)Field(a, "Suspended"));

				Rig.Click(mf, "Switch Side");
				Assert.Equal("Left", Rig.Saved().pnPrefs.strSide);
				Assert.Equal(Work.Left, mf.Left);

				// Exit closes the bar asynchronously, so the loop is pumped for up to 2 s until
				// the form is disposed.
				Rig.Click(mf, "Exit");
				Rig.Pump(() => mf.IsDisposed, 2000);
				Assert.True(mf.IsDisposed);
			}
			finally
			{
				Done(mf);
				Directory.Delete(strTheme, true);
				// The false argument means a missing value does not throw, so cleanup still works
				// if the test failed earlier.
				Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true).DeleteValue("Dashboard2", false);
			}
		}

		[Fact]
		public void PanelMinimizesPinsUnpinsSuspendsAndRemovesSavingEachToPrefs()
		{
			PrefsClass prefs = Rig.Prefs(new string[0], new string[] { Rig.A, Rig.B }, new string[0]);
			// The dependency on bar.txt belongs to B and must go when B is removed.
			prefs.dcDepends.AddDependency("bar.txt", Rig.B);
			PrefsSerializer.Serialize(ref prefs);
			MainForm mf = Rig.Bar();
			try
			{
				ArrayList none = Rig.Components(mf, "outerComponentContainer1");
				ComponentControl a = (ComponentControl)none[0], b = (ComponentControl)none[1];
				bool bOffThread = false;
				// Records whether any repaint of A was requested from another thread during the
				// minimize animation.
				a.Invalidated += delegate { bOffThread |= a.InvokeRequired; };
				Rig.Call(Rig.Get(a, "maxMinButton"), "OnClick", EventArgs.Empty);
				// Minimizing saves prefs once the animation ends, so the test waits for the saved
				// flag rather than for a height.
				Rig.Pump(() => Rig.Saved().igNonePin.ifFeature[0].Minimized, 5000);
				Assert.True(a.Height <= 19);
				Rig.Call(Rig.Get(a, "maxMinButton"), "OnClick", EventArgs.Empty);
				Rig.Pump(() => !Rig.Saved().igNonePin.ifFeature[0].Minimized, 5000);
				Assert.True(a.Height >= 100);
				// The animation's ticks run on the bar's own thread.
				Assert.False(bOffThread);

				// The first item of the Pin Component submenu moves A into the top-pinned
				// container and the igTopPin group.
				Menu(a, "Pin Component").MenuItems[0].PerformClick();
				Assert.Same(a, Rig.Components(mf, "componentContainer1")[0]);
				Assert.Equal(new string[] { Rig.A }, Names(Rig.Saved().igTopPin.ifFeature));
				Assert.Equal(new string[] { Rig.B }, Names(Rig.Saved().igNonePin.ifFeature));
				// Unpinning puts A back at the end of the unpinned panels, so the order becomes B,
				// A.
				Menu(a, "Unpin Component").PerformClick();
				Assert.Equal(new object[] { b, a }, none.ToArray());
				Assert.Empty(Names(Rig.Saved().igTopPin.ifFeature));

				Menu(b, "Suspend this Component").PerformClick();
				Assert.True((bool)Field(b, "Suspended"));
				Menu(b, "Remove this Component").PerformClick();
				Assert.Equal(new object[] { a }, none.ToArray());
				Assert.Equal(new string[] { Rig.A }, Names(Rig.Saved().igNonePin.ifFeature));
				// Removing B also drops B's dependency entry, so the dependency count falls to 0.
				Assert.Equal(0, Rig.Saved().dcDepends.Count);
			}
			finally { Done(mf); }
		}

		[Fact]
		public void DraggingAPanelOntoAnotherPutsItAboveAndSavesTheOrder()
		{
			Rig.Prefs(new string[0], new string[] { Rig.Id + "Gone.dll", Rig.A, Rig.B }, new string[0]);
			MainForm mf = Rig.Bar();
			try
			{
				ArrayList none = Rig.Components(mf, "outerComponentContainer1");
				ComponentControl a = (ComponentControl)none[0], b = (ComponentControl)none[1];
				// B is minimized first. It is entry 2 in prefs because the missing DLL keeps entry
				// 0.
				Rig.Call(Rig.Get(b, "maxMinButton"), "OnClick", EventArgs.Empty);
				Rig.Pump(() => Rig.Saved().igNonePin.ifFeature[2].Minimized, 5000);
				Point ptOverA = a.PointToScreen(new Point(60, 40));
				// A slight move from where the button went down is no drag.
				Rig.Call(b, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 60, 40, 0));
				// A move of 2 pixels across and 1 down from (60, 40) stays under the drag
				// threshold.
				Rig.Call(b, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 62, 41, 0));
				Assert.False(b.BeingDragged);
				Rig.Call(b, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 5, 0));
				// A straight move up or down the bar is a drag.
				Rig.Call(b, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 10, 15, 0));
				Assert.True(b.BeingDragged);
				// Detached, the panel's window is placed in screen coordinates; put back, in its container's.
				Assert.Equal(b.Location, b.PointToScreen(Point.Empty));
				// The drop point is A's (60, 40) turned into B's client coordinates, so B is
				// released over A.
				Point ptUp = b.PointToClient(ptOverA);
				Rig.Call(b, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, ptUp.X, ptUp.Y, 0));
				Assert.Equal(b.Parent.PointToScreen(b.Location), b.PointToScreen(Point.Empty));

				Assert.Equal(new object[] { b, a }, none.ToArray());
				// B now sits at the top and A starts directly below it, at B's height.
				Assert.Equal(new int[] { 0, b.Height }, new int[] { b.Top, a.Top });
				// The entry of a file that failed to load keeps its place, the minimized one its state.
				Assert.Equal(new string[] { Rig.Id + "Gone.dll", Rig.B, Rig.A }, Names(Rig.Saved().igNonePin.ifFeature));
				Assert.True(Rig.Saved().igNonePin.ifFeature[1].Minimized);
			}
			finally { Done(mf); }
		}

		[Fact]
		public void WheelScrollsTheUnpinnedPanelsOnlyAsFarAsTheyOverflow()
		{
			Rig.Prefs(new string[0], new string[] { Rig.A, Rig.B }, new string[0]);
			MainForm mf = Rig.Bar();
			try
			{
				Control outer = (Control)Rig.Get(mf, "outerComponentContainer1"), inner = (Control)Rig.Get(outer, "componentContainer1");
				ComponentControl a = (ComponentControl)Rig.Components(mf, "outerComponentContainer1")[0];
				// A wheel delta of -120 scrolls down one notch and +120 scrolls up one notch.
				MouseEventArgs down = new MouseEventArgs(MouseButtons.None, 0, 5, 30, -120), up = new MouseEventArgs(MouseButtons.None, 0, 5, 30, 120);
				Rig.Call(a, "OnMouseWheel", down);
				Assert.Equal(0, inner.Top);

				// Making A as tall as the outer container pushes B below its bottom.
				// ComponentResize then makes the inner container recompute the overflow.
				a.Height = outer.Height;
				((IMainForm)inner).ComponentResize(a.Tag);
				Rig.Call(a, "OnMouseWheel", down);
				// One notch moves the panels 20 pixels. Ten more would reach -220, but the scroll
				// stops at -100, and ten notches up bring it back to 0.
				Assert.Equal(-20, inner.Top);
				for (int i = 0; i < 10; i++)
					Rig.Call(a, "OnMouseWheel", down);
				Assert.Equal(-100, inner.Top);
				for (int i = 0; i < 10; i++)
					Rig.Call(a, "OnMouseWheel", up);
				Assert.Equal(0, inner.Top);
			}
			finally { Done(mf); }
		}

		[Fact]
		public void SystemButtonsAskThenReachThePowerStandIn()
		{
			Rig.Prefs(new string[0], new string[0], new string[0]);
			MainForm mf = Rig.Bar();
			List<string> seen = null;
			// Each click opens a ShutdownForm, and the handlers answer in order: Stand By,
			// Hibernate, Cancel on Restart, and Log Off. The power calls are read from
			// Rig.NativeOutput's output.
			string strOut = Rig.NativeOutput(() => seen = Rig.Dialogs(() =>
			{
				foreach (string strButton in new string[] { "standbyButton", "standbyButton", "restartButton", "logoffButton" })
					Rig.Call(Rig.Get(mf, strButton), "OnClick", EventArgs.Empty);
			}, f => Rig.Press(f, "Stand By"), f => Rig.Press(f, "Hibernate"), f => Rig.Press(f, "Cancel"), f => Rig.Press(f, "Log Off")));
			Rig.Pump(() => mf.IsDisposed, 2000);
			Done(mf);

			// The captured titles are the dialogs' captions, one for each click, and the Restart
			// dialog still appears even though it is cancelled.
			Assert.Equal(new string[] { "Stand By", "Stand By", "Restart", "Log Off" }, seen);
			Assert.Contains("SetSuspendState(hibernate=0", strOut);
			Assert.Contains("SetSuspendState(hibernate=1", strOut);
			// ExitWindowsEx flag 0 is EWX_LOGOFF. The absence of flag 2, EWX_REBOOT, shows that
			// the cancelled Restart did nothing.
			Assert.Contains("ExitWindowsEx(flags=0", strOut);
			Assert.DoesNotContain("ExitWindowsEx(flags=2", strOut);
			Assert.True(mf.IsDisposed);
		}

		/// <summary>A bar started with auto-hide on in prefs and its hide timer cut to 200 ms.</summary>
		static MainForm AutoHideBar(params string[] strNone)
		{
			PrefsClass prefs = Rig.Prefs(new string[0], strNone, new string[0]);
			prefs.pnPrefs.AutoHide = true;
			PrefsSerializer.Serialize(ref prefs);
			// The hide timer is shortened after the bar starts, so the auto-hide tests finish in
			// well under a second per hide.
			MainForm mf = Rig.Bar();
			((System.Windows.Forms.Timer)Rig.Get(mf, "timer1")).Interval = 200;
			return mf;
		}

		[Fact]
		public void AutoHideHidesTheBarToTheTrayAndAClickBringsItBack()
		{
			MainForm mf = AutoHideBar();
			// A second form that takes activation moves focus away from the bar, which starts the
			// hide timer.
			Form other = new Form();
			try
			{
				other.Show();
				other.Activate();
				Rig.Pump(() => !mf.Visible, 3000);
				JCMLib.NotifyIconEx tray = (JCMLib.NotifyIconEx)Rig.Get(mf, "hideIcon");
				Assert.False(mf.Visible);
				Assert.True(tray.Visible);
				// Docked on the primary screen, the hidden bar gives back its app-bar space.
				Assert.False(mf.IsAppBarRegistered());

				// The private click handler is called directly, standing for a click on the tray
				// icon.
				mf.GetType().GetMethod("hideIcon_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mf, new object[] { tray, EventArgs.Empty });
				Assert.True(mf.Visible);
				Assert.False(tray.Visible);
				Assert.True(mf.IsAppBarRegistered());
				// Once it is registered again, the bar returns to its docked position on the right
				// edge.
				Assert.Equal(Work.Right - 156, mf.Left);
			}
			finally { other.Close(); Done(mf); }
		}

		[Fact]
		public void ProgramPreferencesTurnAutoHideOffAndOnAndCancelLeavesIt()
		{
			MainForm mf = AutoHideBar();
			// Opens Program Preferences, sets checkBox5 to bHide and presses the given button. The
			// results below show that checkBox5 controls auto-hide.
			Action<bool, string> Answer = (bHide, strButton) => Rig.Dialogs(() => Rig.Click(mf, "Program Preferences"), f =>
			{
				((CheckBox)Rig.Get(f, "checkBox5")).Checked = bHide;
				Rig.Press(f, strButton);
			});
			try
			{
				Answer(false, "OK");
				// Cancel must leave auto-hide off even though the box was ticked, so a
				// deactivation afterwards must not hide the bar.
				Answer(true, "Cancel");
				// Without a window manager the bar is not told when focus moves away; raise it.
				Rig.Call(mf, "OnDeactivate", EventArgs.Empty);
				Rig.Pump(() => !mf.Visible, 1000);
				Assert.True(mf.Visible);

				Answer(true, "OK");
				// Doing this twice shows that restoring from the tray leaves auto-hide working for
				// the next deactivation.
				for (int i = 0; i < 2; i++)
				{
					Rig.Call(mf, "OnDeactivate", EventArgs.Empty);
					Rig.Pump(() => !mf.Visible, 3000);
					Assert.False(mf.Visible);
					Rig.Call(mf, "hideIcon_Click", Rig.Get(mf, "hideIcon"), EventArgs.Empty);
				}
			}
			finally { Done(mf); }
		}

		[Fact]
		public void AComponentsDialogHoldsOffAutoHideUntilItResumes()
		{
			MainForm mf = AutoHideBar(Rig.A);
			try
			{
				object a = Rig.Components(mf, "outerComponentContainer1")[0];
				// While A's Hold is true the bar must stay visible past the 200 ms timer.
				// Releasing it must leave bAutoHide set.
				a.GetType().GetMethod("Hold").Invoke(a, new object[] { true });
				Rig.Pump(() => !mf.Visible, 1000);
				Assert.True(mf.Visible);
				a.GetType().GetMethod("Hold").Invoke(a, new object[] { false });
				Assert.True((bool)Rig.Get(mf, "bAutoHide"));
			}
			finally { Done(mf); }
		}

		[Fact]
		public void ComponentThatThrowsIsReportedWithItsSupportAndTheBalloonListsTheFailures()
		{
			// Each of the two Rig.T entries gives its own Component Error dialog, and only A and B
			// remain in the saved prefs.
			Rig.Prefs(new string[0], new string[] { Rig.T, Rig.A, Rig.T, Rig.B }, new string[0]);
			MainForm mf = null;
			string strTexts = "", strFailed = "";
			List<string> seen = Rig.Dialogs(() => mf = Rig.Bar(), f => { strTexts = Texts(f); Rig.Press(f, "Close"); });
			try
			{
				Assert.Equal(new string[] { "Component Error", "Component Error" }, seen);
				Assert.Contains(Rig.T + " caused an error", strTexts);
				Assert.Contains("T will not load", strTexts);
				Assert.Contains("Support e-mail: help@bar.example", strTexts);
				Assert.Contains("Support site: http://bar.example/help", strTexts);
				Assert.Equal(2, Rig.Components(mf, "outerComponentContainer1").Count);
				Assert.Equal(new string[] { Rig.A, Rig.B }, Names(Rig.Saved().igNonePin.ifFeature));

				// A fresh NotifyIconEx stands in for the sender, and the handler opens the
				// Component Load Failure list.
				seen = Rig.Dialogs(() => Rig.Call(mf, "IgnoreIcon_BalloonClick", new JCMLib.NotifyIconEx(), EventArgs.Empty), f =>
				{
					strFailed = string.Join(",", ((ListBox)Rig.Get(f, "listBox1")).Items.Cast<object>()) + "|" + Texts(f);
					Rig.Ok(f);
				});
				Assert.Equal(new string[] { "Component Load Failure" }, seen);
				Assert.StartsWith(Rig.T + "," + Rig.T + "|", strFailed);
				Assert.Contains("System.Reflection.TargetInvocationException (the component was removed from the bar)", strFailed);
			}
			finally { Done(mf); }
		}

		[Fact]
		public void UpdateCheckTellsOfANewerVersionAndIsSilentWithoutAServer()
		{
			// Binding to port 0 makes the system pick a free port, which is then released for the
			// HttpListener to use.
			TcpListener tl = new TcpListener(IPAddress.Loopback, 0);
			tl.Start();
			int nPort = ((IPEndPoint)tl.LocalEndpoint).Port;
			tl.Stop();
			HttpListener hl = new HttpListener();
			hl.Prefixes.Add("http://127.0.0.1:" + nPort + "/");
			hl.Start();
			new Thread(() =>
			{
				try
				{
					HttpListenerContext ctx = hl.GetContext();
					byte[] answer = System.Text.Encoding.ASCII.GetBytes(ctx.Request.Url.AbsolutePath == "/version" ? "9.0.0.0" : "");
					ctx.Response.OutputStream.Write(answer, 0, answer.Length);
					ctx.Response.Close();
				}
				catch (Exception) { }
			}).Start();
			PrefsClass prefs = Rig.Prefs(new string[0], new string[0], new string[0]);
			prefs.pnPrefs.CheckForUpdates = true;
			prefs.pnPrefs.UpdateServer = "http://127.0.0.1:" + nPort;
			PrefsSerializer.Serialize(ref prefs);
			MainForm mf = null;
			// The pump gives the update check up to 3 s, and its one dialog is answered with OK.
			List<string> seen = Rig.Dialogs(() => { mf = Rig.Bar(); Rig.Pump(() => false, 3000); }, Rig.Ok);
			Done(mf);
			hl.Stop();
			Assert.Single(seen);
			Assert.StartsWith("Dashboard Update: A newer version of Dashboard (9.0.0.0) is available. You are running version 2.0.0.0.", seen[0]);

			// The listener has stopped, so this second bar finds no server and must show nothing.
			seen = Rig.Dialogs(() => { mf = Rig.Bar(); Rig.Pump(() => false, 2000); });
			Done(mf);
			Assert.Empty(seen);
		}

		static void Send(int nMessage, int nLParam)
		{
			string strExe = Path.Combine(Rig.Bin, Rig.Id + "Send.exe");
			// The sender program is built only once per run Id and reused afterwards. It looks up
			// the bar's window by its title and calls SendMessage, which does not return until the
			// bar has handled the message.
			if (!File.Exists(strExe))
				Rig.Build(strExe, @"using System; using System.Runtime.InteropServices;
class Send
{
	[DllImport(""user32.dll"")] static extern uint FindWindow(string c, string w);
	[DllImport(""user32.dll"")] static extern int SendMessage(int h, int m, int w, int l);
	static void Main(string[] a) { SendMessage((int)FindWindow(null, ""Codename: Dashboard""), int.Parse(a[0]), 0, int.Parse(a[1])); }
}");
			// Arguments are the message number followed by the lParam, which the program parses
			// with int.Parse.
			Rig.Mono(strExe, nMessage + " " + nLParam);
		}

		static void WndProc(MainForm mf, int nMessage)
		{
			// Calls the bar's protected WndProc directly on the test thread, with zero wParam and
			// lParam, instead of going through the window's message queue.
			mf.GetType().GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mf, new object[] { Message.Create(mf.Handle, nMessage, IntPtr.Zero, IntPtr.Zero) });
		}

		[Fact]
		public void MessagesFromAnotherProcessLoadTheNewComponentRedockCloseAndRestart()
		{
			Rig.Prefs(new string[0], new string[] { Rig.A }, new string[0]);
			MainForm mf = Rig.Bar();
			try
			{
				// An installer appends the new component to the unpinned list, then tells the bar.
				PrefsClass prefs = Rig.Saved();
				// The test appends B to the saved unpinned list itself, then sends message 1024
				// with lParam 0 to make the bar load it.
				prefs.igNonePin.AddFeature(Rig.B, 100, "Dashboard Component");
				PrefsSerializer.Serialize(ref prefs);
				List<string> seen = Rig.Dialogs(() => { Send(1024, 0); Rig.Pump(() => Rig.Components(mf, "outerComponentContainer1").Count == 2, 5000); }, Rig.Ok);
				Assert.Equal(new string[] { "Install Done: Component installation is complete." }, seen);
				Assert.Equal(Class(Rig.B), Rig.Components(mf, "outerComponentContainer1")[1].GetType().Name);
				// A component that fails to load at once is listed with the failures.
				prefs = Rig.Saved();
				prefs.igNonePin.AddFeature(Rig.Id + "Gone.dll", 100, "Dashboard Component");
				PrefsSerializer.Serialize(ref prefs);
				// The missing DLL is added to the ignored list at index 0 without any dialog.
				WndProc(mf, 1024);
				Assert.EndsWith(Rig.Id + "Gone.dll", ((ArrayList)Rig.Get(mf, "alIgnoredComponents"))[0].ToString());
				// So is one that fails while it starts: reported, not announced as installed.
				prefs = Rig.Saved();
				prefs.igNonePin.AddFeature(Rig.I, 100, "Dashboard Component");
				PrefsSerializer.Serialize(ref prefs);
				// A component that fails while it starts gives one Component Error dialog and is
				// added after the missing DLL in the ignored list.
				Assert.Equal(new string[] { "Component Error" }, Rig.Dialogs(() => WndProc(mf, 1024)));
				Assert.EndsWith(Rig.I, ((ArrayList)Rig.Get(mf, "alIgnoredComponents"))[1].ToString());

				// An empty dock screen is the primary screen.
				prefs = Rig.Saved();
				// Side Left with an empty DockScreen is written first, and message 126 then makes
				// the bar dock again from prefs.
				prefs.pnPrefs.strSide = "Left";
				prefs.pnPrefs.DockScreen = "";
				PrefsSerializer.Serialize(ref prefs);
				Send(126, 0);
				Rig.Pump(() => mf.Left == Work.Left, 3000);
				Assert.Equal(Work.Left, mf.Left);

				// Mono's own 1025, its mouse-enter, is followed by a mouse move and closes nothing.
				WndProc(mf, 1025);
				// Message 512 follows 1025 within the same pump, and the bar must still be open
				// 300 ms later.
				WndProc(mf, 512);
				Rig.Pump(() => false, 300);
				Assert.False(mf.IsDisposed);
				// The same 1025 sent by the external program, with nothing after it, does close
				// the bar.
				Send(1025, 0);
				Rig.Pump(() => mf.IsDisposed, 5000);
				Assert.True(mf.IsDisposed);

				mf = Rig.Bar();
				List<int> before = Rig.Running();
				// With lParam 1 the bar asks for a restart. After OK it starts dbstart.exe with
				// 1500 and closes.
				seen = Rig.Dialogs(() => { Send(1024, 1); Rig.Pump(() => mf.IsDisposed, 5000); }, Rig.Ok);
				Assert.Equal(new string[] { "Restart Required: Dashboard must restart to complete installation of this component. Click OK to restart Dashboard." }, seen);
				Assert.Contains("dbstart.exe 1500", Rig.Relaunched(before));
				Assert.True(mf.IsDisposed);
			}
			finally { Done(mf); }
		}

		[Fact]
		public void ExitRequestClosesTheBarWhileAddRemoveIsOpen()
		{
			Rig.Prefs(new string[0], new string[] { Rig.A }, new string[0]);
			string strExe = Path.Combine(Rig.Bin, Rig.Id + "Modal.exe"), strOut = Path.GetTempFileName();
			// The bar runs in a child process so that the modal Add/Remove dialog cannot block the
			// test's own thread. Every 300 ms the child writes "modal" while its bar is disabled,
			// otherwise an empty string, and keeps clicking Add/Remove Components until the dialog
			// opens.
			Rig.Build(strExe, @"using System; using System.IO; using System.Reflection; using System.Windows.Forms; using QuaviLor.Dashboard.UI;
class Modal
{
	[STAThread]
	static void Main()
	{
		MainForm mf = new MainForm(new SplashScreen());
		Timer t = new Timer();
		t.Interval = 300;
		t.Tick += delegate
		{
			File.WriteAllText(Environment.GetEnvironmentVariable(""BAR_OUT""), mf.Enabled ? """" : ""modal"");
			if (!mf.Enabled) return;
			foreach (MenuItem mi in ((ContextMenu)typeof(MainForm).GetField(""contextMenu1"", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mf)).MenuItems)
				if (mi.Text == ""Add/Remove Components"") mi.PerformClick();
		};
		t.Start();
		Application.Run(mf);
	}
}", "dashboard.exe", "AppBars.dll", "QuaviLor.Dashboard.Components.dll");
			System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + strExe + "\"");
			psi.UseShellExecute = false;
			// The child finds its output file through the BAR_OUT environment variable.
			psi.EnvironmentVariables["BAR_OUT"] = strOut;
			System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi);
			try
			{
				Rig.Pump(() => File.ReadAllText(strOut) == "modal", 20000);
				// Message 1025 is sent only once the dialog is open, so exit is tested while the
				// modal dialog is up. The child must then exit within 10 s.
				Send(1025, 0);
				Assert.True(p.WaitForExit(10000));
			}
			finally
			{
				// A child that has not exited is killed, so it cannot outlive a failed test.
				if (!p.HasExited) p.Kill();
				File.Delete(strOut);
			}
		}

		[Fact]
		public void ComponentsFindAndMessageEachOtherThroughTheContainer()
		{
			Rig.Prefs(new string[0], new string[] { Rig.A, Rig.B }, new string[0]);
			MainForm mf = Rig.Bar();
			try
			{
				ArrayList none = Rig.Components(mf, "outerComponentContainer1");
				MethodInfo ask = none[0].GetType().GetMethod("Ask");
				// A's Ask sends a message, addressed by class name, through the container, and
				// gets back MessageReceived when B exists.
				Assert.Equal(ComponentMessageResult.MessageReceived, ask.Invoke(none[0], new object[] { Class(Rig.B) }));
				// B keeps the sender's class name and the text in its Got field, for example
				// ArA…:hi.
				Assert.Equal(Class(Rig.A) + ":hi", Field(none[1], "Got"));
				// A name that matches no loaded component gives MESSAGE_FAILED rather than an
				// exception.
				Assert.Equal(ComponentMessageResult.MESSAGE_FAILED, ask.Invoke(none[0], new object[] { "NoSuchComponent" }));
			}
			finally { Done(mf); }
		}

		[Fact]
		public void CheckCredentialsLetsInOnlyCallersWithDashboardsKey()
		{
			Assembly asmDashboard = typeof(MainForm).Assembly;
			IMainFormCred.CheckCredentials(typeof(ComponentControl).Assembly, asmDashboard);
			// The core library's assembly is refused with DashboardSecurityException, while the
			// components assembly above passes.
			Assert.Throws<DashboardSecurityException>(() => IMainFormCred.CheckCredentials(typeof(object).Assembly, asmDashboard));
		}
	}
}
