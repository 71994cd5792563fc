/*
 * Paints an InternetInstallForm into a bitmap of its client size and samples two pixels. White is
 * expected near the left edge and silver further in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QuaviLor.Dashboard.Installer;
using Xunit;

namespace Dashboard.Tests.Lib
{
	/// <summary>
	/// BaseForm, the installer forms' base, painting its band.
	/// </summary>
	public class InstallFormTests
	{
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
