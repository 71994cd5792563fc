using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Security.Policy;
using System.Collections.Specialized;
using System.Runtime.Remoting; 

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// Enumerator class for installed applications
	/// </summary>
	public class AssemblyEnumerator
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public AssemblyEnumerator()
		{
		}
	
		/// <summary>
		/// Gets an array of AssemblyObject objects
		/// </summary>
		public AssemblyObject[] GetInstalledAssemblies()
		{
			ArrayList tmpAppArray = new ArrayList();
			StringCollection strDlls = new StringCollection();

			PrefsClass tmpFormPrefs = new PrefsClass();
			// The component list comes from saved preferences, not a folder scan. A pin group's
			// array is null when that group is empty.
			PrefsSerializer.Deserialize(ref tmpFormPrefs);

			if (tmpFormPrefs.igTopPin.ifFeature != null)
			{
				// Only the file name is kept, so the loader resolves each DLL against
				// ApplicationBase below. Order is top, none, then bottom pin, and duplicates are
				// kept.
				for (int i = 0 ; i < tmpFormPrefs.igTopPin.ifFeature.Length;i++)
					strDlls.Add(Path.GetFileName(tmpFormPrefs.igTopPin.ifFeature[i].DLLName));
			}
			if (tmpFormPrefs.igNonePin.ifFeature != null)
			{
				for (int i = 0 ; i < tmpFormPrefs.igNonePin.ifFeature.Length;i++)
					strDlls.Add(Path.GetFileName(tmpFormPrefs.igNonePin.ifFeature[i].DLLName));
			}
			if (tmpFormPrefs.igBottomPin.ifFeature != null)
			{
				for (int i = 0 ; i < tmpFormPrefs.igBottomPin.ifFeature.Length;i++)
					strDlls.Add(Path.GetFileName(tmpFormPrefs.igBottomPin.ifFeature[i].DLLName));
			}

			// Create a new app domain where we'll be listing the assemblies from
			AppDomainSetup domainsetup = new AppDomainSetup();
			domainsetup.ConfigurationFile = Application.StartupPath + @"\dashboard.exe.config";
			domainsetup.DisallowBindingRedirects = false;
			domainsetup.DisallowPublisherPolicy = false;
			domainsetup.LoaderOptimization = LoaderOptimization.NotSpecified;
			domainsetup.ApplicationBase = Application.StartupPath;
			// Assemblies loaded here can only be released by unloading this domain, which keeps
			// the inspected component DLLs out of this process's own domain.
			AppDomain newDomain = AppDomain.CreateDomain("dbdisco", null, domainsetup);

			// Create a new instance of the executor class
			AssemblyLoader loader = (AssemblyLoader)newDomain.CreateInstanceAndUnwrap("handler", "QuaviLor.Dashboard.AssemblyLoader");

			// Loop through each DLL and get its information

			string		strDll = "";
			string		strTitle = "";
			string		strEmail = "";
			string		strUrl = "";
			Bitmap		bmp = null;
			Icon		ico = null;
			bool		bValid = false;
			foreach (string strAsm in strDlls)
			{
				// Reset on each pass so a value the loader leaves untouched doesn't carry over
				// from the previous DLL.
				strDll = "";
				strTitle = "";
				strEmail = "";
				strUrl = "";
				bmp = null;
				ico = null;
				bValid = false;

				loader.GetAssemblyInformation(strAsm, ref bValid, ref strTitle, ref strDll, ref strEmail, ref strUrl, ref bmp, ref ico);
				// The loader's images live in newDomain: copy them here before it is unloaded.
				if (bmp != null)
					bmp = new Bitmap(bmp);
				if (ico != null)
				{
					MemoryStream msIcon = new MemoryStream();
					ico.Save(msIcon);
					msIcon.Position = 0;
					ico = new Icon(msIcon);
				}
				tmpAppArray.Add(new AssemblyObject(strAsm, strTitle, strEmail, strUrl, bmp, ico));
			}


			// Unloaded only after the loop, because the loader proxy can't be used once its domain
			// is gone.
			AppDomain.Unload(newDomain);

			//convert ArrayList to AssemblyObject array
			AssemblyObject[] appArray = new AssemblyObject[tmpAppArray.Count];
			for (int i = 0; i < tmpAppArray.Count; i++)
				appArray[i] = (AssemblyObject)tmpAppArray[i];

			return appArray;
		}
	}
}
