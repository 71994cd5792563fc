/*
 * Writes an InnerMailFolder with MailFolderSerializer and reads it back two ways: through
 * MailFolder.Deserialize, and by ref into a new InnerMailFolder. It checks order, the split
 * recipient list, body lines and the search methods. A theory checks how Addresses splits a header
 * into a contact name and an email address.
 */
using System;
using System.IO;
using QuaviLor.Email.Core;
using Xunit;

namespace Dashboard.Tests.Lib
{
	/// <summary>
	/// A mail folder written by MailFolderSerializer and read back, and the address parsing.
	/// </summary>
	public class EmailTests
	{
		/// <summary>
		/// Builds a message with only its tag, subject and sender filled in.
		/// </summary>
		static MailMessage Message(string strTag, string strSubject, string strFrom)
		{
			MailMessage m = new MailMessage();
			m.Data = new InnerMailMessage();
			m.Data.Tag = strTag;
			m.Data.Subject = strSubject;
			m.Data.From = strFrom;
			return m;
		}

		[Fact]
		public void FolderRoundTripThroughXml()
		{
			string strFile = Path.Combine(Path.GetTempPath(), "libtests-" + Guid.NewGuid().ToString("N") + ".xml");
			try
			{
				InnerMailFolder f = new InnerMailFolder();
				MailMessage m = Message("1", "Lunch today", "\"Ann Lee\" <ann@mail.example>");
				m.Data.To = "bob@mail.example, cy@mail.example";
				m.Data.BodyLine = new[] { "Hello,", "at noon?" };
				f.AddMailMessage(m);
				f.AddMailMessage(Message("2", "Re: Lunch today", "bob@mail.example"));
				f.AddMailMessage(Message("3", "Minutes", "Ann <ann@mail.example>"));
				// Message 2 is removed before saving, so the file holds only messages 1 and 3, in
				// the order they were added.
				f.RemoveMailMessage("2");
				MailFolderSerializer.Serialize(ref f, strFile);

				MailFolder mf = new MailFolder();
				mf.Deserialize(strFile);
				Assert.Equal(2, mf.Count);
				Assert.Equal("Lunch today", mf[0].Subject);
				// The comma-separated To field comes back as separate addresses, with the spaces
				// trimmed.
				Assert.Equal(new[] { "bob@mail.example", "cy@mail.example" }, mf[0].ToList);
				Assert.Equal(2, mf[0].BodyLineCount);
				Assert.Equal("at noon?", mf[0].GetBodyLine(1));
				Assert.Equal("Minutes", mf[1].Subject);

				InnerMailFolder g = null;
				MailFolderSerializer.Deserialize(ref g, strFile);
				// Both senders match by address, whether or not the name is quoted.
				Assert.Equal(2, g.FindMailMessageByFrom("ann@mail.example").Length);
				// The subject search matches part of a subject: "Min" finds the message tagged 3.
				Assert.Equal("3", g.FindMailMessageBySubject("Min")[0].Tag);
				// When nothing matches, the search returns null, not an empty array.
				Assert.Null(g.FindMailMessageBySubject("Re:"));
				Assert.Null(g.FindMailMessage("2"));
			}
			finally
			{
				File.Delete(strFile);
			}
		}

		/// <summary>
		/// The rows cover a quoted name, angle brackets with no name, where the leading spaces stay
		/// in the name, a bare address, and a missing closing bracket.
		/// </summary>
		[Theory]
		[InlineData("\"Ann Lee\" <ann@mail.example>", "Ann Lee", "ann@mail.example")]
		[InlineData("  <ann@mail.example>", "  ann@mail.example", "ann@mail.example")]
		[InlineData("ann@mail.example", "ann@mail.example", "ann@mail.example")]
		[InlineData("Ann <ann@mail.example", "Ann", "ann@mail.example")]
		public void AddressesSplitNameAndAddress(string strFull, string strName, string strAddress)
		{
			Assert.Equal(strName, Addresses.GetContactName(strFull));
			Assert.Equal(strAddress, Addresses.GetEmailAddress(strFull));
		}
	}
}
