using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using QuaviLor.Dashboard.Installer;
using QuaviLor.Dashboard.UI;

[assembly: AssemblyVersion("2.0.0.0")]

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// dashboard.exe, started by dbstart.exe in its own AppDomain with dbstart's arguments.
	/// </summary>
	public class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			// A package argument only installs: a pims:// link is downloaded first, a file path is
			// installed from disk.
			if(args.Length > 0)
			{
				if(args[0].ToLower().StartsWith("pims://"))
					ComponentInstall.InstallFromInternet(args[0]);
				else
					ComponentInstall.InstallFromFileWithDialog(args[0]);
				return;
			}

			PrefsClass prefs = new PrefsClass();
			PrefsSerializer.Deserialize(ref prefs);
			SplashScreen splash = new SplashScreen();
			if(prefs.pnPrefs.ShowSplash)
			{
				splash.Show();
				splash.Refresh();
			}

			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
			try
			{
				Application.Run(new MainForm(splash));
			}
			catch(DashboardThemeException)
			{
				// As MainForm's messages say: the default theme is applied and Dashboard restarts.
				PrefsSerializer.Deserialize(ref prefs);
				prefs.pnPrefs.strCurrentTheme = "V12";
				PrefsSerializer.Serialize(ref prefs);
				Process.Start(Application.StartupPath + "/dbstart.exe", "1500");
			}
		}

		private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			// A theme error leaves the message loop so that Main can restart with the default
			// theme; anything else is only reported, as Mono does without a handler.
			if(e.Exception is DashboardThemeException)
				throw e.Exception;
			Console.Error.WriteLine(e.Exception);
		}
	}
}
