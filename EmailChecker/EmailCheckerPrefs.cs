/*
 * Keeps the Email Checker settings in one XML file under the user's application-data folder and
 * moves them between disk and memory. EmailCheckerPrefs wraps an InnerPrefs instance, and that
 * instance is what XmlSerializer writes and reads. PrefsSerializer builds the file path and swaps
 * a freshly read instance into the wrapper on load. Accounts live in a plain array that AddAccount
 * and RemoveAccount rebuild on every change, and FindAccount looks them up by name.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections;

using QuaviLor.Dashboard.Components.Attributes;

namespace QuaviLor.Dashboard.EmailChecker
{
	/// <summary>
	/// The preferences for the Email Checker component.
	/// </summary>
	public class EmailCheckerPrefs
	{
		/// <summary>
		/// The object that is written and read. Deserialize puts a new instance here, so a
		/// reference taken before a load keeps the old data.
		/// </summary>
		public InnerPrefs theData = new InnerPrefs();

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailCheckerPrefs"/> class.
		/// </summary>
		public EmailCheckerPrefs()
		{
		}

		/// <summary>
		/// Wraps the <see cref="PrefsSerializer.Serialize"/> method without an explicit declaration.
		/// </summary>
		public void Serialize()
		{
			// Passed by ref to match Deserialize's signature; saving only reads the instance.
			PrefsSerializer.Serialize(ref theData);
		}

		/// <summary>
		/// Wraps the <see cref="PrefsSerializer.Deserialize"/> method without an explicit declaration.
		/// </summary>
		public void Deserialize()
		{
			// After this call theData is a different object, read from the file.
			PrefsSerializer.Deserialize(ref theData);
		}
	}

	/// <summary>
	/// The class to contain the ComponentPrefs.
	/// </summary>
	[XmlRoot("EmailCheckerPrefs")]
	public class InnerPrefs 
	{
		/// <summary>
		/// XmlElement on an array writes each account as its own repeated Account element, with no
		/// wrapping list element.
		/// </summary>
		[XmlElement("Account")]
		public AccountClass[] Account;
		[XmlElement("PlaySound")]
		public bool PlaySound = true;
		/// <summary>
		/// In milliseconds, since the control gives it straight to a Windows Forms timer: 300000
		/// means a check every five minutes.
		/// </summary>
		[XmlElement("CheckInterval")]
		public int CheckInterval = 300000;
		public int LastMessages = 0;

		public InnerPrefs()
		{
		}

		/// <summary>
		/// Copies the current accounts into a list, appends the new one and rebuilds the array one
		/// longer. A null array counts as empty, so the first account gives a one-element array.
		/// Names are not checked, so duplicates are kept.
		/// </summary>
		public void AddAccount(AccountClass newAccount)
		{
			ArrayList accounts = new ArrayList();
			if (Account != null)
			{
				for (int i = 0; i < Account.Length; i++) accounts.Add(Account[i]);
			}

			accounts.Add(newAccount);
			Account = new AccountClass[accounts.Count];
			for (int i = 0; i < accounts.Count; i++) Account[i] = (AccountClass)accounts[i];
		}

		/// <summary>
		/// Keeps each account whose name differs, so every account with that name is dropped. When
		/// none remain, or Account was null, the result is an empty array, not null.
		/// </summary>
		public void RemoveAccount(string AccountName)
		{
			ArrayList accounts = new ArrayList();
			if (Account != null)
			{
				for (int i = 0; i < Account.Length; i++) if (Account[i].AccountName != AccountName) accounts.Add(Account[i]);
			}

			Account = new AccountClass[accounts.Count];
			for (int i = 0; i < accounts.Count; i++) Account[i] = (AccountClass)accounts[i];
		}

		/// <summary>
		/// Returns the first account whose name is exactly equal (case-sensitive), or null when the
		/// array is null or nothing matches.
		/// </summary>
		public AccountClass FindAccount(string AccountName)
		{
			if (Account == null) return null;
			for (int i = 0; i < Account.Length; i++) if (Account[i].AccountName == AccountName) return Account[i];
				
			return null;
		}
	}

	/// <summary>
	/// The Account settings.
	/// </summary>
	public class AccountClass
	{
		[XmlElement("AccountName")]
		public string AccountName = "";
		[XmlElement("POPServer")]
		public string POPServer = "";
		[XmlElement("POPUsername")]
		public string POPUsername = "";
		[XmlElement("POPPassword")]
		public string POPPassword = "";
		[XmlElement("POPPort")]
		public string POPPort = "";

		public AccountClass()
		{
		}

		public AccountClass(string strAccountName, string strServer, string strUsername, string strPassword, string strPort)
		{
			this.AccountName = strAccountName;
			this.POPServer = strServer;
			this.POPUsername = strUsername;
			this.POPPassword = strPassword;
			this.POPPort = strPort;
		}
	}

	
	/// <summary>
	/// Serializes and deserializes the <see cref="InnerPrefs"/>.
	/// </summary>
	public class PrefsSerializer
	{
		public static void Serialize(ref InnerPrefs theData)
		{
			// The whole file is overwritten. The ComponentPrefs folder must already exist, because
			// StreamWriter does not create folders.
			string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dashboard\\ComponentPrefs\\Email Checker 3.xml";
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(InnerPrefs));
			StreamWriter streamWriter = new StreamWriter(path);

			xmlSerializer.Serialize(streamWriter, theData);
			streamWriter.Close();
		}

		public static void Deserialize(ref InnerPrefs theData)
		{
			string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dashboard\\ComponentPrefs\\Email Checker 3.xml";
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(InnerPrefs));
			StreamReader streamReader = new StreamReader(path);
			XmlTextReader xmlReader = new XmlTextReader(streamReader);
			xmlReader.WhitespaceHandling = WhitespaceHandling.Significant;
			xmlReader.Normalization = true;
			// With no resolver, external resources such as DTDs are not fetched while the file is
			// read.
			xmlReader.XmlResolver = null;

			// Replaces the caller's object. A missing file makes StreamReader throw before this
			// point, and theData is then left as it was.
			theData = (InnerPrefs)xmlSerializer.Deserialize(xmlReader);
			streamReader.Close();
		}
	}
}
