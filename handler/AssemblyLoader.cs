using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QuaviLor.Dashboard.Components.Attributes;
using QuaviLor.Dashboard.PimsxmlCreator;

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// Made inside a separate AppDomain so that inspecting a component DLL never loads it into the
	/// bar's own domain. Each method takes a bare file name in Downloaded Components and never
	/// throws: a file that cannot be read is simply not valid.
	/// </summary>
	public class AssemblyLoader : MarshalByRefObject
	{
		/// <summary>
		/// Returns whether the DLL holds a component; strName gets its title and strClass the
		/// component's class.
		/// </summary>
		public bool GetAssemblyInformation(string strFile, ref string strName, ref string strClass)
		{
			bool bValid = false;
			Type tComponent = Inspect(strFile, ref bValid, ref strName);
			if (tComponent != null)
				strClass = tComponent.FullName;
			return bValid;
		}

		/// <summary>
		/// Returns whether the DLL holds a component; fills in its title, its class's name, its
		/// assembly's version and whether it allows multiple copies.
		/// </summary>
		public bool GetAssemblyInformation(string strFile, ref string strTitle, ref string strClass, ref string strVersion, ref bool bMultiple)
		{
			bool bValid = false;
			Type tComponent = Inspect(strFile, ref bValid, ref strTitle);
			if (tComponent != null)
			{
				strClass = tComponent.Name;
				strVersion = tComponent.Assembly.GetName().Version.ToString();
				bMultiple = tComponent.IsDefined(typeof(AllowMultipleAttribute), false);
			}
			return bValid;
		}

		/// <summary>
		/// Fills in whether the DLL holds a component, its title, its path, the support e-mail
		/// and site from its .extra file, and its icon (a Bitmap or an Icon).
		/// </summary>
		public void GetAssemblyInformation(string strFile, ref bool bValid, ref string strTitle, ref string strDll,
			ref string strEmail, ref string strUrl, ref Bitmap bmp, ref Icon ico)
		{
			Inspect(strFile, ref bValid, ref strTitle, ref strDll, ref strEmail, ref strUrl, ref bmp, ref ico);
		}

		private Type Inspect(string strFile, ref bool bValid, ref string strTitle)
		{
			string strDll = "", strEmail = "", strUrl = "";
			Bitmap bmp = null;
			Icon ico = null;
			return Inspect(strFile, ref bValid, ref strTitle, ref strDll, ref strEmail, ref strUrl, ref bmp, ref ico);
		}

		private Type Inspect(string strFile, ref bool bValid, ref string strTitle, ref string strDll,
			ref string strEmail, ref string strUrl, ref Bitmap bmp, ref Icon ico)
		{
			bValid = false;
			string strFolder = Path.Combine(Application.StartupPath, "Downloaded Components");
			strDll = Path.Combine(strFolder, strFile);
			try
			{
				string strExtra = strDll + ".extra";
				if (File.Exists(strExtra))
				{
					ExtraPimsXml extraFile = new ExtraPimsXml();
					ExtraSerializer.Deserialize(ref extraFile, strExtra);
					strEmail = extraFile.SupportEmail;
					strUrl = extraFile.SupportURL;
				}
				foreach (Type tType in Assembly.LoadFrom(strDll).GetTypes())
				{
					if (tType.GetInterface("QuaviLor.Dashboard.Components.IComponentInterface") == null || tType.IsAbstract)
						continue;
					bValid = true;
					foreach (object objAttribute in tType.GetCustomAttributes(false))
					{
						if (objAttribute is ComponentTitleAttribute)
							strTitle = ((ComponentTitleAttribute)objAttribute).Value;
						else if (objAttribute is ComponentIconAttribute)
						{
							object objIcon = ((ComponentIconAttribute)objAttribute).Value;
							bmp = objIcon as Bitmap;
							ico = objIcon as Icon;
						}
					}
					return tType;
				}
			}
			catch (Exception)
			{
			}
			return null;
		}
	}
}
