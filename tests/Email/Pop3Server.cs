/*
 * Starts a python3 POP3 server on port 18111 over a new temporary mail folder with mailboxes "ann"
 * and "bob", each holding a password file. Dispose stops the server and deletes the folder. Drop
 * can add messages to Ann's mailbox while the server runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Dashboard.Tests.Search;

namespace Dashboard.Tests.Email
{
	using Bar = Dashboard.Tests.Search.Bar;
	/// <summary>
	/// The POP3 stand-in on 127.0.0.1:18111 over a fresh mail folder: mailbox "ann" (password
	/// "secret") with two messages and mailbox "bob" (password "right") with none.
	/// </summary>
	class Pop3Server : IDisposable
	{
		public const string Port = "18111";
		/// <summary>
		/// A new folder per instance means each server starts from its own mail.
		/// </summary>
		public readonly string Root = Path.Combine(Path.GetTempPath(), "emailtests-" + Guid.NewGuid().ToString("N"));
		readonly Process server;

		public Pop3Server()
		{
			Directory.CreateDirectory(Path.Combine(Root, "ann"));
			Directory.CreateDirectory(Path.Combine(Root, "bob"));
			File.WriteAllText(Path.Combine(Root, "ann/password"), "secret");
			File.WriteAllText(Path.Combine(Root, "bob/password"), "right");
			// The first message folds its To header onto a second line and has a body line
			// starting with a dot. The second has a whitespace-only subject.
			Drop("001", "\"Ann Lee\" <ann@mail.example>", "bob@mail.example,\r\n cy@mail.example", "Lunch & <more>", "Hello,\r\n.dotted\r\n\r\nBye");
			Drop("002", "bob@mail.example", "ann@mail.example", " \t", "no subject");
			server = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Bar.Stubs, "pop3/pop3server.py") + "\" " + Port + " \"" + Root + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
			// Reading the first line of the server's output blocks until the script has written
			// it.
			server.StandardOutput.ReadLine();
		}

		public void Drop(string strName, string strFrom, string strTo, string strSubject, string strBody)
		{
			// Every message goes to Ann's mailbox with the same Cc. An empty line splits headers
			// from body, and lines end in CRLF.
			File.WriteAllText(Path.Combine(Root, "ann/" + strName + ".eml"), "From: " + strFrom + "\r\nTo: " + strTo + "\r\nCc: dee@mail.example\r\nSubject: " + strSubject + "\r\n\r\n" + strBody + "\r\n");
		}

		public void Dispose()
		{
			server.Kill();
			server.WaitForExit();
			Directory.Delete(Root, true);
		}
	}
}
