using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.Components.Attributes
{
	/// <summary>The title shown on the component's panel and in the component lists.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ComponentTitleAttribute : Attribute
	{
		private string strValue;
		public string Value { get { return strValue; } }
		public ComponentTitleAttribute(string Title) { strValue = Title; }
	}

	/// <summary>The panel's height when it is first shown, in pixels.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class InitialHeightAttribute : Attribute
	{
		private int nValue;
		public int Value { get { return nValue; } }
		public InitialHeightAttribute(int Height) { nValue = Height; }
	}

	/// <summary>The component has a Preferences item in its menu.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class HasPrefsAttribute : Attribute { }

	/// <summary>The component has a Suspend item in its menu.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class CanSuspendAttribute : Attribute { }

	/// <summary>A pinned component that cannot be unpinned.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class FixedLocationAttribute : Attribute { }

	/// <summary>The component may be installed more than once.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class AllowMultipleAttribute : Attribute { }

	/// <summary>Dashboard restarts after the component is installed.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class RestartRequiredOnInstallAttribute : Attribute { }

	/// <summary>
	/// The component's 16x16 icon, a file in the Downloaded Components folder. Value is the
	/// loaded Bitmap (an Icon for .ico files), or null when the file cannot be read; Format is the
	/// static ImageFormat the file's extension names.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class ComponentIconAttribute : Attribute
	{
		private object objValue;
		private ImageFormat ifFormat;
		public object Value { get { return objValue; } }
		public ImageFormat Format { get { return ifFormat; } }

		public ComponentIconAttribute(string File)
		{
			string strPath = Path.Combine(Path.Combine(Application.StartupPath, "Downloaded Components"), File);
			switch (Path.GetExtension(File).ToLower())
			{
				case ".ico": ifFormat = ImageFormat.Icon; break;
				case ".png": ifFormat = ImageFormat.Png; break;
				case ".gif": ifFormat = ImageFormat.Gif; break;
				case ".jpg": ifFormat = ImageFormat.Jpeg; break;
				default: ifFormat = ImageFormat.Bmp; break;
			}
			try
			{
				if (ifFormat == ImageFormat.Icon)
					objValue = new Icon(strPath);
				else
					objValue = new Bitmap(strPath);
			}
			catch (Exception)
			{
				objValue = null;
			}
		}
	}
}
