/*
 * Shows a dashboard component that polls POP accounts through a native library, reports message
 * counts and lists downloaded message subjects as links. Settings are read again from the
 * preferences file at each action rather than kept in memory. The combo box holds the account
 * names, and label1 shows the chosen one, trading places with the combo on hover. A periodic timer
 * sums counts across all accounts, shows an alert and plays a sound when the total rises, and then
 * checks the chosen account again. Clicking the count link downloads mail into a temporary XML
 * file, which each subject link reads again when clicked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using QuaviLor.Dashboard.Components.Attributes;

using System.Runtime.InteropServices;

namespace QuaviLor.Dashboard.EmailChecker
{
	public class ComboLabel
	{
		public ComboLabel()
		{
		}
	}

	[ComponentTitle("Email Checker")]
	[CanSuspend]
	[HasPrefs]
	[InitialHeight(53)]
	[ComponentIcon("envelope.bmp")]
	public class EmailCheckerControl : QuaviLor.Dashboard.Components.ComponentControl
	{
		#region Private Variables
		/// <summary>
		/// One link per downloaded message, in the same order as the temporary mail file. Each
		/// link's Tag holds that index.
		/// </summary>
		private LinkLabel[] messageLabel;
		/// <summary>
		/// One label per account from Check All Accounts, in the order of the preferences file.
		/// </summary>
		private Label[] accountLabel;
		private Label summaryLabel;
		/// <summary>
		/// Set while the host has the component suspended. The check methods return at once while
		/// it is true.
		/// </summary>
		private bool bSuspended = false;
		private Icon icoEnvelope;
		/// <summary>
		/// Total count over all accounts at the last timer check, used to tell whether new mail
		/// arrived. It is 0 at start and after a check that found no mail.
		/// </summary>
		private int nLastMessages = 0;
		/// <summary>
		/// Created at install together with the Attachments folder below.
		/// </summary>
		private string strFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dashboard\\ComponentPrefs\\Email Checker";
		private string strAttachPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dashboard\\ComponentPrefs\\Email Checker\\Attachments";
		#endregion

		#region Declare Functions
		/// <summary>
		/// The code treats a return value of -1 as a failed check for that account.
		/// </summary>
		[DllImport("QuaviLor.Email.POP3.dll")]
		public static extern int GetNumberOfMessages(string Username, string Password, string Host, string Port);
		/// <summary>
		/// Afterwards the code reads the messages from receivedmail.xml in the temp folder. The
		/// last argument is always false here.
		/// </summary>
		[DllImport("QuaviLor.Email.POP3.dll")]
		public static extern void ReceiveEmailWithDialog(string Username, string Password, string Host, string Port, bool DeleteOnReceive);
		[DllImport("winmm.dll")]
		public static extern bool PlaySound(string lpszName, IntPtr hModule, uint dwFlags);
		#endregion

		#region Component Designer Variables
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.LinkLabel label2;
		private System.Windows.Forms.Timer checkTimer;
		private System.ComponentModel.IContainer components = null;
		#endregion


		public EmailCheckerControl() : base()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Frees the labels made at run time and the icon as well as the designer components, then
		/// lets the base class finish.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (messageLabel != null)
				{
					for (int i = 0; i < messageLabel.Length; i++) messageLabel[i].Dispose();
				}
				if (accountLabel != null)
				{
					for (int i = 0; i < accountLabel.Length; i++) accountLabel[i].Dispose();
				}
				if(summaryLabel != null) summaryLabel.Dispose();
				if(icoEnvelope != null) icoEnvelope.Dispose();

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Overrides
		/// <summary>
		/// Runs when the component is added. The installation dialog gathers the first settings,
		/// which are saved before the Email Checker and Attachments folders are made.
		/// </summary>
		public override void ComponentInstalled()
		{
			base.ComponentInstalled();
			InstallationForm installForm = new InstallationForm();
			installForm.ShowDialog();

			EmailCheckerPrefs tempPrefs = installForm.CheckerPrefs;
			tempPrefs.Serialize();
			if(!System.IO.Directory.Exists(strFolderPath))
				System.IO.Directory.CreateDirectory(strFolderPath);
			if(!System.IO.Directory.Exists(strAttachPath))
				System.IO.Directory.CreateDirectory(strAttachPath);
		}

		/// <summary>
		/// Loads the icon that Paint draws, starts the periodic check with the stored interval and
		/// fills the account list.
		/// </summary>
		public override void InitializeControl()
		{
			base.InitializeControl();

			icoEnvelope = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuaviLor.Dashboard.EmailChecker.Images.envelope-large.ico"), 48, 48);

			// Must equal the path PrefsSerializer uses. If no file exists, a default one is
			// written so that later Deserialize calls find a file.
			string strFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dashboard\\ComponentPrefs\\Email Checker 3.xml";
			EmailCheckerPrefs newPrefs = new EmailCheckerPrefs();

			if(System.IO.File.Exists(strFile))
				newPrefs.Deserialize();
			else
				newPrefs.Serialize();

			checkTimer.Interval = newPrefs.theData.CheckInterval;
			checkTimer.Start();

			InitializeAccounts();

			// Moving the selection from none to 0 raises SelectedIndexChanged, so the first
			// account is checked at once. With no accounts, label1 stays blank.
			if(comboBox1.Items.Count != 0)
			{
				comboBox1.SelectedIndex = 0;
				label1.Text = comboBox1.Items[0].ToString();
			}
		}

		/// <summary>
		/// Applies the host's theme colour and font to the fixed labels and to any labels made at
		/// run time.
		/// </summary>
		public override void CheckThemeElements()
		{
			base.CheckThemeElements();

			label1.ForeColor = this.ComponentTextColor;
			label2.LinkColor = this.ComponentTextColor;

			label1.Font = this.ComponentFont;
			label2.Font = this.ComponentFont;
			if (summaryLabel != null)
			{
				summaryLabel.ForeColor = this.ComponentTextColor;
				summaryLabel.Font = this.ComponentFont;
			}
			if (accountLabel != null)
			{
				for (int i = 0; i < accountLabel.Length; i++)
				{
					accountLabel[i].ForeColor = this.ComponentTextColor;
					accountLabel[i].Font = this.ComponentFont;
				}
			}
			if (messageLabel != null)
			{
				for (int i = 0; i < messageLabel.Length; i++)
				{
					messageLabel[i].ForeColor = this.ComponentTextColor;
					messageLabel[i].Font = this.ComponentFont;
				}
			}
		}

		public override void CreateComponentMenu()
		{
			base.CreateComponentMenu();

			this.thisComponentMenu.MenuItems.Add(0, new MenuItem("-"));

			// Both items go in at index 0, so this one ends up above the separator added before
			// it. The base items follow.
			this.thisComponentMenu.MenuItems.Add(0, new MenuItem("Check All Accounts", new EventHandler(CheckAllAccountsClick)));
		}

		/// <summary>
		/// Edits a fresh copy read from disk. Whatever the form leaves in FormPrefs is saved,
		/// whether or not anything was changed.
		/// </summary>
		public override void ShowPreferences()
		{
			base.ShowPreferences ();

			EmailCheckerPrefs formPrefs = new EmailCheckerPrefs();
			formPrefs.Deserialize();

			EmailPrefsForm emailprefsform = new EmailPrefsForm();
			emailprefsform.Location = this.CalculateFormLocation(emailprefsform.Width, emailprefsform.Height);
			emailprefsform.FormPrefs = formPrefs;
			emailprefsform.InitializeForm();
			emailprefsform.ShowDialog();

			formPrefs = emailprefsform.FormPrefs;
			formPrefs.Serialize();
			// Restarting the timer applies the new interval. Rebuilding the accounts clears the
			// combo's selection, but label1 keeps its text.
			checkTimer.Stop();
			checkTimer.Interval = formPrefs.theData.CheckInterval;
			checkTimer.Start();
			InitializeAccounts();
			DisposeMessages();
			DisposeSummary();
			this.ResizeComponentTo(56);
		}

		public override void SuspendComponent()
		{
			base.SuspendComponent ();

			bSuspended = true;
		}

		public override void ResumeComponent()
		{
			base.ResumeComponent ();

			bSuspended = false;
		}
		#endregion

		#region Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.label2 = new System.Windows.Forms.LinkLabel();
			this.checkTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.Location = new System.Drawing.Point(48, 17);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(96, 21);
			this.comboBox1.TabIndex = 0;
			this.comboBox1.Visible = false;
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			this.comboBox1.MouseLeave += new System.EventHandler(this.comboBox1_MouseLeave);
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(48, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 14);
			this.label1.TabIndex = 1;
			this.label1.MouseEnter += new System.EventHandler(this.label1_MouseEnter);
			// 
			// timer1
			// 
			this.timer1.Interval = 2000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(48, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 14);
			this.label2.TabIndex = 2;
			this.label2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.label2_LinkClicked);
			// 
			// checkTimer
			// 
			this.checkTimer.Tick += new System.EventHandler(this.checkTimer_Tick);
			// 
			// EmailCheckerControl
			// 
			this.Controls.Add(this.label2);
			this.Controls.Add(this.comboBox1);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "EmailCheckerControl";
			this.Size = new System.Drawing.Size(156, 150);
			this.Click += new System.EventHandler(this.EmailCheckerControl_Click);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.EmailCheckerControl_Paint);
			this.ResumeLayout(false);

		}
		#endregion

		private void EmailCheckerControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// The 48-pixel icon is drawn scaled into 40×32 at (8,16), left of the labels.
			e.Graphics.DrawIcon(icoEnvelope, new Rectangle(8, 16, 40, 32));
		}

		private void label1_MouseEnter(object sender, System.EventArgs e)
		{
			// Hovering over the name swaps it for the drop-down so another account can be picked.
			label1.Hide();
			comboBox1.Show();
			comboBox1.BringToFront();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			if ((!this.comboBox1.DroppedDown) & (!this.comboBox1.Bounds.Contains(Control.MousePosition)))
			{
				this.timer1.Stop();
				this.comboBox1.Hide();
				this.label1.Show();
			}
		}

		/// <summary>
		/// Also called with null arguments by CheckForNewMessages to refresh the count. It returns
		/// early when nothing is selected.
		/// </summary>
		private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(comboBox1.SelectedItem == null) return;

			label1.Text = comboBox1.SelectedItem.ToString();
			comboBox1.Hide();
			label1.Show();

			label2.Text = "Checking...";
			// While "Checking..." is shown, the link's click handler is detached so a download
			// cannot start. SetNumberLabelText attaches it again.
			label2.LinkClicked -= new LinkLabelLinkClickedEventHandler(this.label2_LinkClicked);

			DisposeSummary();
			DisposeMessages();
			this.ResizeComponentTo(56);

			CheckCurrentAccountMessages();
		}

		/// <summary>
		/// Shows the count and attaches the click handler again after a check.
		/// </summary>
		private void SetNumberLabelText(string strText)
		{
			label2.Text = strText;
			label2.LinkClicked += new LinkLabelLinkClickedEventHandler(this.label2_LinkClicked);
		}

		/// <summary>
		/// Looks up the account named by the combo's selection and asks the library for its count.
		/// label2 then gets text such as "3 Messages" through Invoke.
		/// </summary>
		private void CheckCurrentAccountMessages()
		{
			if(bSuspended == true) return;

			EmailCheckerPrefs localPrefs = new EmailCheckerPrefs();
			localPrefs.Deserialize();

			AccountClass thisAccount = localPrefs.theData.FindAccount(comboBox1.SelectedItem.ToString());
			int nNumMessages = GetNumberOfMessages(thisAccount.POPUsername, thisAccount.POPPassword, thisAccount.POPServer, thisAccount.POPPort);
			this.Invoke(new SetNumberLabelTextDelegate(SetNumberLabelText), new object[] {nNumMessages.ToString() + " Messages"});
		}

		/// <summary>
		/// Clicks are ignored only when the text is exactly "0 Messages". Otherwise the listings
		/// are cleared, the previous download file is deleted, the link is detached and the
		/// download begins.
		/// </summary>
		private void label2_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			if(label2.Text == "0 Messages") return;

			this.comboBox1.Hide();
			this.label1.Show();

			DisposeSummary();
			DisposeMessages();

			// Any earlier receivedmail.xml in the temp folder is removed before a new download.
			if(System.IO.File.Exists(System.IO.Path.GetTempPath() + "\\ProspectReceive\\receivedmail.xml"))
				System.IO.File.Delete(System.IO.Path.GetTempPath() + "\\ProspectReceive\\receivedmail.xml");

			label2.Text = "Checking...";
			label2.LinkClicked -= new LinkLabelLinkClickedEventHandler(this.label2_LinkClicked);
			ReceiveMessages();
		}

		/// <summary>
		/// Runs the library's receive dialog for the account on label1, then loads the temporary
		/// mail file and adds one subject link per message, 14 pixels apart. For 3 messages the
		/// links sit at tops 53, 67 and 81, and the component grows to 56 + 3 × 14 = 98.
		/// </summary>
		private void ReceiveMessages()
		{
			// Get Account Info
			EmailCheckerPrefs localPrefs = new EmailCheckerPrefs();
			localPrefs.Deserialize();

			// The account shown on label1: it keeps its name when a preferences change has cleared
			// the list's selection.
			AccountClass thisAccount = localPrefs.theData.FindAccount(label1.Text);

			if (thisAccount == null)
			{
				MessageBox.Show("An error occurred checking your mail account.", "Unknown Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
				// The link was detached for the download; it is attached again.
				label2.LinkClicked += new LinkLabelLinkClickedEventHandler(this.label2_LinkClicked);
			}
			else
			{
				this.ResizeComponentTo(56);
				ReceiveEmailWithDialog(thisAccount.POPUsername, thisAccount.POPPassword, thisAccount.POPServer, thisAccount.POPPort, false);
			
				QuaviLor.Email.Core.MailFolder receivedEmail = new QuaviLor.Email.Core.MailFolder();
				receivedEmail.Deserialize(System.IO.Path.GetTempPath() + "\\ProspectReceive\\receivedmail.xml");
				messageLabel = new LinkLabel[receivedEmail.Count];
				for (int i = 0; i < receivedEmail.Count; i++)
				{
					messageLabel[i]	= new LinkLabel();
					// Spaces and tabs are removed only to test for a blank subject. A non-blank
					// subject is shown unchanged, and a blank one as "(No Subject)".
					string checkSubject = receivedEmail[i].Subject.Replace(" ", "");
					checkSubject = checkSubject.Replace("\t", "");
					if(checkSubject != "")
						this.Invoke(new SetUpMessageLabelDelegate(SetUpMessageLabel), new object[] {messageLabel[i], i, receivedEmail[i].Subject});
					else
						this.Invoke(new SetUpMessageLabelDelegate(SetUpMessageLabel), new object[] {messageLabel[i], i, "(No Subject)"});
				}
				this.Invoke(new ResizeComponentDelegate(ResizeComponent), new object[] {56 + (receivedEmail.Count * 14)});
				// ChangeNotifyLabelText attaches the link handler again. A count of 0 leaves the
				// text "0 Messages", and clicks are then ignored.
				this.Invoke(new ChangeNotifyLabelTextDelegate(ChangeNotifyLabelText), new object[] {(receivedEmail.Count == 0) ? "0 Messages" : receivedEmail.Count.ToString() + " Messages"});
			}
		}

		/// <summary>
		/// Same work as SetNumberLabelText, used after a download.
		/// </summary>
		private void ChangeNotifyLabelText(string strText)
		{
			label2.Text = strText;
			label2.LinkClicked += new LinkLabelLinkClickedEventHandler(this.label2_LinkClicked);
		}

		/// <summary>
		/// Places link number Counter below the 53-pixel header and stores Counter in Tag, which
		/// MessageLabel_LinkClicked uses to find the message.
		/// </summary>
		private void SetUpMessageLabel(LinkLabel label, int Counter, string strText)
		{
			label.Parent = this;
			label.BackColor = Color.Transparent;
			label.Left = 3;
			label.Top = 53 + (Counter * 14);
			label.Height = 14;
			label.Width = this.Width - 6;
			label.Font = new Font("Tahoma", 7.5F);
			label.LinkColor = this.ComponentTextColor;
			label.LinkBehavior = LinkBehavior.HoverUnderline;
			label.LinkClicked += new LinkLabelLinkClickedEventHandler(MessageLabel_LinkClicked);
			label.Text = strText;
			label.Tag = Counter;
			label.Show();
		}

		private void ResizeComponent(int Height)
		{
			this.ResizeComponentTo(Height);
		}

		private void EmailCheckerControl_Click(object sender, System.EventArgs e)
		{
			// A click on the component's background puts back the name label if an account is
			// selected.
			if(comboBox1.SelectedItem == null) return;

			label1.Text = comboBox1.SelectedItem.ToString();
			label1.Show();
			comboBox1.Hide();
		}

		/// <summary>
		/// Adds a bold "Summary" heading at top 56 and one label per account under it, 16 pixels
		/// apart from top 76. Each label shows the account's count, or "(ERR)" when the library
		/// returns -1. The component grows to 5 pixels below each new label in turn. For the second
		/// account the label's top is 92, its bottom 108, and the height becomes 113.
		/// </summary>
		private void CheckAllAccountsClick(object sender, System.EventArgs e)
		{
			DisposeSummary();
			DisposeMessages();

			EmailCheckerPrefs formPrefs = new EmailCheckerPrefs();
			formPrefs.Deserialize();

			// With no accounts, only the earlier listings are cleared and nothing is added.
			if (formPrefs.theData.Account == null) return;
			summaryLabel = new Label();
			summaryLabel.Parent = this;
			summaryLabel.Top = 56;
			summaryLabel.Left = 10;
			summaryLabel.Width = this.Width - 10;
			summaryLabel.Height = 16;
			summaryLabel.BackColor = Color.Transparent;
			summaryLabel.ForeColor = this.ComponentTextColor;
			summaryLabel.Font = new Font(this.ComponentFont.FontFamily, this.ComponentFont.Size, FontStyle.Bold);
			summaryLabel.Text = "Summary";
			summaryLabel.Show();

			accountLabel = new Label[formPrefs.theData.Account.Length];
			for (int i = 0; i < formPrefs.theData.Account.Length; i++)
			{
				accountLabel[i] = new Label();
				accountLabel[i].Parent = this;
				accountLabel[i].Top = 76 + (i * 16);
				accountLabel[i].Left = 3;
				accountLabel[i].Height = 16;
				accountLabel[i].Width = this.Width - 6;
				accountLabel[i].BackColor = Color.Transparent;
				accountLabel[i].ForeColor = this.ComponentTextColor;
				int nNumMessages = GetNumberOfMessages(formPrefs.theData.Account[i].POPUsername, formPrefs.theData.Account[i].POPPassword, formPrefs.theData.Account[i].POPServer, formPrefs.theData.Account[i].POPPort);
				if(nNumMessages == -1)
					accountLabel[i].Text = formPrefs.theData.Account[i].AccountName + " (ERR)";
				else
					accountLabel[i].Text = formPrefs.theData.Account[i].AccountName + " (" + nNumMessages.ToString() + ")";
				accountLabel[i].Show();			
				this.ResizeComponentTo(accountLabel[i].Bottom + 5);
			}
		}

		/// <summary>
		/// Hides and disposes the summary and account labels, then shrinks the component back to
		/// its base height of 56.
		/// </summary>
		private void DisposeSummary()
		{
			if(summaryLabel != null)
			{
				summaryLabel.Hide();
				summaryLabel.Dispose();
			}
			if (accountLabel != null)
			{
				for (int i = 0; i < accountLabel.Length; i++)
				{
					accountLabel[i].Hide();
					accountLabel[i].Dispose();
				}
			}
			System.GC.Collect();
			this.ResizeComponentTo(56);
		}

		/// <summary>
		/// Hides and disposes the message links, then shrinks the component back to 56.
		/// </summary>
		private void DisposeMessages()
		{
			if(messageLabel != null)
			{
				for(int i = 0; i < messageLabel.Length; i++)
				{
					messageLabel[i].Hide();
					messageLabel[i].Dispose();
				}
			}
			System.GC.Collect();
			this.ResizeComponentTo(56);
		}

		/// <summary>
		/// Rebuilds the combo's list from the file in account order. Clearing the items also clears
		/// the selection.
		/// </summary>
		private void InitializeAccounts()
		{
			comboBox1.Items.Clear();

			EmailCheckerPrefs formPrefs = new EmailCheckerPrefs();
			formPrefs.Deserialize();

			if (formPrefs.theData.Account != null)
			{
				for (int i = 0; i < formPrefs.theData.Account.Length; i++)
				{
					comboBox1.Items.Add(formPrefs.theData.Account[i].AccountName);
				}
			}
		}

		private void comboBox1_MouseLeave(object sender, System.EventArgs e)
		{
			comboBox1.Hide();
			label1.Show();
		}

		/// <summary>
		/// Reads the temporary mail file again on each click and uses the link's Tag as the index.
		/// The file must still hold the messages that were listed. The body is copied line by line
		/// for the view form.
		/// </summary>
		private void MessageLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			QuaviLor.Email.Core.MailFolder receivedEmail = new QuaviLor.Email.Core.MailFolder();
			receivedEmail.Deserialize(System.IO.Path.GetTempPath() + "\\ProspectReceive\\receivedmail.xml");

			int Counter = Convert.ToInt32(((LinkLabel)sender).Tag);
			string[] strBody = new string[receivedEmail[Counter].BodyLineCount];
			for (int i = 0; i < receivedEmail[Counter].BodyLineCount; i++)
				strBody[i] = receivedEmail[Counter].GetBodyLine(i);
     
			ViewMailForm viewmailform = new ViewMailForm();
			viewmailform.Subject = receivedEmail[Counter].Subject;
			viewmailform.From = receivedEmail[Counter].From;
			viewmailform.To = receivedEmail[Counter].To;
			viewmailform.Cc = receivedEmail[Counter].Cc;
			viewmailform.Body = strBody;
			viewmailform.ToList = receivedEmail[Counter].ToList;
			viewmailform.CcList = receivedEmail[Counter].CcList;
			viewmailform.ShowDialog();
		}

		private void checkTimer_Tick(object sender, System.EventArgs e)
		{
			// Fires at the CheckInterval read from the preferences, in milliseconds.
			CheckForNewMessages();
		}

		/// <summary>
		/// Adds up the counts of all accounts and skips any that return -1. If the last total was 2
		/// and the new one is 5, the alert reports 3 new messages. A drop from 5 to 1 gives no
		/// alert and only records 1.
		/// </summary>
		private void CheckForNewMessages()
		{
			// While suspended no server is contacted and no alert is given; the ticks go on, so
			// checks resume with the component.
			if(bSuspended == true) return;

			EmailCheckerPrefs formPrefs = new EmailCheckerPrefs();
			formPrefs.Deserialize();

			if (formPrefs.theData.Account == null) return;
			int nCumulativeMessages = 0;
			for (int i = 0; i < formPrefs.theData.Account.Length; i++)
			{
				int nNumMessages = GetNumberOfMessages(formPrefs.theData.Account[i].POPUsername, formPrefs.theData.Account[i].POPPassword, formPrefs.theData.Account[i].POPServer, formPrefs.theData.Account[i].POPPort);
				if(nNumMessages != -1) nCumulativeMessages += nNumMessages;
			}
			// A total of zero resets the baseline and does not check the chosen account again.
			if(nCumulativeMessages == 0)
				nLastMessages = 0;
			else
			{
				if((nCumulativeMessages > nLastMessages) | (nLastMessages == 0))
				{
					// The sound is copied from the embedded resource to the temp folder once and
					// reused while that file exists.
					if(!System.IO.File.Exists(System.IO.Path.GetTempPath() + "mmessage.wav"))
					{
						System.IO.BinaryReader bin = new System.IO.BinaryReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuaviLor.Dashboard.EmailChecker.Sounds.mmessage.wav"));
						byte[] Data = new byte[bin.BaseStream.Length];
						bin.Read(Data, 0, Data.Length);
						bin.Close();

						System.IO.FileStream fs = new System.IO.FileStream(System.IO.Path.GetTempPath() + "mmessage.wav", System.IO.FileMode.Create, System.IO.FileAccess.Write);
						fs.Write(Data, 0, Data.Length);
						fs.Close();
					}

					if(nCumulativeMessages > nLastMessages)
						ShowNewMessagesAlert(nCumulativeMessages, nCumulativeMessages - nLastMessages);
					else
						ShowNewMessagesAlert(nCumulativeMessages, nCumulativeMessages);
					
					if(formPrefs.theData.PlaySound)
						// SND_FILENAME | SND_ASYNC: the sound plays while the bar goes on.
						PlaySound(System.IO.Path.GetTempPath() + "mmessage.wav", IntPtr.Zero, 0x20001);
				}
				// The new total becomes the baseline for the next tick, whether or not an alert
				// was shown.
				nLastMessages = nCumulativeMessages;

				// Refreshes the chosen account's count the same way a pick from the list does.
				this.comboBox1_SelectedIndexChanged(null, null);
			}
		}

		/// <summary>
		/// Colours the alert with the pixel at the top centre of the component's background bitmap
		/// and shows it for 10000 ticks with the number of new messages.
		/// </summary>
		private void ShowNewMessagesAlert(int nMessages, int nDifference)
		{
			Color colParent = new Color();
			colParent = v2bmpComponentBackground.GetPixel(v2bmpComponentBackground.Width / 2, 0);

			MessagesAlert messageAlert = new MessagesAlert();
			messageAlert.colBg = colParent;
			messageAlert.DisplayTick = 10000;
			messageAlert.ParentWidth = this.ParentForm.Width;
			messageAlert.Message = "You have " + nDifference + " new messages.";
			messageAlert.ShowWindow();
		}

		/// <summary>
		/// Signatures for the Invoke calls that update label2, the component's height and the
		/// message links.
		/// </summary>
		delegate void ChangeNotifyLabelTextDelegate(string strText);
		delegate void ResizeComponentDelegate(int Height);
		delegate void SetNumberLabelTextDelegate(string strText);
		delegate void SetUpMessageLabelDelegate(LinkLabel label, int Counter, string strText);
		public delegate void AfterRetrieveHandler();
	}

	class MessagesAlert
	{
		public int ParentWidth;
		public Color colBg;
		public string Message = "";
		public int DisplayTick = 10000;
		public EventHandler ClickHandler = null;

		public MessagesAlert()
		{
		}

		/// <summary>
		/// Copies the settings into a Notification, shows it, then disposes it once ShowWindow
		/// returns.
		/// </summary>
		public void ShowWindow()
		{
			Notification notification = new Notification();
			notification.ParentWidth = this.ParentWidth;
			notification.BackgroundColor = colBg;
			notification.ShowWindow(Message, DisplayTick, ClickHandler);
			notification.Dispose();
		}
	}
}
