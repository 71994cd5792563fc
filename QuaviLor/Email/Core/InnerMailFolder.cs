/*
 * Keeps a folder's messages as MailMessage objects in one list and presents them to XmlSerializer
 * as an array of InnerMailMessage data under the root element "MailFolder". When saving, the
 * Message getter collects each message's Data in list order. When loading, the setter clears the
 * list and wraps each entry in a new MailMessage. Lookups walk the list from the start, by Tag, by
 * subject text or by sender address.
 */
using System;
using System.Xml.Serialization;
using System.Collections;

namespace QuaviLor.Email.Core
{
	[Serializable()]
	[XmlRootAttribute("MailFolder")]
	public class InnerMailFolder
	{
		ArrayList alMessages = new ArrayList();
		
		[XmlIgnore]
		public MailMessage this[int nIndex]
		{
			get
			{
				return (MailMessage) alMessages[nIndex];
			}
		}

		[XmlElementAttribute("MailMessage")]
		public InnerMailMessage[] Message {
			get
			{
				InnerMailMessage[] innerMsgs = new InnerMailMessage[alMessages.Count];
				for (int i=0;i<alMessages.Count;i++)
					innerMsgs[i] = ((MailMessage)alMessages[i]).Data;
				return innerMsgs;
			}
			set
			{
				// The list is cleared first, so a null or empty array leaves the folder empty
				// rather than unchanged.
				alMessages.Clear();
				if (value == null) return;
				if (value.Length == 0) return;
				for (int i = 0; i < (value.Length); i++)
				{
					MailMessage msg = new MailMessage();
					msg.Data = value[i];
					alMessages.Add(msg);
				}
			}
		}
		
		[XmlIgnore]
		public int MessageCount
		{
			get
			{
				return alMessages.Count;
			}
		}

		public InnerMailFolder()
		{
		}

		public void AddMailMessage(MailMessage message)
		{
			alMessages.Add(message);
		}

		/// <summary>
		/// Only the first message whose Tag is equal is removed; if none matches, nothing changes.
		/// </summary>
		public void RemoveMailMessage(string Tag)
		{
			for (int i=0;i<alMessages.Count;i++)
				if (((MailMessage)alMessages[i]).Tag == Tag)
				{
					alMessages.RemoveAt(i);
					break;
				}
		}

		public MailMessage FindMailMessage(string Tag)
		{
			for (int i=0;i<alMessages.Count;i++)
				if (((MailMessage)alMessages[i]).Tag == Tag)
					return (MailMessage)alMessages[i];
			return null;
		}

		/// <summary>
		/// IndexOf matches case-sensitively, and an empty search string matches every message;
		/// returns null, not an empty array, when nothing matches.
		/// </summary>
		public MailMessage[] FindMailMessageBySubject(string Subject)
		{
			ArrayList alSearch = new ArrayList();
			for (int i=0;i<alMessages.Count;i++)
				if (((MailMessage)alMessages[i]).Subject.IndexOf(Subject) != -1)
					alSearch.Add(alMessages[i]);
			if (alSearch.Count == 0) return null;
			MailMessage[] msgs = new MailMessage[alSearch.Count];
			for (int i=0;i<alSearch.Count;i++)
				msgs[i] = (MailMessage)alSearch[i];
			return msgs;
		}

		/// <summary>
		/// Compares the address from Addresses.GetEmailAddress with From by exact string equality.
		/// </summary>
		public MailMessage[] FindMailMessageByFrom(string From)
		{
			ArrayList alSearch = new ArrayList();
			for (int i=0;i<alMessages.Count;i++)
				if (Addresses.GetEmailAddress(((MailMessage)alMessages[i]).From) == From)
					alSearch.Add(alMessages[i]);
			if (alSearch.Count == 0) return null;
			MailMessage[] msgs = new MailMessage[alSearch.Count];
			for (int i=0;i<alSearch.Count;i++)
				msgs[i] = (MailMessage)alSearch[i];
			return msgs;
		}

	}
}
