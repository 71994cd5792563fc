using System;
using System.IO;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.UI
{
	/// <summary>
	/// Program Preferences: every field of the PrefsNode it is given, returned edited on OK.
	/// </summary>
	public class PrefsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.CheckBox checkBox2;
		private System.Windows.Forms.CheckBox checkBox3;
		private System.Windows.Forms.CheckBox checkBox4;
		private System.Windows.Forms.CheckBox checkBox5;
		private System.Windows.Forms.CheckBox checkBox6;
		private System.Windows.Forms.CheckBox checkBox7;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox comboBox3;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.ComponentModel.Container components = null;
		private PrefsNode pnPrefs;

		public PrefsForm()
		{
			InitializeComponent();
		}

		public PrefsNode Preferences
		{
			get
			{
				pnPrefs.bStartWithWindows = checkBox1.Checked;
				pnPrefs.bStartSuspended = checkBox2.Checked;
				pnPrefs.ShowSplash = checkBox3.Checked;
				pnPrefs.CheckForUpdates = checkBox4.Checked;
				pnPrefs.AutoHide = checkBox5.Checked;
				pnPrefs.ShowSystemButtons = checkBox6.Checked;
				pnPrefs.AlwaysOnTop = checkBox7.Checked;
				pnPrefs.UpdateServer = textBox1.Text;
				pnPrefs.BrowserLocation = textBox2.Text;
				pnPrefs.strSide = (string)comboBox1.SelectedItem;
				pnPrefs.strCurrentTheme = (string)comboBox2.SelectedItem;
				pnPrefs.DockScreen = (string)comboBox3.SelectedItem;
				return pnPrefs;
			}
			set
			{
				pnPrefs = value;
				checkBox1.Checked = value.bStartWithWindows;
				checkBox2.Checked = value.bStartSuspended;
				checkBox3.Checked = value.ShowSplash;
				checkBox4.Checked = value.CheckForUpdates;
				checkBox5.Checked = value.AutoHide;
				checkBox6.Checked = value.ShowSystemButtons;
				checkBox7.Checked = value.AlwaysOnTop;
				textBox1.Text = value.UpdateServer;
				textBox2.Text = value.BrowserLocation;
				comboBox1.Items.AddRange(new object[] {"Left", "Right"});
				comboBox1.SelectedItem = value.strSide;
				foreach (string strTheme in Directory.GetDirectories(Path.Combine(Application.StartupPath, "Themes")))
					comboBox2.Items.Add(Path.GetFileName(strTheme));
				comboBox2.SelectedItem = value.strCurrentTheme;
				// The names CheckPreferences matches: the primary screen or "Screen n".
				comboBox3.Items.Add("Primary Screen");
				for (int i = 0 ; i < Screen.AllScreens.Length ; i ++)
					comboBox3.Items.Add("Screen " + i.ToString());
				comboBox3.SelectedItem = value.DockScreen;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.checkBox3 = new System.Windows.Forms.CheckBox();
			this.checkBox4 = new System.Windows.Forms.CheckBox();
			this.checkBox5 = new System.Windows.Forms.CheckBox();
			this.checkBox6 = new System.Windows.Forms.CheckBox();
			this.checkBox7 = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.comboBox3 = new System.Windows.Forms.ComboBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// checkBox1
			// 
			this.checkBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox1.Location = new System.Drawing.Point(16, 16);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(304, 20);
			this.checkBox1.TabIndex = 0;
			this.checkBox1.Text = "Start Dashboard with Windows";
			// 
			// checkBox2
			// 
			this.checkBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox2.Location = new System.Drawing.Point(16, 40);
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.Size = new System.Drawing.Size(304, 20);
			this.checkBox2.TabIndex = 1;
			this.checkBox2.Text = "Start with all components suspended";
			// 
			// checkBox3
			// 
			this.checkBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox3.Location = new System.Drawing.Point(16, 64);
			this.checkBox3.Name = "checkBox3";
			this.checkBox3.Size = new System.Drawing.Size(304, 20);
			this.checkBox3.TabIndex = 2;
			this.checkBox3.Text = "Show the splash screen";
			// 
			// checkBox4
			// 
			this.checkBox4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox4.Location = new System.Drawing.Point(16, 88);
			this.checkBox4.Name = "checkBox4";
			this.checkBox4.Size = new System.Drawing.Size(304, 20);
			this.checkBox4.TabIndex = 3;
			this.checkBox4.Text = "Check for updates at start";
			// 
			// checkBox5
			// 
			this.checkBox5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox5.Location = new System.Drawing.Point(16, 112);
			this.checkBox5.Name = "checkBox5";
			this.checkBox5.Size = new System.Drawing.Size(304, 20);
			this.checkBox5.TabIndex = 4;
			this.checkBox5.Text = "Hide the bar when it loses focus";
			// 
			// checkBox6
			// 
			this.checkBox6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox6.Location = new System.Drawing.Point(16, 136);
			this.checkBox6.Name = "checkBox6";
			this.checkBox6.Size = new System.Drawing.Size(304, 20);
			this.checkBox6.TabIndex = 5;
			this.checkBox6.Text = "Show the system buttons";
			// 
			// checkBox7
			// 
			this.checkBox7.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox7.Location = new System.Drawing.Point(16, 160);
			this.checkBox7.Name = "checkBox7";
			this.checkBox7.Size = new System.Drawing.Size(304, 20);
			this.checkBox7.TabIndex = 6;
			this.checkBox7.Text = "Always on top";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 195);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 16);
			this.label1.TabIndex = 7;
			this.label1.Text = "Update server:";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(112, 192);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(208, 21);
			this.textBox1.TabIndex = 8;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 223);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 16);
			this.label2.TabIndex = 9;
			this.label2.Text = "Web browser:";
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(112, 220);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(208, 21);
			this.textBox2.TabIndex = 10;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 251);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(96, 16);
			this.label3.TabIndex = 11;
			this.label3.Text = "Side:";
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.Location = new System.Drawing.Point(112, 248);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(208, 21);
			this.comboBox1.TabIndex = 12;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 279);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 16);
			this.label4.TabIndex = 13;
			this.label4.Text = "Theme:";
			// 
			// comboBox2
			// 
			this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox2.Location = new System.Drawing.Point(112, 276);
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.Size = new System.Drawing.Size(208, 21);
			this.comboBox2.TabIndex = 14;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 307);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(96, 16);
			this.label5.TabIndex = 15;
			this.label5.Text = "Screen:";
			// 
			// comboBox3
			// 
			this.comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox3.Location = new System.Drawing.Point(112, 304);
			this.comboBox3.Name = "comboBox3";
			this.comboBox3.Size = new System.Drawing.Size(208, 21);
			this.comboBox3.TabIndex = 16;
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button1.Location = new System.Drawing.Point(160, 340);
			this.button1.Name = "button1";
			this.button1.TabIndex = 17;
			this.button1.Text = "OK";
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button2.Location = new System.Drawing.Point(240, 340);
			this.button2.Name = "button2";
			this.button2.TabIndex = 18;
			this.button2.Text = "Cancel";
			// 
			// PrefsForm
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(336, 376);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.comboBox3);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.comboBox2);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.comboBox1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBox2);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkBox7);
			this.Controls.Add(this.checkBox6);
			this.Controls.Add(this.checkBox5);
			this.Controls.Add(this.checkBox4);
			this.Controls.Add(this.checkBox3);
			this.Controls.Add(this.checkBox2);
			this.Controls.Add(this.checkBox1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PrefsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Program Preferences";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
