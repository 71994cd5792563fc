using System;

namespace QuaviLor.Email.Core
{
	/// <summary>
	/// One message; everything it holds lives in Data, the form MailFolderSerializer writes.
	/// </summary>
	public class MailMessage
	{
		InnerMailMessage imData = new InnerMailMessage();

		public InnerMailMessage Data
		{
			get { return imData; }
			set { imData = value; }
		}

		public string Tag { get { return imData.Tag; } }
		public string Subject { get { return imData.Subject; } }
		public string From { get { return imData.From; } }
		public string To { get { return imData.To; } }
		public string Cc { get { return imData.Cc; } }

		/// <summary>
		/// The recipients of To, one address per element.
		/// </summary>
		public string[] ToList { get { return SplitAddresses(imData.To); } }
		public string[] CcList { get { return SplitAddresses(imData.Cc); } }

		public int BodyLineCount
		{
			get { return (imData.BodyLine == null) ? 0 : imData.BodyLine.Length; }
		}

		public MailMessage()
		{
		}

		public string GetBodyLine(int nLine)
		{
			return imData.BodyLine[nLine];
		}

		static string[] SplitAddresses(string strList)
		{
			if (strList == null || strList.Trim() == "") return new string[0];
			string[] strParts = strList.Split(',');
			for (int i = 0; i < strParts.Length; i++) strParts[i] = strParts[i].Trim();
			return strParts;
		}
	}
}
