using System;
using System.Reflection;
using QuaviLor.Dashboard.Installer.Security;

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// Guards the container's IMainForm entry points: only an assembly signed with the same key as
	/// Dashboard (or, like it, unsigned) may call them, the comparison ComponentInstall makes.
	/// </summary>
	public class IMainFormCred
	{
		public static void CheckCredentials(Assembly callingAssembly, Assembly executingAssembly)
		{
			byte[] bThisAssemblyKey = executingAssembly.GetName().GetPublicKeyToken();
			byte[] bCallingAssemblyKey = callingAssembly.GetName().GetPublicKeyToken();

			if(bCallingAssemblyKey==null)
				throw new DashboardSecurityException("An assembly attempted to call Dashboard without valid credentials",callingAssembly);

			string strThisKey = Convert.ToBase64String(bThisAssemblyKey,0,bThisAssemblyKey.Length);
			string strCallingKey = Convert.ToBase64String(bCallingAssemblyKey,0,bCallingAssemblyKey.Length);

			if(strThisKey!=strCallingKey)
				throw new DashboardSecurityException("An assembly attempted to call Dashboard without valid credentials",callingAssembly);
		}
	}
}
