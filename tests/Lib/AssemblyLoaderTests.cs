/*
 * Compiles a one-class component from source into the Downloaded Components folder. Beside it the
 * test writes a bitmap icon, a .extra support file and a file that is not an assembly. It then
 * asks an AssemblyLoader, built in a second AppDomain, to describe each of them. Every file name
 * starts with the per-instance strName prefix, and that prefix is how Dispose finds and deletes
 * them again.
 */
using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Microsoft.CSharp;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.PimsxmlCreator;
using Xunit;

namespace Dashboard.Tests.Lib
{
	/// <summary>
	/// AssemblyLoader on a component DLL compiled for the test into Downloaded Components, made
	/// in a second AppDomain exactly as FirstRunForm makes it.
	/// </summary>
	public class AssemblyLoaderTests : IDisposable
	{
		static readonly string Folder = Path.Combine(Application.StartupPath, "Downloaded Components");
		/// <summary>
		/// xUnit makes a new instance for each test, so the Guid gives every run its own file names
		/// in the shared folder.
		/// </summary>
		readonly string strName = "LibTests" + Guid.NewGuid().ToString("N");

		public void Dispose()
		{
			// The pattern strName* matches the .dll, .bmp, .dll.extra and Bad.dll files that the
			// test writes.
			foreach (string strFile in Directory.GetFiles(Folder, strName + "*"))
				File.Delete(strFile);
		}

		[Fact]
		public void LoaderReadsAComponentInAnotherDomain()
		{
			CompilerParameters cp = new CompilerParameters(new[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll",
				Path.Combine(Application.StartupPath, "QuaviLor.Dashboard.Components.dll") }, Path.Combine(Folder, strName + ".dll"));
			CompilerResults cr = new CSharpCodeProvider().CompileAssemblyFromSource(cp,
				"[QuaviLor.Dashboard.Components.Attributes.ComponentTitle(\"Test Clock\")]\n" +
				"[QuaviLor.Dashboard.Components.Attributes.ComponentIcon(\"" + strName + ".bmp\")]\n" +
				"public class TestClock : QuaviLor.Dashboard.Components.ComponentControl { }\n");
			// If compilation fails, the first compiler error becomes the assertion message.
			Assert.False(cr.Errors.HasErrors, cr.Errors.Count > 0 ? cr.Errors[0].ToString() : "");
			new Bitmap(16, 16).Save(Path.Combine(Folder, strName + ".bmp"), ImageFormat.Bmp);
			ExtraPimsXml extra = new ExtraPimsXml();
			extra.SupportEmail = "help@clock.example";
			extra.SupportURL = "http://127.0.0.1/clock";
			// The detailed GetAssemblyInformation overload reads the support email and URL from
			// this .extra file, which sits next to the DLL.
			ExtraSerializer.Serialize(ref extra, Path.Combine(Folder, strName + ".dll.extra"));
			File.WriteAllText(Path.Combine(Folder, strName + "Bad.dll"), "not an assembly");

			AppDomainSetup ads = new AppDomainSetup();
			ads.ConfigurationFile = Application.StartupPath + "\\dashboard.exe.config";
			ads.DisallowBindingRedirects = false;
			ads.DisallowPublisherPolicy = false;
			ads.LoaderOptimization = LoaderOptimization.NotSpecified;
			ads.ApplicationBase = Application.StartupPath;
			// The new domain's application base is the startup folder, so the assembly named
			// "handler" in the next call is resolved there.
			AppDomain adCheck = AppDomain.CreateDomain("componentCheck", null, ads);
			try
			{
				AssemblyLoader l = (AssemblyLoader)adCheck.CreateInstanceAndUnwrap("handler", "QuaviLor.Dashboard.AssemblyLoader");
				string strTitle = "", strDesc = "";
				// The short overload takes the title from the ComponentTitle attribute and returns
				// the class name as the description.
				Assert.True(l.GetAssemblyInformation(strName + ".dll", ref strTitle, ref strDesc));
				Assert.Equal("Test Clock", strTitle);
				Assert.Equal("TestClock", strDesc);

				bool bValid = false;
				string strDll = "", strEmail = "", strUrl = "";
				Bitmap bmp = null;
				Icon ico = null;
				// The result should be the DLL's full path, the email and URL from the .extra
				// file, and the bitmap named by ComponentIcon. ico stays null because that icon is
				// a .bmp.
				l.GetAssemblyInformation(strName + ".dll", ref bValid, ref strTitle, ref strDll, ref strEmail, ref strUrl, ref bmp, ref ico);
				Assert.True(bValid);
				Assert.Equal(Path.Combine(Folder, strName + ".dll"), strDll);
				Assert.Equal("help@clock.example", strEmail);
				Assert.Equal("http://127.0.0.1/clock", strUrl);
				Assert.Equal(16, bmp.Width);
				Assert.Null(ico);

				// A file that is no assembly is not valid, and nothing is thrown
				strTitle = "";
				Assert.False(l.GetAssemblyInformation(strName + "Bad.dll", ref strTitle, ref strDesc));
				Assert.Equal("", strTitle);
			}
			finally
			{
				// Unloading in finally removes the domain even when an assertion above fails.
				AppDomain.Unload(adCheck);
			}
		}
	}
}
