/*
 * Lets the user pick which downloaded component DLLs to register on first run. On load, each DLL
 * in the "Downloaded Components" folder is inspected from inside a temporary AppDomain. Only files
 * for which AssemblyLoader reports a name are listed, and the domain is unloaded afterwards.
 * Clicking OK loads the saved preferences, adds one feature per checked item and saves them back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace QuaviLor.Dashboard.Installer
{
	/// <summary>
	/// Summary description for FirstRunForm.
	/// </summary>
	public class FirstRunForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckedListBox checkedListBox1;
		private System.Windows.Forms.Button button1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FirstRunForm()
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FirstRunForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this.button1 = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(506, 96);
            this.panel1.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(120, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(264, 80);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 104);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(488, 40);
            this.label1.TabIndex = 1;
            this.label1.Text = "In order to complete the Codename: Dashboard 2.0 setup, you should now select whi" +
                "ch components you would like to install. A list of components that are availabl" +
                "e in the install package are below. Check the components that you would like to" +
                " install, and click OK.";
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.Location = new System.Drawing.Point(16, 160);
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.Size = new System.Drawing.Size(480, 132);
            this.checkedListBox1.TabIndex = 2;
            // 
            // button1
            // 
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button1.Location = new System.Drawing.Point(416, 304);
            this.button1.Name = "button1";
            this.button1.TabIndex = 3;
            this.button1.Text = "OK";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // FirstRunForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(506, 340);
            this.ControlBox = false;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.checkedListBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FirstRunForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Dashboard 2.0 First Run";
            this.Load += new System.EventHandler(this.FirstRunForm_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

        private void FirstRunForm_Load(object sender, System.EventArgs e)
        {
            AppDomainSetup ads = new AppDomainSetup();
            // The temporary domain takes dashboard.exe.config as its configuration and the startup
            // folder as its base, so the handler assembly resolves from there.
            ads.ConfigurationFile = Application.StartupPath + "\\dashboard.exe.config";
            ads.DisallowBindingRedirects = false;
            ads.DisallowPublisherPolicy = false;
            ads.LoaderOptimization = LoaderOptimization.NotSpecified;
            ads.ApplicationBase = Application.StartupPath;
        
            AppDomain adCheck = AppDomain.CreateDomain("componentCheck",null,ads);
            string []Filenames = Directory.GetFiles(Application.StartupPath + "\\Downloaded Components","*.dll");
            if(Filenames!=null)
            {
                foreach(string file in Filenames)
                {
                    string strName="";
                    string strDesc="";
                    // A loader is created inside adCheck from the handler assembly for each file,
                    // and only the bare file name is passed to it. A false result leaves the file
                    // out of the list.
                    AssemblyLoader loader = (AssemblyLoader)adCheck.CreateInstanceAndUnwrap("handler","QuaviLor.Dashboard.AssemblyLoader");
                    if(loader.GetAssemblyInformation(System.IO.Path.GetFileName(file),ref strName,ref strDesc))
                        this.checkedListBox1.Items.Add(new CheckBoxItem(strName, file), CheckState.Unchecked);
                }
            }

            // Unloading discards everything loaded into the domain during the check.
            AppDomain.Unload(adCheck);
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            PrefsClass p = new PrefsClass();
            PrefsSerializer.Deserialize(ref p);
            for(int i=0;i<this.checkedListBox1.CheckedItems.Count;i++)
            {
                string strName = ((CheckBoxItem)checkedListBox1.CheckedItems[i]).Text;
                string strTag = ((CheckBoxItem)checkedListBox1.CheckedItems[i]).Tag;
                // Only the file name part of the stored full path is recorded, paired with the
                // display name. Unchecked items leave the preferences untouched.
                p.igNonePin.AddFeature(Path.GetFileName(strTag),100, strName);
            }
            // Preferences are saved once, after all checked items are added, and the form closes
            // even when nothing is checked.
            PrefsSerializer.Serialize(ref p);
            this.Close();
        }
	}

    /// <summary>
    /// Pairs a display name with the DLL's full path; ToString returns the name, which is what the
    /// CheckedListBox displays.
    /// </summary>
    public class CheckBoxItem
    {
        public string Text
        {
            get { return strText; }
        }
        public string Tag
        {
            get { return strTag; }
        }
        private string strText = "";
        private string strTag = "";
        public CheckBoxItem(string txt, string tag)
        {
            strText = txt;
            strTag = tag;	
        }

        public override string ToString()
        {
            return strText;
        }
    }
}
