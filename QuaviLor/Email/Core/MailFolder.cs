using System;

namespace QuaviLor.Email.Core
{
	/// <summary>
	/// A folder of messages read from the XML file that MailFolderSerializer writes.
	/// </summary>
	public class MailFolder
	{
		InnerMailFolder imfData = new InnerMailFolder();

		public MailFolder()
		{
		}

		public MailMessage this[int nIndex]
		{
			get { return imfData[nIndex]; }
		}

		public int Count
		{
			get { return imfData.MessageCount; }
		}

		public void Deserialize(string strFile)
		{
			MailFolderSerializer.Deserialize(ref imfData, strFile);
		}
	}
}
