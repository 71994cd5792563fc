/*
 * Hosts a Windows Media Player ActiveX control inside a dashboard component that has its own
 * picture-box buttons, a progress bar and a pop-up volume slider. InitializeComponent builds the
 * child controls. WMP_Load then lays the player over the info label, hooks the play-state and
 * drag-drop events, selects the first playlist and fills the context menu. Play-state changes
 * arrive in wmp_PlayStateChange, which swaps the play buttons, starts or stops the one-second
 * timer that drives UpdatePlayInfo, and rebuilds the info text through FillDisplayBox. The
 * VideoOnTop flag is shared by the state handler, FillDisplayBox and pictureBox2_Click, and it
 * decides whether the video surface or the text label is showing.
 */
namespace DorviVio.Dashboard.MediaPlayer
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;
	using QuaviLor.Dashboard.Components;
	using QuaviLor.Dashboard.Components.Attributes;

	[ HasPrefsAttribute ]
	[ ComponentTitleAttribute( "Media Player 9" ) ]
	[ RestartRequiredOnInstallAttribute ]
	[ ComponentIconAttribute( "wmp.bmp" ) ]
	[ InitialHeightAttribute( 160 ) ]
	public class WMP : ComponentControl
	{
		#region Global Objects
 
		private MenuItem[] componentItems = new MenuItem[4];  
		AxWMPLib.AxWindowsMediaPlayer wmp = new AxWMPLib.AxWindowsMediaPlayer();
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// While false, UpdatePlayInfo leaves the progress bar where it is. WMPBar_MouseUp sets it
		/// back to true.
		/// </summary>
		private bool blnMoveTrackBar = true;
		private System.Windows.Forms.Timer tmr;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label tbMediaInfo;
		private System.Windows.Forms.PictureBox btnPlay;
		private System.Windows.Forms.PictureBox btnStop;
		private System.Windows.Forms.PictureBox btnRewind;
		private System.Windows.Forms.PictureBox btnFF;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox btn_Pause;
		private System.Windows.Forms.PictureBox btnPlay_GREEN;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.PictureBox pbMMenu;
		private System.Windows.Forms.ContextMenu MMenu;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.MenuItem Switch;
		private System.Windows.Forms.TrackBar tbVolume;
		/// <summary>
		/// True while the player surface is shown in place of the info label.
		/// </summary>
		private bool VideoOnTop = false;
		private System.Windows.Forms.ImageList imageList1;
		private ProgressBar WMPBar;

		#endregion

		#region Initialization and Dispose
		public WMP()
		{
			InitializeComponent();
		}

		private void WMP_Load(object sender, System.EventArgs e)
		{
			wmp.PlayStateChange += new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(wmp_PlayStateChange);
			// The player takes exactly the label's rectangle, so switching modes only swaps which
			// of the two is visible.
			wmp.Left = tbMediaInfo.Left;
			wmp.Top = tbMediaInfo.Top;
			wmp.Width = tbMediaInfo.Width;
			wmp.Height = tbMediaInfo.Height;
			Controls.Add(wmp);
			// A failure to turn off autoStart is ignored and loading continues.
			try 
			{
				wmp.settings.autoStart = false;
			}
			catch (Exception)
			{
			}
			// With uiMode "none" the player shows no controls of its own, so playback is driven
			// only by this component's buttons.
			wmp.uiMode = "none";
			wmp.windowlessVideo = true;
			tbMediaInfo.AllowDrop = true;
			tbMediaInfo.DragEnter += new DragEventHandler(WMP_DragEnter);
			tbMediaInfo.DragDrop += new DragEventHandler(WMP_DragDrop);
			tbMediaInfo.Visible = true;
			// The component starts in text mode, with the label visible and the player hidden.
			wmp.Visible = false;
			this.tbMediaInfo.BringToFront();
			VideoOnTop = false;
			try 
			{
				// The first playlist in the library is used, sorted by title. If there is no
				// playlist or any call fails, the exception is swallowed and FillDisplayBox is
				// skipped.
				WMPLib.IWMPPlaylist thisplaylist = wmp.playlistCollection.getAll().Item(0);
				thisplaylist.setItemInfo("SortAttribute","Title");
				wmp.currentPlaylist = thisplaylist;
				wmp.currentPlaylist.setItemInfo("SortAttribute","Title");
				this.FillDisplayBox();
			}
			catch (Exception)
			{
			}
			
			// Switch is kept in a field so that FillDisplayBox and pictureBox2_Click can relabel
			// it. It shares the switch button's click handler.
			Switch = new MenuItem("Video/Visual Mode",new EventHandler(this.pictureBox2_Click));
			MMenu.MenuItems.Add(new MenuItem("Open...", new EventHandler(this.MMenu_OpenClick)));
			MMenu.MenuItems.Add(Switch);
			MMenu.MenuItems.Add(new MenuItem("Adjust Volume",new EventHandler(this.ShowAdjustVolume)));
			MMenu.MenuItems.Add(new MenuItem("-"));
			MMenu.MenuItems.Add(new MenuItem("About WMP",new EventHandler(this.visit_about)));
			this.MMenu.Popup += new EventHandler(CheckMiniModeContextMenu);

			// Init WMP volume adjust track-bar:
			tbVolume.Left = pictureBox1.Left + (pictureBox1.Width - tbVolume.Width) - 1;
			tbVolume.Height = pictureBox1.Height - 2;
			tbVolume.Top = tbMediaInfo.Top + (tbMediaInfo.Height - tbVolume.Height) + 3;
			tbVolume.BringToFront();
			tbVolume.Hide();

			GC.Collect();
		}
		
		/// <summary>
		/// Unhooks the handlers, then disposes the menu and the container. Playback is stopped
		/// before the player is disposed, and an InvalidComObjectException from stop is ignored so
		/// that disposal still completes.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				wmp.PlayStateChange -= new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(wmp_PlayStateChange);
				tbMediaInfo.DragEnter -= new DragEventHandler(WMP_DragEnter);
				MMenu.Popup -= new EventHandler(CheckMiniModeContextMenu);
				tbMediaInfo.DragDrop -= new DragEventHandler(WMP_DragDrop);
				tbVolume.MouseUp -= new MouseEventHandler(this.tbVolume_MouseUp);
			
				MMenu.Dispose();
				
			if(components!= null)
				components.Dispose();
				try 
				{
					wmp.Ctlcontrols.stop();
				}
				catch(System.Runtime.InteropServices.InvalidComObjectException)
				{
				}
				wmp.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Component Code
 

		public override void ShowPreferences()
		{
			// Auto-hide is held around the modal Playlists dialog so the component stays up while
			// the dialog is open. The dialog is disposed before auto-hide resumes.
			HaltAutoHide();
			Playlists pl = new Playlists(wmp);
			pl.Location = this.CalculateFormLocation(pl.Width,pl.Height);
			pl.TextColor = v2colTitleColor;
			pl.InitializeForm();
			pl.ShowDialog(this);
			pl.Dispose();
			ResumeAutoHide();
		}
				
		/// <summary>
		/// Updates the controls' properties according to changes of global preferences.
		/// </summary>
		public override void CheckThemeElements()
		{
			base.CheckThemeElements();
			label1.ForeColor = ComponentTextColor;
		}
		#endregion
		#region WMP Code

		/// <summary>
		/// btnPlay, btn_Pause and btnPlay_GREEN sit at almost the same spot and share one click
		/// handler, and wmp_PlayStateChange decides which of them is visible. WMPBar's Maximum of
		/// 1000 matches the per-mille scaling in UpdatePlayInfo.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WMP));
			this.label1 = new System.Windows.Forms.Label();
			this.tmr = new System.Windows.Forms.Timer(this.components);
			this.tbMediaInfo = new System.Windows.Forms.Label();
			this.btnPlay = new System.Windows.Forms.PictureBox();
			this.btnStop = new System.Windows.Forms.PictureBox();
			this.btnRewind = new System.Windows.Forms.PictureBox();
			this.btnFF = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.btn_Pause = new System.Windows.Forms.PictureBox();
			this.btnPlay_GREEN = new System.Windows.Forms.PictureBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.pbMMenu = new System.Windows.Forms.PictureBox();
			this.MMenu = new System.Windows.Forms.ContextMenu();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.tbVolume = new System.Windows.Forms.TrackBar();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.WMPBar = new ProgressBar(wmp);
			((System.ComponentModel.ISupportInitialize)(this.tbVolume)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.label1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.White;
			this.label1.Location = new System.Drawing.Point(40, 142);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(0, 17);
			this.label1.TabIndex = 6;
			// 
			// tmr
			// 
			this.tmr.Enabled = true;
			this.tmr.Interval = 1000;
			this.tmr.Tick += new System.EventHandler(this.tmr_Tick);
			// 
			// tbMediaInfo
			// 
			this.tbMediaInfo.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(96)));
			this.tbMediaInfo.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbMediaInfo.ForeColor = System.Drawing.Color.White;
			this.tbMediaInfo.Image = ((System.Drawing.Image)(resources.GetObject("tbMediaInfo.Image")));
			this.tbMediaInfo.Location = new System.Drawing.Point(11, 22);
			this.tbMediaInfo.Name = "tbMediaInfo";
			this.tbMediaInfo.Size = new System.Drawing.Size(130, 78);
			this.tbMediaInfo.TabIndex = 7;
			// 
			// btnPlay
			// 
			this.btnPlay.BackColor = System.Drawing.Color.Transparent;
			this.btnPlay.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnPlay.Image = ((System.Drawing.Image)(resources.GetObject("btnPlay.Image")));
			this.btnPlay.Location = new System.Drawing.Point(5, 125);
			this.btnPlay.Name = "btnPlay";
			this.btnPlay.Size = new System.Drawing.Size(32, 32);
			this.btnPlay.TabIndex = 9;
			this.btnPlay.TabStop = false;
			this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
			// 
			// btnStop
			// 
			this.btnStop.BackColor = System.Drawing.Color.Transparent;
			this.btnStop.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnStop.Image = ((System.Drawing.Image)(resources.GetObject("btnStop.Image")));
			this.btnStop.Location = new System.Drawing.Point(40, 122);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(19, 19);
			this.btnStop.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.btnStop.TabIndex = 10;
			this.btnStop.TabStop = false;
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// btnRewind
			// 
			this.btnRewind.BackColor = System.Drawing.Color.Transparent;
			this.btnRewind.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnRewind.Image = ((System.Drawing.Image)(resources.GetObject("btnRewind.Image")));
			this.btnRewind.Location = new System.Drawing.Point(66, 122);
			this.btnRewind.Name = "btnRewind";
			this.btnRewind.Size = new System.Drawing.Size(19, 19);
			this.btnRewind.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.btnRewind.TabIndex = 11;
			this.btnRewind.TabStop = false;
			this.btnRewind.Click += new System.EventHandler(this.btnRewind_Click);
			// 
			// btnFF
			// 
			this.btnFF.BackColor = System.Drawing.Color.Transparent;
			this.btnFF.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnFF.Image = ((System.Drawing.Image)(resources.GetObject("btnFF.Image")));
			this.btnFF.Location = new System.Drawing.Point(92, 122);
			this.btnFF.Name = "btnFF";
			this.btnFF.Size = new System.Drawing.Size(19, 19);
			this.btnFF.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.btnFF.TabIndex = 12;
			this.btnFF.TabStop = false;
			this.btnFF.Click += new System.EventHandler(this.btnFF_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(8, 18);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(136, 86);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 14;
			this.pictureBox1.TabStop = false;
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox2.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(121, 122);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(23, 22);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox2.TabIndex = 15;
			this.pictureBox2.TabStop = false;
			this.toolTip1.SetToolTip(this.pictureBox2, "Switch to Video");
			this.pictureBox2.Click += new System.EventHandler(this.pictureBox2_Click);
			// 
			// btn_Pause
			// 
			this.btn_Pause.BackColor = System.Drawing.Color.Transparent;
			this.btn_Pause.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btn_Pause.Image = ((System.Drawing.Image)(resources.GetObject("btn_Pause.Image")));
			this.btn_Pause.Location = new System.Drawing.Point(5, 125);
			this.btn_Pause.Name = "btn_Pause";
			this.btn_Pause.Size = new System.Drawing.Size(32, 32);
			this.btn_Pause.TabIndex = 16;
			this.btn_Pause.TabStop = false;
			this.btn_Pause.Visible = false;
			this.btn_Pause.Click += new System.EventHandler(this.btnPlay_Click);
			// 
			// btnPlay_GREEN
			// 
			this.btnPlay_GREEN.BackColor = System.Drawing.Color.Transparent;
			this.btnPlay_GREEN.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnPlay_GREEN.Image = ((System.Drawing.Image)(resources.GetObject("btnPlay_GREEN.Image")));
			this.btnPlay_GREEN.Location = new System.Drawing.Point(5, 126);
			this.btnPlay_GREEN.Name = "btnPlay_GREEN";
			this.btnPlay_GREEN.Size = new System.Drawing.Size(32, 32);
			this.btnPlay_GREEN.TabIndex = 17;
			this.btnPlay_GREEN.TabStop = false;
			this.btnPlay_GREEN.Visible = false;
			this.btnPlay_GREEN.Click += new System.EventHandler(this.btnPlay_Click);
			// 
			// toolTip1
			// 
			this.toolTip1.AutoPopDelay = 5000;
			this.toolTip1.InitialDelay = 100;
			this.toolTip1.ReshowDelay = 100;
			// 
			// pbMMenu
			// 
			this.pbMMenu.BackColor = System.Drawing.Color.Transparent;
			this.pbMMenu.ContextMenu = this.MMenu;
			this.pbMMenu.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbMMenu.Image = ((System.Drawing.Image)(resources.GetObject("pbMMenu.Image")));
			this.pbMMenu.Location = new System.Drawing.Point(128, 106);
			this.pbMMenu.Name = "pbMMenu";
			this.pbMMenu.Size = new System.Drawing.Size(14, 15);
			this.pbMMenu.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbMMenu.TabIndex = 18;
			this.pbMMenu.TabStop = false;
			this.pbMMenu.Click += new System.EventHandler(this.pbMMenu_Click);
			// 
			// tbVolume
			// 
			this.tbVolume.BackColor = System.Drawing.SystemColors.Control;
			this.tbVolume.Location = new System.Drawing.Point(16, 53);
			this.tbVolume.Maximum = 100;
			this.tbVolume.Name = "tbVolume";
			this.tbVolume.Orientation = System.Windows.Forms.Orientation.Vertical;
			this.tbVolume.Size = new System.Drawing.Size(45, 45);
			this.tbVolume.TabIndex = 19;
			this.tbVolume.TickFrequency = 10;
			this.tbVolume.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tbVolume_MouseUp);
			this.tbVolume.Scroll += new System.EventHandler(this.tbVolume_Scroll);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Fuchsia;
			// 
			// WMPBar
			// 
			this.WMPBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.WMPBar.BackColor = System.Drawing.Color.Transparent;
			this.WMPBar.Location = new System.Drawing.Point(8, 108);
			this.WMPBar.Maximum = 1000;
			this.WMPBar.Name = "WMPBar";
			this.WMPBar.Size = new System.Drawing.Size(112, 11);
			this.WMPBar.TabIndex = 20;
			this.WMPBar.Value = 0;
			this.WMPBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.WMPBar_MouseUp);
			// 
			// WMP
			// 
			this.Controls.Add(this.WMPBar);
			this.Controls.Add(this.tbVolume);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.btnFF);
			this.Controls.Add(this.btnRewind);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.tbMediaInfo);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.pbMMenu);
			this.Controls.Add(this.btnPlay);
			this.Controls.Add(this.btn_Pause);
			this.Controls.Add(this.btnPlay_GREEN);
			this.Name = "WMP";
			this.Size = new System.Drawing.Size(156, 160);
			this.Load += new System.EventHandler(this.WMP_Load);
			((System.ComponentModel.ISupportInitialize)(this.tbVolume)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Playing shows the pause button and starts the timer. Stopped and MediaEnded show play
		/// and reset the bar, and Paused shows the green play button. Any other state, such as
		/// buffering, only stops the timer and leaves the buttons as they are.
		/// </summary>
		private void wmp_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
		{
			if(wmp.playState == WMPLib.WMPPlayState.wmppsPlaying)
			{
				tmr.Start();
				btnPlay.Visible=false;
				btnPlay_GREEN.Visible=false;btn_Pause.Visible=true;
				// Lowercased first, as in FillDisplayBox, so an upper-case type switches to video too.
				String fileType = wmp.currentMedia.getItemInfo("FileType").ToLower();
				if(fileType == "mpg" | fileType == "mpeg" | fileType == "avi" | fileType == "asf" | fileType == "wmv" | fileType == "mov")
				{
					VideoOnTop = true;
					tbMediaInfo.Visible = false;
					wmp.Visible = true;
				}
			}
			else
			{
				if(wmp.playState == WMPLib.WMPPlayState.wmppsStopped)
				{
					btnPlay.Visible=true;
					btnPlay_GREEN.Visible=false;
					btn_Pause.Visible = false;
					WMPBar.Value = 0;
				}
				else if(wmp.playState == WMPLib.WMPPlayState.wmppsPaused)
				{
					btnPlay.Visible=false;
					btnPlay_GREEN.Visible=true;
					btn_Pause.Visible = false;
				}
				else if (wmp.playState == WMPLib.WMPPlayState.wmppsMediaEnded)
				{
					btnPlay.Visible=true;
					btnPlay_GREEN.Visible=false;
					btn_Pause.Visible = false;
					WMPBar.Value = 0;
				}
				// The timer stops in every non-playing state, so the time label freezes until
				// Playing comes back.
				tmr.Stop();
				System.GC.Collect();

			}
			// Pending UI messages are processed before the info text is rebuilt.
			Application.DoEvents();
			this.FillDisplayBox();
		}

		/// <summary>
		/// Moves the same ten controls down by 86 px, which is pictureBox1's height, and shows the
		/// info area. DoMiniPlayer undoes this exactly, so the two must alternate: calling either
		/// one twice doubles the shift.
		/// </summary>
		private void DoFullPlayer()
		{
			label1.Top += 86;
			btnPlay.Top += 86;
			btnStop.Top += 86;
			btnRewind.Top += 86;
			btnFF.Top += 86;
			pictureBox2.Top += 86;
			pbMMenu.Top += 86;
			btnPlay_GREEN.Top += 86;
			btn_Pause.Top += 86;
			WMPBar.Top += 86;

			tbMediaInfo.Show();
			pictureBox1.Show();
			this.Invalidate();
		}

		private void DoMiniPlayer()
		{
			label1.Top -= 86;
			btnPlay.Top -= 86;
			btnStop.Top -= 86;
			btnRewind.Top -= 86;
			btnFF.Top -= 86;
			pictureBox2.Top -= 86;
			pbMMenu.Top -= 86;
			btnPlay_GREEN.Top -= 86;
			btn_Pause.Top -= 86;
			WMPBar.Top -= 86;

			tbMediaInfo.Hide();
			pictureBox1.Hide();
			wmp.Hide();
			this.Invalidate();
		}

		private void UpdatePlayInfo()
		{
			try
			{
				// An empty playlist shows "00:00". Any exception is swallowed, so a timer tick
				// cannot throw.
				if(wmp.currentPlaylist.count > 0)
				{
					// The progress bar runs 0 to 1000, so position is scaled per mille of
					// duration; 30 s into a 120 s track gives 30 / 120 * 1000 = 250. A zero or
					// unknown duration (a stream) leaves the bar at 0 and the time label updating.
					int newValue = wmp.currentMedia.duration > 0 ? Convert.ToInt32(wmp.Ctlcontrols.currentPosition / wmp.currentMedia.duration * 1000 ) : 0;
					if(blnMoveTrackBar)
						WMPBar.Value = newValue;
					label1.Text = wmp.Ctlcontrols.currentPositionString + " - " + wmp.currentMedia.durationString;
				}
				else
				{
					label1.Text = "00:00";
				}
			}
			catch (Exception)
			{
			}
		}
			
		/// <summary>
		/// Rebuilds the four-line info text: name, length, type and size in bytes. Only the listed
		/// types change visibility. Paused, ended, transitioning or playing media shows the player
		/// if VideoOnTop is set, and any other state returns to text mode and clears VideoOnTop.
		/// Unlisted types leave visibility unchanged.
		/// </summary>
		public void FillDisplayBox()
		{
			label1.ForeColor = ComponentTextColor;
			tbMediaInfo.Text = "";
			tbMediaInfo.Text += wmp.currentMedia.name + "\n" ;
			tbMediaInfo.Text += "Length: " + wmp.currentMedia.durationString + "\n" ;
			tbMediaInfo.Text += "Type: " + wmp.currentMedia.getItemInfo("FileType").ToLower() + "\n" ;
			tbMediaInfo.Text += "Size: " + wmp.currentMedia.getItemInfo("FileSize") + " bytes\n" ;
			String fileType = wmp.currentMedia.getItemInfo("FileType").ToLower();
			if(fileType == "mpg" | fileType == "mpeg" | fileType == "avi" | fileType == "asf" | fileType == "wmv" | fileType == "mov" | fileType == "mp3" | fileType == "wav")
				if(wmp.playState ==  WMPLib.WMPPlayState.wmppsPaused | wmp.playState == WMPLib.WMPPlayState.wmppsMediaEnded | wmp.playState ==  WMPLib.WMPPlayState.wmppsTransitioning | wmp.playState ==  WMPLib.WMPPlayState.wmppsPlaying)
				{
					if(VideoOnTop)
					{
						tbMediaInfo.Visible = false;
						wmp.Visible = true;
						wmp.BringToFront();
						toolTip1.SetToolTip(pictureBox2, "Switch to Info");
						Switch.Text = "Text Mode";
					}
				}
				else
				{
					tbMediaInfo.Visible = true;
					wmp.Visible = false;
					wmp.SendToBack();
					VideoOnTop = false;
					toolTip1.SetToolTip(pictureBox2, "Switch to Video");
					Switch.Text = "Video/Visual Mode";
				}	
		}

		private void btnPlay_Click(object sender, System.EventArgs e)
		{
			// Pauses while playing; in any other state it calls play, which also resumes from
			// pause.
			if(wmp.playState == WMPLib.WMPPlayState.wmppsPlaying)
				wmp.Ctlcontrols.pause();
			else 
				wmp.Ctlcontrols.play();
		}

		private void btnStop_Click(object sender, System.EventArgs e)
		{
			wmp.Ctlcontrols.stop();
			// Rewinds to the start so the next play begins at 0:00.
			wmp.Ctlcontrols.currentPosition = 0;
			WMPBar.Value = 0;
		}

		private void btnFF_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Moves within the current playlist. Errors at either end are ignored.
				wmp.Ctlcontrols.next();
				this.FillDisplayBox();
			}
			catch (Exception)
			{
			}
		}

		private void btnRewind_Click(object sender, System.EventArgs e)
		{
			try
			{
				wmp.Ctlcontrols.previous();
				this.FillDisplayBox();
			}
			catch (Exception)
			{
			}
		}

		private void pbMMenu_Click(object sender, System.EventArgs e)
		{
			// Opens the menu to the right of the button, raised by 16 px per item. With the five
			// items added in WMP_Load it opens at (128 + 14, 106 - 80) = (142, 26).
			MMenu.Show(this,new Point(pbMMenu.Left + pbMMenu.Width,pbMMenu.Top - (MMenu.MenuItems.Count * 16)));
		}

		private void tmr_Tick(object sender, System.EventArgs e)
		{
			UpdatePlayInfo();
		}

		private void WMPBar_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				// After a seek the label shows only the position until the next tick adds the
				// duration again. Bar updates are then re-enabled.
				WMPBar.Generic_MouseUp(sender,e);
				label1.Text = wmp.Ctlcontrols.currentPositionString;
				blnMoveTrackBar = true;
			}
			catch (Exception)
			{
			}
		}

		private void tbVolume_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The slider hides on release. The volume was already applied in the Scroll handler.
			tbVolume.Hide();
		}

		private void tbVolume_Scroll(object sender, System.EventArgs e)
		{
			try
			{
				// The slider's 0 to 100 range is copied directly to the player volume.
				wmp.settings.volume = tbVolume.Value;
			}
			catch (Exception)
			{
			}
		}

		private void pictureBox2_Click(object sender, System.EventArgs e)
		{
			// Toggles between the two modes and applies the same tooltip and menu labels that
			// FillDisplayBox uses.
			if(VideoOnTop)
			{
				tbMediaInfo.Visible = true;
				wmp.Visible = false;
				tbMediaInfo.BringToFront();
				VideoOnTop = false;
				toolTip1.SetToolTip(pictureBox2, "Switch to Video");
				Switch.Text = "Video/Visual Mode";
			}
			else
			{
				tbMediaInfo.Visible = false;
				wmp.Visible = true;
				wmp.BringToFront();
				VideoOnTop = true;
				toolTip1.SetToolTip(pictureBox2, "Switch to Info");
				Switch.Text = "Text Mode";
			}
		}

		private void visit_about(Object sender, EventArgs e)
		{
			About win = new About();
			win.Show();
		}
		#endregion
		#region Toolbar buttons

		private void WMP_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Every drag is accepted here; the file type is checked on drop.
			e.Effect = System.Windows.Forms.DragDropEffects.Scroll | System.Windows.Forms.DragDropEffects.Copy | System.Windows.Forms.DragDropEffects.Move;
		}

		private void WMP_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// Only the first file is used when several are dropped. An extension not in the
				// list produces a message box.
				String droppedFile = ((String[])e.Data.GetData(DataFormats.FileDrop)) [0];
			
				String extension = System.IO.Path.GetExtension(droppedFile).ToLower();
				if (extension == ".mp3" | extension == ".wav" | extension == ".mpg" | extension == ".mpeg" | extension == ".m1v" | extension == ".mp2" | extension == ".mpa" | extension == ".mpe" | extension == ".asf" | extension == ".avi" | extension == ".wmx" | extension == ".wma" | extension == ".wm" | extension == ".wmv")
				{
					wmp.currentMedia = wmp.newMedia(droppedFile);
					wmp.Ctlcontrols.play();
				}
				else
				{
					MessageBox.Show("That is not a valid media file.","Codename: Dashboard",MessageBoxButtons.OK,MessageBoxIcon.Information);
				}		
			}		
		}

		private void CheckMiniModeContextMenu(object sender, System.EventArgs e)
		{
			// The item is found by its text, so it matches only while Switch reads "Video/Visual
			// Mode".
			for(int i=0 ; i < this.MMenu.MenuItems.Count; i++)
			{
				if(MMenu.MenuItems[i].Text == "Video/Visual Mode")
					MMenu.MenuItems[i].Visible = true;
			}
		}

		private void MMenu_OpenClick(object sender, System.EventArgs e)
		{
			// Reset clears the previous file name, so cancelling the dialog leaves FileName empty
			// and nothing is loaded.
			openFileDialog1.Reset();
			openFileDialog1.Multiselect = false;
			openFileDialog1.Filter = "All Media Files|*.mp3; *.wav; *.mpg; *.mpeg; *.m1v; *.mp2; *.mpa; *.mpe; *.asf; *.avi; *.wma; *.wmx; *.wm; *.wmv; *.wpl|MP3 Files|*.mp3|WAV Files|*.wav|Windows Media Files|*.mpa; *.asf; *.wmv; *.wma; *.wmx; *.wm|Playlists|*.wpl|All files|*.*";
			openFileDialog1.ShowDialog();
			string fileName = openFileDialog1.FileName;
			if(fileName != "")
			{
				wmp.currentMedia = wmp.newMedia(fileName);
				wmp.Ctlcontrols.play();
			}
		}

		private void ShowAdjustVolume(object sender, System.EventArgs e)
		{
			tbVolume.BackColor = System.Drawing.SystemColors.Control;
			try 
			{
				// The slider starts at the current volume. If reading the volume fails, the slider
				// keeps its last value.
				tbVolume.Value = wmp.settings.volume;
			}
			catch (Exception){}
			tbVolume.Show();
			tbVolume.BringToFront();
		}

		#endregion
	}
}
