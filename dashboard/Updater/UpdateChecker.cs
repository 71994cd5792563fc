using System;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.Updater
{
	/// <summary>
	/// Asks the update server in prefs (UpdateServer) for the newest Dashboard version: a GET of
	/// UpdateServer/version answers with a version number as plain text.
	/// </summary>
	public class UpdateChecker
	{
		public static void CheckForUpdates()
		{
			// The server is asked on a thread of its own; its answer is shown on the calling (UI)
			// thread.
			Thread tCheck = new Thread(new ParameterizedThreadStart(Check));
			tCheck.IsBackground = true;
			tCheck.Start(SynchronizationContext.Current ?? new SynchronizationContext());
		}

		private static void Check(object objUI)
		{
			PrefsClass prefs = new PrefsClass();
			PrefsSerializer.Deserialize(ref prefs);
			Version vNewest;
			try
			{
				vNewest = new Version(new WebClient().DownloadString(prefs.pnPrefs.UpdateServer.TrimEnd('/') + "/version").Trim());
			}
			catch (Exception)
			{
				// No server, or no answer it understands: the check is silent.
				return;
			}
			Version vCurrent = Assembly.GetExecutingAssembly().GetName().Version;
			if (vNewest > vCurrent)
				((SynchronizationContext)objUI).Post(new SendOrPostCallback(ShowNewer), "A newer version of Dashboard (" + vNewest.ToString() + ") is available. You are running version " + vCurrent.ToString() + ". Visit " + prefs.pnPrefs.UpdateServer + " to download it.");
		}

		private static void ShowNewer(object objText)
		{
			MessageBox.Show((string)objText, "Dashboard Update", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
