/*
 * Edits an EmailCheckerPrefs in place through its theData. InitializeForm copies the sound flag
 * and the interval into the controls, hooks their change handlers only after that, and fills the
 * account list. Add and Edit each open an InstallationForm and take the single account it
 * collected. Remove deletes by the selected name. Every account change ends in PopulateListBox,
 * which rebuilds the list and keeps Edit and Remove enabled only while a row is selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using QuaviLor.Dashboard.Components;

namespace QuaviLor.Dashboard.EmailChecker
{
	/// <summary>
	/// Edits the accounts (each in the installation's account form), the sound and the check
	/// interval of FormPrefs. Every change goes into FormPrefs at once, so closing the form by any
	/// path keeps it.
	/// </summary>
	public class EmailPrefsForm : ComponentForm
	{
		private EmailCheckerPrefs ecPrefs;

		private System.Windows.Forms.ListBox listBoxAccounts;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonEdit;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.CheckBox checkBoxSound;
		private System.Windows.Forms.Label labelInterval;
		private System.Windows.Forms.NumericUpDown numericInterval;
		private System.Windows.Forms.Label labelSeconds;

		public EmailCheckerPrefs FormPrefs
		{
			get { return ecPrefs; }
			set { ecPrefs = value; }
		}

		public EmailPrefsForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// FormPrefs must be set before this runs.
		/// </summary>
		public override void InitializeForm()
		{
			base.InitializeForm();

			this.Title = "Email Checker Preferences";
			checkBoxSound.Checked = ecPrefs.theData.PlaySound;
			// The interval is stored in milliseconds but shown in whole seconds, clamped to the
			// control's 1..86400. For example, 300000 gives 300, 1500 truncates to 1, and 0 is
			// raised to 1.
			numericInterval.Value = Math.Max(numericInterval.Minimum, Math.Min(numericInterval.Maximum, ecPrefs.theData.CheckInterval / 1000));
			// The handlers are attached after the values are loaded, so a clamped load value such
			// as 0 shown as 1 is not written back into the prefs just by opening the form.
			checkBoxSound.CheckedChanged += new EventHandler(checkBoxSound_CheckedChanged);
			numericInterval.ValueChanged += new EventHandler(numericInterval_ValueChanged);
			PopulateListBox(0);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.listBoxAccounts = new System.Windows.Forms.ListBox();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.checkBoxSound = new System.Windows.Forms.CheckBox();
			this.labelInterval = new System.Windows.Forms.Label();
			this.numericInterval = new System.Windows.Forms.NumericUpDown();
			this.labelSeconds = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.numericInterval)).BeginInit();
			this.SuspendLayout();
			// 
			// listBoxAccounts
			// 
			this.listBoxAccounts.Location = new System.Drawing.Point(16, 44);
			this.listBoxAccounts.Name = "listBoxAccounts";
			this.listBoxAccounts.Size = new System.Drawing.Size(272, 108);
			this.listBoxAccounts.TabIndex = 0;
			this.listBoxAccounts.SelectedIndexChanged += new System.EventHandler(this.listBoxAccounts_SelectedIndexChanged);
			// 
			// buttonAdd
			// 
			this.buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonAdd.Location = new System.Drawing.Point(16, 160);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(64, 24);
			this.buttonAdd.TabIndex = 6;
			this.buttonAdd.Text = "Add...";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonEdit
			// 
			this.buttonEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonEdit.Location = new System.Drawing.Point(88, 160);
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.Size = new System.Drawing.Size(64, 24);
			this.buttonEdit.TabIndex = 7;
			this.buttonEdit.Text = "Edit...";
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// buttonRemove
			// 
			this.buttonRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRemove.Location = new System.Drawing.Point(160, 160);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Size = new System.Drawing.Size(64, 24);
			this.buttonRemove.TabIndex = 8;
			this.buttonRemove.Text = "Remove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// checkBoxSound
			// 
			this.checkBoxSound.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxSound.Location = new System.Drawing.Point(16, 192);
			this.checkBoxSound.Name = "checkBoxSound";
			this.checkBoxSound.Size = new System.Drawing.Size(272, 20);
			this.checkBoxSound.TabIndex = 9;
			this.checkBoxSound.Text = "Play a sound when new mail arrives";
			// 
			// labelInterval
			// 
			this.labelInterval.BackColor = System.Drawing.Color.Transparent;
			this.labelInterval.Location = new System.Drawing.Point(16, 221);
			this.labelInterval.Name = "labelInterval";
			this.labelInterval.Size = new System.Drawing.Size(84, 16);
			this.labelInterval.Text = "Check every";
			// 
			// numericInterval
			// 
			this.numericInterval.Location = new System.Drawing.Point(104, 218);
			this.numericInterval.Maximum = new decimal(86400);
			this.numericInterval.Minimum = new decimal(1);
			this.numericInterval.Name = "numericInterval";
			this.numericInterval.Size = new System.Drawing.Size(64, 20);
			this.numericInterval.TabIndex = 10;
			this.numericInterval.Value = new decimal(300);
			// 
			// labelSeconds
			// 
			this.labelSeconds.BackColor = System.Drawing.Color.Transparent;
			this.labelSeconds.Location = new System.Drawing.Point(176, 221);
			this.labelSeconds.Name = "labelSeconds";
			this.labelSeconds.Size = new System.Drawing.Size(64, 16);
			this.labelSeconds.Text = "seconds";
			// 
			// EmailPrefsForm
			// 
			this.ClientSize = new System.Drawing.Size(304, 288);
			this.Controls.Add(this.listBoxAccounts);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.checkBoxSound);
			this.Controls.Add(this.labelInterval);
			this.Controls.Add(this.numericInterval);
			this.Controls.Add(this.labelSeconds);
			this.AutoScale = false;
			this.Name = "EmailPrefsForm";
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.numericInterval)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Lists the accounts and selects nSelect; past the end nothing is selected.
		/// </summary>
		private void PopulateListBox(int nSelect)
		{
			// Clearing the items also clears the selection, so an out-of-range nSelect leaves
			// nothing selected.
			listBoxAccounts.Items.Clear();
			if (ecPrefs.theData.Account != null)
			{
				for (int i = 0; i < ecPrefs.theData.Account.Length; i++)
					listBoxAccounts.Items.Add(ecPrefs.theData.Account[i].AccountName);
			}
			if (nSelect < listBoxAccounts.Items.Count) listBoxAccounts.SelectedIndex = nSelect;
			// The handler is called directly because no SelectedIndexChanged is raised when
			// nothing ends up selected, and the buttons would otherwise keep their old state.
			listBoxAccounts_SelectedIndexChanged(null, null);
		}

		private void listBoxAccounts_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			buttonEdit.Enabled = (listBoxAccounts.SelectedIndex != -1);
			buttonRemove.Enabled = (listBoxAccounts.SelectedIndex != -1);
		}

		/// <summary>
		/// The account form of the installation asks for the new account.
		/// </summary>
		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			InstallationForm accountForm = new InstallationForm();
			if (accountForm.ShowDialog(this) != DialogResult.OK) return;
			// After OK, the dialog's own prefs hold exactly the one account typed in, at index 0.
			ecPrefs.theData.AddAccount(accountForm.CheckerPrefs.theData.Account[0]);
			PopulateListBox(ecPrefs.theData.Account.Length - 1);
		}

		private void buttonEdit_Click(object sender, System.EventArgs e)
		{
			int nSelected = listBoxAccounts.SelectedIndex;
			InstallationForm accountForm = new InstallationForm();
			// This prefills the dialog's fields. Nothing in ecPrefs changes unless the dialog
			// returns OK.
			accountForm.Account = ecPrefs.theData.Account[nSelected];
			if (accountForm.ShowDialog(this) != DialogResult.OK) return;
			// The edited account replaces the old one at the same index, so the list order is
			// kept.
			ecPrefs.theData.Account[nSelected] = accountForm.CheckerPrefs.theData.Account[0];
			PopulateListBox(nSelected);
		}

		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			ecPrefs.theData.RemoveAccount(listBoxAccounts.SelectedItem.ToString());
			// After a removal the first row is reselected, or none if the list is now empty.
			PopulateListBox(0);
		}

		private void checkBoxSound_CheckedChanged(object sender, System.EventArgs e)
		{
			ecPrefs.theData.PlaySound = checkBoxSound.Checked;
		}

		private void numericInterval_ValueChanged(object sender, System.EventArgs e)
		{
			// Seconds are converted back to milliseconds, for example 300 becomes 300000.
			ecPrefs.theData.CheckInterval = (int)numericInterval.Value * 1000;
		}
	}
}
