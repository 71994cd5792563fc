using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QuaviLor.Dashboard;
using QuaviLor.Dashboard.UI;
using QuaviLor.Dashboard.UI.AssemblyEnumerator;
using Xunit;

namespace Dashboard.Tests.AddRemove
{
	/// <summary>
	/// A1 and A2 through the real AddRemoveForm and EnumComponentsForm, with prefs.xml in the
	/// test's ApplicationData and the components made by <see cref="Components"/>.
	/// </summary>
	[Collection("AddRemove")]
	public class AddRemoveTests
	{
		Components c;

		public AddRemoveTests(Components c)
		{
			this.c = c;
		}

		/// <summary>
		/// The bar's window as AddRemoveForm finds it: keeps the LParam of each message 1024 and,
		/// like the bar, tells the user with a MessageBox.
		/// </summary>
		class BarWindow : Form
		{
			public List<int> LParams = new List<int>();
			public BarWindow() { Text = "Codename: Dashboard"; }
			protected override void WndProc(ref Message m)
			{
				if (m.Msg == 1024)
				{
					LParams.Add(m.LParam.ToInt32());
					MessageBox.Show("Component installation is complete.");
				}
				base.WndProc(ref m);
			}
		}

		static ListViewItem Row(ListView lv, string strFile)
		{
			foreach (ListViewItem lvi in lv.Items)
				if (lvi.SubItems[1].Text == strFile)
					return lvi;
			return null;
		}

		static string[] Cells(ListViewItem lvi)
		{
			string[] strCells = new string[lvi.SubItems.Count];
			for (int i = 0; i < strCells.Length; i++)
				strCells[i] = lvi.SubItems[i].Text;
			return strCells;
		}

		static AssemblyListBox Listed(AddRemoveForm f)
		{
			AssemblyListBox lb = (AssemblyListBox)f.Controls["assemblyListBox1"];
			Components.Until(() => !Components.Open<PleaseWaitForm>() && lb.Items.Count > 0);
			return lb;
		}

		[Fact]
		public void AddRemoveListsInstalledComponentsAndRemovesOne()
		{
			Components.Prefs(c.A);
			AddRemoveForm f = new AddRemoveForm();
			string strRemoved = null;
			f.RemoveButtonClicked += delegate(string DLL)
			{
				// As the bar does on this event
				strRemoved = DLL;
				PrefsClass p = new PrefsClass();
				PrefsSerializer.Deserialize(ref p);
				p.igNonePin.RemoveFeature(DLL);
				PrefsSerializer.Serialize(ref p);
			};
			f.Show();
			AssemblyListBox lb = Listed(f);
			AssemblyObject o = (AssemblyObject)Assert.Single(lb.Items);
			Assert.Equal("AR Test", o.ComponentTitle);
			// The icon was copied out of the loader's domain before it was unloaded: it still draws
			Bitmap bmp = new Bitmap(16, 16);
			Graphics.FromImage(bmp).DrawImage((Bitmap)o.ComponentIcon, 0, 0);
			Assert.Equal(Components.IconColour.ToArgb(), bmp.GetPixel(8, 8).ToArgb());

			lb.SelectedIndex = 0;
			Components.Until(() => o.RemoveButton.Visible && o.UrlLink.Visible && o.EmailLink.Visible);
			Assert.Equal("http://127.0.0.1/support", o.UrlLink.Tag);
			Assert.Equal("support@example.com", o.EmailLink.Tag);

			o.RemoveButton.PerformClick();
			Assert.Equal(c.A, strRemoved);
			Components.Until(() => !Components.Open<PleaseWaitForm>());
			Assert.Empty(lb.Items);
			f.Close();
		}

		[Fact]
		public void InstallNewAddsThePickToPrefsAndTellsTheBarToRestart()
		{
			Components.Prefs(c.A);
			BarWindow bar = new BarWindow();
			bar.Show();
			AddRemoveForm f = new AddRemoveForm();
			f.Show();
			AssemblyListBox lb = Listed(f);
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
			t.Interval = 200;
			t.Tick += delegate
			{
				// The bar's MessageBox is answered once the list was made again beneath it
				foreach (Form mb in Application.OpenForms)
					if (mb.GetType().Name == "MessageBoxForm" && lb.Items.Count == 2)
					{
						mb.Close();
						break;
					}
				foreach (Form ecf in Application.OpenForms)
				{
					ListViewItem lvi = ecf is EnumComponentsForm ? Row((ListView)ecf.Controls["listView1"], c.B) : null;
					if (lvi != null && !Components.Open<PleaseWaitForm>())
					{
						lvi.Selected = true;
						((Button)ecf.Controls["button1"]).PerformClick();
						break;
					}
				}
			};
			t.Start();
			((Button)f.Controls["button2"]).PerformClick();

			PrefsClass p = new PrefsClass();
			PrefsSerializer.Deserialize(ref p);
			Assert.Equal(new string[] { c.A, c.B }, Array.ConvertAll(p.igNonePin.ifFeature, x => x.DLLName));
			// B is a valid component DLL: LParam 1, the bar restarts to load it
			Components.Until(() => bar.LParams.Count == 1 && !Components.Open<PleaseWaitForm>());
			t.Stop();
			Assert.Equal(1, bar.LParams[0]);
			Assert.Equal(2, lb.Items.Count);
			f.Close();
			bar.Close();
		}

		[Fact]
		public void InstallNewListsFilesWithExtraAndRefusesAnInstalledSingle()
		{
			EnumComponentsForm f = new EnumComponentsForm();
			f.FormPrefs = Components.Prefs(c.A, c.B);
			f.Show();
			ListView lv = (ListView)f.Controls["listView1"];
			Components.Until(() => !Components.Open<PleaseWaitForm>());
			Assert.Equal(new string[] { "AR Test", c.A, "0.0.0.0" }, Cells(Row(lv, c.A)));
			// Untitled: the class's name
			Assert.Equal(new string[] { "ArB" + c.Id, c.B, "0.0.0.0", "Yes" }, Cells(Row(lv, c.B)));
			Assert.Equal(new string[] { "AR Dul", c.D, "2.5", "Yes" }, Cells(Row(lv, c.D)));
			// No .extra, not listed
			Assert.Null(Row(lv, "Notepad.dll"));

			List<string> lCaptions = new List<string>();
			System.Windows.Forms.Timer t = Components.CloseMessageBoxes(lCaptions);
			Row(lv, c.A).Selected = true;
			((Button)f.Controls["button1"]).PerformClick();
			t.Stop();
			Assert.Equal(new string[] { "Codename: Dashboard" }, lCaptions);
			Assert.Empty(f.NewComponents);
			Assert.True(f.Visible);

			// Installed too, but allows multiple copies
			Row(lv, c.B).Selected = true;
			((Button)f.Controls["button1"]).PerformClick();
			Assert.Equal(c.B, Path.GetFileName((string)Assert.Single(f.NewComponents)));
			Assert.False(f.Visible);
		}

		[Fact]
		public void InstallNewClosedWhileItScansClosesItsWaitForm()
		{
			EnumComponentsForm f = new EnumComponentsForm();
			f.FormPrefs = Components.Prefs(c.A);
			f.Show();
			// Closed before the scan can add its first row
			f.Close();
			Components.Until(() => !Components.Open<PleaseWaitForm>());
		}
	}
}
