/*
 * Checks four things: how AttachPanel lays out its links, how each link's Open, Save and Delete
 * menu raises the panel's events, which icon Shell32.ExtractIcon returns for each kind of path,
 * and whether Shell32's copy, move and delete calls change the files. The leak test reads the
 * native heap through glibc's mallinfo2, so that test depends on a libc being present. Each test
 * works in its own Guid-named temporary names and removes them in finally.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QuaviLor.Classes;
using QuaviLor.Prospect.UI.Controls.AttachPanel;
using QuaviLor.Prospect.UI.Controls.Menus;
using Xunit;

namespace Dashboard.Tests.Lib
{
	/// <summary>
	/// AttachPanel laying out its links, each link's Open/Save/Delete menu, the icons
	/// Shell32.ExtractIcon gives without a shell, and Shell32's file operations.
	/// </summary>
	public class AttachPanelTests
	{
		[Fact]
		public void PanelWrapsLinksAndPassesTheirMenuOn()
		{
			// A random tag keeps the link file names apart between runs.
			string strTag = Guid.NewGuid().ToString("N").Substring(0, 8);
			string[] files = { "/mail/" + strTag + "-1.txt", "/mail/" + strTag + "-2.txt", "/mail/" + strTag + "-3.txt" };
			Form f = new Form();
			AttachPanel p = new AttachPanel();
			p.Parent = f;
			p.Width = 1000;
			string strEvents = "";
			// Each handler appends the action and the file name, so the order of the raised events
			// can be checked as one string.
			p.AttachLinkOpened += s => strEvents += "open " + s + ";";
			p.AttachLinkSaved += s => strEvents += "save " + s + ";";
			p.AttachLinkDeleted += s => strEvents += "delete " + s + ";";
			f.Show();
			try
			{
				p.AddLabels(files);
				Assert.Equal(3, p.LinkCount);
				Assert.Equal(files[1], p[1].Filename);
				Assert.Equal(strTag + "-2.txt", p[1].Text);
				// The panel's child controls are the links, in the order they were added.
				AttachLink[] l = { (AttachLink)p.Controls[0], (AttachLink)p.Controls[1], (AttachLink)p.Controls[2] };
				Assert.NotNull(l[0].Icon);
				int h = l[0].Height;
				// At width 1000 all three links fit in one row, so the panel is exactly one link
				// high.
				Assert.Equal(h, p.Height);

				// Two fit in the first row, the third wraps
				p.Width = l[0].Width + l[1].Width;
				// With a window, the panel's new height arrives through the message loop
				Application.DoEvents();
				Assert.Equal(new Point(l[0].Width, 0), l[1].Location);
				Assert.Equal(new Point(0, h), l[2].Location);
				Assert.Equal(2 * h, p.Height);

				// Removing the first link moves the other two into its place, and the panel drops
				// back to one row.
				p.RemoveLink(files[0]);
				Application.DoEvents();
				Assert.Equal(2, p.LinkCount);
				Assert.Equal(new Point(0, 0), l[1].Location);
				Assert.Equal(new Point(l[1].Width, 0), l[2].Location);
				Assert.Equal(h, p.Height);

				// The context menu lives in AttachLink's private field named menu, so it is read
				// by reflection. Its three items are then clicked in order.
				MELLANOContextMenu menu = (MELLANOContextMenu)typeof(AttachLink).GetField("menu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(l[1]);
				Assert.Equal(3, menu.MenuItems.Count);
				foreach (MenuItem mi in menu.MenuItems)
					mi.PerformClick();
				Assert.Equal("open " + files[1] + ";save " + files[1] + ";delete " + files[1] + ";", strEvents);

				p.ClearLabels();
				Application.DoEvents();
				Assert.Equal(0, p.LinkCount);
				// With no links left, the panel shrinks to zero height.
				Assert.Equal(0, p.Height);
			}
			finally
			{
				f.Close();
			}
		}

		[Fact]
		public void LinkLeavesATempFileOfTheSameNameAlone()
		{
			// The temp file gets the same name as the link's file, so the test can see whether
			// building the link touches it.
			string strTemp = Path.Combine(Path.GetTempPath(), "libtests-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(strTemp, "kept");
			try
			{
				// Building the link and getting its icon must neither overwrite nor delete the
				// existing temp file.
				Assert.NotNull(new AttachLink("/mail/" + Path.GetFileName(strTemp)).Icon);
				Assert.Equal("kept", File.ReadAllText(strTemp));
			}
			finally
			{
				File.Delete(strTemp);
			}
		}

		[Fact]
		public void ExtractIconUsesTheIcoTheFolderOrTheApplicationIcon()
		{
			string strDir = Path.Combine(Path.GetTempPath(), "libtests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strDir);
			try
			{
				string strIco = Path.Combine(strDir, "warn.ico");
				using (FileStream fs = File.Create(strIco))
					SystemIcons.Warning.Save(fs);
				string strBad = Path.Combine(strDir, "bad.ico");
				File.WriteAllText(strBad, "not an icon");
				string strTxt = Path.Combine(strDir, "readme.txt");
				File.WriteAllText(strTxt, "");

				// A real .ico file gives back its own icon at that icon's size.
				Assert.Equal(SystemIcons.Warning.Size, Shell32.ExtractIcon(strIco).Size);
				Icon folder = Shell32.ExtractIcon(strDir);
				// A folder gets its own 16x16 icon. It is a different instance from the shared
				// application icon.
				Assert.NotSame(SystemIcons.Application, folder);
				Assert.Equal(new Size(16, 16), folder.Size);
				// A plain text file, an .ico that is not an icon, and a missing path all return
				// the same shared SystemIcons.Application instance.
				Assert.Same(SystemIcons.Application, Shell32.ExtractIcon(strTxt));
				Assert.Same(SystemIcons.Application, Shell32.ExtractIcon(strBad));
				Assert.Same(SystemIcons.Application, Shell32.ExtractIcon(Path.Combine(strDir, "none.lnk")));

				// With an explicit IconSize the result is 16x16 for Small and 32x32 for Large,
				// whatever the source size.
				Assert.Equal(new Size(16, 16), Shell32.ExtractIcon(strTxt, IconSize.Small).Size);
				Assert.Equal(new Size(32, 32), Shell32.ExtractIcon(strIco, IconSize.Large).Size);
			}
			finally
			{
				Directory.Delete(strDir, true);
			}
		}

		/// <summary>
		/// Mirrors glibc's struct mallinfo2: ten size_t fields in this order, with UIntPtr matching
		/// the width of size_t. uordblks is the total number of bytes in allocated blocks.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		struct MallInfo2 { public UIntPtr arena, ordblks, smblks, hblks, hblkhd, usmblks, fsmblks, uordblks, fordblks, keepcost; }

		[DllImport("libc")]
		static extern MallInfo2 mallinfo2();

		/// <summary>Bytes in use on the native heap, where GDI+ keeps images and icons.</summary>
		static long NativeHeap()
		{
			// Collecting and then running finalizers first frees native memory held by objects
			// that only wait for finalization. The reading then counts live allocations only.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			return (long)mallinfo2().uordblks.ToUInt64();
		}

		[Fact]
		public void ExtractIconReleasesTheHandleItMakes()
		{
			// One warm-up call keeps one-time allocations out of the baseline.
			Shell32.ExtractIcon("none.txt", IconSize.Large).Dispose();
			long lBefore = NativeHeap();
			// A leaked 32x32 handle holds at least its 4 KB of pixels
			for (int i = 0; i < 1000; i++)
				Shell32.ExtractIcon("none.txt", IconSize.Large).Dispose();
			// The bound allows about 1 KB of growth per call. A leaked 32x32 handle holds at least
			// 32 x 32 x 4 = 4096 bytes, so 1000 leaks would add about 4 MB. The lower bound of
			// long.MinValue lets a shrinking heap pass.
			Assert.InRange(NativeHeap() - lBefore, long.MinValue, 1000 * 1024);
		}

		[Fact]
		public void FileOperationsCopyMoveAndDeleteFiles()
		{
			string strDir = Path.Combine(Path.GetTempPath(), "libtests-" + Guid.NewGuid().ToString("N"));
			string strTo = Path.Combine(strDir, "to");
			Directory.CreateDirectory(strTo);
			try
			{
				// One file a call: Mono's StringToHGlobalAnsi ends a list at its first null.
				string strA = Path.Combine(strDir, "a.txt"), strB = Path.Combine(strDir, "b.txt");
				File.WriteAllText(strA, "first");
				File.WriteAllText(strB, "second");

				// Copying into a folder keeps the file name and leaves the source file in place.
				Assert.True(Shell32.CopyFiles(IntPtr.Zero, new string[] { strB }, strTo));
				Assert.Equal("second", File.ReadAllText(Path.Combine(strTo, "b.txt")));
				Assert.True(File.Exists(strB));
				// When the destination is a file path, the move also renames the file.
				Assert.True(Shell32.MoveFiles(IntPtr.Zero, new string[] { strA }, Path.Combine(strTo, "moved.txt")));
				Assert.False(File.Exists(strA));
				Assert.Equal("first", File.ReadAllText(Path.Combine(strTo, "moved.txt")));
				Assert.True(Shell32.DeleteFiles(IntPtr.Zero, new string[] { strB }));
				Assert.False(File.Exists(strB));
				// Deleting a file that no longer exists returns false.
				Assert.False(Shell32.DeleteFiles(IntPtr.Zero, new string[] { strB }));
			}
			finally
			{
				Directory.Delete(strDir, true);
			}
		}
	}
}
