using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QuaviLor.Dashboard;
using Xunit;

namespace Dashboard.Tests.AddRemove
{
	/// <summary>
	/// AssemblyLoader's answers, from inside another AppDomain as the bar asks them.
	/// </summary>
	[Collection("AddRemove")]
	public class LoaderTests : IDisposable
	{
		Components c;
		AppDomain ad;
		AssemblyLoader loader;

		public LoaderTests(Components c)
		{
			this.c = c;
			AppDomainSetup ads = new AppDomainSetup();
			ads.ApplicationBase = Application.StartupPath;
			ad = AppDomain.CreateDomain("loaderTests", null, ads);
			loader = (AssemblyLoader)ad.CreateInstanceAndUnwrap("handler", "QuaviLor.Dashboard.AssemblyLoader");
		}

		public void Dispose()
		{
			AppDomain.Unload(ad);
		}

		[Fact]
		public void LoaderAnswersForAComponent()
		{
			bool bValid = false;
			string strTitle = "", strDll = "", strEmail = "", strUrl = "";
			Bitmap bmp = null;
			Icon ico = null;
			loader.GetAssemblyInformation(c.A, ref bValid, ref strTitle, ref strDll, ref strEmail, ref strUrl, ref bmp, ref ico);
			Assert.True(bValid);
			Assert.Equal("AR Test", strTitle);
			Assert.Equal(Path.Combine(Components.Folder, c.A), strDll);
			Assert.Equal("support@example.com", strEmail);
			Assert.Equal("http://127.0.0.1/support", strUrl);
			Assert.Equal(16, bmp.Width);
			Assert.Null(ico);

			string strClass = "", strVersion = "";
			bool bMultiple = false;
			strTitle = "";
			Assert.True(loader.GetAssemblyInformation(c.B, ref strTitle, ref strClass, ref strVersion, ref bMultiple));
			Assert.Equal("", strTitle);
			Assert.Equal("ArB" + c.Id, strClass);
			Assert.Equal("0.0.0.0", strVersion);
			Assert.True(bMultiple);
		}

		[Fact]
		public void LoaderSaysNotValidForOtherFiles()
		{
			string strJunk = "ArJ" + c.Id + ".dll";
			File.WriteAllText(Path.Combine(Components.Folder, strJunk), "not an assembly");
			string strName = "", strDesc = "";
			Assert.False(loader.GetAssemblyInformation(strJunk, ref strName, ref strDesc));
			Assert.False(loader.GetAssemblyInformation("ArM" + c.Id + ".dll", ref strName, ref strDesc));
			// A component's .dul is no assembly either
			Assert.False(loader.GetAssemblyInformation(c.D, ref strName, ref strDesc));
		}
	}
}
