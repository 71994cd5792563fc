// Stand-in for the Windows installer: writes the registry values Dashboard reads. FirstRun and
// the Run key are made only when missing; Path always names this program's folder, the install.
// It also makes the user's Quick Launch folder, which Windows always has.
using System;
using System.IO;
using Microsoft.Win32;

namespace setup
{
	class Setup
	{
		static void Main()
		{
			RegistryKey rkUser = Registry.CurrentUser.CreateSubKey(@"Software\STOP Network Productions\Dashboard");
			if (rkUser.GetValue("FirstRun") == null)
				rkUser.SetValue("FirstRun", "true");
			rkUser.Close();

			RegistryKey rkMachine = Registry.LocalMachine.CreateSubKey(@"Software\IxveBex\Dashboard");
			rkMachine.SetValue("Path", Path.GetDirectoryName(typeof(Setup).Assembly.Location));
			rkMachine.Close();

			Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").Close();
			Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				"Microsoft/Internet Explorer/Quick Launch"));
		}
	}
}
