/*
 * Runs as its own program: Main opens the form on the project path given as the first argument, or
 * on an empty path when there is none. The form mirrors one ProjectFile: ShowProject copies the
 * project into the controls, and Field_Changed copies the controls back as the user types. The
 * menu handlers and the Add and Remove buttons change the project first and then call ShowProject
 * to redraw it. CanDiscard guards New, Open and closing against losing unsaved changes, and Build
 * copies the project's files and fields into a Pimsxml and serializes it to the chosen file.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.PimsxmlCreator
{
		/// <summary>
		/// Edits a .pxp project and builds its .pimsxml package.
		/// </summary>
		public class MainForm : System.Windows.Forms.Form
		{
				/// <summary>
				/// The single project the form edits; every handler reads or changes this object,
				/// and the controls are only a view of it.
				/// </summary>
				private ProjectFile theProject = new ProjectFile();
				/// <summary>
				/// True while ShowProject fills the controls, so the TextChanged and CheckedChanged
				/// events that filling raises do not copy half-filled controls back into the
				/// project.
				/// </summary>
				private bool bLoading = false;

				private System.Windows.Forms.MainMenu mainMenu1;
				private System.Windows.Forms.MenuItem menuFile;
				private System.Windows.Forms.MenuItem menuNew;
				private System.Windows.Forms.MenuItem menuOpen;
				private System.Windows.Forms.MenuItem menuSave;
				private System.Windows.Forms.MenuItem menuSaveAs;
				private System.Windows.Forms.MenuItem menuBuild;
				private System.Windows.Forms.MenuItem menuExit;
				private System.Windows.Forms.Label label1;
				private System.Windows.Forms.Label label2;
				private System.Windows.Forms.Label label3;
				private System.Windows.Forms.Label label4;
				private System.Windows.Forms.Label label5;
				private System.Windows.Forms.Label label6;
				private System.Windows.Forms.Label label7;
				private System.Windows.Forms.TextBox txtName;
				private System.Windows.Forms.TextBox txtPublisher;
				private System.Windows.Forms.TextBox txtURL;
				private System.Windows.Forms.TextBox txtEmail;
				private System.Windows.Forms.TextBox txtDescription;
				private System.Windows.Forms.ListBox lstFiles;
				private System.Windows.Forms.ComboBox cmbFolder;
				private System.Windows.Forms.Button btnAdd;
				private System.Windows.Forms.Button btnRemove;
				private System.Windows.Forms.ComboBox cmbMain;
				private System.Windows.Forms.CheckBox chkRestart;

				public MainForm(string strProject)
				{
						InitializeComponent();
						theProject.LoadProjectFromFile(strProject);
						ShowProject();
				}

				[STAThread]
				static void Main(string[] args)
				{
						Application.Run(new MainForm(args.Length > 0 ? args[0] : ""));
				}

				#region Windows Form Designer generated code
				private void InitializeComponent()
				{
						this.mainMenu1 = new System.Windows.Forms.MainMenu();
						this.menuFile = new System.Windows.Forms.MenuItem();
						this.menuNew = new System.Windows.Forms.MenuItem();
						this.menuOpen = new System.Windows.Forms.MenuItem();
						this.menuSave = new System.Windows.Forms.MenuItem();
						this.menuSaveAs = new System.Windows.Forms.MenuItem();
						this.menuBuild = new System.Windows.Forms.MenuItem();
						this.menuExit = new System.Windows.Forms.MenuItem();
						this.label1 = new System.Windows.Forms.Label();
						this.label2 = new System.Windows.Forms.Label();
						this.label3 = new System.Windows.Forms.Label();
						this.label4 = new System.Windows.Forms.Label();
						this.label5 = new System.Windows.Forms.Label();
						this.label6 = new System.Windows.Forms.Label();
						this.label7 = new System.Windows.Forms.Label();
						this.txtName = new System.Windows.Forms.TextBox();
						this.txtPublisher = new System.Windows.Forms.TextBox();
						this.txtURL = new System.Windows.Forms.TextBox();
						this.txtEmail = new System.Windows.Forms.TextBox();
						this.txtDescription = new System.Windows.Forms.TextBox();
						this.lstFiles = new System.Windows.Forms.ListBox();
						this.cmbFolder = new System.Windows.Forms.ComboBox();
						this.btnAdd = new System.Windows.Forms.Button();
						this.btnRemove = new System.Windows.Forms.Button();
						this.cmbMain = new System.Windows.Forms.ComboBox();
						this.chkRestart = new System.Windows.Forms.CheckBox();
						this.SuspendLayout();
						// 
						// mainMenu1
						// 
						this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menuFile});
						this.menuFile.Text = "&File";
						this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menuNew, this.menuOpen, this.menuSave, this.menuSaveAs, this.menuBuild, this.menuExit});
						this.menuNew.Text = "&New";
						this.menuNew.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
						this.menuNew.Click += new System.EventHandler(this.menuNew_Click);
						this.menuOpen.Text = "&Open...";
						this.menuOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
						this.menuOpen.Click += new System.EventHandler(this.menuOpen_Click);
						this.menuSave.Text = "&Save";
						this.menuSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
						this.menuSave.Click += new System.EventHandler(this.menuSave_Click);
						this.menuSaveAs.Text = "Save &As...";
						this.menuSaveAs.Click += new System.EventHandler(this.menuSaveAs_Click);
						this.menuBuild.Text = "&Build Package...";
						this.menuBuild.Shortcut = System.Windows.Forms.Shortcut.CtrlB;
						this.menuBuild.Click += new System.EventHandler(this.menuBuild_Click);
						this.menuExit.Text = "E&xit";
						this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
						// 
						// label1 .. label7
						// 
						this.label1.Location = new System.Drawing.Point(8, 11);
						this.label1.Size = new System.Drawing.Size(88, 16);
						this.label1.Text = "Name:";
						this.label2.Location = new System.Drawing.Point(8, 35);
						this.label2.Size = new System.Drawing.Size(88, 16);
						this.label2.Text = "Publisher:";
						this.label3.Location = new System.Drawing.Point(8, 59);
						this.label3.Size = new System.Drawing.Size(88, 16);
						this.label3.Text = "Web site:";
						this.label4.Location = new System.Drawing.Point(8, 83);
						this.label4.Size = new System.Drawing.Size(88, 16);
						this.label4.Text = "E-mail:";
						this.label5.Location = new System.Drawing.Point(8, 107);
						this.label5.Size = new System.Drawing.Size(88, 16);
						this.label5.Text = "Description:";
						this.label6.Location = new System.Drawing.Point(8, 171);
						this.label6.Size = new System.Drawing.Size(88, 16);
						this.label6.Text = "Files:";
						this.label7.Location = new System.Drawing.Point(8, 291);
						this.label7.Size = new System.Drawing.Size(88, 16);
						this.label7.Text = "Main file:";
						// 
						// txtName, txtPublisher, txtURL, txtEmail, txtDescription
						// 
						this.txtName.Location = new System.Drawing.Point(96, 8);
						this.txtName.Size = new System.Drawing.Size(376, 20);
						this.txtName.TabIndex = 0;
						this.txtName.TextChanged += new System.EventHandler(this.Field_Changed);
						this.txtPublisher.Location = new System.Drawing.Point(96, 32);
						this.txtPublisher.Size = new System.Drawing.Size(376, 20);
						this.txtPublisher.TabIndex = 1;
						this.txtPublisher.TextChanged += new System.EventHandler(this.Field_Changed);
						this.txtURL.Location = new System.Drawing.Point(96, 56);
						this.txtURL.Size = new System.Drawing.Size(376, 20);
						this.txtURL.TabIndex = 2;
						this.txtURL.TextChanged += new System.EventHandler(this.Field_Changed);
						this.txtEmail.Location = new System.Drawing.Point(96, 80);
						this.txtEmail.Size = new System.Drawing.Size(376, 20);
						this.txtEmail.TabIndex = 3;
						this.txtEmail.TextChanged += new System.EventHandler(this.Field_Changed);
						this.txtDescription.Location = new System.Drawing.Point(96, 104);
						this.txtDescription.Multiline = true;
						this.txtDescription.Size = new System.Drawing.Size(376, 56);
						this.txtDescription.TabIndex = 4;
						this.txtDescription.TextChanged += new System.EventHandler(this.Field_Changed);
						// 
						// lstFiles
						// 
						this.lstFiles.Location = new System.Drawing.Point(96, 168);
						this.lstFiles.Size = new System.Drawing.Size(376, 82);
						this.lstFiles.TabIndex = 5;
						// 
						// cmbFolder
						// 
						this.cmbFolder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
						this.cmbFolder.Items.AddRange(new object[] {"Components", "Images"});
						this.cmbFolder.Location = new System.Drawing.Point(96, 256);
						this.cmbFolder.Size = new System.Drawing.Size(120, 21);
						this.cmbFolder.SelectedIndex = 0;
						this.cmbFolder.TabIndex = 6;
						// 
						// btnAdd, btnRemove
						// 
						this.btnAdd.Location = new System.Drawing.Point(224, 255);
						this.btnAdd.TabIndex = 7;
						this.btnAdd.Text = "&Add...";
						this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
						this.btnRemove.Location = new System.Drawing.Point(304, 255);
						this.btnRemove.TabIndex = 8;
						this.btnRemove.Text = "&Remove";
						this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
						// 
						// cmbMain
						// 
						this.cmbMain.Location = new System.Drawing.Point(96, 288);
						this.cmbMain.Size = new System.Drawing.Size(376, 21);
						this.cmbMain.TabIndex = 9;
						this.cmbMain.TextChanged += new System.EventHandler(this.Field_Changed);
						// 
						// chkRestart
						// 
						this.chkRestart.Location = new System.Drawing.Point(96, 316);
						this.chkRestart.Size = new System.Drawing.Size(376, 20);
						this.chkRestart.TabIndex = 10;
						this.chkRestart.Text = "Dashboard must restart after installing";
						this.chkRestart.CheckedChanged += new System.EventHandler(this.Field_Changed);
						// 
						// MainForm
						// 
						this.ClientSize = new System.Drawing.Size(480, 344);
						this.Controls.AddRange(new System.Windows.Forms.Control[] {this.chkRestart, this.cmbMain, this.btnRemove, this.btnAdd, this.cmbFolder, this.lstFiles, this.txtDescription, this.txtEmail, this.txtURL, this.txtPublisher, this.txtName, this.label7, this.label6, this.label5, this.label4, this.label3, this.label2, this.label1});
						this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
						this.MaximizeBox = false;
						this.Menu = this.mainMenu1;
						this.Name = "MainForm";
						this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
						this.ResumeLayout(false);
				}
				#endregion

				private void ShowProject()
				{
						bLoading = true;
						txtName.Text = theProject.ComponentName;
						txtPublisher.Text = theProject.Publisher;
						txtURL.Text = theProject.SupportURL;
						txtEmail.Text = theProject.SupportEmail;
						txtDescription.Text = theProject.Description;
						chkRestart.Checked = theProject.RestartRequired;
						// Both lists are rebuilt in the project's file order, so an index in
						// lstFiles matches the same index in theProject.Files, which
						// btnRemove_Click relies on.
						lstFiles.Items.Clear();
						cmbMain.Items.Clear();
						if(theProject.Files != null)
								foreach(FileClass f in theProject.Files)
								{
										lstFiles.Items.Add(f.Folder + ": " + f.Filename);
										// The main-file list offers only the bare file name,
										// without its directory, so C:\src\Clock.dll is listed as
										// Clock.dll.
										cmbMain.Items.Add(Path.GetFileName(f.Filename));
								}
						cmbMain.Text = theProject.MainFile;
						// An empty ProjectFilePath means the project was never saved, so the title
						// shows Untitled.
						Text = "Pimsxml Creator - " + (theProject.ProjectFilePath == "" ? "Untitled" : Path.GetFileName(theProject.ProjectFilePath));
						bLoading = false;
				}

				private void Field_Changed(object sender, System.EventArgs e)
				{
						if(bLoading)
								return;
						// Every field is copied on any change, so one handler serves all the
						// controls wired to it; cmbMain is read by its Text, so a typed name that
						// is not in the list is kept as well.
						theProject.ComponentName = txtName.Text;
						theProject.Publisher = txtPublisher.Text;
						theProject.SupportURL = txtURL.Text;
						theProject.SupportEmail = txtEmail.Text;
						theProject.Description = txtDescription.Text;
						theProject.MainFile = cmbMain.Text;
						theProject.RestartRequired = chkRestart.Checked;
				}

				/// <summary>
				/// Offers to save unsaved work; false when the user cancels.
				/// </summary>
				private bool CanDiscard()
				{
						if(!theProject.IsDirty)
								return true;
						// Yes saves and then reports whether the save left the project clean, so a
						// save that leaves it dirty counts as a cancel; No discards; Cancel
						// returns false because the project is still dirty.
						DialogResult answer = MessageBox.Show("Save the changes to this project?", "Pimsxml Creator", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
						if(answer == DialogResult.Yes)
								theProject.SaveProject();
						return answer == DialogResult.No || !theProject.IsDirty;
				}

				public void Build(string strFile)
				{
						// Reads only theProject, never the controls; Field_Changed keeps the two
						// in step.
						Pimsxml package = new Pimsxml();
						if(theProject.Files != null)
								foreach(FileClass f in theProject.Files)
										package.AddFile(f.Filename, f.Folder);
						package.ComponentName = theProject.ComponentName;
						package.Publisher = theProject.Publisher;
						package.SupportURL = theProject.SupportURL;
						package.SupportEmail = theProject.SupportEmail;
						package.Description = theProject.Description;
						package.MainFile = theProject.MainFile;
						package.RestartRequired = theProject.RestartRequired;
						package.Serialize(strFile);
				}

				private void menuNew_Click(object sender, System.EventArgs e)
				{
						if(CanDiscard())
								theProject.ClearProject();
						// Runs whether or not the user cancelled, in which case it only redraws
						// the unchanged project.
						ShowProject();
				}

				private void menuOpen_Click(object sender, System.EventArgs e)
				{
						if(CanDiscard())
								theProject.LoadProject();
						ShowProject();
				}

				private void menuSave_Click(object sender, System.EventArgs e)
				{
						theProject.SaveProject();
						ShowProject();
				}

				private void menuSaveAs_Click(object sender, System.EventArgs e)
				{
						theProject.SaveProject(true);
						ShowProject();
				}

				private void menuBuild_Click(object sender, System.EventArgs e)
				{
						SaveFileDialog saveDialog = new SaveFileDialog();
						saveDialog.Title = "Build Package";
						saveDialog.Filter = "Component Install Packages|*.pimsxml";
						saveDialog.DefaultExt = ".pimsxml";
						if(saveDialog.ShowDialog() != DialogResult.OK)
								return;
						// Only IOException is reported in a message box; any other exception from
						// Build is not caught here.
						try
						{
								Build(saveDialog.FileName);
								MessageBox.Show("The package " + saveDialog.FileName + " was built.", "Pimsxml Creator", MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						catch(IOException ex)
						{
								MessageBox.Show(ex.Message, "Pimsxml Creator", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
				}

				private void menuExit_Click(object sender, System.EventArgs e)
				{
						Close();
				}

				private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
				{
						// Stops the close, however it was started, when the user cancels the save
						// prompt.
						e.Cancel = !CanDiscard();
				}

				private void btnAdd_Click(object sender, System.EventArgs e)
				{
						OpenFileDialog openDialog = new OpenFileDialog();
						openDialog.Title = "Add Files to the " + cmbFolder.Text + " Folder";
						openDialog.Multiselect = true;
						if(openDialog.ShowDialog() != DialogResult.OK)
								return;
						foreach(string strFile in openDialog.FileNames)
								theProject.AddFile(strFile, cmbFolder.Text);
						ShowProject();
				}

				private void btnRemove_Click(object sender, System.EventArgs e)
				{
						// SelectedIndex is -1 when nothing is selected; otherwise it indexes
						// theProject.Files directly, because ShowProject lists the files in the
						// same order.
						if(lstFiles.SelectedIndex >= 0)
								theProject.RemoveFile(theProject.Files[lstFiles.SelectedIndex].Filename);
						ShowProject();
				}
		}
}
