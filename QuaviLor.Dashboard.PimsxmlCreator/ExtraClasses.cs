/*
 * Holds a support email and URL and writes or reads them as a SupportInfo XML document through
 * XmlSerializer; Pimsxml.SaveFile fills one of these and writes it next to each extracted library
 * file.
 */
using System.IO;
using System.Xml.Serialization;

namespace QuaviLor.Dashboard.PimsxmlCreator
{
		[XmlRoot("SupportInfo")]
		public class ExtraPimsXml
		{
				public ExtraPimsXml()
				{
				}
				[XmlElement("SupportEmail")]
				public string SupportEmail = "";
				[XmlElement("SupportURL")]
				public string SupportURL = "";
		}

		public class ExtraSerializer
		{
				public static void Serialize(ref ExtraPimsXml data, string strFile)
				{
						XmlSerializer theSerializer = new XmlSerializer(typeof(ExtraPimsXml));
						
						StreamWriter theWriter = new StreamWriter(strFile);
						
						theSerializer.Serialize(theWriter, data);
						
						theWriter.Close();
				}
				
				/// <summary>
				/// Replaces the caller's object with a new instance read from the file, so elements
				/// absent from the XML keep their empty-string defaults.
				/// </summary>
				public static void Deserialize(ref ExtraPimsXml data, string strFile)
				{
						XmlSerializer theSerializer = new XmlSerializer(typeof(ExtraPimsXml));
						
						StreamReader theReader = new StreamReader(strFile);
						
						data = (ExtraPimsXml)theSerializer.Deserialize(theReader);
						
						theReader.Close();
				}
		}
}
