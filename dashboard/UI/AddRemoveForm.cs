/*
 * Dialog that lists the installed components and lets the user install a new one or remove one.
 * Load starts timer1, whose tick runs InitializeComponents. That method disposes and clears the
 * old items, shows a PleaseWaitForm and starts timer2. timer2's tick enumerates the components,
 * attaches their controls to the list box and closes the wait form. Because each step runs from a
 * timer tick, the form and the wait form appear before enumeration blocks the UI thread. Install
 * New saves the picked component into the preferences, reads its details in a separate AppDomain,
 * messages the running dashboard window if it is found, and then rebuilds the list.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Policy;
using System.Collections.Specialized;

namespace QuaviLor.Dashboard.UI
{
	//get whether dash is running
	using System.Runtime.InteropServices;

	/// <summary>
	/// Summary description for AddRemoveForm.
	/// </summary>
	public class AddRemoveForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Created by InitializeComponents and closed by timer2_Tick, so each refresh pairs one
		/// Show with one Close.
		/// </summary>
		PleaseWaitForm waitForm;

		/// <summary>
		/// Used to notify the running dashboard window after a component has been installed.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern int SendMessage(int _WindowHandler, int _WM_USER, int _data, int _id);
		/// <summary>
		/// Finds the dashboard window by its title; returns 0 when no such window exists.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern uint FindWindow(string ClassName,string WindowName);
	
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private QuaviLor.Dashboard.UI.AssemblyEnumerator.AssemblyListBox assemblyListBox1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Timer timer2;
		private System.ComponentModel.IContainer components;
		
		//event
		public event RemoveButtonClickedDelegate RemoveButtonClicked;
		
		public AddRemoveForm()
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
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AddRemoveForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.assemblyListBox1 = new QuaviLor.Dashboard.UI.AssemblyEnumerator.AssemblyListBox();
			this.button1 = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.label2 = new System.Windows.Forms.Label();
			this.button2 = new System.Windows.Forms.Button();
			this.timer2 = new System.Windows.Forms.Timer(this.components);
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                  this.label1,
                                                                                  this.pictureBox1});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(562, 48);
			this.panel1.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(48, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(368, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Add/Remove Components";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(8, 8);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(40, 32);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// assemblyListBox1
			// 
			this.assemblyListBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.assemblyListBox1.Location = new System.Drawing.Point(8, 72);
			this.assemblyListBox1.Name = "assemblyListBox1";
			this.assemblyListBox1.Size = new System.Drawing.Size(544, 232);
			this.assemblyListBox1.TabIndex = 1;
			this.assemblyListBox1.RemoveButtonClicked += new QuaviLor.Dashboard.RemoveButtonClickedDelegate(this.assemblyListBox1_RemoveButtonClicked);
			// 
			// button1
			// 
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button1.Location = new System.Drawing.Point(472, 312);
			this.button1.Name = "button1";
			this.button1.TabIndex = 2;
			this.button1.Text = "Close";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// timer1
			// 
			this.timer1.Interval = 500;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(184, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Currently Installed Components:";
			// 
			// button2
			// 
			this.button2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button2.Location = new System.Drawing.Point(392, 312);
			this.button2.Name = "button2";
			this.button2.TabIndex = 4;
			this.button2.Text = "Install New";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// timer2
			// 
			this.timer2.Interval = 500;
			this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
			// 
			// AddRemoveForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(562, 340);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.button2,
                                                                          this.label2,
                                                                          this.button1,
                                                                          this.assemblyListBox1,
                                                                          this.panel1});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddRemoveForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Add/Remove Components";
			this.Load += new System.EventHandler(this.AddRemoveForm_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void AddRemoveForm_Load(object sender, System.EventArgs e)
		{
			timer1.Start();
		}

		/// <summary>
		/// Stopped first so the tick runs only once per Start.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			timer1.Stop();
			InitializeComponents();
		}

		/// <summary>
		/// Also called after an install and after a remove to rebuild the list from the saved
		/// preferences.
		/// </summary>
		private void InitializeComponents()
		{
			// The old items' links and Remove buttons are child controls of the list box.
			for (int i = 0; i < this.assemblyListBox1.Items.Count; i++)
				((AssemblyObject)this.assemblyListBox1.Items[i]).Dispose();
			this.assemblyListBox1.Items.Clear();
			
			waitForm = new PleaseWaitForm();
			waitForm.Show();

			timer2.Start();
		}

		/// <summary>
		/// Stopped at once so the enumeration, which creates and unloads an AppDomain, runs only
		/// once per refresh.
		/// </summary>
		private void timer2_Tick(object sender, System.EventArgs e)
		{
			timer2.Stop();

			// Create the enumerator for us to use
			QuaviLor.Dashboard.AssemblyEnumerator AppEnum = new QuaviLor.Dashboard.AssemblyEnumerator();

			//get installed application
			AssemblyObject[] assemblyObjArray = AppEnum.GetInstalledAssemblies();

			if (assemblyObjArray != null)
			{
				//add all to listbox
				for (int i = 0;i<assemblyObjArray.Length;i++)
				{
					// Parent comes before AddItem because AddItem hides the Remove button, which
					// this setter creates.
					assemblyObjArray[i].Parent = assemblyListBox1;
					assemblyListBox1.AddItem(assemblyObjArray[i]);
				}
			}

			waitForm.Close();
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			//close window
			this.Close();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			//open component list box
			PrefsClass tmpFormPrefs = new PrefsClass();
			PrefsSerializer.Deserialize(ref tmpFormPrefs);
			EnumComponentsForm frm = new EnumComponentsForm();
			frm.FormPrefs = tmpFormPrefs;
			// Blocks until the picker closes; NewComponents is read afterwards.
			frm.ShowDialog();

			//okay. get new dlls
			StringCollection strColl = frm.NewComponents;
			// If nothing was picked, the preferences, the dashboard and the list are left as they
			// are.
			if (strColl.Count == 0)
				return;

			//get the dash window
			uint hWndDash = FindWindow(null, "Codename: Dashboard" );
			// FindWindow returns 0 when the dashboard window isn't open. Then the pick is still
			// saved and the list refreshed; only the message to the window is left out.

			//update prefs (for now we'll put new stuff to the unpinned app bar)
			tmpFormPrefs.igNonePin.AddFeature(strColl[0], 100, "Dashboard Component");

			//okay, let's update preferences
			PrefsSerializer.Serialize(ref tmpFormPrefs);

			// Create a new app domain where we'll be listing the assemblies from
			AppDomainSetup domainsetup = new AppDomainSetup();
			// Same domain setup as GetInstalledAssemblies, so the new DLL is probed from the
			// application folder with the same configuration file.
			domainsetup.ConfigurationFile = Application.StartupPath + @"\dashboard.exe.config";
			domainsetup.DisallowBindingRedirects = false;
			domainsetup.DisallowPublisherPolicy = false;
			domainsetup.LoaderOptimization = LoaderOptimization.NotSpecified;
			domainsetup.ApplicationBase = Application.StartupPath;
			AppDomain newDomain = AppDomain.CreateDomain("dbdisco", null, domainsetup);

			// Create a new instance of the executor class
			AssemblyLoader loader = (AssemblyLoader)newDomain.CreateInstanceAndUnwrap("handler", "QuaviLor.Dashboard.AssemblyLoader");

			//now, tell dash to reset itself (get new prefs)
			bool		bValid = false;
			string		strTitle = "";
			string		strEmail = "";
			string		strUrl = "";
			string		strDll = "";
			Bitmap		bmp = null;
			Icon		ico = null;
			// Only the file name is passed, as the enumerator also does; here only bValid is used
			// afterwards.
			loader.GetAssemblyInformation(Path.GetFileName(strColl[0]), ref bValid, ref strTitle, ref strDll, ref strEmail, ref strUrl, ref bmp, ref ico);

			// The domain is unloaded right away because the returned images are not kept.
			AppDomain.Unload(newDomain);


			// 1024 is passed as the _WM_USER argument, and the last argument is 1 when the loader
			// reported the DLL valid and 0 otherwise.
			if (hWndDash != 0)
			{
				if (!bValid)
					SendMessage(Convert.ToInt32(hWndDash), 1024, 0, 0);
				else
					SendMessage(Convert.ToInt32(hWndDash), 1024, 0, 1);
			}
			

			//then update ourselves
			InitializeComponents();
		}
		#region EventHandlers
		/// <summary>
		/// Subscribers hear about the removal first; then the list is rebuilt from the preferences.
		/// </summary>
		private void assemblyListBox1_RemoveButtonClicked(string DLL)
		{
			//setup event
			if (RemoveButtonClicked != null)
				RemoveButtonClicked(DLL);

			//then update ourselves
			InitializeComponents();
		}

		#endregion
	}
}
