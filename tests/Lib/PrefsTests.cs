using System;
using System.IO;
using System.Threading;
using QuaviLor.Dashboard;
using Xunit;

namespace Dashboard.Tests.Lib
{
	/// <summary>
	/// prefs.xml through PrefsSerializer (in the test's ApplicationData) and the rules of
	/// InstallGroup and DependenciesClass that the bar and the installer rely on.
	/// </summary>
	public class PrefsTests
	{
		static string[] Dlls(InstallGroup ig)
		{
			return Array.ConvertAll(ig.ifFeature, f => f.DLLName);
		}

		[Fact]
		public void PrefsRoundTripThroughPrefsSerializer()
		{
			string strDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Dashboard");
			Directory.CreateDirectory(strDir);
			string strFile = Path.Combine(strDir, "prefs.xml");
			string strOld = File.Exists(strFile) ? File.ReadAllText(strFile) : null;
			try
			{
				PrefsClass p = new PrefsClass();
				p.Version = 2;
				p.pnPrefs.strSide = "Left";
				p.pnPrefs.AutoHide = true;
				p.igTopPin.AddFeature("/opt/x/Clock.dll", 120, "Clock");
				p.igNonePin.AddFeature("Notepad.dll", 80, "Notepad");
				p.igNonePin.ifFeature[0].Minimized = true;
				p.dcDepends.AddDependency("clock.bmp", "Clock.dll");
				PrefsSerializer.Serialize(ref p);

				PrefsClass q = null;
				PrefsSerializer.Deserialize(ref q);
				Assert.Equal(2, q.Version);
				Assert.Equal("Left", q.pnPrefs.strSide);
				Assert.True(q.pnPrefs.AutoHide);
				Assert.Equal("V12", q.pnPrefs.strCurrentTheme);
				// A rooted path is stored as its bare file name
				Assert.Equal(new[] { "Clock.dll" }, Dlls(q.igTopPin));
				Assert.Equal(120, q.igTopPin.ifFeature[0].InitialHeight);
				Assert.Equal("Notepad", q.igNonePin.ifFeature[0].Title);
				Assert.True(q.igNonePin.ifFeature[0].Minimized);
				Assert.Equal(1, q.dcDepends.Count);
				Assert.Equal("clock.bmp", q.dcDepends[0].Name);
				Assert.Equal("Clock.dll", q.dcDepends[0].Component);
			}
			finally
			{
				if (strOld == null) File.Delete(strFile);
				else File.WriteAllText(strFile, strOld);
			}
		}

		[Fact]
		public void FailedLoadAndSaveLeaveLaterSavesFree()
		{
			string strDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Dashboard");
			string strAside = strDir + Guid.NewGuid().ToString("N");
			bool bMoved = Directory.Exists(strDir);
			if (bMoved) Directory.Move(strDir, strAside);
			ManualResetEvent mreFailed = new ManualResetEvent(false), mreSaved = new ManualResetEvent(false);
			try
			{
				PrefsClass p = new PrefsClass();
				Thread t = new Thread(() =>
				{
					// First run: no prefs file to load and no folder to save into
					try { PrefsSerializer.Deserialize(ref p); } catch (IOException) { }
					try { PrefsSerializer.Serialize(ref p); } catch (IOException) { }
					mreFailed.Set();
					mreSaved.WaitOne();
				});
				t.IsBackground = true;
				t.Start();
				Assert.True(mreFailed.WaitOne(10000));
				// Another thread saves while that one still runs
				Directory.CreateDirectory(strDir);
				Thread tSave = new Thread(() => PrefsSerializer.Serialize(ref p));
				tSave.IsBackground = true;
				tSave.Start();
				Assert.True(tSave.Join(10000));
				Assert.True(File.Exists(Path.Combine(strDir, "prefs.xml")));
			}
			finally
			{
				mreSaved.Set();
				if (Directory.Exists(strDir)) Directory.Delete(strDir, true);
				if (bMoved) Directory.Move(strAside, strDir);
			}
		}

		[Fact]
		public void InstallGroupFindsRemovesAndMovesFeatures()
		{
			InstallGroup ig = new InstallGroup();
			ig.ifFeature = null;
			Assert.Equal(-1, ig.FindComponent("A.dll"));
			ig.AddFeature("A.dll", 100, "A");
			ig.AddFeature("B.dll", 100, "B");
			ig.AddFeature("C.dll", 100, "C");
			ig.AddFeature("b.DLL", 100, "B2");

			// Case and folders are ignored when finding
			Assert.Equal(1, ig.FindComponent("/some/where/B.DLL"));
			Assert.Equal(-1, ig.FindComponent("D.dll"));

			// Only the first match goes
			ig.RemoveFeature("B.DLL");
			Assert.Equal(new[] { "A.dll", "C.dll", "b.DLL" }, Dlls(ig));

			// Out of range removes nothing
			ig.RemoveFeature(7);
			Assert.Equal(3, ig.ifFeature.Length);

			// The new index counts after the removal: 0 to 2 gives C, b, A
			ig.MoveFeature(0, 2);
			Assert.Equal(new[] { "C.dll", "b.DLL", "A.dll" }, Dlls(ig));

			ig.ClearFeatures();
			Assert.Empty(ig.ifFeature);
		}

		[Fact]
		public void DependenciesFollowTheirComponent()
		{
			DependenciesClass dc = new DependenciesClass();
			dc.AddDependency("clock.bmp", "Clock.dll");
			dc.AddDependency("clock.dll", "clock");
			dc.AddDependency("notes.bmp", "Notepad.dll");
			dc.AddDependency("Shared.bmp", "Notepad.dll");

			// Only the argument is lowered
			Assert.True(dc.FindComponentForDependency("CLOCK.BMP"));
			Assert.False(dc.FindComponentForDependency("shared.bmp"));

			// Both name and component must match exactly
			dc.RemoveDependency("notes.bmp", "notepad.dll");
			Assert.Equal(4, dc.Count);
			dc.RemoveDependency("notes.bmp", "Notepad.dll");
			Assert.Equal(3, dc.Count);

			// A component matches with or without ".dll", whatever the case
			dc.RemoveDependenciesForComponent("CLOCK");
			Assert.Equal(1, dc.Count);
			Assert.Equal("Shared.bmp", dc.File[0].Name);
		}
	}
}
