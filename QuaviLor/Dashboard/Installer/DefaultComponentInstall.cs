/*
 * Runs first-time setup: shows FirstRunForm modally, then starts dbstart.exe from the startup
 * folder with argument "1500" and exits this application.
 */
using System.Windows.Forms;
using System.Diagnostics;

namespace QuaviLor.Dashboard.Installer
{
	/// <summary>
	/// Summary description for DefaultComponentInstall.
	/// </summary>
	public class DefaultComponentInstall
	{
        public static void InstallDefaultSet()
        {
            FirstRunForm f = new FirstRunForm();
            f.ShowDialog();
            System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "/dbstart.exe","1500");
            Application.Exit();
        }

	}
}
