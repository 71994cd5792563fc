/*
 * Edits the notepad's preferred editor path: InitializeForm copies it from the preferences object
 * into the text box, Browse can replace it with a chosen .exe, and closing the form writes the box
 * text back into that object. Assign FormPrefs before calling InitializeForm.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using QuaviLor.Dashboard.Components;

namespace QuaviLor.Dashboard.Notepad
{
	/// <summary>
	/// Preferences form for the notepad component.
	/// </summary>
	public class MainPrefsForm : QuaviLor.Dashboard.Components.ComponentForm
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button button1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private NotepadPrefs pcPrefs = new NotepadPrefs();
		public NotepadPrefs FormPrefs
		{
			get			{				return pcPrefs;			}
			// Replaces the object rather than copying fields, so the form edits whatever instance
			// the caller passes in.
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
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		public override void InitializeForm()
		{
			base.InitializeForm();
			this.textBox1.Text = pcPrefs.strFullEditor;
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Default Text Editor:";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(24, 56);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(168, 20);
			this.textBox1.TabIndex = 1;
			this.textBox1.Text = "textBox1";
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.SystemColors.Control;
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button1.Location = new System.Drawing.Point(200, 56);
			this.button1.Name = "button1";
			this.button1.TabIndex = 2;
			this.button1.Text = "Browse...";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// MainPrefsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 134);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.button1,
																		  this.textBox1,
																		  this.label1});
			this.Name = "MainPrefsForm";
			this.ShowInTaskbar = false;
			this.Text = "MainPrefsForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainPrefsForm_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		private void button1_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog oFind = new OpenFileDialog();
			oFind.Title = "Find Text Editor...";
			oFind.Filter = "Executable Files|*.exe";
			oFind.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			oFind.Multiselect = false;
			// The box changes only when the dialog returns OK; a cancel keeps the earlier path.
			if (oFind.ShowDialog(this) == DialogResult.OK)
				this.textBox1.Text = oFind.FileName;
			oFind.Dispose();
		}

		private void MainPrefsForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Runs on every close, so the box text, even if unchanged or empty, always overwrites
			// the stored editor path.
			pcPrefs.strFullEditor = this.textBox1.Text;
		}
	}
}
