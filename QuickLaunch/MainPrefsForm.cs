/*
 * Edits a QuickLaunchPrefs in place through FormPrefs, which must be set before InitializeForm
 * runs. Each button calls one prefs method, and then FillLists rebuilds both lists from the prefs
 * and picks the row to select, so the lists hold no state of their own.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using QuaviLor.Dashboard.Components;

namespace QuaviLor.Dashboard.QuickLaunch
{
	/// <summary>
	/// Preferences form for Quicklaunch: full buttons or icons, the order of the shortcuts, their
	/// removal, and the names kept out of the Quick Launch import. It edits FormPrefs in place.
	/// </summary>
	public class MainPrefsForm : QuaviLor.Dashboard.Components.ComponentForm
	{
		private System.Windows.Forms.RadioButton radioFull;
		private System.Windows.Forms.RadioButton radioIcons;
		private System.Windows.Forms.ListBox listShortcuts;
		private System.Windows.Forms.Button buttonUp;
		private System.Windows.Forms.Button buttonDown;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Label labelExceptions;
		private System.Windows.Forms.ListBox listExceptions;
		private System.Windows.Forms.Button buttonRestore;

		private QuickLaunchPrefs pcPrefs;
		public QuickLaunchPrefs FormPrefs
		{
			get			{				return pcPrefs;			}
			set			{				pcPrefs = value;			}
		}

		public MainPrefsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Must run after FormPrefs is set.
		/// </summary>
		public override void InitializeForm()
		{
			base.InitializeForm();
			// Only radioFull has a handler, but it fires on either choice because checking one
			// radio button unchecks the other, so FullButtons follows both.
			if(pcPrefs.FullButtons)
				radioFull.Checked = true;
			else
				radioIcons.Checked = true;
			FillLists(0);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.radioFull = new System.Windows.Forms.RadioButton();
			this.radioIcons = new System.Windows.Forms.RadioButton();
			this.listShortcuts = new System.Windows.Forms.ListBox();
			this.buttonUp = new System.Windows.Forms.Button();
			this.buttonDown = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.labelExceptions = new System.Windows.Forms.Label();
			this.listExceptions = new System.Windows.Forms.ListBox();
			this.buttonRestore = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// radioFull
			// 
			this.radioFull.Location = new System.Drawing.Point(16, 42);
			this.radioFull.Name = "radioFull";
			this.radioFull.Size = new System.Drawing.Size(120, 20);
			this.radioFull.TabIndex = 0;
			this.radioFull.Text = "Full buttons";
			this.radioFull.CheckedChanged += new System.EventHandler(this.radioFull_CheckedChanged);
			// 
			// radioIcons
			// 
			this.radioIcons.Location = new System.Drawing.Point(144, 42);
			this.radioIcons.Name = "radioIcons";
			this.radioIcons.Size = new System.Drawing.Size(120, 20);
			this.radioIcons.TabIndex = 1;
			this.radioIcons.Text = "Icons only";
			// 
			// listShortcuts
			// 
			this.listShortcuts.Location = new System.Drawing.Point(16, 68);
			this.listShortcuts.Name = "listShortcuts";
			this.listShortcuts.Size = new System.Drawing.Size(190, 108);
			this.listShortcuts.TabIndex = 2;
			// 
			// buttonUp
			// 
			this.buttonUp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonUp.Location = new System.Drawing.Point(216, 68);
			this.buttonUp.Name = "buttonUp";
			this.buttonUp.Size = new System.Drawing.Size(76, 24);
			this.buttonUp.TabIndex = 3;
			this.buttonUp.Text = "Move Up";
			this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
			// 
			// buttonDown
			// 
			this.buttonDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonDown.Location = new System.Drawing.Point(216, 98);
			this.buttonDown.Name = "buttonDown";
			this.buttonDown.Size = new System.Drawing.Size(76, 24);
			this.buttonDown.TabIndex = 4;
			this.buttonDown.Text = "Move Down";
			this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
			// 
			// buttonRemove
			// 
			this.buttonRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRemove.Location = new System.Drawing.Point(216, 128);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Size = new System.Drawing.Size(76, 24);
			this.buttonRemove.TabIndex = 5;
			this.buttonRemove.Text = "Remove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// labelExceptions
			// 
			this.labelExceptions.Location = new System.Drawing.Point(16, 182);
			this.labelExceptions.Name = "labelExceptions";
			this.labelExceptions.Size = new System.Drawing.Size(190, 16);
			this.labelExceptions.TabIndex = 6;
			this.labelExceptions.Text = "Not imported from Quick Launch:";
			// 
			// listExceptions
			// 
			this.listExceptions.Location = new System.Drawing.Point(16, 200);
			this.listExceptions.Name = "listExceptions";
			this.listExceptions.Size = new System.Drawing.Size(190, 56);
			this.listExceptions.TabIndex = 7;
			// 
			// buttonRestore
			// 
			this.buttonRestore.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRestore.Location = new System.Drawing.Point(216, 200);
			this.buttonRestore.Name = "buttonRestore";
			this.buttonRestore.Size = new System.Drawing.Size(76, 24);
			this.buttonRestore.TabIndex = 8;
			this.buttonRestore.Text = "Restore";
			this.buttonRestore.Click += new System.EventHandler(this.buttonRestore_Click);
			// 
			// MainPrefsForm
			// 
			this.AutoScale = false;
			this.ClientSize = new System.Drawing.Size(304, 300);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.buttonRestore,
																		  this.listExceptions,
																		  this.labelExceptions,
																		  this.buttonRemove,
																		  this.buttonDown,
																		  this.buttonUp,
																		  this.listShortcuts,
																		  this.radioIcons,
																		  this.radioFull});
			this.Name = "MainPrefsForm";
			this.Text = "MainPrefsForm";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Refills both lists from the prefs and selects nSelect in the shortcut list.
		/// </summary>
		private void FillLists(int nSelect)
		{
			listShortcuts.Items.Clear();
			if(pcPrefs.Shortcut != null)
				foreach(ShortCutClass thisShortcut in pcPrefs.Shortcut)
					listShortcuts.Items.Add(thisShortcut.Name);
			// nSelect may be -1 from Remove or Restore, which is below Count and so clears the
			// selection.
			if(nSelect < listShortcuts.Items.Count)
				listShortcuts.SelectedIndex = nSelect;

			listExceptions.Items.Clear();
			if(pcPrefs.Exceptions.Exclusion != null)
				listExceptions.Items.AddRange(pcPrefs.Exceptions.Exclusion);
		}

		private void radioFull_CheckedChanged(object sender, System.EventArgs e)
		{
			pcPrefs.FullButtons = radioFull.Checked;
		}

		private void buttonUp_Click(object sender, System.EventArgs e)
		{
			int nIndex = listShortcuts.SelectedIndex;
			if(nIndex <= 0)
				return;
			// The move goes by name, and the new selection is one row up, so the same shortcut
			// stays selected.
			pcPrefs.MoveShortcutUp((string)listShortcuts.SelectedItem);
			FillLists(nIndex - 1);
		}

		private void buttonDown_Click(object sender, System.EventArgs e)
		{
			int nIndex = listShortcuts.SelectedIndex;
			if(nIndex < 0 || nIndex == listShortcuts.Items.Count - 1)
				return;
			pcPrefs.MoveShortcutDown((string)listShortcuts.SelectedItem);
			FillLists(nIndex + 1);
		}

		/// <summary>
		/// A removed shortcut becomes an exception, so the Quick Launch import does not bring it
		/// back on the next start.
		/// </summary>
		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			int nIndex = listShortcuts.SelectedIndex;
			if(nIndex < 0)
				return;
			// The name is added as an exception before the shortcut is removed, while SelectedItem
			// still points at it.
			pcPrefs.Exceptions.AddException((string)listShortcuts.SelectedItem);
			pcPrefs.RemoveShortcut(nIndex);
			// Count here is still the old list's, as FillLists has not run yet: removing the last
			// of three (index 2) selects index 1, and removing the only shortcut gives -1.
			FillLists(nIndex == listShortcuts.Items.Count - 1 ? nIndex - 1 : nIndex);
		}

		/// <summary>
		/// Drops the selected exception, so its Quick Launch item is imported again on the next
		/// start.
		/// </summary>
		private void buttonRestore_Click(object sender, System.EventArgs e)
		{
			if(listExceptions.SelectedItem == null)
				return;
			pcPrefs.Exceptions.RemoveException((string)listExceptions.SelectedItem);
			// Keeps the shortcut selection as it is; only the exception list changes.
			FillLists(listShortcuts.SelectedIndex);
		}
	}
}
