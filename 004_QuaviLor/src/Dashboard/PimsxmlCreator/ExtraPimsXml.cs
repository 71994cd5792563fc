using System.Xml.Serialization;
using System.IO;

namespace QuaviLor.Dashboard.PimsxmlCreator
{
	[XmlRoot("SupportInfo")]
	public class ExtraPimsXml
	{
		[XmlElement("SupportEmail")]
		public string SupportEmail="";

		[XmlElement("SupportURL")]
		public string SupportURL="";
	}

	public class ExtraSerializer
	{
		public static void Serialize(ref ExtraPimsXml data,string strFile)
		{
			XmlSerializer sr = new XmlSerializer(typeof(ExtraPimsXml));
			StreamWriter sw = new StreamWriter(strFile);
			sr.Serialize(sw, data);
			sw.Close();
		}


		public static void Deserialize(ref ExtraPimsXml data,string strFile)
		{
			XmlSerializer sr = new XmlSerializer(typeof(ExtraPimsXml));
			StreamReader sw = new StreamReader(strFile);
			data = (ExtraPimsXml)sr.Deserialize(sw);
			sw.Close();
		}
	}
}
