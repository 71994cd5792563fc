/*
 * Installs component packages through ComponentInstall from a file and from pims links, downloads
 * packages without installing them, and builds packages from a creator project. Each test gets its
 * own temporary folder and a random component name, so Dispose can remove by name prefix what it
 * put into the shared Downloaded Components and Images folders. Answer runs a timer that closes
 * each modal dialog with the next queued result and records what the dialog showed. lSeen then
 * proves which dialogs appeared and in what order. Serve starts a local HTTP server over the
 * temporary folder for the download cases.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Installer;
using QuaviLor.Dashboard.PimsxmlCreator;
using Xunit;

namespace Dashboard.Tests.Install
{
	/// <summary>
	/// P1-P3: packages installed through ComponentInstall as dashboard.exe's Main calls it, into
	/// the install root the setup stand-in writes, with every dialog answered like a user would.
	/// </summary>
	public class InstallTests : IDisposable
	{
		const int nPort = 18091;
		readonly string strDir = Path.Combine(Path.GetTempPath(), "installtests-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Eight hex digits of a new GUID keep file names apart between tests.
		/// </summary>
		readonly string strName = "Inst" + Guid.NewGuid().ToString("N").Substring(0, 8);
		readonly string strComponents = Path.Combine(Application.StartupPath, "Downloaded Components");
		readonly string strImages = Path.Combine(Application.StartupPath, "Images");
		readonly List<string> lSeen = new List<string>();

		public InstallTests()
		{
			Directory.CreateDirectory(strDir);
			// setup.exe runs in this AppDomain before each test, and a fresh prefs file is then
			// written so every test starts with no installed features.
			AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(Application.StartupPath, "setup.exe"));
			Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Dashboard"));
			PrefsClass prefs = new PrefsClass();
			PrefsSerializer.Serialize(ref prefs);
		}

		public void Dispose()
		{
			Directory.Delete(strDir, true);
			// Only files beginning with this test's name are deleted.
			foreach (string strFile in Directory.GetFiles(strComponents, strName + "*"))
				File.Delete(strFile);
			foreach (string strFile in Directory.GetFiles(strImages, strName + "*"))
				File.Delete(strFile);
		}

		string Dll { get { return Path.Combine(strComponents, strName + ".dll"); } }

		/// <summary>A package of a component DLL and its icon, and an image, as the creator builds it.</summary>
		string Package(bool bEmpty)
		{
			string strProject = Path.Combine(strDir, "p.pxp");
			// The DLL is a copy of the assembly holding Pimsxml, so installed bytes can be
			// compared with a known file; the icon and image are small text files.
			File.Copy(typeof(Pimsxml).Assembly.Location, Path.Combine(strDir, strName + ".dll"));
			File.WriteAllText(Path.Combine(strDir, strName + ".png"), "icon");
			File.WriteAllText(Path.Combine(strDir, strName + "Back.png"), "image");
			// With bEmpty the project names a main file but lists no files. Otherwise the DLL and
			// icon go to the default folder and the image to Images.
			File.WriteAllText(strProject, "<PimsxmlProject><ComponentName>Greeter</ComponentName><Publisher>Me</Publisher>" +
				"<SupportURL>http://127.0.0.1/greeter</SupportURL><SupportEmail>me@127.0.0.1</SupportEmail>" +
				"<Description>Says hello</Description><MainFile>" + strName + ".dll</MainFile>" + (bEmpty ? "" :
				"<File>" + strDir + "/" + strName + ".dll</File><File>" + strDir + "/" + strName + ".png</File>" +
				"<File folder=\"Images\">" + strDir + "/" + strName + "Back.png</File>") + "</PimsxmlProject>");
			string strPackage = Path.Combine(strDir, "p.pimsxml");
			// MainForm builds the package from the project and is disposed once Build has written
			// it.
			using (MainForm f = new MainForm(strProject))
				f.Build(strPackage);
			return strPackage;
		}

		static PrefsClass Prefs()
		{
			PrefsClass prefs = new PrefsClass();
			PrefsSerializer.Deserialize(ref prefs);
			return prefs;
		}

		/// <summary>Answers each modal dialog in turn (not the download form), keeping its caption.</summary>
		Timer Answer(params DialogResult[] answers)
		{
			Queue<DialogResult> q = new Queue<DialogResult>(answers);
			Timer t = new Timer();
			t.Interval = 150;
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
					if (f.Modal && f.Visible && !(f is ComponentDownloadForm))
					{
						// Install forms are recorded as name/publisher, and other dialogs by
						// caption.
						lSeen.Add(f is InstallComponentForm ? f.Controls["lblName"].Text + "/" + f.Controls["lblPublisher"].Text : f.Text);
						// Once the queue is empty, any further dialog gets Cancel.
						f.DialogResult = q.Count > 0 ? q.Dequeue() : DialogResult.Cancel;
						// Only one dialog is answered per tick, so a dialog opened by that answer
						// is seen on a later tick.
						break;
					}
			};
			t.Start();
			// Callers dispose the timer with using, which stops it.
			return t;
		}

		static Process Serve(string strFolder)
		{
			Process p = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Application.StartupPath, "../stubs/httpserver/serve.py") + "\" \"" + strFolder + "\" " + nPort) { UseShellExecute = false, RedirectStandardError = true });
			// Readiness is polled by connecting up to 50 times, 100 ms apart, about 5 seconds; the
			// process is returned even if it never accepted.
			for (int n = 0; n < 50; n++)
				try { new TcpClient("127.0.0.1", nPort).Close(); break; }
				catch (SocketException) { System.Threading.Thread.Sleep(100); }
			return p;
		}

		[Fact]
		public void P1_FileInstallsEveryFileAndWritesPrefs()
		{
			string strPackage = Package(false);
			using (Answer(DialogResult.OK, DialogResult.OK))
				ComponentInstall.InstallFromFileWithDialog(strPackage);

			// One confirmation shows the package's name and publisher, and Install Done follows.
			Assert.Equal(new[] { "Greeter/Me", "Install Done" }, lSeen);
			Assert.Equal(File.ReadAllBytes(typeof(Pimsxml).Assembly.Location), File.ReadAllBytes(Dll));
			Assert.True(File.Exists(Path.Combine(strComponents, strName + ".png")));
			Assert.True(File.Exists(Path.Combine(strImages, strName + "Back.png")));
			ExtraPimsXml extra = null;
			ExtraSerializer.Deserialize(ref extra, Dll + ".extra");
			Assert.Equal("me@127.0.0.1", extra.SupportEmail);
			PrefsClass prefs = Prefs();
			Assert.Equal(strName + ".dll", prefs.igNonePin.ifFeature[0].DLLName);
			// All three packaged files become dependencies, with the image third.
			Assert.Equal(3, prefs.dcDepends.Count);
			Assert.Equal(strName + "Back.png", prefs.dcDepends[2].Name);
		}

		[Fact]
		public void P2_LinkDownloadsWithTheProgressFormAndInstalls()
		{
			string strPackage = Package(false);
			Process server = Serve(strDir);
			try
			{
				// Answer skips the download form, so the three results go to the link
				// confirmation, the install form and Install Done.
				using (Answer(DialogResult.OK, DialogResult.OK, DialogResult.OK))
					ComponentInstall.InstallFromInternet("pims://127.0.0.1:" + nPort + "/p.pimsxml");
			}
			finally { server.Kill(); server.WaitForExit(); }

			Assert.Equal(new[] { "Install Dashboard Component", "Greeter/Me", "Install Done" }, lSeen);
			Assert.True(File.Exists(Dll));
			Assert.Equal(strName + ".dll", Prefs().igNonePin.ifFeature[0].DLLName);
		}

		[Theory]
		[InlineData("p.pimsxml", true)]
		[InlineData("missing.pimsxml", false)]
		public void P2_SaveOnlyDownloadsThePackage(string strUrl, bool bFound)
		{
			string strPackage = Package(false);
			string strSaved = Path.Combine(strDir, "saved.pimsxml");
			Process server = Serve(strDir);
			try
			{
				ComponentDownloadForm dl = new ComponentDownloadForm();
				dl.ComponentUrl = "pims://127.0.0.1:" + nPort + "/" + strUrl;
				dl.Filename = strSaved;
				dl.ShowDialog();
			}
			finally { server.Kill(); server.WaitForExit(); }

			// A file missing on the server still leaves a saved file, but an empty one.
			Assert.Equal(bFound ? File.ReadAllBytes(strPackage) : new byte[0], File.ReadAllBytes(strSaved));
			Assert.False(File.Exists(Dll));
		}

		[Fact]
		public void P3_CreatorBuildsThePackageFromTheProject()
		{
			Pimsxml p = new Pimsxml();
			p.Deserialize(Package(false));

			Assert.Equal("Greeter", p.ComponentName);
			Assert.Equal("http://127.0.0.1/greeter", p.SupportURL);
			Assert.Equal("Says hello", p.Description);
			Assert.Equal(strName + ".dll", p.MainFile);
			Assert.Equal(3, p.NumberOfFiles);
			Assert.Equal(strName + "Back.png", p.GetFileName(2));
			// A file listed without a folder attribute is put in Components.
			Assert.Equal("Components", p.GetFileFolder(1));
			Assert.Equal("Images", p.GetFileFolder(2));
		}

		[Fact]
		public void InvalidFileGetsTheInvalidMessageAndAFailedDownloadIsNotInstalled()
		{
			string strInvalid = Path.Combine(strDir, "invalid.pimsxml");
			File.WriteAllText(strInvalid, "not a package");
			using (Answer(DialogResult.OK, DialogResult.OK, DialogResult.OK))
			{
				ComponentInstall.InstallFromFileWithDialog(strInvalid);
				// No server is started here, so the link download fails and Download Failed is
				// shown instead of an install.
				ComponentInstall.InstallFromInternet("pims://127.0.0.1:" + nPort + "/none.pimsxml");
			}

			Assert.Equal(new[] { "Invalid PimsXml file", "Install Dashboard Component", "Download Failed" }, lSeen);
			Assert.Empty(Prefs().igNonePin.ifFeature ?? new InstalledFeature[0]);
		}

		[Fact]
		public void EmptyPackageInstallsNothingAndAddsNoPrefs()
		{
			string strPackage = Package(true);
			using (Answer(DialogResult.OK, DialogResult.OK))
				ComponentInstall.InstallFromFileWithDialog(strPackage);

			// Nothing to install follows the confirmation, and no feature is added.
			Assert.Equal(new[] { "Greeter/Me", "Nothing to install" }, lSeen);
			Assert.Empty(Prefs().igNonePin.ifFeature ?? new InstalledFeature[0]);
		}

		[Theory]
		[InlineData(DialogResult.Yes)]
		[InlineData(DialogResult.No)]
		public void SecondInstallAsksToOverwrite(DialogResult answer)
		{
			string strPackage = Package(false);
			using (Answer(DialogResult.OK, DialogResult.OK, DialogResult.OK, answer, DialogResult.OK))
			{
				ComponentInstall.InstallFromFileWithDialog(strPackage);
				// Overwriting the installed DLL with short text makes the second install find an
				// existing copy.
				File.WriteAllText(Dll, "older copy");
				ComponentInstall.InstallFromFileWithDialog(strPackage);
			}

			bool bYes = answer == DialogResult.Yes;
			// With No, the last queued OK is never used.
			Assert.Equal(bYes ? new[] { "Greeter/Me", "Install Done", "Greeter/Me", "Cannot Install Multiple", "Install Done" }
				: new[] { "Greeter/Me", "Install Done", "Greeter/Me", "Cannot Install Multiple" }, lSeen);
			// Only the copied assembly is longer than 100 bytes, so this shows whether the file
			// was replaced.
			Assert.Equal(bYes, File.ReadAllBytes(Dll).Length > 100);
			// Either way the prefs keep one feature and three dependencies.
			Assert.Single(Prefs().igNonePin.ifFeature);
			Assert.Equal(3, Prefs().dcDepends.Count);
		}
	}
}
