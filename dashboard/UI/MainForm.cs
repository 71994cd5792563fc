/*
 * Runs the docked side bar. The form either registers itself as an app bar on the primary screen
 * or places itself on another screen, and it hosts three component containers: one pinned at the
 * top, one pinned at the bottom, and an unpinned one that fills the middle. It also paints a
 * themed background and separators. Pinning, unpinning, switching sides and the preferences dialog
 * each reread the saved preferences, change them and write them back; the side switch and the
 * dialog then pass them to CheckPreferences, which applies the Run key, auto-hide, always-on-top
 * and docking. Auto-hide is driven by the bAutoHide flag and timer1, which the menu dialogs pause
 * around their modal windows.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using QuaviLor.Dashboard.Themer;
using AppBars;
using System.Runtime.InteropServices;
using System.Collections;
using Microsoft.Win32;
namespace QuaviLor.Dashboard.UI
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm : AppBar
	{
		/// <summary>
		/// Win32 values for token access, the shutdown privilege and ExitWindowsEx flags; DoExitWin
		/// passes EWX_LOGOFF, EWX_SHUTDOWN or EWX_REBOOT together with the token and privilege
		/// constants.
		/// </summary>
		internal const int SE_PRIVILEGE_ENABLED = 0x2;
		internal const int TOKEN_QUERY = 0x8;
		internal const int TOKEN_ADJUST_PRIVILEGES = 0x20;
		internal const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
		internal const int EWX_LOGOFF = 0;
		internal const int EWX_SHUTDOWN = 1;
		internal const int EWX_REBOOT = 2;
		internal const int EWX_FORCE = 4;
		internal const int EWX_POWEROFF = 8;
		internal const int EWX_FORCEIFHUNG = 16;

		/// <summary>
		/// Set only by the SplashScreen constructor, and MainForm_Load calls BeginClose on it, so
		/// the form must be built with that constructor before it loads.
		/// </summary>
		private SplashScreen mainSplash;
		private QuaviLor.Dashboard.Themer.ThemeClass currentTheme;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem12;
		private QuaviLor.Dashboard.OuterComponentContainer outerComponentContainer1;
		private System.Windows.Forms.Panel panel1;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton button2;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton button1;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton shutdownButton;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton restartButton;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton standbyButton;
		private QuaviLor.Dashboard.Components.Controls.ComponentButton logoffButton;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private QuaviLor.Dashboard.ComponentContainer componentContainer1;
		private QuaviLor.Dashboard.ComponentContainer componentContainer2;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.MenuItem menuItem14;
		/// <summary>
		/// Copied from DockScreen by CheckPreferences. timer1_Tick and hideIcon_Click test it to
		/// decide whether to undock and redock around a hide.
		/// </summary>
		private string strScreen = "";
		/// <summary>
		/// True while auto-hide is active. Dialogs clear it temporarily, CheckPreferences reloads
		/// it from preferences, and MainForm_Deactivate starts timer1 only when it is set.
		/// </summary>
		private bool bAutoHide = false;
		private Icon hideImage = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuaviLor.Dashboard.Images.dashboard-newicon.ico"));
		/// <summary>
		/// A single tray icon is reused for every auto-hide, so its click handler is detached and
		/// reattached on each hide rather than stacked.
		/// </summary>
		private JCMLib.NotifyIconEx hideIcon = new JCMLib.NotifyIconEx();

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Exposed so other code can add entries before Load. MainForm_Load copies them into
		/// alIgnoredComponents along with the containers' own results.
		/// </summary>
		private ArrayList alExceptedComponents = new ArrayList();
		public ArrayList ExceptedComponents
		{
			get { return this.alExceptedComponents; }
		}

		/// <summary>
		/// Holds the list shown by the load-failure dialog. Load rebuilds it, and the updater
		/// message in WndProc appends to it when a downloaded component returns a non-null result.
		/// </summary>
		private ArrayList alIgnoredComponents = new ArrayList();

		/// <summary>
		/// An off-screen copy of the tiled theme background. CreateBackgroundImage rebuilds it on
		/// resize and on theme change, and MainForm_Paint blits it.
		/// </summary>
		private Bitmap bmpBackground = null;

		[DllImport("user32.dll")]
		public static extern int SendMessage(int _WindowHandler, int _WM_USER, int _data, int _id);
		[DllImport("kernel32.dll", ExactSpelling=true)]
		internal static extern IntPtr GetCurrentProcess();
		[DllImport("advapi32.dll", ExactSpelling=true, SetLastError=true)]
		internal static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);
		[DllImport("advapi32.dll", SetLastError=true)]
		internal static extern bool LookupPrivilegeValue(string host, string name, ref long pluid);
		/// <summary>
		/// Mirrors TOKEN_PRIVILEGES with a single LUID_AND_ATTRIBUTES entry. Pack=1 keeps Count,
		/// Luid and Attr adjacent, as AdjustTokenPrivileges reads them.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct TokPriv1Luid
		{
			public int Count;
			public long Luid;
			public int Attr;
		}
		[DllImport("advapi32.dll", ExactSpelling=true, SetLastError=true)]
		internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall, ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);
		[DllImport("user32.dll", ExactSpelling=true, SetLastError=true)]
		internal static extern bool ExitWindowsEx(int flg, int rea);

		[DllImport("powrprof.dll")]
		public static extern bool SetSuspendState(bool Hibernate, bool ForceCritical, bool DisableWakeEvent );

		[DllImport("powrprof.dll")]
		public static extern bool IsPwrHibernateAllowed();
    

		[DllImport("powrprof.dll")]
		public static extern bool IsPwrSuspendAllowed();

		/// <summary>
		/// Layout is built first, then painting is switched to double-buffered user drawing, so the
		/// background bitmap is drawn in one pass with no separate erase.
		/// </summary>
		public MainForm(SplashScreen splashScreen)
		{
			InitializeComponent();
			// With AllPaintingInWmPaint and UserPaint the form skips background erasing, so
			// MainForm_Paint must cover the whole client area from bmpBackground.
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			mainSplash = splashScreen;

		}
		/// <summary>
		/// Leaves mainSplash null, so MainForm_Load's call to mainSplash.BeginClose would fail on a
		/// form built this way.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}

		/// <summary>
		/// components owns timer1, which was created with this.components, so disposing it here
		/// also stops and releases the auto-hide timer.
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

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			switch(m.Msg)
			{
				// LParam 1 means a restart is needed: the form shows a notice, starts dbstart.exe
				// and closes without passing the message on. Any other LParam loads the newest
				// downloaded component.
				case 1024: //message from the updater
					if(m.LParam.ToInt32() == 1)
					{
						MessageBox.Show("Dashboard must restart to complete installation of this component. Click OK to restart Dashboard.", "Restart Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
						// The same relaunch command as the Restart menu item, followed by a close
						// that still works when a modal dialog has disabled the form.
						System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "/dbstart.exe", "1500");
						CloseEvenUnderModal();
						return;
					}
					else //then the updater posted a message telling us to check for new components
					{
						QuaviLor.Dashboard.PrefsClass prefs = new QuaviLor.Dashboard.PrefsClass();
						QuaviLor.Dashboard.PrefsSerializer.Deserialize(ref prefs);
						// The DLL to load is taken from the last entry of the unpinned feature
						// list in freshly read preferences, under the Downloaded Components
						// folder. An empty list would make the index -1.
						QuaviLor.Dashboard.AssemblyIgnoreLoad newComponent = outerComponentContainer1.LoadSingleComponent(System.Windows.Forms.Application.StartupPath + "/Downloaded Components/" + prefs.igNonePin.ifFeature[prefs.igNonePin.ifFeature.Length-1].DLLName);
						// A null result means the component loaded; anything else is a load
						// failure, added to the list the balloon's load-failure dialog shows.
						if(newComponent == null) //if the component was successfully loaded, newComponent will be null (no component is a valid component to display)
							MessageBox.Show("Component installation is complete.", "Install Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
						else //otherwise notify the user that loading failed
						{
							alIgnoredComponents.Add(newComponent);
							// Each failure creates its own tray balloon. Its click and
							// balloon-click both open the failure dialog, and that handler removes
							// the icon afterwards.
							JCMLib.NotifyIconEx balloon = new JCMLib.NotifyIconEx();
							balloon.Icon = new System.Drawing.Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuaviLor.Dashboard.Images.dashboard-newicon.ico"));
							balloon.BalloonClick += new EventHandler(IgnoreIcon_BalloonClick);
							balloon.Click += new EventHandler(IgnoreIcon_BalloonClick);
							balloon.Visible = true;
							balloon.ShowBalloon("Component Load Failure", "Some components could not be loaded. Click here to view detailed information", JCMLib.NotifyIconEx.NotifyInfoFlags.Info, 10000);
						}

					}
					break;
				case 1025: //request to exit the application
					// Mono sends 1025 as its own mouse-enter message too, always followed at once by
					// a mouse move (512): the exit waits for the messages already queued and is
					// dropped when such a move comes first.
					bExitRequested = true;
					BeginInvoke(new MethodInvoker(ExitRequested));
					break;
				case 512: //WM_MOUSEMOVE
					bExitRequested = false;
					break;
				case 126: //WM_DISPLAYCHANGE
					AdjustHeightAndReskin();
					break;
				case 26: //WM_SETTINGCHANGE
					AdjustHeightAndReskin();
					break;
			}
			// Every message reaches the base app bar WndProc, including the handled ones, except
			// the restart path, which returns early.
			base.WndProc (ref m);
		}


		private bool bExitRequested = false;
		/// <summary>
		/// Runs through BeginInvoke after the messages queued behind 1025, so a mouse move among
		/// them clears bExitRequested and the close is skipped.
		/// </summary>
		private void ExitRequested()
		{
			if(bExitRequested)
				CloseEvenUnderModal();
		}

		// Mono ignores Close on a form that an open modal window (Add/Remove) has disabled, and
		// then leaves this instance's message loop running behind it.
		private void CloseEvenUnderModal()
		{
			// Enabled is read before it is forced to true, so only a form that a modal window had
			// disabled ends with Environment.Exit after Close.
			bool bUnderModal = !this.Enabled;
			this.Enabled = true;
			this.Close();
			if(bUnderModal)
				Environment.Exit(0);
		}

		// A component's dialog holds off auto-hide as the bar's own menu dialogs do.
		private bool bAutoHideHalted = false;
		/// <summary>
		/// Saves the current auto-hide setting and stops the timer. Calls must be paired with
		/// ResumeAutoHide: a second Halt before Resume records false, so auto-hide would stay off.
		/// </summary>
		public void HaltAutoHide()
		{
			bAutoHideHalted = bAutoHide;
			bAutoHide = false;
			timer1.Stop();
		}

		/// <summary>
		/// Restores the flag only. The timer starts again on the next MainForm_Deactivate, not
		/// here.
		/// </summary>
		public void ResumeAutoHide()
		{
			bAutoHide = bAutoHideHalted;
		}

		#region Stupid Power/Shutdown Stuff
		/// <summary>
		/// Enables SeShutdownPrivilege on this process's own token, then asks Windows to end the
		/// session with flg. The privilege is needed for shutdown and reboot.
		/// </summary>
		private void DoExitWin(int flg)
		{
			bool ok;
			TokPriv1Luid tp;
			IntPtr hproc = GetCurrentProcess();
			IntPtr htok = IntPtr.Zero;
			// Opens the token with adjust and query rights. The handle it returns is the one
			// AdjustTokenPrivileges later modifies.
			ok = OpenProcessToken(hproc, TOKEN_ADJUST_PRIVILEGES|TOKEN_QUERY, ref htok); 
			tp.Count = 1;
			tp.Luid = 0;
			tp.Attr = SE_PRIVILEGE_ENABLED;
			// Fills tp.Luid in place with the local machine's identifier for the shutdown
			// privilege (null host). Count 1 and Attr SE_PRIVILEGE_ENABLED were set just before.
			ok = LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tp.Luid);
			// disall false with a zero-length previous-state buffer enables just this one
			// privilege and asks for no copy of the old state.
			ok = AdjustTokenPrivileges(htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
			ok = ExitWindowsEx(flg, 0);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.outerComponentContainer1 = new QuaviLor.Dashboard.OuterComponentContainer();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.componentContainer1 = new QuaviLor.Dashboard.ComponentContainer();
			this.componentContainer2 = new QuaviLor.Dashboard.ComponentContainer();
			this.panel4 = new System.Windows.Forms.Panel();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem1,
																						 this.menuItem3,
																						 this.menuItem4,
																						 this.menuItem5,
																						 this.menuItem6,
																						 this.menuItem13,
																						 this.menuItem7,
																						 this.menuItem8,
																						 this.menuItem14,
																						 this.menuItem9,
																						 this.menuItem10,
																						 this.menuItem12});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "Dashboard Update";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.Text = "Suspend all Components";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "-";
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 3;
			this.menuItem5.Text = "Change Theme";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 4;
			this.menuItem6.Text = "Switch Side";
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 5;
			this.menuItem13.Text = "Restart";
			this.menuItem13.Click += new System.EventHandler(this.menuItem13_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 6;
			this.menuItem7.Text = "-";
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 7;
			this.menuItem8.Text = "Program Preferences";
			this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 8;
			this.menuItem14.Text = "Add/Remove Components";
			this.menuItem14.Click += new System.EventHandler(this.menuItem14_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 9;
			this.menuItem9.Text = "-";
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 10;
			this.menuItem10.Text = "About...";
			this.menuItem10.Click += new System.EventHandler(this.menuItem10_Click);
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 11;
			this.menuItem12.Text = "Exit";
			this.menuItem12.Click += new System.EventHandler(this.menuItem12_Click);
			// 
			// outerComponentContainer1
			// 
			this.outerComponentContainer1.BackColor = System.Drawing.SystemColors.Control;
			this.outerComponentContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.outerComponentContainer1.Location = new System.Drawing.Point(0, 40);
			this.outerComponentContainer1.Name = "outerComponentContainer1";
			this.outerComponentContainer1.Size = new System.Drawing.Size(156, 352);
			this.outerComponentContainer1.TabIndex = 1;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Transparent;
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(156, 24);
			this.panel1.TabIndex = 2;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Transparent;
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 24);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(156, 16);
			this.panel2.TabIndex = 3;
			this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.panel2_Paint);
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.Transparent;
			this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel3.Location = new System.Drawing.Point(0, 400);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(156, 32);
			this.panel3.TabIndex = 4;
			// 
			// componentContainer1
			// 
			this.componentContainer1.BackColor = System.Drawing.Color.Black;
			this.componentContainer1.Dock = System.Windows.Forms.DockStyle.Top;
			this.componentContainer1.Location = new System.Drawing.Point(0, 24);
			this.componentContainer1.Name = "componentContainer1";
			this.componentContainer1.Size = new System.Drawing.Size(156, 0);
			this.componentContainer1.TabIndex = 5;
			// 
			// componentContainer2
			// 
			this.componentContainer2.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.componentContainer2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.componentContainer2.Location = new System.Drawing.Point(0, 400);
			this.componentContainer2.Name = "componentContainer2";
			this.componentContainer2.Size = new System.Drawing.Size(156, 0);
			this.componentContainer2.TabIndex = 6;
			// 
			// panel4
			// 
			this.panel4.BackColor = System.Drawing.Color.Transparent;
			this.panel4.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel4.Location = new System.Drawing.Point(0, 392);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(156, 8);
			this.panel4.TabIndex = 7;
			this.panel4.Paint += new System.Windows.Forms.PaintEventHandler(this.panel4_Paint);
			// 
			// timer1
			// 
			this.timer1.Interval = 10000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(156, 432);
			this.ControlBox = false;
			this.Controls.Add(this.outerComponentContainer1);
			this.Controls.Add(this.panel4);
			this.Controls.Add(this.componentContainer2);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.componentContainer1);
			this.Controls.Add(this.panel1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Codename: Dashboard";
			this.Resize += new System.EventHandler(this.MainForm_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.Activated += new System.EventHandler(this.MainForm_Activated);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainForm_Paint);
			this.Deactivate += new System.EventHandler(this.MainForm_Deactivate);
			this.ResumeLayout(false);

		}
		#endregion

		#region Form Position/Dock Code
		/// <summary>
		/// Registers the window as an app bar once, then sets width and side. Assigning AppBarDock
		/// is what makes the AppBar base position the bar.
		/// </summary>
		private void DockAppBar(string Side)
		{
			if (!this.IsAppBarRegistered()) 
				this.RegisterAppBar(this.Handle);

			// A width of 156 matches the designer ClientSize and the 156-pixel offset
			// CheckPreferences uses on secondary screens.
			IdealSize = new Size(156,0);
			// Only the exact string "Right" docks right; null, empty or any other value docks
			// left.
			if (Side == "Right") 
				AppBarDock = AppBarDockStyle.Right;
			else 
				AppBarDock = AppBarDockStyle.Left;
			
			return;
		}

		private void UndockAppBar()
		{
			this.UnregisterAppBar();
			return;
		}

		/// <summary>
		/// This rereads preferences rather than using cached fields. On the primary screen (also
		/// a null or empty name, as in CheckPreferences) it redocks. On another screen it
		/// unregisters the app bar and only sets the height to that screen's height. Screen
		/// indexes come from names like "Screen 1", so a missing index leaves the height unchanged.
		/// </summary>
		private void AdjustHeightAndReskin()
		{
			QuaviLor.Dashboard.PrefsClass prefs = new QuaviLor.Dashboard.PrefsClass();
			QuaviLor.Dashboard.PrefsSerializer.Deserialize(ref prefs);
			
			if(prefs.pnPrefs.DockScreen == "Primary Screen" || prefs.pnPrefs.DockScreen == null || prefs.pnPrefs.DockScreen == "")
			{	
				DockAppBar(prefs.pnPrefs.strSide);
			}
			else
			{
				UndockAppBar();
				// Screen names are zero-based, so "Screen 1" selects AllScreens[1]. Setting Height
				// fires Resize, which rebuilds the background bitmap.
				for(int i=0; i<Screen.AllScreens.Length; i++)
				{
					if(prefs.pnPrefs.DockScreen == "Screen " + i.ToString())
					{
					
						Height = Screen.AllScreens[i].Bounds.Height;
						break;
					}
				}
			}
			// Forces a repaint even when the height did not change, such as after the
			// primary-screen redock.
			Invalidate();
			
		}
		#endregion

		#region Form Paint and Visiblity Code
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// 
			// Load all components and other UI initialization stuff
			//
			componentContainer1.MainSplash = mainSplash;
			// Containers need the splash reference before LoadApp, which is why MainSplash is
			// assigned before either load.
			componentContainer2.MainSplash = mainSplash;
			componentContainer1.PinLocation = "Top";
			componentContainer2.PinLocation = "Bottom";
			// Each LoadApp returns a list that is merged into alIgnoredComponents further down and
			// shown in the load-failure dialog.
			ArrayList top = componentContainer1.LoadApp();
			ArrayList bottom = componentContainer2.LoadApp();
			outerComponentContainer1.MainSplash = mainSplash;
			ArrayList full = outerComponentContainer1.LoadApp();

			QuaviLor.Dashboard.PrefsClass prefs = new QuaviLor.Dashboard.PrefsClass();
			QuaviLor.Dashboard.PrefsSerializer.Deserialize(ref prefs);
			// Starting suspended changes the menu text away from "Suspend all Components", so the
			// first click on that item takes its resume branch.
			if(prefs.pnPrefs.bStartSuspended)
			{
				componentContainer1.SuspendAllComponents();
				componentContainer2.SuspendAllComponents();
				outerComponentContainer1.SuspendAllComponents();

				menuItem3.Text = "Resume All Components";
			}

			// Create all the buttons
			//
			outerComponentContainer1.ChangeTheme(prefs.pnPrefs.strCurrentTheme);
			// currentTheme must exist before InitializeButtons, because ThemeButtons reads its
			// bitmaps and the separator paint handlers throw while it is null.
			currentTheme = new ThemeClass(prefs.pnPrefs.strCurrentTheme, false);
			this.panel1.Height = currentTheme.ControlHeight;
			if(!currentTheme.ShowSep)
				panel2.Hide();
			else
				panel2.Show();

			// The splash begins closing once the containers are loaded and the theme is read,
			// before the buttons and the failure balloon appear.
			mainSplash.BeginClose();
			InitializeButtons();

			// Cleared and refilled on each Load, so the list covers only this start plus any later
			// updater failures.
			alIgnoredComponents.Clear();
			alIgnoredComponents.AddRange(alExceptedComponents);
			alIgnoredComponents.AddRange(top);
			alIgnoredComponents.AddRange(bottom);
			alIgnoredComponents.AddRange(full);
			
			if(alIgnoredComponents.Count > 0)
			{
				JCMLib.NotifyIconEx balloon = new JCMLib.NotifyIconEx();
				balloon.Icon = new System.Drawing.Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuaviLor.Dashboard.Images.dashboard-newicon.ico"));
				balloon.BalloonClick += new EventHandler(IgnoreIcon_BalloonClick);
				balloon.Click += new EventHandler(IgnoreIcon_BalloonClick);
				balloon.Visible = true;
				balloon.ShowBalloon("Component Load Failure", "Some components could not be loaded. Click here to view detailed information", JCMLib.NotifyIconEx.NotifyInfoFlags.Info, 10000);
			}

			// CheckPreferences runs last and can throw DashboardThemeException when the theme name
			// is null or empty; docking, auto-hide and TopMost are applied here for the first
			// time.
			CheckPreferences(prefs);
			if(prefs.pnPrefs.CheckForUpdates)
				QuaviLor.Dashboard.Updater.UpdateChecker.CheckForUpdates();
		}

		private void IgnoreIcon_BalloonClick(object sender, EventArgs e)
		{
			QuaviLor.Dashboard.ComponentLoadFailureForm clff = new QuaviLor.Dashboard.ComponentLoadFailureForm();
			clff.IgnoredComponents = alIgnoredComponents;
			// The dialog receives the live alIgnoredComponents list. After it closes, the tray
			// icon that raised the event is removed through sender.
			clff.ShowDialog();
			((JCMLib.NotifyIconEx)sender).Remove();
		}

		/// <summary>
		/// Every button takes three bitmaps, normal, highlight and pressed, from currentTheme. It
		/// runs at startup and on each theme change.
		/// </summary>
		private void ThemeButtons()
		{
			this.button1.Images = new System.Drawing.Bitmap[] {currentTheme.V2StartButton, currentTheme.V2StartButtonHighlight, currentTheme.V2StartButtonDown};
			this.button2.Images = new System.Drawing.Bitmap[] {currentTheme.V2CloseButton, currentTheme.V2CloseButtonHighlight, currentTheme.V2CloseButtonDown};
			this.shutdownButton.Images = new System.Drawing.Bitmap[] {currentTheme.V2ShutdownButton, currentTheme.V2ShutdownButtonHighlight, currentTheme.V2ShutdownButtonDown};
			this.restartButton.Images = new System.Drawing.Bitmap[] {currentTheme.V2RestartButton, currentTheme.V2RestartButtonHighlight, currentTheme.V2RestartButtonDown};
			this.standbyButton.Images = new System.Drawing.Bitmap[] {currentTheme.V2StandbyButton, currentTheme.V2StandbyButtonHighlight, currentTheme.V2StandbyButtonDown};
			this.logoffButton.Images = new System.Drawing.Bitmap[] {currentTheme.V2LogoffButton, currentTheme.V2LogoffButtonHighlight, currentTheme.V2LogoffButtonDown};
			// Removing before adding keeps exactly one subscription, because delegates to the same
			// method on the same instance compare equal.
			this.shutdownButton.Click -= new EventHandler(shutdownButton_Click);
			this.shutdownButton.Click += new EventHandler(shutdownButton_Click);
			this.restartButton.Click -= new EventHandler(restartButton_Click);
			this.restartButton.Click += new EventHandler(restartButton_Click);
			this.standbyButton.Click -= new EventHandler(standbyButton_Click);
			this.standbyButton.Click += new EventHandler(standbyButton_Click);
			this.logoffButton.Click -= new EventHandler(logoffButton_Click);
			this.logoffButton.Click += new EventHandler(logoffButton_Click);
		}

		/// <summary>
		/// Buttons are created in code, not in the designer. button1 and button2 sit in panel1, the
		/// four system buttons in panel3.
		/// </summary>
		private void InitializeButtons()
		{
			// ss_but_1
			//
			button1 = new QuaviLor.Dashboard.Components.Controls.ComponentButton();
			button1.Parent = this.panel1;
			button1.Dock = DockStyle.Left;
			button1.Top = 0;
			button1.Left = 0;
			button1.Click += new EventHandler(button1_Click);
			button1.Show();

			// ss_but_2
			//
			button2 = new QuaviLor.Dashboard.Components.Controls.ComponentButton();
			button2.Parent = this.panel1;
			// With the top-right anchor the close button follows panel1's right edge when the
			// width changes.
			button2.Left = 136;
			button2.Top = 2;
			button2.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			button2.Click += new EventHandler(button2_Click);
			button2.Show();

			// but_0_w
			//
			shutdownButton = new QuaviLor.Dashboard.Components.Controls.ComponentButton();
			this.shutdownButton.Parent = this.panel3;
			// The system buttons are 20 pixels apart at 42, 62, 82 and 102. With the designer
			// panel3 height of 32, each Top is 32 - 20 = 12.
			this.shutdownButton.Left = 42;
			this.shutdownButton.Top = this.panel3.Height - 20;
			this.shutdownButton.Show();

			// but_1_w
			// 
			restartButton = new QuaviLor.Dashboard.Components.Controls.ComponentButton();
			this.restartButton.Parent = this.panel3;
			this.restartButton.Left = 62;
			this.restartButton.Top = this.panel3.Height - 20;
			this.restartButton.Show();

			// but_2_w
			//
			standbyButton = new QuaviLor.Dashboard.Components.Controls.ComponentButton();
			this.standbyButton.Parent = this.panel3;
			this.standbyButton.Left = 82;
			this.standbyButton.Top = this.panel3.Height - 20;
			this.standbyButton.Show();
			// 
			// but_3_w
			// 
			logoffButton = new QuaviLor.Dashboard.Components.Controls.ComponentButton();
			this.logoffButton.Parent = this.panel3;
			this.logoffButton.Left = 102;
			this.logoffButton.Top = this.panel3.Height - 20;
			this.logoffButton.Show();

			ThemeButtons();
		}

		/// <summary>
		/// The menu opens at button1's position. panel1 sits at the form's origin, so panel
		/// coordinates equal form coordinates.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			contextMenu1.Show(this, new Point(button1.Left, button1.Top));
		}


		/// <summary>
		/// Auto-hide is paused while the modal About box is open and restored when it closes. The
		/// timer restarts only on the next deactivate.
		/// </summary>
		private void menuItem10_Click(object sender, System.EventArgs e)
		{
			bool ah = bAutoHide;
			bAutoHide = false;
			timer1.Stop();
			AboutForm about = new AboutForm();
			about.ShowDialog();
			bAutoHide = ah;
		}


		/// <summary>
		/// Edits the stored preferences in a modal dialog. On OK they are saved and reapplied, so
		/// CheckPreferences sets bAutoHide from the new values.
		/// </summary>
		private void menuItem8_Click(object sender, System.EventArgs e)
		{
			bool ah = bAutoHide;
			bAutoHide = false;
			timer1.Stop();
			QuaviLor.Dashboard.PrefsClass prefs = new QuaviLor.Dashboard.PrefsClass();
			QuaviLor.Dashboard.PrefsSerializer.Deserialize(ref prefs);
			PrefsForm pf = new PrefsForm();
			pf.Preferences = prefs.pnPrefs;
			
			DialogResult dr = pf.ShowDialog();

			// Only Cancel or another non-OK result restores the saved auto-hide flag; on OK the
			// new preferences decide it.
			if(dr == DialogResult.OK)
			{
				prefs.pnPrefs = pf.Preferences;
				QuaviLor.Dashboard.PrefsSerializer.Serialize(ref prefs);
				CheckPreferences(prefs);	
			}
			else
				bAutoHide = ah;

		}


		/// <summary>
		/// The theme dialog applies themes through its ApplyTheme event, which can fire while it is
		/// still open. The handler is attached to each new dialog instance.
		/// </summary>
		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			bool ah = bAutoHide;
			bAutoHide = false;
			timer1.Stop();
			QuaviLor.Dashboard.PrefsClass prefs = new QuaviLor.Dashboard.PrefsClass();
			QuaviLor.Dashboard.PrefsSerializer.Deserialize(ref prefs);
			ChangeThemeForm ctf = new ChangeThemeForm();
			ctf.CurrentTheme = prefs.pnPrefs.strCurrentTheme;
			ctf.ApplyTheme += new ChangeThemeForm.ApplyThemeHandler(ChangeThemeForm_ApplyTheme);
			ctf.ShowDialog();
			bAutoHide = ah;
		}


		/// <summary>
		/// Goes through MainForm_Closing, which notifies all components and unregisters the app
		/// bar.
		/// </summary>
		private void menuItem12_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			// The toggle is chosen by the item's text, not by stored state: any text other than
			// "Suspend all Components" takes the resume branch.
			if(((MenuItem)sender).Text == "Suspend all Components")
			{
				((MenuItem)sender).Text = "Resume all Components";
				outerComponentContainer1.SuspendAllComponents();
				componentContainer1.SuspendAllComponents();
				componentContainer2.SuspendAllComponents();
			}
			else
			{
				((MenuItem)sender).Text = "Suspend all Components";
				outerComponentContainer1.ResumeAllComponents();
				componentContainer1.ResumeAllComponents();
				componentContainer2.ResumeAllComponents();
			}
		}

		/// <summary>
		/// Flips the saved side, saves it and reapplies all preferences, so the app bar docks again
		/// on the other edge.
		/// </summary>
		private void menuItem6_Click(object sender, System.EventArgs e)
		{
			QuaviLor.Dashboard.PrefsClass prefs = new QuaviLor.Dashboard.PrefsClass();
			QuaviLor.Dashboard.PrefsSerializer.Deserialize(ref prefs);
			// Any value other than "Right", including null, becomes "Right".
			if(prefs.pnPrefs.strSide == "Right")
			{
				prefs.pnPrefs.strSide = "Left";
			}
			else
			{
				prefs.pnPrefs.strSide = "Right";
			}
			QuaviLor.Dashboard.PrefsSerializer.Serialize(ref prefs);
			CheckPreferences(prefs);
		}

		/// <summary>
		/// Any location other than "Top" pins to the bottom container. The DLL name moves from the
		/// unpinned feature list to the matching pinned list in the saved preferences.
		/// </summary>
		public void PinComponent(object objComponent, string strLocation)
		{
			if(strLocation == "Top")
				componentContainer1.AddComponent(objComponent, true);
			else
				componentContainer2.AddComponent(objComponent, true);

			string name = ((QuaviLor.Dashboard.Components.IComponentInterface)objComponent).MyFeature.DLLName;
			QuaviLor.Dashboard.PrefsClass prefs = new QuaviLor.Dashboard.PrefsClass();
			QuaviLor.Dashboard.PrefsSerializer.Deserialize(ref prefs);
			prefs.igNonePin.RemoveFeature(name);
			if(strLocation == "Top")
				prefs.igTopPin.AddFeature(name, 100, "Dashboard Component");
			else
				prefs.igBottomPin.AddFeature(name, 100, "Dashboard Component");
			QuaviLor.Dashboard.PrefsSerializer.Serialize(ref prefs);
		}

		/// <summary>
		/// Moves the component into the middle container and records it as unpinned. The name is
		/// removed from both pinned lists, since the caller does not say which one held it.
		/// </summary>
		public void UnpinComponent(object objComponent)
		{
			outerComponentContainer1.AddComponent(objComponent);

			string name = ((QuaviLor.Dashboard.Components.IComponentInterface)objComponent).MyFeature.DLLName;
			QuaviLor.Dashboard.PrefsClass prefs = new QuaviLor.Dashboard.PrefsClass();
			QuaviLor.Dashboard.PrefsSerializer.Deserialize(ref prefs);
			prefs.igTopPin.RemoveFeature(name);
			prefs.igBottomPin.RemoveFeature(name);
			prefs.igNonePin.AddFeature(name, 100, "Dashboard Component");
			QuaviLor.Dashboard.PrefsSerializer.Serialize(ref prefs);
		}
		#endregion

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show("Dashboard Update is not currently available for this beta version. New beta releases are available for download as complete packages only. If you want to install components, visit the Dashboard2/Components section of the MELLANO Forums.", "Website Not Available", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// The old bitmap is disposed only after its replacement exists, so the field never points
		/// at a disposed bitmap. The new one matches the current form size.
		/// </summary>
		private void CreateBackgroundImage()
		{
			Bitmap bmpOld = bmpBackground;
			bmpBackground = new Bitmap(this.Width, this.Height);
			if(bmpOld != null)
				bmpOld.Dispose();
			Graphics g = Graphics.FromImage(bmpBackground);
			// Tiles the theme image every 3 pixels down the bitmap. For a height of 432 that gives
			// 432/3 + 3 = 147 draws, at y = 0 to 438, each full width at the image's own height.
			int fillHeight = (bmpBackground.Height/3) + 3;

			for(int i=0; i<fillHeight; i++)
			{
				// A missing theme or background image raises NullReferenceException here, which is
				// ignored, leaving the bitmap unfilled instead of failing the resize.
				try
				{
					g.DrawImage(currentTheme.V2MainBackground, 0, i*3, Width, currentTheme.V2MainBackground.Height);
				}
				catch(NullReferenceException)
				{
				}
			}
			g.Dispose();
		}

		/// <summary>
		/// Draws only the cached bitmap; nothing is computed during the paint itself.
		/// </summary>
		private void MainForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			e.Graphics.DrawImage(bmpBackground, 0, 0);
		}

		/// <summary>
		/// Draws a two-line etched separator: shadow colour at Height-10, highlight one pixel
		/// below, inset 20 pixels from each side. For the designer's 156x16 panel the lines run
		/// from x 20 to 136 at y 6 and 7.
		/// </summary>
		private void panel2_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// A missing theme shows a message and throws DashboardThemeException from inside the
			// paint handler.
			if(currentTheme == null)
			{
				MessageBox.Show("An error occurred with the current theme that Dashboard cannot recover from. Dashboard will now restart with the default theme applied.", "Theme Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
				throw new QuaviLor.Dashboard.DashboardThemeException("Theme Error");
			}
			Pen pShadow = new Pen(currentTheme.V2Sep1);
			Pen pHighlight = new Pen(currentTheme.V2Sep2);
			e.Graphics.DrawLine(pShadow, new Point(20, panel2.Height - 10), new Point(panel2.Width - 20, panel2.Height - 10));
			e.Graphics.DrawLine(pHighlight, new Point(20, panel2.Height - 9), new Point(panel2.Width - 20, panel2.Height - 9));
			pShadow.Dispose();
			pHighlight.Dispose();
		}

		/// <summary>
		/// The same etched separator as panel2, drawn at the top two rows (y 0 and 1), with the
		/// width taken from panel3.
		/// </summary>
		private void panel4_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if(currentTheme == null)
			{
				MessageBox.Show("An error occurred with the current theme that Dashboard cannot recover from. Dashboard will now restart with the default theme applied.", "Theme Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
				throw new QuaviLor.Dashboard.DashboardThemeException("Theme Error");
			}
			Pen pShadow = new Pen(currentTheme.V2Sep1);
			Pen pHighlight = new Pen(currentTheme.V2Sep2);
			e.Graphics.DrawLine(pShadow, new Point(20, 0), new Point(panel3.Width - 20, 0));
			e.Graphics.DrawLine(pHighlight, new Point(20, 1), new Point(panel3.Width - 20, 1));
			pShadow.Dispose();
			pHighlight.Dispose();
		}

		/// <summary>
		/// Any size change, including the height set by AdjustHeightAndReskin, rebuilds the
		/// background bitmap to the new size.
		/// </summary>
		private void MainForm_Resize(object sender, System.EventArgs e)
		{
			CreateBackgroundImage();
		}

		/// <summary>
		/// Components are told about the close before the app bar is released, so the reserved
		/// screen edge is freed last.
		/// </summary>
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			componentContainer1.ClosingAllComponents();
			componentContainer2.ClosingAllComponents();
			outerComponentContainer1.ClosingAllComponents();
			UndockAppBar();
		}

		/// <summary>
		/// Shutdown and restart run only when the confirmation form returns Yes. DoExitWin asks
		/// Windows to end the session, and the form then closes itself.
		/// </summary>
		private void shutdownButton_Click(object sender, System.EventArgs e)
		{
			QuaviLor.Dashboard.ShutdownForm sf = new QuaviLor.Dashboard.ShutdownForm(QuaviLor.Dashboard.ShutdownType.Shutdown);
			if(sf.ShowDialog() == DialogResult.Yes)
			{
				this.DoExitWin(EWX_SHUTDOWN);
				this.Close();
			}
		}

		private void restartButton_Click(object sender, System.EventArgs e)
		{
			QuaviLor.Dashboard.ShutdownForm sf = new QuaviLor.Dashboard.ShutdownForm(QuaviLor.Dashboard.ShutdownType.Restart);
			if(sf.ShowDialog() == DialogResult.Yes)
			{
				DoExitWin(EWX_REBOOT);
				this.Close();
			}
		}

		/// <summary>
		/// Yes asks for sleep and No asks for hibernate, each only when the power policy allows it.
		/// Any other result does nothing, and the bar stays open.
		/// </summary>
		private void standbyButton_Click(object sender, System.EventArgs e)
		{
			QuaviLor.Dashboard.ShutdownForm sf = new QuaviLor.Dashboard.ShutdownForm(QuaviLor.Dashboard.ShutdownType.Standby);
			DialogResult dr = sf.ShowDialog();
			if(dr == DialogResult.Yes)
			{
				if(IsPwrSuspendAllowed())
					SetSuspendState(false, false, false);
			}
			else if(dr == DialogResult.No)
			{
				if(IsPwrHibernateAllowed())
					SetSuspendState(true, false, false);
			}
		}

		/// <summary>
		/// Yes logs off and closes the bar; No locks the workstation through rundll32 and keeps the
		/// bar running.
		/// </summary>
		private void logoffButton_Click(object sender, System.EventArgs e)
		{
			QuaviLor.Dashboard.ShutdownForm sf = new QuaviLor.Dashboard.ShutdownForm(QuaviLor.Dashboard.ShutdownType.Logoff);
			DialogResult dr = sf.ShowDialog();
			if(dr == DialogResult.Yes)
			{
				DoExitWin(EWX_LOGOFF);
				this.Close();
			}
			else if (dr == DialogResult.No)
			{
				System.Diagnostics.Process.Start(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System) + @"\rundll32.exe", "user32.dll,LockWorkStation");
			}
		}

		/// <summary>
		/// The relaunch starts before Close, so the new instance begins while this one is shutting
		/// down.
		/// </summary>
		private void menuItem13_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "/dbstart.exe", "1500");
			this.Close();
		}

		/// <summary>
		/// Passed to all three containers, since a DLL may be loaded in any of them.
		/// </summary>
		public void RemoveSingleComponent(string strDll)
		{
			outerComponentContainer1.RemoveSingleComponent(strDll);
			componentContainer1.RemoveSingleComponent(strDll);
			componentContainer2.RemoveSingleComponent(strDll);
		}

		/// <summary>
		/// Rereads the saved theme name and applies it through the same path as the theme dialog.
		/// </summary>
		public void ForceThemeChange()
		{
			QuaviLor.Dashboard.PrefsClass prefs = new QuaviLor.Dashboard.PrefsClass();
			QuaviLor.Dashboard.PrefsSerializer.Deserialize(ref prefs);
			this.ChangeThemeForm_ApplyTheme(prefs.pnPrefs.strCurrentTheme);
		}

		/// <summary>
		/// Order matters: the containers are rethemed first, then currentTheme is replaced before
		/// the buttons, panel1 height and background bitmap read from it, and repaint comes last.
		/// </summary>
		private void ChangeThemeForm_ApplyTheme(string strTheme)
		{
			outerComponentContainer1.ChangeTheme(strTheme);
			componentContainer1.ChangeTheme(strTheme);
			componentContainer2.ChangeTheme(strTheme);
			currentTheme = new ThemeClass(strTheme, false);

			if(!currentTheme.ShowSep)
			{
				panel2.Hide();
				panel4.Hide();
			}
			else
			{
				panel2.Show();
				panel4.Show();
			}
			ThemeButtons();
			this.panel1.Height = currentTheme.ControlHeight;
			// Rebuilt here because the theme changed while the form size did not, so Resize will
			// not fire.
			CreateBackgroundImage();
			
			this.Invalidate();
			this.panel1.Invalidate();
			this.panel2.Invalidate();
			this.panel3.Invalidate();
		}

		/// <summary>
		/// Applies a preferences object to the live form. It can be called at load and again after
		/// every preferences change, pin-side switch or dialog OK.
		/// </summary>
		private void CheckPreferences(QuaviLor.Dashboard.PrefsClass pcPrefs)
		{
			// A null or empty theme name shows a message and throws DashboardThemeException before
			// any setting is applied.
			if(pcPrefs.pnPrefs.strCurrentTheme == null)
			{
				MessageBox.Show("An error occurred reading the selected theme. Dashboard will restart with the default theme.", "Error Reading Theme", MessageBoxButtons.OK, MessageBoxIcon.Information);
				throw new QuaviLor.Dashboard.DashboardThemeException("An error occurred reading the selected theme.");
			}
			else if(pcPrefs.pnPrefs.strCurrentTheme == "")
			{
				MessageBox.Show("An error occurred reading the selected theme. Dashboard will restart with the default theme.", "Error Reading Theme", MessageBoxButtons.OK, MessageBoxIcon.Information);
				throw new QuaviLor.Dashboard.DashboardThemeException("An error occurred reading the selected theme.");
			}
			ThemeClass theme = new ThemeClass(pcPrefs.pnPrefs.strCurrentTheme, false);
			// Adds or removes the "Dashboard2" value under the current user's Run key. Passing
			// false to DeleteValue makes it a no-op when the value is absent.
			if(pcPrefs.pnPrefs.bStartWithWindows)
			{
				RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
				rk.SetValue("Dashboard2",  Application.StartupPath + @"\dbstart.exe");
				rk.Close();
			}
			else
			{
				RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
				rk.DeleteValue("Dashboard2", false);
				rk.Close();
			}

			// Set here and again below, after the panel check, so auto-hide is taken even when the
			// early return skips the rest.
			bAutoHide = pcPrefs.pnPrefs.AutoHide;
			strScreen = pcPrefs.pnPrefs.DockScreen;

			// When either system-button panel is missing, the method stops here and TopMost, the
			// timer and docking are left as they were.
			if (panel3 == null || panel4 == null)
				return;
			else
			{
				if(pcPrefs.pnPrefs.ShowSystemButtons)
				{
					this.panel3.Show();
					if(theme.ShowSep)
						this.panel4.Show();
					else
						this.panel4.Hide();
				}
				else
				{
					this.panel3.Hide();
					this.panel4.Hide();
				}
			}

			TopMost = pcPrefs.pnPrefs.AlwaysOnTop;
			bAutoHide = pcPrefs.pnPrefs.AutoHide;

			// Starting the timer here hides the bar after its 10-second interval unless the form
			// is activated first, since MainForm_Activated stops it.
			if(bAutoHide)
				timer1.Start();
			else
				timer1.Stop();

			// Null, empty or "Primary Screen" docks as an app bar. A name like "Screen 1" places
			// the bar by hand on that screen.
			if(pcPrefs.pnPrefs.DockScreen == "Primary Screen" || pcPrefs.pnPrefs.DockScreen == null || pcPrefs.pnPrefs.DockScreen == "")
			{
				DockAppBar(pcPrefs.pnPrefs.strSide);
			}
			else
			{
				// Only the screen whose zero-based index matches is used. An unknown name leaves
				// the position untouched and the app bar still registered.
				for(int i=0; i<Screen.AllScreens.Length; i++)
				{
					if(pcPrefs.pnPrefs.DockScreen == "Screen " + i.ToString())
					{
						UndockAppBar();
						// Positions at the screen's top edge. For the right side, with a screen
						// whose Right is 3200, Left becomes 3200 - 156 = 3044.
						// AdjustHeightAndReskin then sets the height.
						this.Top = Screen.AllScreens[i].Bounds.Top;
						if(pcPrefs.pnPrefs.strSide == "Right")
							this.Left = Screen.AllScreens[i].Bounds.Right - 156;
						else
							this.Left = Screen.AllScreens[i].Bounds.Left;

						// call adjustheight to set height and reskin
						AdjustHeightAndReskin();
					}
				}
			}
		}

		/// <summary>
		/// Leaving the bar starts the hide countdown only when auto-hide is on.
		/// </summary>
		private void MainForm_Deactivate(object sender, System.EventArgs e)
		{
			if(bAutoHide)
				timer1.Start();
			
		}

		/// <summary>
		/// Activating the bar cancels any pending hide.
		/// </summary>
		private void MainForm_Activated(object sender, System.EventArgs e)
		{
			timer1.Stop();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// When the timer fires, the bar hides to the tray icon. It releases its app-bar space
			// when it is docked, that is when strScreen (CheckPreferences copies it from
			// DockScreen) names the primary screen or is null or empty. Re-adding the click
			// handler after removing it keeps a single subscription across hides.
			timer1.Stop();
			this.Hide();
			hideIcon.Click -= new EventHandler(hideIcon_Click);
			hideIcon.Click += new EventHandler(hideIcon_Click);
			hideIcon.Icon = hideImage;
			hideIcon.Visible = true;
			if(strScreen == "Primary Screen" || strScreen == null || strScreen == "")
				UndockAppBar();
		}

		private void hideIcon_Click(object sender, System.EventArgs e)
		{
			this.Show();
			hideIcon.Remove();
			// Redocking on show mirrors the undock on hide, under the same strScreen condition,
			// and uses the side saved now.
			if(strScreen == "Primary Screen" || strScreen == null || strScreen == "")
			{
				QuaviLor.Dashboard.PrefsClass prefs = new QuaviLor.Dashboard.PrefsClass();
				QuaviLor.Dashboard.PrefsSerializer.Deserialize(ref prefs);
				DockAppBar(prefs.pnPrefs.strSide);
			}
		}

		/// <summary>
		/// Removals picked in the modal Add/Remove dialog go straight to RemoveSingleComponent
		/// while the dialog stays open.
		/// </summary>
		private void menuItem14_Click(object sender, System.EventArgs e)
		{
			AddRemoveForm newForm = new AddRemoveForm();
			newForm.RemoveButtonClicked += new QuaviLor.Dashboard.RemoveButtonClickedDelegate(newForm_RemoveButtonClicked);
			newForm.ShowDialog();
		}

		/// <summary>
		/// Forwards the DLL name to every container through RemoveSingleComponent.
		/// </summary>
		private void newForm_RemoveButtonClicked(string DLL)
		{
			RemoveSingleComponent(DLL);
		}
	}
}
