using System;
using System.IO;
using System.Diagnostics;
using System.Timers;
using Microsoft.Win32;
using System.Windows.Forms;
using QuaviLor.Dashboard.Installer;

namespace QuaviLor.Dashboard
{
	public class AppStart
	{
		static System.Timers.Timer mainTimer = new System.Timers.Timer();

		[STAThread]
		static void Main(string[] args)
		{
			bool doInstall = false; //it must not install default Dashboard componentset, by default
			String settingsDir = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Dashboard";
			String prefsFile = settingsDir + @"\prefs.xml";
			string compPrefDir = settingsDir + @"\ComponentPrefs";
			string dulDir = settingsDir + @"\DulComponents";

			if (!Directory.Exists(settingsDir))
				Directory.CreateDirectory(settingsDir);
			if (!Directory.Exists(compPrefDir))
				Directory.CreateDirectory(compPrefDir);

			// Without the installer's key or value this is a first run, which writes them.
			RegistryKey dbkey = Registry.CurrentUser.CreateSubKey("Software\\STOP Network Productions\\Dashboard");
			String firstRun = dbkey.GetValue("FirstRun", "true").ToString();
			PrefsClass prefs;

			if (firstRun == "true")
			{
				// On first run stale compiled .dul components are removed before preferences are
				// checked.
				if (Directory.Exists(dulDir)) Directory.Delete(dulDir, true);

				firstRun = "false";
				dbkey.SetValue("FirstRun", firstRun);
				prefs = new PrefsClass();

				if (File.Exists(prefsFile))
				{
					//check for old version
					PrefsSerializer.Deserialize(ref prefs);
					// Only preferences at version 2 are kept; any other version is replaced by
					// fresh defaults.
					if (prefs.Version != 2)
					{
						MessageBox.Show("Dashboard has detected an older version of Dashboard's preferences on this computer. Dashboard must recreate it to finish setting up. You will need to reinstall any components you previously had installed.", "Old Version Detected", MessageBoxButtons.OK, MessageBoxIcon.Information);
						prefs = new PrefsClass();
						prefs.Version = 2;
						PrefsSerializer.Serialize(ref prefs);
					}
				}
				else
				{
					doInstall = true;
					PrefsSerializer.Serialize(ref prefs);
				}

				if (doInstall)
				{
					DefaultComponentInstall.InstallDefaultSet();
					// After installing the default set the program exits without starting the main
					// program.
					return;
				}
			}
			dbkey.Close();

			int delayTime = 1;

			try
			{
				// A missing or non-numeric first argument, or one too large for an int, skips the
				// delay and starts the main program directly with the same arguments.
				delayTime = Convert.ToInt32(args[0]);
			}
			catch (IndexOutOfRangeException)
			{
				StartApplication(args);
				return;
			}
			catch (FormatException)
			{
				StartApplication(args);
				return;
			}
			catch (OverflowException)
			{
				StartApplication(args);
				return;
			}

			// One-shot: without AutoReset false the relaunch would fire on every interval.
			mainTimer.AutoReset = false;
			// The first argument is the delay in milliseconds; e.g. "5000" waits five seconds
			// before relaunching, and 0 or less relaunches at once.
			mainTimer.Interval = Math.Max(delayTime, 1);
			mainTimer.Elapsed += new ElapsedEventHandler(mainTimer_Elapsed);
			mainTimer.Start();

			// A message loop with no form keeps the process alive until the timer calls
			// Application.Exit.
			Application.Run();
		}

		private static void mainTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			System.Diagnostics.Process.Start(Application.StartupPath + "/dbstart.exe");
			Application.Exit();
		}

		private static void StartApplication(string[] args)
		{
			AppDomainSetup domSet = new AppDomainSetup();
			domSet.ApplicationBase = Application.StartupPath;
			domSet.ConfigurationFile = Application.StartupPath + "\\dashboard.exe.config";
			domSet.DisallowBindingRedirects = false;
			domSet.DisallowPublisherPolicy = false;
			domSet.CachePath = Path.GetTempPath() + "DashboardShadow";
			domSet.LoaderOptimization = LoaderOptimization.NotSpecified;
			domSet.ShadowCopyFiles = "true";
			// Downloaded components resolve only because this folder lies beneath ApplicationBase.
			domSet.PrivateBinPath = Application.StartupPath + "\\Downloaded Components";
			// Shadow-copying both folders lets downloaded components be replaced while the main
			// program has them loaded.
			domSet.ShadowCopyDirectories = Application.StartupPath + ";" + Application.StartupPath + "\\Downloaded Components";

			AppDomain newDomain = AppDomain.CreateDomain("Dashboard_1_2", null, domSet);
			newDomain.ExecuteAssembly(Application.StartupPath + "/dashboard.exe", null, args);
		}
	}
}
