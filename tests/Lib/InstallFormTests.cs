using System;
using System.Drawing;
using System.Windows.Forms;
using QuaviLor.Dashboard.Installer;
using Xunit;

namespace Dashboard.Tests.Lib
{
	/// <summary>
	/// The two installer questions built on BaseForm, answered by clicking their buttons.
	/// </summary>
	public class InstallFormTests
	{
		static DialogResult Click(Form f, string strButton)
		{
			f.Shown += delegate
			{
				foreach (Control c in f.Controls)
					if (c is Button && c.Text == strButton)
						((Button)c).PerformClick();
			};
			return f.ShowDialog();
		}

		static string[] Texts(Form f)
		{
			string[] s = new string[f.Controls.Count];
			for (int i = 0; i < s.Length; i++) s[i] = f.Controls[i].Text;
			return s;
		}

		[Fact]
		public void InstallComponentFormShowsThePackageAndInstallIsOK()
		{
			InstallComponentForm f = new InstallComponentForm();
			f.ComponentName = "Clock";
			f.Publisher = "Me";
			f.SupportURL = "http://127.0.0.1/clock";
			f.Description = "Shows the time";
			Assert.Subset(new System.Collections.Generic.HashSet<string>(Texts(f)),
				new System.Collections.Generic.HashSet<string> { "Clock", "Me", "http://127.0.0.1/clock", "Shows the time", "Install Component" });
			Assert.Equal(DialogResult.OK, Click(f, "Install"));
			Assert.Equal(DialogResult.Cancel, Click(new InstallComponentForm(), "Cancel"));
		}

		[Theory]
		[InlineData("Install", DialogResult.OK)]
		[InlineData("Save", DialogResult.Retry)]
		[InlineData("Cancel", DialogResult.Cancel)]
		public void InternetInstallFormAnswers(string strButton, DialogResult result)
		{
			Assert.Equal(result, Click(new InternetInstallForm(), strButton));
		}

		[Fact]
		public void BaseFormPaintsItsBand()
		{
			InternetInstallForm f = new InternetInstallForm();
			Bitmap bmp = new Bitmap(f.ClientSize.Width, f.ClientSize.Height);
			using (Graphics g = Graphics.FromImage(bmp))
				f.GetType().GetMethod("OnPaint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(f, new object[] { new PaintEventArgs(g, f.ClientRectangle) });
			Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(2, 40).ToArgb());
			Assert.Equal(Color.Silver.ToArgb(), bmp.GetPixel(300, 310).ToArgb());
		}
	}
}
