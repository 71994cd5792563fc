using System;
using System.Xml.Serialization;

namespace QuaviLor.Email.Core
{
	/// <summary>
	/// The XML form of one message, written as a MailMessage element inside InnerMailFolder.
	/// </summary>
	[Serializable()]
	public class InnerMailMessage
	{
		[XmlElement("Tag")]
		public string Tag = "";
		[XmlElement("Subject")]
		public string Subject = "";
		[XmlElement("From")]
		public string From = "";
		[XmlElement("To")]
		public string To = "";
		[XmlElement("Cc")]
		public string Cc = "";
		[XmlElement("BodyLine")]
		public string[] BodyLine;

		public InnerMailMessage()
		{
		}
	}
}
