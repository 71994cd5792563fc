/*
 * Drives the email checker panel, its preferences and account dialogs, and the static POP3 helpers
 * against a local POP3 server. Each test gets a fresh server, and both the constructor and Dispose
 * clear the prefs file, received-mail file, sound file and Email Checker folder. Start puts the
 * panel on a shown form the way the bar does. Dialogs the panel opens are answered by handlers
 * queued with Bar.Steps before the call that opens them. Counts come from mailbox "ann" with two
 * messages, "bob" with none, and -1 for any wrong password or unreachable port.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dashboard.Tests.Search;
using QuaviLor.Dashboard.EmailChecker;
using QuaviLor.Email.Core;
using Xunit;

namespace Dashboard.Tests.Email
{
	using Bar = Dashboard.Tests.Search.Bar;
	public class EmailCheckerTests : IDisposable
	{
		/// <summary>
		/// These are the files the checker writes: its prefs, the mail fetched by
		/// ReceiveEmailWithDialog, and the alert sound.
		/// </summary>
		static readonly string strPrefs = Path.Combine(Bar.PrefsDir, "Email Checker 3.xml");
		static readonly string strReceived = Path.Combine(Path.GetTempPath(), "ProspectReceive/receivedmail.xml");
		static readonly string strSound = Path.Combine(Path.GetTempPath(), "mmessage.wav");
		readonly Pop3Server pop3;
		Form host;

		public EmailCheckerTests()
		{
			Bar.Ready();
			// Cleaning before the server starts removes whatever an earlier failed test left
			// behind.
			Clean();
			pop3 = new Pop3Server();
		}

		public void Dispose()
		{
			// The host form exists only if Start ran, and it is disposed before the server is
			// stopped.
			if (host != null) host.Dispose();
			pop3.Dispose();
			Clean();
		}

		static void Clean()
		{
			File.Delete(strPrefs);
			File.Delete(strReceived);
			File.Delete(strSound);
			// File.Delete ignores a missing file but Directory.Delete throws on one, hence the
			// check.
			if (Directory.Exists(Path.Combine(Bar.PrefsDir, "Email Checker")))
				Directory.Delete(Path.Combine(Bar.PrefsDir, "Email Checker"), true);
		}

		static AccountClass Account(string strName, string strUser, string strPassword)
		{
			// Every account points at the local server's port; only the name and credentials vary.
			return new AccountClass(strName, "127.0.0.1", strUser, strPassword, Pop3Server.Port);
		}

		static void SavePrefs(int nInterval, params AccountClass[] accounts)
		{
			EmailCheckerPrefs ecp = new EmailCheckerPrefs();
			foreach (AccountClass a in accounts) ecp.theData.AddAccount(a);
			ecp.theData.CheckInterval = nInterval;
			ecp.Serialize();
		}

		/// <summary>The panel on a shown form, as on the bar; selecting the first account checks it.</summary>
		EmailCheckerControl Start()
		{
			EmailCheckerControl c = new EmailCheckerControl();
			c.V2BmpComponentBackground = new Bitmap(Path.Combine(Application.StartupPath, "Themes/V12/ComponentBackground.bmp"));
			c.ComponentFont = new Font("Tahoma", 7.5F);
			// Reading Handle creates the control's window before Bar.Start runs.
			IntPtr h = c.Handle;
			Bar.Start(c);
			host = new Form();
			// The panel's third ancestor goes on the host, so the whole chain Bar.Start built
			// around it is shown.
			host.Controls.Add(c.Parent.Parent.Parent);
			host.Show();
			return c;
		}

		static void Select(EmailCheckerControl c, int nAccount)
		{
			((ComboBox)c.Controls["comboBox1"]).SelectedIndex = nAccount;
		}

		static string[] Texts(Control c)
		{
			// Only visible children count, in control order.
			return c.Controls.Cast<Control>().Where(x => x.Visible).Select(x => x.Text).ToArray();
		}

		static void Click(LinkLabel l)
		{
			// LinkLabel has no public way to raise LinkClicked, so its protected OnLinkClicked is
			// invoked with a null link.
			typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(l, new object[] { new LinkLabelLinkClickedEventArgs(null) });
		}

		[Fact]
		public void InstallingAsksForTheFirstAccountAndTheCountListsSubjectsThatOpenTheMessage()
		{
			// The account dialog that ComponentInstalled opens is filled with Ann's login and
			// confirmed.
			Bar.Steps(f =>
			{
				f.Controls["textBoxName"].Text = "Ann";
				f.Controls["textBoxServer"].Text = "127.0.0.1";
				f.Controls["textBoxUsername"].Text = "ann";
				f.Controls["textBoxPassword"].Text = "secret";
				f.Controls["textBoxPort"].Text = Pop3Server.Port;
				Bar.Click(f, "buttonOK");
			});
			new EmailCheckerControl().ComponentInstalled();
			// Installing also creates the Attachments folder under the checker's folder.
			Assert.True(Directory.Exists(Path.Combine(Bar.PrefsDir, "Email Checker/Attachments")));

			EmailCheckerControl c = Start();
			LinkLabel count = (LinkLabel)c.Controls["label2"];
			Assert.Equal("Ann", c.Controls["label1"].Text);
			Assert.Equal("2 Messages", count.Text);

			Click(count);
			// The subject links are the LinkLabels tagged with an int, sorted top to bottom; the
			// second message's whitespace-only subject shows as (No Subject).
			LinkLabel[] subjects = c.Controls.OfType<LinkLabel>().Where(l => l.Tag is int).OrderBy(l => l.Top).ToArray();
			Assert.Equal(new[] { "Lunch & <more>", "(No Subject)" }, subjects.Select(l => l.Text));
			// Listing the subjects leaves the count text unchanged.
			Assert.Equal("2 Messages", count.Text);

			string[] shown = null;
			// The message form's visible texts and body lines are captured, and then the form is
			// closed.
			Bar.Steps(f => { shown = Texts(f).Concat(((TextBox)f.Controls["textBoxBody"]).Lines).ToArray(); f.Close(); });
			Click(subjects[0]);
			Assert.Contains("Lunch & <more>", shown);
			Assert.Contains("\"Ann Lee\" <ann@mail.example>", shown);
			// The folded To header arrives as one comma-separated line, and a body line starting
			// with a dot keeps its single dot.
			Assert.Contains("bob@mail.example, cy@mail.example", shown);
			Assert.Contains(".dotted", shown);
		}

		[Fact]
		public void TheCountFollowsTheAccountCheckAllShowsErrorsAndSuspendStopsTheRefresh()
		{
			// Bob has the wrong password and Bob2 the right one for the empty mailbox; the
			// interval is 300000 ms.
			SavePrefs(300000, Account("Ann", "ann", "secret"), Account("Bob", "bob", "wrong"), Account("Bob2", "bob", "right"));
			EmailCheckerControl c = Start();
			Assert.Equal("2 Messages", c.Controls["label2"].Text);
			// Selecting index 2, Bob2, shows that account's own count.
			Select(c, 2);
			Assert.Equal("0 Messages", c.Controls["label2"].Text);

			Bar.Item(c, "Check All Accounts").PerformClick();
			// Check All adds a Summary label and one line per account at or below Top 56, with ERR
			// for the failed login.
			Assert.Equal(new[] { "Summary", "Ann (2)", "Bob (ERR)", "Bob2 (0)" }, c.Controls.OfType<Label>().Where(l => l.Top >= 56).OrderBy(l => l.Top).Select(l => l.Text));

			// While suspended, selecting an account leaves the count at Checking... instead of
			// checking it.
			c.SuspendComponent();
			Select(c, 0);
			Assert.Equal("Checking...", c.Controls["label2"].Text);
			// The periodic check gives no alert and no sound either.
			Dashboard.Tests.Bar.Rig.Call(c, "CheckForNewMessages");
			Assert.False(File.Exists(strSound));
			c.ResumeComponent();
			// After resuming, a selection is checked again.
			Select(c, 2);
			Assert.Equal("0 Messages", c.Controls["label2"].Text);
		}

		[Fact]
		public void APeriodicCheckAlertsWithTheNewMessagesAndPlaysTheSound()
		{
			// A 1000 ms interval lets the periodic check run while the test pumps messages.
			SavePrefs(1000, Account("Ann", "ann", "secret"), Account("Bob", "bob", "wrong"));
			EmailCheckerControl c = Start();
			List<string> alerts = new List<string>();
			Timer t = new Timer();
			t.Interval = 100;
			// Every 100 ms the first visible Notification has its message recorded and a Click
			// raised on it.
			t.Tick += delegate
			{
				Form f = Application.OpenForms.OfType<Notification>().FirstOrDefault(n => n.Visible);
				if (f == null) return;
				alerts.Add(f.Controls["labelMessage"].Text);
				Bar.Raise(f, "Click", EventArgs.Empty);
			};
			t.Start();
			// NativeOutput captures what the sound call writes while Pump waits up to 20000 ms for
			// the first alert.
			string strPlayed = Dashboard.Tests.Bar.Rig.NativeOutput(() => Dashboard.Tests.Bar.Rig.Pump(() => alerts.Count == 1, 20000));
			Assert.True(File.Exists(strSound));
			// Played from the file without waiting for it to end (SND_FILENAME | SND_ASYNC).
			Assert.Contains("mmessage.wav,flags=0x20001)", strPlayed);
			// A third message lands in Ann's mailbox, so the next check must alert for one new
			// message and raise the count to 3.
			pop3.Drop("003", "cy@mail.example", "ann@mail.example", "New", "body");
			Dashboard.Tests.Bar.Rig.Pump(() => alerts.Count == 2 && c.Controls["label2"].Text == "3 Messages", 20000);
			t.Stop();
			// Exactly two alerts are expected, so Bob's failed login adds none.
			Assert.Equal(new[] { "You have 2 new messages.", "You have 1 new messages." }, alerts);
			Assert.Equal("3 Messages", c.Controls["label2"].Text);
		}

		[Fact]
		public void AfterPreferencesTheCountStillListsTheShownAccountsMessages()
		{
			SavePrefs(300000, Account("Ann", "ann", "secret"));
			EmailCheckerControl c = Start();
			// The preferences dialog is closed unchanged, and the count must still list the shown
			// account's two messages.
			Bar.Steps(f => f.Close());
			c.ShowPreferences();
			Click((LinkLabel)c.Controls["label2"]);
			Assert.Equal(2, c.Controls.OfType<LinkLabel>().Count(l => l.Tag is int));
		}

		[Fact]
		public void PreferencesEditAddAndRemoveAccountsAndChangeSoundAndInterval()
		{
			SavePrefs(300000, Account("Ann", "ann", "secret"), Account("Bob", "bob", "wrong"));
			EmailCheckerControl c = Start();
			// Five dialogs are answered in order. Preferences picks Bob and edits him, and the
			// account form renames him and fixes his password. Preferences then adds an account,
			// and the account form fills in Cy. Finally preferences removes Ann, turns the sound
			// off, sets 60 and closes.
			Bar.Steps(f =>
			{
				((ListBox)f.Controls["listBoxAccounts"]).SelectedIndex = 1;
				Bar.Click(f, "buttonEdit");
			}, f =>
			{
				Assert.Equal("wrong", f.Controls["textBoxPassword"].Text);
				f.Controls["textBoxName"].Text = "Bob at home";
				f.Controls["textBoxPassword"].Text = "right";
				Bar.Click(f, "buttonOK");
			}, f => Bar.Click(f, "buttonAdd"), f =>
			{
				f.Controls["textBoxName"].Text = "Cy";
				f.Controls["textBoxServer"].Text = "127.0.0.1";
				f.Controls["textBoxUsername"].Text = "bob";
				f.Controls["textBoxPassword"].Text = "right";
				// Port 18119 has no server, as the library theory shows, but the value is stored
				// as typed.
				f.Controls["textBoxPort"].Text = "18119";
				Bar.Click(f, "buttonOK");
			}, f =>
			{
				((ListBox)f.Controls["listBoxAccounts"]).SelectedIndex = 0;
				Bar.Click(f, "buttonRemove");
				((CheckBox)f.Controls["checkBoxSound"]).Checked = false;
				((NumericUpDown)f.Controls["numericInterval"]).Value = 60;
				f.Close();
			});
			c.ShowPreferences();

			EmailCheckerPrefs ecp = new EmailCheckerPrefs();
			ecp.Deserialize();
			Assert.Equal(new[] { "Bob at home", "Cy" }, ecp.theData.Account.Select(a => a.AccountName));
			Assert.Equal("right", ecp.theData.Account[0].POPPassword);
			Assert.Equal(new[] { "127.0.0.1", "bob", "right", "18119" }, new[] { ecp.theData.Account[1].POPServer, ecp.theData.Account[1].POPUsername, ecp.theData.Account[1].POPPassword, ecp.theData.Account[1].POPPort });
			Assert.False(ecp.theData.PlaySound);
			// The interval entered as 60 is saved as 60000, in the same unit as the 300000 passed
			// to SavePrefs.
			Assert.Equal(60000, ecp.theData.CheckInterval);
			// The panel's account list is refreshed from the saved prefs.
			Assert.Equal(new[] { "Bob at home", "Cy" }, ((ComboBox)c.Controls["comboBox1"]).Items.Cast<string>());
		}

		[Fact]
		public void AccountsMatchByExactNameRemoveDropsEveryMatchAndMissingSettingsKeepDefaults()
		{
			InnerPrefs ip = new InnerPrefs();
			// On an empty list FindAccount gives null and RemoveAccount does nothing.
			Assert.Null(ip.FindAccount("Ann"));
			ip.RemoveAccount("Ann");
			Assert.Empty(ip.Account);
			ip.AddAccount(Account("Ann", "ann", "secret"));
			ip.AddAccount(Account("Ann", "other", "secret"));
			ip.AddAccount(Account("Bob", "bob", "right"));
			// With two accounts named Ann, FindAccount returns the first added, and the name must
			// match in case.
			Assert.Equal("ann", ip.FindAccount("Ann").POPUsername);
			Assert.Null(ip.FindAccount("ann"));
			// RemoveAccount drops both Ann entries.
			ip.RemoveAccount("Ann");
			Assert.Equal(new[] { "Bob" }, ip.Account.Select(a => a.AccountName));

			// A prefs file holding only PlaySound keeps the default 300000 interval and a null
			// account list.
			File.WriteAllText(strPrefs, "<EmailCheckerPrefs><PlaySound>false</PlaySound></EmailCheckerPrefs>");
			EmailCheckerPrefs ecp = new EmailCheckerPrefs();
			ecp.Deserialize();
			Assert.False(ecp.theData.PlaySound);
			Assert.Equal(300000, ecp.theData.CheckInterval);
			Assert.Null(ecp.theData.Account);
		}

		[Theory]
		[InlineData("ann", "secret", Pop3Server.Port, 2)]
		[InlineData("bob", "right", Pop3Server.Port, 0)]
		[InlineData("ann", "wrong", Pop3Server.Port, -1)]
		[InlineData("ann", "secret", "18119", -1)]
		[InlineData("ann", "secret", "no-port", -1)]
		public void TheLibraryCountsAMailboxOrAnswersMinusOne(string strUser, string strPassword, string strPort, int nCount)
		{
			// GetNumberOfMessages gives the mailbox count, or -1 for a wrong password, a port with
			// no server, or a port that is not a number.
			Assert.Equal(nCount, EmailCheckerControl.GetNumberOfMessages(strUser, strPassword, "127.0.0.1", strPort));
		}

		[Fact]
		public void TheLibraryWritesTheMessagesAsAMailFolderEmptyWhenRefusedAndDeletesOnRequest()
		{
			// With false, the fetched messages are written to the received-mail file and left on
			// the server.
			EmailCheckerControl.ReceiveEmailWithDialog("ann", "secret", "127.0.0.1", Pop3Server.Port, false);
			MailFolder mf = new MailFolder();
			mf.Deserialize(strReceived);
			Assert.Equal(2, mf.Count);
			// Tag holds the message number as text, and the Cc is the one Pop3Server.Drop adds to
			// every message.
			Assert.Equal(new[] { "1", "Lunch & <more>", "\"Ann Lee\" <ann@mail.example>", "dee@mail.example" }, new[] { mf[0].Tag, mf[0].Subject, mf[0].From, mf[0].Cc });
			Assert.Equal(new[] { "bob@mail.example", "cy@mail.example" }, mf[0].ToList);
			// The body lines keep the blank line and the leading dot.
			Assert.Equal(new[] { "Hello,", ".dotted", "", "Bye" }, Enumerable.Range(0, mf[0].BodyLineCount).Select(mf[0].GetBodyLine));
			// A whitespace-only subject is stored as an empty string.
			Assert.Equal("", mf[1].Subject);

			// A refused login still rewrites the file, now with no messages.
			EmailCheckerControl.ReceiveEmailWithDialog("ann", "wrong", "127.0.0.1", Pop3Server.Port, false);
			mf = new MailFolder();
			mf.Deserialize(strReceived);
			Assert.Equal(0, mf.Count);

			// With true the messages are deleted, so the count afterwards is 0.
			EmailCheckerControl.ReceiveEmailWithDialog("ann", "secret", "127.0.0.1", Pop3Server.Port, true);
			Assert.Equal(0, EmailCheckerControl.GetNumberOfMessages("ann", "secret", "127.0.0.1", Pop3Server.Port));
		}
	}
}
