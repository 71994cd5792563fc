/*
 * Saves an InnerMailFolder to a file as XML and loads it back, using an XmlSerializer for that
 * type in both directions; Deserialize replaces the caller's reference through ref and closes the
 * reader even if parsing throws.
 */
using System.IO;
using System.Xml.Serialization;

namespace QuaviLor.Email.Core
{
	public class MailFolderSerializer
	{
		public static void Serialize(ref InnerMailFolder data,string strFile)
		{
			XmlSerializer xs = new XmlSerializer(typeof(InnerMailFolder));
			StreamWriter sw = new StreamWriter(strFile);
			xs.Serialize(sw,data);
			sw.Close();
		}

		public static void Deserialize(ref InnerMailFolder data,string strFile)
		{
			XmlSerializer xs = new XmlSerializer(typeof(InnerMailFolder));
			StreamReader sr = new StreamReader(strFile);
			try
			{
				data = (InnerMailFolder)xs.Deserialize(sr);
			}
			finally
			{
				sr.Close();
			}
		}
	}
}
