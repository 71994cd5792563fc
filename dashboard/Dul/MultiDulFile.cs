using System;
using System.IO;
using System.Xml.Serialization;

namespace QuaviLor.Dul
{
	/// <summary>
	/// A .dul file: the title and version of a component and the component classes it holds, each
	/// with its attributes and the C# source of its members.
	/// </summary>
	public class MultiDulFile
	{
		public DulData theData = new DulData();

		/// <summary>
		/// Reads the file; XML that does not parse throws InvalidOperationException.
		/// </summary>
		public void Deserialize(string strFile)
		{
			XmlSerializer xs = new XmlSerializer(typeof(DulData));
			StreamReader sr = new StreamReader(strFile);
			try
			{
				theData = (DulData)xs.Deserialize(sr);
			}
			finally
			{
				sr.Close();
			}
		}
	}

	[XmlRoot("Dul")]
	public class DulData
	{
		public DulVersion Version = new DulVersion();
		[XmlElement("Control")]
		public DulDBControl[] InnerDulDBControl;
	}

	public class DulVersion
	{
		public string AssemblyTitle = "";
		public string AssemblyVersion = "";
	}

	public class DulDBControl
	{
		[XmlAttribute("Name")]
		public string Name = "";
		/// <summary>Each one C# attribute without its brackets, e.g. AllowMultiple.</summary>
		[XmlElement("Attribute")]
		public string[] Attribute;
		/// <summary>The members of the class, as C# source.</summary>
		public string Code = "";
	}
}
