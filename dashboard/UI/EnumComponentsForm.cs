using System;
using System.Drawing;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Policy;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Components.Attributes;

namespace QuaviLor.Dashboard.UI
{
	/// <summary>
	/// This form enumerates the available .DLL files in the Downloaded
	/// Components folder of Dashboard. For each DLL that has a type 
	/// implementing IComponentInterface, shows it in a ListView
	/// control along with the title attributes from that component.
	/// </summary>
	public class EnumComponentsForm : System.Windows.Forms.Form
	{
		PrefsClass				pcPrefs;
		public				PrefsClass	FormPrefs	{get {return pcPrefs;} set {pcPrefs = value;}}

		/// <summary>
		/// Full paths of the components chosen for installation, one entry per successful Install.
		/// </summary>
		StringCollection		slNewComponents = new StringCollection();
		public StringCollection	NewComponents	{get {return slNewComponents;}}

		PleaseWaitForm			pw;

		#region Form Member Variables
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		#endregion
		#region Standard Member Variables
		private System.ComponentModel.Container components = null;
		#endregion

		public EnumComponentsForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Designer stuff
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.button1 = new System.Windows.Forms.Button();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(600, 32);
			this.label1.TabIndex = 0;
			this.label1.Text = @"These are the Codename: Dashboard components currently on your system. To install one, select it from the list and click Install.";
			// 
			// listView1
			// 
			this.listView1.AutoArrange = false;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																								this.columnHeader2,
																																								this.columnHeader1,
																																								this.columnHeader3,
																																								this.columnHeader4});
			this.listView1.FullRowSelect = true;
			this.listView1.Location = new System.Drawing.Point(16, 48);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(680, 256);
			this.listView1.TabIndex = 1;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Component";
			this.columnHeader2.Width = 225;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Assembly";
			this.columnHeader1.Width = 235;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Version";
			this.columnHeader3.Width = 100;
			// 
			// button1
			// 
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button1.Location = new System.Drawing.Point(624, 312);
			this.button1.Name = "button1";
			this.button1.TabIndex = 2;
			this.button1.Text = "Install";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Multiple Allowed?";
			this.columnHeader4.Width = 96;
			// 
			// EnumComponentsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(706, 340);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EnumComponentsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Available Components";
			this.Load += new System.EventHandler(this.EnumComponentsForm_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// When the form loads, scan the components folder to populate the list.
		/// </summary>
		private void EnumComponentsForm_Load(object sender, System.EventArgs e)
		{
			InitializeAssemblies();	
		}

		#region Initialization methods
		/// <summary>
		/// Initializes the avaialble assemblies
		/// This spawns a thread to process the assemblies
		/// </summary>
		private void InitializeAssemblies() 
		{
			listView1.Items.Clear();

			// Produce the PleaseWaitForm and show it, here on the UI thread.
			pw = new PleaseWaitForm();
			pw.Show();
			// Forces the wait form to paint now, because the thread goes straight into blocking
			// file and load work.
			pw.Refresh();

			// Initialize and start the Enum thread that will handle assigning the assemblies in question
			Thread initializationThread = new Thread(new ThreadStart(this.InitializeAssembliesThread));
			// Load returns at once and the list fills while the worker thread scans.
			initializationThread.Start();
		}
		
		
		/// <summary>
		/// Thread body that processes the assemblies
		/// </summary>
		private void InitializeAssembliesThread() 
		{			
			// Now construct a new AppDomain so we can find out about 
			// assemblies without loading them into our current domain.
			AppDomainSetup		ads = new AppDomainSetup();
			ads.ConfigurationFile = Application.StartupPath + "\\dashboard.exe.config";
			ads.DisallowBindingRedirects = false;
			ads.DisallowPublisherPolicy = false;
			ads.LoaderOptimization = LoaderOptimization.NotSpecified;
			ads.ApplicationBase = Application.StartupPath;
			AppDomain	EnumDomain = AppDomain.CreateDomain("componentsAvail", null, ads); 
			AssemblyLoader	loader = (AssemblyLoader)EnumDomain.CreateInstanceAndUnwrap("handler", "QuaviLor.Dashboard.AssemblyLoader");
			
			// Append the extra files we can load into the same array.
			string[]	sFiles = Directory.GetFiles(Application.StartupPath + "\\Downloaded Components", "*.dll" );
			string[]	dFiles = Directory.GetFiles(Application.StartupPath + "\\Downloaded Components", "*.dul" );
		
			if ( (sFiles == null) & (dFiles == null) ) return;
			
			int		iLength = 0;
			// DLL paths fill the front of the array and DUL paths follow at offset iLength; with 3
			// DLLs and 2 DULs, fnames[0..2] are DLLs and fnames[3..4] are DULs.
			string[]	fnames = new String[sFiles.Length + dFiles.Length];
			
			if (sFiles != null)
			{
				iLength = sFiles.Length;
				for (int i = 0; i < sFiles.Length; i++)
					fnames[i] = sFiles[i];
			}
			
			if (dFiles != null)
			{
				for (int i = 0; i < dFiles.Length; i++)
					fnames[i+iLength] = dFiles[i];
			}
			
			foreach (string sFile in fnames)
			{
				// Make sure that this file comes with an extra file. If no extra
				// file exists, then it isn't safe to reference.
				if ( ! File.Exists(sFile + ".extra") )
					continue;
				
				// Only files with a companion ".extra" file get this far. The extension test is
				// case-sensitive, so a file ending in ".DUL" goes to the assembly branch.
				if ( Path.GetExtension(sFile) == ".dul" ) 
				{
					// Parse the DUL file information and add it to the listing
					AddListItemDelegate			addItemDelegate = new AddListItemDelegate(this.AddListItem);

					string						dulTitle;
					string						dulVersion;
					bool						bMultipleAllowed;
						
					GetDulComponentInfo(sFile, out dulTitle, out dulVersion, out bMultipleAllowed);
					
					if (dulTitle != "")
					{
						ListViewItem	newItem = new ListViewItem();
						
						newItem.Text = dulTitle;
						newItem.SubItems.Add(Path.GetFileName(sFile));				
						newItem.SubItems.Add(dulVersion);				
					
						// The fourth column is added only for multiple-allowed items, so other
						// rows have three subitems. button1_Click relies on this when it reads
						// SubItems[3].
						if (bMultipleAllowed == true)
							newItem.SubItems.Add("Yes");
					
						newItem.Tag = sFile;
						
						object[] args = {newItem};	
						// This runs on the worker thread, so the item is marshalled to the thread
						// that owns listView1. Invoke blocks until it has been added; it throws
						// once the dialog is closed, and the scan stops.
						try 
						{
							this.Invoke(addItemDelegate, args);
						} 
						catch (InvalidOperationException) 
						{
							break;
						}
				
					}
				} 
				else 
				{
					// Ask the loader in EnumDomain about the assembly, so it is never
					// loaded into our own Application domain.
					bool				bMultiple = false;
					string				strTitle = "";
					string				strClass = "";
					string				strVersion = "";

					if (!loader.GetAssemblyInformation(Path.GetFileName(sFile), ref strTitle, ref strClass, ref strVersion, ref bMultiple))
						continue;

					// If the title is empty, then just use the plain type's name
					if (strTitle == "")
						strTitle = strClass;

					ListViewItem		newItem = new ListViewItem();

					newItem.Text = strTitle;
					newItem.SubItems.Add(Path.GetFileName(sFile));				
					newItem.SubItems.Add(strVersion);				

					if (bMultiple == true)
						newItem.SubItems.Add("Yes");

					newItem.Tag = sFile;

					AddListItemDelegate			addItemDelegate = new AddListItemDelegate(this.AddListItem);
					object[] args = {newItem};	
					try 
					{
						this.Invoke(addItemDelegate, args);
					} 
					catch (InvalidOperationException) 
					{
						break;
					}
				}
			}
			AppDomain.Unload(EnumDomain);
			
			// Through the wait form itself, which is still open when the dialog is not.
			pw.Invoke(new MethodInvoker(pw.Close));
		}
		#endregion

		/// <summary>
		/// Delegate used to cross threads.
		/// </summary>
		private delegate void AddListItemDelegate(ListViewItem newItem);
		
		private void AddListItem(ListViewItem newItem)
		{
			listView1.Items.Add(newItem);
		}

		/// <summary>
		/// Handle Install button by adding selected component to the
		/// prefs component list.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvItem;

			// Determine if this is an allow multiple item (in which case, do not prevent duplication)
			bool		bMultiple = false;
			
			try 
			{
				// SelectedItems[0] throws when nothing is selected, and the click then does
				// nothing. MultiSelect is off, so at most one item is selected.
				lvItem = listView1.SelectedItems[0];
			} 
			catch (ArgumentOutOfRangeException) 
			{
				return;
			}

			try 
			{
				if (lvItem.SubItems[3].Text == "Yes")
					bMultiple = true;
			} 
			catch (ArgumentOutOfRangeException) 
			{
				// That's OK. It's only there for AllowMultiple items.
			}
			
			// [v1.1.590] Check for duplicate component; prevent automatic
			//       installation of the same component multiple times
			string		strName = lvItem.SubItems[1].Text;

			// FindComponent returns -1 when the name is absent. All three pin groups are searched
			// by file name only (SubItems[1]), not by full path.
			int		iTopIndex = pcPrefs.igTopPin.FindComponent(strName);
			int		iNoneIndex = pcPrefs.igNonePin.FindComponent(strName);
			int		iBottomIndex = pcPrefs.igBottomPin.FindComponent(strName);
			
			if ( ((iTopIndex != -1) || (iNoneIndex != -1) || (iBottomIndex != -1)) &&
				(bMultiple == false) ) 
			{
				MessageBox.Show("This component is already installed. You cannot " +
					"install multiple copies of this component.",
					"Codename: Dashboard", 
					MessageBoxButtons.OK,
					MessageBoxIcon.Information);
			} 
			else
			{
				// Add to our list and close the dialog.
				slNewComponents.Add(lvItem.Tag.ToString());
				// Tag holds the full path of the chosen file. The caller reads it from
				// NewComponents after the dialog closes.
				this.Close();
			}
		}

		/// <summary>
		/// Handle DoubleClick just like the Install Button.
		/// </summary>
		private void listView1_DoubleClick(object sender, System.EventArgs e)
		{
			// Just treat it like a click of the Install button.
			button1_Click(null, null);
		}
		
		/// <summary>
		/// Access the DUL description and assemble the component title from the DulDocument attributes
		/// </summary>
		private void GetDulComponentInfo(string strFile, out string strTitle, out string strVersion, out bool bMultiple) 
		{
			QuaviLor.Dul.MultiDulFile dulDocument = new QuaviLor.Dul.MultiDulFile();
				
			// A file that cannot be deserialized gives blank outputs. Every out parameter must be
			// assigned before returning.
			try {
			    dulDocument.Deserialize(strFile);
			} catch (InvalidOperationException) {
				// Return a blank title, which will be filtered out.
				strTitle = "";
				strVersion = "";
				bMultiple = false;
				return;
			}

			// A blank title here makes the caller skip this file.
			strTitle =	dulDocument.theData.Version.AssemblyTitle;
			strVersion = dulDocument.theData.Version.AssemblyVersion;

			// Determine if this supports AllowMultiple
			bMultiple = false;
			if (dulDocument.theData.InnerDulDBControl == null)
				return;
			// Only the first InnerDulDBControl entry is examined, and any "AllowMultiple" value in
			// its list sets bMultiple.
			if (dulDocument.theData.InnerDulDBControl[0].Attribute == null)
				return;
		
			for (int i = 0; i < dulDocument.theData.InnerDulDBControl[0].Attribute.Length; i++)
				if (dulDocument.theData.InnerDulDBControl[0].Attribute[i] == "AllowMultiple")
					bMultiple = true;

		}
	}
}
