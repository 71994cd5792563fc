/*
 * Round-trips the package format. It builds a Pimsxml with two files and serializes it, reads it
 * back, and saves each file out. A .extra support file must appear only beside the DLL. It also
 * loads, edits, saves and reloads a .pxp ProjectFile and follows its IsDirty flag. Each test gets
 * its own temporary directory, made in the constructor and deleted in Dispose.
 */
using System;
using System.IO;
using QuaviLor.Dashboard.PimsxmlCreator;
using Xunit;

namespace Dashboard.Tests.Lib
{
	/// <summary>
	/// The package format: a .pimsxml package and a .pxp project written and read back, and the
	/// .extra support file a package writes beside an installed DLL.
	/// </summary>
	public class PimsxmlTests : IDisposable
	{
		readonly string strDir = Path.Combine(Path.GetTempPath(), "libtests-" + Guid.NewGuid().ToString("N"));

		public PimsxmlTests()
		{
			Directory.CreateDirectory(strDir);
		}

		public void Dispose()
		{
			Directory.Delete(strDir, true);
		}

		/// <summary>
		/// Writes the bytes under the test directory and returns the full path, ready to pass to
		/// AddFile.
		/// </summary>
		string Write(string strName, byte[] data)
		{
			string strPath = Path.Combine(strDir, strName);
			File.WriteAllBytes(strPath, data);
			return strPath;
		}

		[Fact]
		public void PackageRoundTripWritesFilesAndExtra()
		{
			byte[] dll = { 0x4d, 0x5a, 0, 1, 2, 255 };
			byte[] bmp = { 1, 2, 3 };
			Pimsxml p = new Pimsxml();
			// A new package starts with no files.
			Assert.Equal(0, p.NumberOfFiles);
			p.ComponentName = "Clock";
			p.Publisher = "Me";
			p.SupportURL = "http://127.0.0.1/clock";
			p.SupportEmail = "help@clock.example";
			p.Description = "Shows the time";
			p.MainFile = "Clock.dll";
			p.RestartRequired = true;
			// With no folder given, the file is filed under Components, as the read-back below
			// shows.
			p.AddFile(Write("Clock.dll", dll));
			p.AddFile(Write("clock.bmp", bmp), "Images");
			p.Serialize(Path.Combine(strDir, "clock.pimsxml"));

			Pimsxml q = new Pimsxml();
			q.Deserialize(Path.Combine(strDir, "clock.pimsxml"));
			// The package written here reads back as version 3.
			Assert.Equal(3, q.Version);
			Assert.Equal("Clock", q.ComponentName);
			Assert.Equal("Shows the time", q.Description);
			Assert.Equal("Clock.dll", q.MainFile);
			Assert.True(q.RestartRequired);
			Assert.Equal(2, q.NumberOfFiles);
			Assert.Equal("clock.bmp", q.GetFileName(1));
			Assert.Equal("Components", q.GetFileFolder(0));
			Assert.Equal("Images", q.GetFileFolder(1));

			Directory.CreateDirectory(Path.Combine(strDir, "out"));
			string strDll = Path.Combine(strDir, "out/Clock.dll");
			q.SaveFile(strDll, 0);
			q.SaveFile(Path.Combine(strDir, "out/clock.bmp"), 1);
			// Index 2 is past the two stored files. Nothing is written and nothing is thrown.
			q.SaveFile(Path.Combine(strDir, "out/none.dll"), 2);
			// The stored bytes come back byte for byte.
			Assert.Equal(dll, File.ReadAllBytes(strDll));
			Assert.Equal(bmp, File.ReadAllBytes(Path.Combine(strDir, "out/clock.bmp")));
			Assert.False(File.Exists(Path.Combine(strDir, "out/none.dll")));

			// Only .dll and .dul files get the support file
			ExtraPimsXml extra = null;
			ExtraSerializer.Deserialize(ref extra, strDll + ".extra");
			Assert.Equal("help@clock.example", extra.SupportEmail);
			Assert.Equal("http://127.0.0.1/clock", extra.SupportURL);
			Assert.False(File.Exists(Path.Combine(strDir, "out/clock.bmp.extra")));
		}

		[Fact]
		public void ProjectRoundTripAndDirtyFlag()
		{
			string strPxp = Path.Combine(strDir, "clock.pxp");
			// A bare root element is enough for LoadProjectFromFile, and it leaves the project
			// clean.
			File.WriteAllText(strPxp, "<PimsxmlProject />");
			ProjectFile pf = new ProjectFile();
			pf.LoadProjectFromFile(strPxp);
			Assert.False(pf.IsDirty);
			pf.ComponentName = "Clock";
			pf.Publisher = "Me";
			pf.SupportURL = "http://127.0.0.1/clock";
			pf.SupportEmail = "help@clock.example";
			pf.Description = "Shows the time";
			pf.RestartRequired = true;
			pf.MainFile = "Clock.dll";
			pf.AddFile("/src/Clock.dll");
			pf.AddFile("/src/clock.bmp", "Images");
			pf.AddFile("/src/old.txt");
			// Removing a file drops it from the list, so two files remain after the reload.
			pf.RemoveFile("/src/old.txt");
			Assert.True(pf.IsDirty);
			// SaveProject writes to the path the project was loaded from and clears the dirty
			// flag.
			pf.SaveProject();
			Assert.False(pf.IsDirty);

			ProjectFile q = new ProjectFile();
			q.LoadProjectFromFile(strPxp);
			Assert.Equal(strPxp, q.ProjectFilePath);
			Assert.Equal("Clock", q.ComponentName);
			Assert.Equal("help@clock.example", q.SupportEmail);
			Assert.True(q.RestartRequired);
			Assert.Equal("Clock.dll", q.MainFile);
			Assert.Equal(2, q.Files.Length);
			Assert.Equal("/src/clock.bmp", q.Files[1].Filename);
			Assert.Equal("Images", q.Files[1].Folder);

			// A missing file leaves the project as it was
			q.LoadProjectFromFile(Path.Combine(strDir, "none.pxp"));
			Assert.Equal("Clock", q.ComponentName);
			q.ClearProject();
			// ClearProject sets the path to an empty string and empties Files.
			Assert.Equal("", q.ProjectFilePath);
			Assert.Empty(q.Files);
		}
	}
}
