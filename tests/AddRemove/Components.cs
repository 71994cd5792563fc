/*
 * Sets up files on disk that the AddRemove tests share, and tidies them away once they have run.
 * The constructor saves the current prefs.xml first and then writes the test files. Dispose
 * deletes every file carrying this run's Id and puts prefs.xml back, or removes it if there was
 * none. Static helpers build .dul XML, save prefs, run the message loop until a condition holds,
 * find open forms by type and dismiss message boxes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.PimsxmlCreator;
using QuaviLor.Dul;
using Xunit;

namespace Dashboard.Tests.AddRemove
{
	/// <summary>
	/// Every class marked [Collection("AddRemove")] shares one Components instance. It is built
	/// before the first of those tests and disposed after the last.
	/// </summary>
	[CollectionDefinition("AddRemove")]
	public class AddRemoveCollection : ICollectionFixture<Components> { }

	/// <summary>
	/// Files made in Downloaded Components for the tests, each with its .extra: component A (titled,
	/// with a one-colour icon) and component B (untitled, AllowMultiple), both compiled through
	/// DulCreator, and the .dul file D. All are deleted afterwards and prefs.xml is put back.
	/// </summary>
	public class Components : IDisposable
	{
		public static readonly string Folder = Path.Combine(Application.StartupPath, "Downloaded Components");
		public static readonly Color IconColour = Color.FromArgb(51, 102, 204);
		/// <summary>
		/// Eight hex characters from a new GUID, so names differ from run to run. Dispose's pattern
		/// Ar?&lt;Id&gt;* then matches only this run's ArA, ArB and ArD files, their .extra files
		/// and the icon.
		/// </summary>
		public readonly string Id = Guid.NewGuid().ToString("N").Substring(0, 8);
		public string A { get { return "ArA" + Id + ".dll"; } }
		public string B { get { return "ArB" + Id + ".dll"; } }
		public string D { get { return "ArD" + Id + ".dul"; } }
		string strPrefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Dashboard/prefs.xml");
		string strOldPrefs;

		public Components()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(strPrefs));
			// A null here records that no prefs.xml existed, and Dispose then deletes the file
			// rather than writing it back.
			strOldPrefs = File.Exists(strPrefs) ? File.ReadAllText(strPrefs) : null;
			Bitmap bmp = new Bitmap(16, 16);
			Graphics.FromImage(bmp).Clear(IconColour);
			bmp.Save(Path.Combine(Folder, "ArA" + Id + ".bmp"), System.Drawing.Imaging.ImageFormat.Bmp);
			// The icon has to be on disk before A is compiled, because A's ComponentIcon attribute
			// names that .bmp file.
			Compile(A, "ComponentTitle(\"AR Test\")", "ComponentIcon(\"ArA" + Id + ".bmp\")");
			Compile(B, "AllowMultiple");
			File.WriteAllText(Path.Combine(Folder, D), Dul("AR Dul", "2.5", "ArD" + Id, "", "AllowMultiple"));
			foreach (string strFile in new string[] { A, B, D })
			{
				ExtraPimsXml extra = new ExtraPimsXml();
				extra.SupportEmail = "support@example.com";
				extra.SupportURL = "http://127.0.0.1/support";
				ExtraSerializer.Serialize(ref extra, Path.Combine(Folder, strFile + ".extra"));
			}
		}

		public void Dispose()
		{
			foreach (string strFile in Directory.GetFiles(Folder, "Ar?" + Id + "*"))
				File.Delete(strFile);
			if (strOldPrefs == null) File.Delete(strPrefs);
			else File.WriteAllText(strPrefs, strOldPrefs);
		}

		/// <summary>
		/// Values are pasted into the XML exactly as given, and strCode goes inside a CDATA
		/// section. For example, Dul("T", "1", "C", "", "X") gives
		/// &lt;Dul&gt;&lt;Version&gt;&lt;AssemblyTitle&gt;T&lt;/AssemblyTitle&gt;&lt;AssemblyVersion&gt;1&lt;/AssemblyVersion&gt;&lt;/Version&gt;&lt;Control
		/// Name="C"&gt;&lt;Attribute&gt;X&lt;/Attribute&gt;&lt;Code&gt;&lt;![CDATA[]]&gt;&lt;/Code&gt;&lt;/Control&gt;&lt;/Dul&gt;.
		/// </summary>
		public static string Dul(string strTitle, string strVersion, string strClass, string strCode, params string[] strAttributes)
		{
			string strXml = "<Dul><Version><AssemblyTitle>" + strTitle + "</AssemblyTitle><AssemblyVersion>" + strVersion + "</AssemblyVersion></Version><Control Name=\"" + strClass + "\">";
			foreach (string strAttribute in strAttributes)
				strXml += "<Attribute>" + strAttribute + "</Attribute>";
			return strXml + "<Code><![CDATA[" + strCode + "]]></Code></Control></Dul>";
		}

		/// <summary>
		/// The control class is named after the DLL without its extension, so ArA1234abcd.dll holds
		/// class ArA1234abcd. The .dul project is written to the temp folder and deleted once the
		/// assembly has been created in Folder.
		/// </summary>
		static void Compile(string strDll, params string[] strAttributes)
		{
			string strDul = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(strDll, ".dul"));
			File.WriteAllText(strDul, Dul("", "", Path.GetFileNameWithoutExtension(strDll), "", strAttributes));
			DulCreator dc = new DulCreator();
			dc.ProjectFile = strDul;
			dc.OutputFile = Path.Combine(Folder, strDll);
			dc.CreateAssembly();
			File.Delete(strDul);
		}

		/// <summary>Saves prefs.xml with these components unpinned.</summary>
		public static PrefsClass Prefs(params string[] strDlls)
		{
			PrefsClass p = new PrefsClass();
			foreach (string strDll in strDlls)
				p.igNonePin.AddFeature(strDll, 100, "Dashboard Component");
			PrefsSerializer.Serialize(ref p);
			return p;
		}

		/// <summary>Runs the message loop until the condition holds (at most 10 s).</summary>
		public static void Until(Func<bool> fDone)
		{
			// Pump stops when fDone returns true or after 10000 ms, whichever comes first. The
			// assert then fails the test if the time ran out.
			Dashboard.Tests.Bar.Rig.Pump(fDone, 10000);
			Assert.True(fDone());
		}

		public static bool Open<T>()
		{
			foreach (Form f in Application.OpenForms)
				if (f is T)
					return true;
			return false;
		}

		/// <summary>Closes each MessageBox as it opens, keeping its caption in the list.</summary>
		public static System.Windows.Forms.Timer CloseMessageBoxes(List<string> lCaptions)
		{
			// A Windows Forms timer ticks on the UI thread, so it fires only while a message loop
			// runs, such as the one a modal MessageBox keeps. The caller must stop the timer it
			// gets back.
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
			t.Interval = 100;
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
					if (f.GetType().Name == "MessageBoxForm")
					{
						lCaptions.Add(f.Text);
						f.Close();
						break;
					}
			};
			t.Start();
			return t;
		}
	}
}
