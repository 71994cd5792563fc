using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace QuaviLor.Dashboard.Themer
{
	/// <summary>
	/// A theme read from Themes/&lt;name&gt;/ beside the program: theme.xml holds the colours, the
	/// font name, ShowSep and ControlHeight, and each bitmap is the .bmp named after its property
	/// (without the V2). A missing folder or description throws DashboardThemeException.
	/// </summary>
	public class ThemeClass
	{
		public Bitmap V2MainBackground, V2ComponentBackground, V2ComponentTitleBar;
		public Bitmap V2ComponentMinimizeButton, V2ComponentMinimizeButtonDown, V2ComponentMinimizeButtonHighlight;
		public Bitmap V2ComponentMaximizeButton, V2ComponentMaximizeButtonDown, V2ComponentMaximizeButtonHighlight;
		public Bitmap V2CloseButton, V2CloseButtonDown, V2CloseButtonHighlight;
		public Bitmap V2StartButton, V2StartButtonDown, V2StartButtonHighlight;
		public Bitmap V2ShutdownButton, V2ShutdownButtonDown, V2ShutdownButtonHighlight;
		public Bitmap V2RestartButton, V2RestartButtonDown, V2RestartButtonHighlight;
		public Bitmap V2StandbyButton, V2StandbyButtonDown, V2StandbyButtonHighlight;
		public Bitmap V2LogoffButton, V2LogoffButtonDown, V2LogoffButtonHighlight;
		public Color V2FontColor, V2TitleColor, V2HighlightColor, V2Sep1, V2Sep2;
		public string V2FontName;
		public bool ShowSep;
		public int ControlHeight;

		/// <summary>
		/// bWithComponentImages is true for the component containers, which need the panel
		/// bitmaps; the bar itself passes false. Both load the whole theme.
		/// </summary>
		public ThemeClass(string strName, bool bWithComponentImages)
		{
			string strFolder = Path.Combine(Path.Combine(Application.StartupPath, "Themes"), strName == null ? "" : strName);
			XmlDocument xdTheme = new XmlDocument();
			try
			{
				xdTheme.Load(Path.Combine(strFolder, "theme.xml"));
			}
			catch (Exception e)
			{
				throw new DashboardThemeException("The theme " + strName + " could not be read: " + e.Message);
			}
			XmlElement xeRoot = xdTheme.DocumentElement;
			V2FontColor = ColorTranslator.FromHtml(xeRoot["FontColor"].InnerText);
			V2TitleColor = ColorTranslator.FromHtml(xeRoot["TitleColor"].InnerText);
			V2HighlightColor = ColorTranslator.FromHtml(xeRoot["HighlightColor"].InnerText);
			V2Sep1 = ColorTranslator.FromHtml(xeRoot["Sep1"].InnerText);
			V2Sep2 = ColorTranslator.FromHtml(xeRoot["Sep2"].InnerText);
			V2FontName = xeRoot["FontName"].InnerText;
			ShowSep = Convert.ToBoolean(xeRoot["ShowSep"].InnerText);
			ControlHeight = Convert.ToInt32(xeRoot["ControlHeight"].InnerText);

			foreach (System.Reflection.FieldInfo fi in GetType().GetFields())
				if (fi.FieldType == typeof(Bitmap))
				{
					string strFile = Path.Combine(strFolder, fi.Name.Substring(2) + ".bmp");
					fi.SetValue(this, File.Exists(strFile) ? new Bitmap(strFile) : null);
				}
		}
	}
}

namespace QuaviLor.Dashboard
{
	/// <summary>A theme that cannot be read or drawn.</summary>
	public class DashboardThemeException : ApplicationException
	{
		public DashboardThemeException(string Message) : base(Message) { }
	}
}
