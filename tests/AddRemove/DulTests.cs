/*
 * Checks how DulComponents.GetComponentBinary turns a .dul file into an assembly. A valid file
 * compiles to a loadable ComponentControl with its attributes. Asking again for unchanged content
 * returns the same file without rewriting it, while changed content gives a different file.
 * Unparsable XML returns an empty string after a "Load Error" message box, and code that fails to
 * compile writes its compiler errors to standard error and leaves no file behind. After each call,
 * no DulCompilingForm stays open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Components.Attributes;
using Xunit;

namespace Dashboard.Tests.AddRemove
{
	/// <summary>
	/// A3: DulComponents compiles a .dul once per content (cache in the test's ApplicationData).
	/// </summary>
	[Collection("AddRemove")]
	public class DulTests : IDisposable
	{
		/// <summary>
		/// xunit creates a new instance for every test, so each test gets its own temporary file
		/// name, which Dispose deletes.
		/// </summary>
		string strDul = Path.Combine(Path.GetTempPath(), "ArT" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".dul");

		public void Dispose()
		{
			File.Delete(strDul);
		}

		[Fact]
		public void DulIsCompiledOnceCachedByContentHashAndLoads()
		{
			File.WriteAllText(strDul, Components.Dul("AR Compiled", "1.0", "ArCompiled", "public ArCompiled() { ComponentTitle = \"AR Compiled\"; }", "ComponentTitle(\"AR Compiled\")", "InitialHeight(60)"));
			string strBinary = new DulComponents().GetComponentBinary(strDul);
			Type t = Assembly.LoadFrom(strBinary).GetType("ArCompiled");
			ComponentControl cc = (ComponentControl)Activator.CreateInstance(t);
			Assert.Equal("AR Compiled", cc.ComponentTitle);
			Assert.Equal(60, ((InitialHeightAttribute)Attribute.GetCustomAttribute(t, typeof(InitialHeightAttribute))).Value);

			// The same content, read back from the cache file: not compiled again
			DateTime dtCompiled = File.GetLastWriteTimeUtc(strBinary);
			Assert.Equal(strBinary, new DulComponents().GetComponentBinary(strDul));
			Assert.Equal(dtCompiled, File.GetLastWriteTimeUtc(strBinary));

			// Other content, with a character above 255: another hash, compiled anew
			File.AppendAllText(strDul, "\n<!-- \u0416 -->");
			string strOther = new DulComponents().GetComponentBinary(strDul);
			Assert.NotEqual(strBinary, strOther);
			Assert.True(File.Exists(strOther));
			Assert.False(Components.Open<DulCompilingForm>());
		}

		[Fact]
		public void BrokenDulShowsItsSyntaxMessage()
		{
			File.WriteAllText(strDul, "<Dul><Version>");
			List<string> lCaptions = new List<string>();
			// The timer must be running before the call, because the message box blocks inside
			// GetComponentBinary until it is closed.
			System.Windows.Forms.Timer t = Components.CloseMessageBoxes(lCaptions);
			string strBinary = new DulComponents().GetComponentBinary(strDul);
			t.Stop();
			Assert.Equal("", strBinary);
			Assert.Equal(new string[] { "Load Error" }, lCaptions);
		}

		[Fact]
		public void DulThatDoesNotCompileLogsItsErrorsAndLeavesNoDll()
		{
			File.WriteAllText(strDul, Components.Dul("AR Broken", "1.0", "ArBroken", "int n = ;"));
			StringWriter swErrors = new StringWriter();
			TextWriter twOld = Console.Error;
			// Standard error is redirected so the compiler messages can be checked. The finally
			// block restores the old writer even if the call throws.
			Console.SetError(swErrors);
			string strBinary;
			try { strBinary = new DulComponents().GetComponentBinary(strDul); }
			finally { Console.SetError(twOld); }
			Assert.False(File.Exists(strBinary));
			Assert.Contains("error CS", swErrors.ToString());
			Assert.False(Components.Open<DulCompilingForm>());
		}
	}
}
