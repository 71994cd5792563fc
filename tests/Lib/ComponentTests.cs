/*
 * Tests ComponentControl against the attributes put on its subclasses. ComponentIconAttribute
 * loads an image file from Downloaded Components and picks its format. The panel's paint draws a
 * .bmp icon with fuchsia keyed out and throws a theme exception when a theme bitmap is missing.
 * The component menu's items follow HasPrefs, CanSuspend, FixedLocation and the pin location. The
 * constructor writes the two icon files before each test, and Dispose deletes them.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Components.Attributes;
using QuaviLor.Dashboard.Themer;
using Xunit;

namespace Dashboard.Tests.Lib
{
	/// <summary>
	/// ComponentIcon names the bitmap that the constructor writes. The three flag attributes decide
	/// which items CreateComponentMenu adds. Items exposes the protected thisComponentMenu so the
	/// test can read it.
	/// </summary>
	[ComponentIcon("LibTests.Icon.bmp")]
	[HasPrefs, CanSuspend, FixedLocation]
	class IconPanel : ComponentControl
	{
		public Menu.MenuItemCollection Items { get { return thisComponentMenu.MenuItems; } }
	}

	/// <summary>
	/// Carries no attributes, so its menu shows the default set of items.
	/// </summary>
	class PlainPanel : ComponentControl
	{
		public Menu.MenuItemCollection Items { get { return thisComponentMenu.MenuItems; } }
	}

	/// <summary>
	/// The attribute, icon and theme rules ComponentControl relies on.
	/// </summary>
	public class ComponentTests : IDisposable
	{
		/// <summary>
		/// ComponentIconAttribute looks files up by name in this folder.
		/// </summary>
		static readonly string Folder = Path.Combine(Application.StartupPath, "Downloaded Components");
		readonly string strBmp = Path.Combine(Folder, "LibTests.Icon.bmp");
		readonly string strIco = Path.Combine(Folder, "LibTests.Icon.ico");

		public ComponentTests()
		{
			// Left half fuchsia (keyed out), right half blue
			Bitmap bmp = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.Blue);
				g.FillRectangle(Brushes.Fuchsia, 0, 0, 8, 16);
			}
			bmp.Save(strBmp, ImageFormat.Bmp);
			using (FileStream fs = File.Create(strIco))
				SystemIcons.Application.Save(fs);
		}

		public void Dispose()
		{
			File.Delete(strBmp);
			File.Delete(strIco);
		}

		[Fact]
		public void ComponentIconLoadsFromDownloadedComponents()
		{
			// The format follows the file's extension: .bmp gives a Bitmap value and .ico gives an
			// Icon.
			ComponentIconAttribute bmp = new ComponentIconAttribute("LibTests.Icon.bmp");
			Assert.Same(ImageFormat.Bmp, bmp.Format);
			Assert.IsType<Bitmap>(bmp.Value);

			ComponentIconAttribute ico = new ComponentIconAttribute("LibTests.Icon.ico");
			Assert.Same(ImageFormat.Icon, ico.Format);
			Assert.IsType<Icon>(ico.Value);

			// A missing file does not throw. The format still comes from the extension, and the
			// value is null.
			ComponentIconAttribute missing = new ComponentIconAttribute("LibTests.None.bmp");
			Assert.Same(ImageFormat.Bmp, missing.Format);
			Assert.Null(missing.Value);
		}

		[Fact]
		public void PanelDrawsItsBmpIconWithFuchsiaKeyedOut()
		{
			IconPanel c = new IconPanel();
			c.Size = new Size(100, 40);
			Bitmap bmpTitle = new Bitmap(4, 20);
			using (Graphics g = Graphics.FromImage(bmpTitle))
				g.Clear(Color.Red);
			c.V2BmpComponentTitleBar = bmpTitle;
			c.V2BmpComponentBackground = new Bitmap(4, 10);
			c.ComponentFont = new Font("Tahoma", 8);
			// An empty title leaves the title bar clear, so only the icon lands on the sampled
			// pixels.
			c.ComponentTitle = "";

			Bitmap bmpOut = new Bitmap(100, 40);
			using (Graphics g = Graphics.FromImage(bmpOut))
				c.ComponentControl_Paint(c, new PaintEventArgs(g, new Rectangle(0, 0, 100, 40)));
			// (libgdiplus paints keyed pixels white rather than leaving them out)
			Assert.NotEqual(Color.Fuchsia.ToArgb(), bmpOut.GetPixel(6, 10).ToArgb());
			// Given where the panel places the icon, (6,10) falls on its keyed left half and
			// (16,10) on its blue right half.
			Assert.Equal(Color.Blue.ToArgb(), bmpOut.GetPixel(16, 10).ToArgb());

			// A missing theme bitmap is reported as a theme fault
			c.V2BmpComponentBackground = null;
			using (Graphics g = Graphics.FromImage(bmpOut))
				Assert.Throws<DashboardThemeException>(() => c.ComponentControl_Paint(c, new PaintEventArgs(g, new Rectangle(0, 0, 100, 40))));
		}

		[Fact]
		public void MenuFollowsTheAttributes()
		{
			IconPanel c = new IconPanel();
			c.PinLocation = "Top";
			c.CreateComponentMenu();
			// FixedLocation leaves out the pin item. HasPrefs adds Preferences and a separator,
			// and CanSuspend adds the suspend item.
			Assert.Equal(new[] { "Preferences", "-", "Suspend this Component", "Remove this Component" }, Texts(c.Items));
			c.SuspendComponent();
			// Suspending changes the text of that same item to Resume.
			Assert.Equal("Resume this Component", c.Items[2].Text);

			PlainPanel p = new PlainPanel();
			p.PinLocation = "Top";
			p.CreateComponentMenu();
			// A pinned panel without FixedLocation offers Unpin.
			Assert.Equal(new[] { "Unpin Component", "Remove this Component" }, Texts(p.Items));
			p = new PlainPanel();
			p.CreateComponentMenu();
			// An unpinned panel offers Pin, with Top and Bottom as its submenu.
			Assert.Equal(new[] { "Pin Component", "Remove this Component" }, Texts(p.Items));
			Assert.Equal(new[] { "Top", "Bottom" }, Texts(p.Items[0].MenuItems));
		}

		/// <summary>
		/// Copies each item's Text, keeping the order, so whole menus can be compared with one
		/// Equal.
		/// </summary>
		static string[] Texts(Menu.MenuItemCollection items)
		{
			string[] s = new string[items.Count];
			for (int i = 0; i < s.Length; i++) s[i] = items[i].Text;
			return s;
		}

		[Fact]
		public void ThemeV12LoadsFromThemesAndAMissingThemeThrows()
		{
			ThemeClass t = new ThemeClass("V12", true);
			Assert.Equal("Verdana", t.V2FontName);
			Assert.True(t.ShowSep);
			Assert.Equal(20, t.ControlHeight);
			Assert.Equal(Color.White.ToArgb(), t.V2TitleColor.ToArgb());
			// GetFields with no flags returns only public fields. Every public Bitmap field of the
			// theme must have been loaded.
			foreach (System.Reflection.FieldInfo fi in typeof(ThemeClass).GetFields())
				if (fi.FieldType == typeof(Bitmap))
					Assert.NotNull(fi.GetValue(t));

			// Asking for a theme that does not exist throws the theme exception.
			Assert.Throws<DashboardThemeException>(() => new ThemeClass("LibTests.NoSuchTheme", true));
		}
	}
}
