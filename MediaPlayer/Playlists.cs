/*
 * A borderless, always-on-top window for browsing and editing the playlists of a Windows Media
 * Player control passed in by the caller. A combo box lists every playlist in the player's
 * collection by position. The list box shows the entries of the playlist at the combo's selected
 * index, so both must keep the order of getAll(). Changing the combo's selection reloads the list
 * through its SelectedIndexChanged handler. Add, remove, create and delete actions change the
 * collection and then rebuild the combo and the list, while double-clicking an entry makes the
 * shown playlist current and plays that entry.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WMPLib;
using AxWMPLib;
using QuaviLor.Dashboard.Components;

namespace DorviVio.Dashboard.MediaPlayer
{
	/// <summary>
	/// Summary for Playlists
	/// </summary>
	public class Playlists : ComponentForm
	{
    /// <summary>
    /// The player comes from the caller and is not disposed here; every handler reads or changes
    /// its playlistCollection, currentPlaylist or controls.
    /// </summary>
    private AxWindowsMediaPlayer player;
    private Button btnAdd;
    private ListBox lbItems;
    private ComboBox ddPlaylists;
    private OpenFileDialog openFileDialog1;
    private Button btnCancel;
    private Label label1;
    /// <summary>
    /// Write-only, and it affects only the heading label, not the buttons or the list.
    /// </summary>
    public Color TextColor { set { this.label1.ForeColor = value; } }
    private Button btnRemove;
    private Button btnAddPL;
    private Button btnRemPL;
    private Panel pnPL;
    private Label label2;
    private Button btnAddPL1;
    private TextBox tbNewPL;
    private Button btnCancelPL;
    private PictureBox btnStop;
    private PictureBox btnPlay;
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// Cleared while PopulateMediaEntries fills the list and set back after it, even when that fill
    /// throws.
    /// </summary>
    private bool blnChange = true;
    /// <summary>
    /// Attribute name given to the playlist's SortAttribute before listing, playing or removing
    /// entries; an empty value skips sorting only in PopulateMediaEntries.
    /// </summary>
    private string SortOrder = "Title"; 
    /// <summary>
    /// Media attribute appended in parentheses after each entry's name; an empty value shows names
    /// alone.
    /// </summary>
    private string DispInfo = "Author";

		//--------------------------------------------------------------------
		public Playlists(AxWindowsMediaPlayer inPlayer)
		{
      InitializeComponent();        
      player = inPlayer;          		

      // Only the list box gets this menu; each of its four items sets SortOrder and DispInfo as a
      // pair and then redraws the list.
      MenuItem cm = new MenuItem("Sort"); 
      MenuItem t_cm = new MenuItem("Sort by Title", new EventHandler(cm_Title));
      MenuItem al_cm = new MenuItem("Sort by Album", new EventHandler(cm_Album));
      MenuItem ar_cm = new MenuItem("Sort by Artist", new EventHandler(cm_Artist));
      MenuItem g_cm = new MenuItem("Sort by Genre", new EventHandler(cm_Genre));
      cm.MenuItems.AddRange(new MenuItem[] {t_cm, al_cm, ar_cm, g_cm});
      lbItems.ContextMenu = new ContextMenu(new MenuItem[] { cm});
    }
		//--------------------------------------------------------------------
		protected override void Dispose(bool disposing)
		{
      if (disposing)
        if (components != null)
          components.Dispose();
      
      base.Dispose(disposing);
    }
		//--------------------------------------------------------------------
		private void Playlists_Load(object sender, System.EventArgs e)
		{
      // The combo must be filled and selected first, because the entries are read from the
      // playlist at its selected index.
      PopulatePlaylists(null);   
      PopulateMediaEntries();                             
    }
		//--------------------------------------------------------------------
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		  System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( Playlists ) );
      this.btnAdd = new System.Windows.Forms.Button();
      this.lbItems = new System.Windows.Forms.ListBox();
      this.ddPlaylists = new System.Windows.Forms.ComboBox();
      this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
      this.btnCancel = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.btnRemove = new System.Windows.Forms.Button();
      this.btnAddPL = new System.Windows.Forms.Button();
      this.btnRemPL = new System.Windows.Forms.Button();
      this.pnPL = new System.Windows.Forms.Panel();
      this.btnAddPL1 = new System.Windows.Forms.Button();
      this.tbNewPL = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.btnCancelPL = new System.Windows.Forms.Button();
      this.btnStop = new System.Windows.Forms.PictureBox();
      this.btnPlay = new System.Windows.Forms.PictureBox();
      this.pnPL.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnAdd
      // 
      this.btnAdd.BackColor = System.Drawing.Color.Transparent;
      this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnAdd.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.btnAdd.ForeColor = System.Drawing.Color.White;
      this.btnAdd.Location = new System.Drawing.Point(8, 200);
      this.btnAdd.Name = "btnAdd";
      this.btnAdd.Size = new System.Drawing.Size(24, 23);
      this.btnAdd.TabIndex = 5;
      this.btnAdd.Text = "+";
      this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
      // 
      // lbItems
      // 
      this.lbItems.BackColor = System.Drawing.Color.White;
      this.lbItems.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.lbItems.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.lbItems.ForeColor = System.Drawing.Color.Navy;
      this.lbItems.Location = new System.Drawing.Point(8, 64);
      this.lbItems.Name = "lbItems";
      this.lbItems.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
      this.lbItems.Size = new System.Drawing.Size(272, 119);
      this.lbItems.TabIndex = 4;
      this.lbItems.DoubleClick += new System.EventHandler(this.lbItems_DoubleClick);
      // 
      // ddPlaylists
      // 
      this.ddPlaylists.BackColor = System.Drawing.Color.WhiteSmoke;
      this.ddPlaylists.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.ddPlaylists.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.ddPlaylists.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(64)));
      this.ddPlaylists.Location = new System.Drawing.Point(8, 40);
      this.ddPlaylists.MaxDropDownItems = 10;
      this.ddPlaylists.Name = "ddPlaylists";
      this.ddPlaylists.Size = new System.Drawing.Size(272, 21);
      this.ddPlaylists.TabIndex = 3;
      this.ddPlaylists.SelectedIndexChanged += new System.EventHandler(this.ddPlaylists_SelectedIndexChanged);
      // 
      // btnCancel
      // 
      this.btnCancel.BackColor = System.Drawing.Color.Transparent;
      this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnCancel.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.btnCancel.ForeColor = System.Drawing.Color.White;
      this.btnCancel.Location = new System.Drawing.Point(232, 200);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(48, 23);
      this.btnCancel.TabIndex = 6;
      this.btnCancel.Text = "Close";
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.BackColor = System.Drawing.Color.Transparent;
      this.label1.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.label1.ForeColor = System.Drawing.Color.White;
      this.label1.Location = new System.Drawing.Point(8, 11);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(68, 19);
      this.label1.TabIndex = 7;
      this.label1.Text = "Playlists";
      // 
      // btnRemove
      // 
      this.btnRemove.BackColor = System.Drawing.Color.Transparent;
      this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnRemove.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.btnRemove.ForeColor = System.Drawing.Color.White;
      this.btnRemove.Location = new System.Drawing.Point(34, 200);
      this.btnRemove.Name = "btnRemove";
      this.btnRemove.Size = new System.Drawing.Size(24, 23);
      this.btnRemove.TabIndex = 5;
      this.btnRemove.Text = "-";
      this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
      // 
      // btnAddPL
      // 
      this.btnAddPL.BackColor = System.Drawing.Color.Transparent;
      this.btnAddPL.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnAddPL.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.btnAddPL.ForeColor = System.Drawing.Color.White;
      this.btnAddPL.Location = new System.Drawing.Point(88, 200);
      this.btnAddPL.Name = "btnAddPL";
      this.btnAddPL.Size = new System.Drawing.Size(56, 23);
      this.btnAddPL.TabIndex = 5;
      this.btnAddPL.Text = "Add PL";
      this.btnAddPL.Click += new System.EventHandler(this.btnAddPL_Click);
      // 
      // btnRemPL
      // 
      this.btnRemPL.BackColor = System.Drawing.Color.Transparent;
      this.btnRemPL.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnRemPL.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.btnRemPL.ForeColor = System.Drawing.Color.White;
      this.btnRemPL.Location = new System.Drawing.Point(146, 200);
      this.btnRemPL.Name = "btnRemPL";
      this.btnRemPL.Size = new System.Drawing.Size(56, 23);
      this.btnRemPL.TabIndex = 5;
      this.btnRemPL.Text = "Del PL";
      this.btnRemPL.Click += new System.EventHandler(this.btnRemPL_Click);
      // 
      // pnPL
      // 
      this.pnPL.Controls.AddRange(new System.Windows.Forms.Control[] {
																		this.btnAddPL1,
																		this.tbNewPL,
																		this.label2,
																		this.btnCancelPL});
      this.pnPL.Location = new System.Drawing.Point(8, 40);
      this.pnPL.Name = "pnPL";
      this.pnPL.Size = new System.Drawing.Size(272, 144);
      this.pnPL.TabIndex = 8;
      this.pnPL.Visible = false;
      // 
      // btnAddPL1
      // 
      this.btnAddPL1.BackColor = System.Drawing.Color.LightGray;
      this.btnAddPL1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnAddPL1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.btnAddPL1.ForeColor = System.Drawing.Color.Black;
      this.btnAddPL1.Location = new System.Drawing.Point(88, 80);
      this.btnAddPL1.Name = "btnAddPL1";
      this.btnAddPL1.TabIndex = 2;
      this.btnAddPL1.Text = "Add";
      this.btnAddPL1.Click += new System.EventHandler(this.btnAddPL1_Click);
      // 
      // tbNewPL
      // 
      this.tbNewPL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.tbNewPL.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.tbNewPL.Location = new System.Drawing.Point(24, 48);
      this.tbNewPL.Name = "tbNewPL";
      this.tbNewPL.Size = new System.Drawing.Size(216, 21);
      this.tbNewPL.TabIndex = 1;
      this.tbNewPL.Text = "";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.label2.ForeColor = System.Drawing.Color.Black;
      this.label2.Location = new System.Drawing.Point(24, 24);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(137, 17);
      this.label2.TabIndex = 0;
      this.label2.Text = "Name of Playlist to Add";
      // 
      // btnCancelPL
      // 
      this.btnCancelPL.BackColor = System.Drawing.Color.LightGray;
      this.btnCancelPL.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnCancelPL.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.btnCancelPL.ForeColor = System.Drawing.Color.Black;
      this.btnCancelPL.Location = new System.Drawing.Point(165, 80);
      this.btnCancelPL.Name = "btnCancelPL";
      this.btnCancelPL.TabIndex = 2;
      this.btnCancelPL.Text = "Cancel";
      this.btnCancelPL.Click += new System.EventHandler(this.btnCancelPL_Click);
      // 
      // btnStop
      // 
      this.btnStop.BackColor = System.Drawing.Color.Transparent;
      this.btnStop.Image = ((System.Drawing.Image)(resources.GetObject("btnStop.Image")));
      this.btnStop.Location = new System.Drawing.Point(240, 8);
      this.btnStop.Name = "btnStop";
      this.btnStop.Size = new System.Drawing.Size(19, 19);
      this.btnStop.TabIndex = 12;
      this.btnStop.TabStop = false;
      this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
      // 
      // btnPlay
      // 
      this.btnPlay.BackColor = System.Drawing.Color.Transparent;
      this.btnPlay.Image = ((System.Drawing.Image)(resources.GetObject("btnPlay.Image")));
      this.btnPlay.Location = new System.Drawing.Point(216, 8);
      this.btnPlay.Name = "btnPlay";
      this.btnPlay.Size = new System.Drawing.Size(19, 19);
      this.btnPlay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.btnPlay.TabIndex = 11;
      this.btnPlay.TabStop = false;
      this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
      // 
      // Playlists
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(292, 230);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                   this.btnStop,
                                                                   this.btnPlay,
																   this.label1,
																   this.btnCancel,
																   this.btnAdd,
																   this.btnRemove,
																   this.btnAddPL,
																   this.btnRemPL,
																   this.pnPL,
																   this.lbItems,
																   this.ddPlaylists});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "Playlists";
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "Playlists";
      this.TopMost = true;
      this.Load += new System.EventHandler(this.Playlists_Load);
      this.pnPL.ResumeLayout(false);
      this.ResumeLayout(false);

    }
		#endregion

    /// <summary>
    /// Selects the playlist named plNameDisplay, or the player's current playlist when null. If
    /// several playlists share that name, the last one wins because the loop keeps going. If none
    /// matches, index 0 is chosen. Every SelectedIndex change here fires
    /// ddPlaylists_SelectedIndexChanged and reloads the list. With an empty collection, selecting
    /// index 0 throws, the catch swallows it, and the combo stays empty.
    /// </summary>
    private void PopulatePlaylists(string plNameDisplay)
    {
      try
      {
        string plName = "";
        if (plNameDisplay == null)
          plName = player.currentPlaylist.name;
        else
          plName = plNameDisplay;

        ddPlaylists.Items.Clear();
        for (int ictr = 0; ictr < player.playlistCollection.getAll().count; ictr++)
        {
          ddPlaylists.Items.Add(player.playlistCollection.getAll().Item(ictr).name);  
          if (player.playlistCollection.getAll().Item(ictr).name == plName)
            ddPlaylists.SelectedIndex = ictr;
        }

        //Make sure something is selected.
        if (ddPlaylists.SelectedIndex == -1)
          ddPlaylists.SelectedIndex = 0;
      }
      catch (Exception) { }
    }

    private void PopulateMediaEntries()
    {
      lbItems.Items.Clear();

      try
      {
        // Relies on the combo index equaling the collection index; a -1 selection ends in the
        // catch and leaves the list empty.
        IWMPPlaylist p = player.playlistCollection.getAll().Item(ddPlaylists.SelectedIndex);

        if (SortOrder != "" )
          p.setItemInfo("SortAttribute", SortOrder);

        blnChange = false;  //Since we're going to change the selected index we want it to not run the method.
        for (int ictr = 0; ictr < p.count; ictr++)
        {
          string s_info = p[ictr].name;
          // For example, media named "Song" whose Author is "Band" is listed as "Song (Band)"; the
          // other handlers strip this suffix to find the entry again.
          if (DispInfo != "" )
            s_info = s_info + " (" + p[ictr].getItemInfo(DispInfo) + ")";
              
          lbItems.Items.Add(s_info);  
              
          //Check to see if the playlist is set to this item and set it as the selected index.
          if (player.currentMedia != null && p[ictr].name == player.currentMedia.name)
            lbItems.SelectedIndex = ictr;
        }
      }
      catch (Exception) { }

      // Reached after the catch too, so the flag is never left false.
      blnChange = true;
    }

    private void lbItems_DoubleClick(object sender, System.EventArgs e)
    {      
      try
      {
        //Set up our playlish and sort it before we play the item selected.
        IWMPPlaylist CurrentPlaylist = player.playlistCollection.getAll().Item(ddPlaylists.SelectedIndex);
        // The sort is set before the playlist becomes current so the player's order matches the
        // order shown in the list.
        CurrentPlaylist.setItemInfo("SortAttribute", SortOrder);
        
        //Set the current playlist sorting to the same order as the playlist editing sort.
        player.currentPlaylist = CurrentPlaylist;
        player.currentPlaylist.setItemInfo("SortAttribute", SortOrder);

        //Play the selected item.
        int iSelected = 0;
        // A null SelectedItem throws here, and the catch ends the handler silently.
        string s = lbItems.SelectedItem.ToString();

        // Cuts from the last "(" onward, so "Song (Band)" becomes "Song " and Trim gives "Song". A
        // "(" at position 0 is kept because of the > 0 test.
        if (s.LastIndexOf("(") > 0)
          s = s.Remove(s.LastIndexOf("("), s.Length - s.LastIndexOf("("));

        // Walks the playlist from the start, calling next() for each name that does not match, and
        // stops at the first match. The bound is the smaller of the list and playlist counts; with
        // no match, iSelected ends at that bound.
        for (iSelected = 0; iSelected < lbItems.Items.Count && iSelected < CurrentPlaylist.count; iSelected++)
        {
          if (player.currentPlaylist[iSelected].name.Trim() == s.Trim())
            break;
          else
            player.Ctlcontrols.next();
        }
        player.Ctlcontrols.playItem(player.currentPlaylist[iSelected]);
      }
      catch (Exception) { }          
    }

    private void btnAdd_Click(object sender, System.EventArgs e)
    {
      IWMPPlaylist p;      
      // With no selected playlist there is nothing to add to, so the dialog is never shown.
      try { p = player.playlistCollection.getAll().Item(ddPlaylists.SelectedIndex); }
      catch (Exception) { return; }

      openFileDialog1.Reset();
      openFileDialog1.Multiselect = true;
      openFileDialog1.Filter = "Media Files (All Media)|*.mp3; *.wav; *.mpg; *.mpeg; " +
        "*.m1v; *.mp2; *.mpa; *.mpe; *.asf; *.avi; *.wma; *.wmx; *.wm; *.wmv|All files (*.*)|*.*";

      // The dialog result is not checked; only the names in FileNames are used.
      openFileDialog1.ShowDialog();

      string[] filenames = openFileDialog1.FileNames;
      foreach (string filename in filenames)
      {
        IWMPMedia media = player.newMedia(filename);

        //Check to see if the item already exists, if it does then DONT ADD.
        bool blnAdd = true;
        // An entry counts as a duplicate when its name equals the chosen file's.
        for (int ictr = 0; ictr < p.count; ictr++)
          if (p[ictr].name == media.name) 
          { 
            // The check runs against p.count at that moment, so a file picked twice in one batch
            // is still appended only once.
            blnAdd = false; 
            break; 
        }

        if (blnAdd)
          p.appendItem(media);
      }

      // Passing p.name keeps the combo on the playlist just edited instead of jumping to the
      // player's current playlist.
      PopulatePlaylists(p.name);
      PopulateMediaEntries();
    }

    private void ddPlaylists_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      PopulateMediaEntries();
    }

    //Not used.
    private void lbItems_SelectedIndexChanged(object sender, System.EventArgs e) { }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {      
      this.Close();
    }

    private void btnRemove_Click(object sender, System.EventArgs e)
    {
      try
      {
        //Load Playlist
        IWMPPlaylistArray pla = player.playlistCollection.getByName(ddPlaylists.SelectedItem.ToString());
        // Looks up by the shown name and takes the first playlist with that name, not the one at
        // the combo's index.
        IWMPPlaylist p = pla.Item(0);
        p.setItemInfo("SortAttribute", SortOrder);

        foreach (int idx in lbItems.SelectedIndices)
        {
          // For each selected row, only the first entry whose trimmed name equals the row's
          // stripped text is removed. With two entries of the same name, one selected row removes
          // one of them.
          for (int ictr = 0; ictr < p.count; ictr++)
          {
            string s = lbItems.Items[idx].ToString();
            if (s.LastIndexOf("(") > 0)
              s = s.Remove(s.LastIndexOf("("), s.Length - s.LastIndexOf("("));

            if (p[ictr].name.Trim() == s.Trim())
            {
              p.removeItem(p[ictr]);
              break;
            }
          }
        }
      }
      catch (Exception) { }

      // Runs even after a failure, so the list shows whatever was removed before it.
      PopulateMediaEntries();
    }

    private void btnRemPL_Click(object sender, System.EventArgs e)
    {
      try
      {
        //Load Playlist
        IWMPPlaylistArray pla = player.playlistCollection.getByName(ddPlaylists.SelectedItem.ToString());

        if (pla.count > 0)
        {
          DialogResult result = MessageBox.Show("Delete Playlist \"" + ddPlaylists.SelectedItem.ToString() + "\"?", "Confirm", MessageBoxButtons.YesNo);
          if (result == DialogResult.Yes)
          {
            IWMPPlaylist p = pla.Item(0);
            player.playlistCollection.remove(p);

            //Set it to the first one.
            string s = ddPlaylists.Items[0].ToString();
            // The first name is read before the removal, and PopulatePlaylists then refills the
            // combo from the collection and selects that name. If the deleted playlist was the
            // first one, the name no longer exists and index 0 of the new list is selected.
            ddPlaylists.Items.Remove(ddPlaylists.SelectedItem.ToString());
            PopulatePlaylists(s);
            PopulateMediaEntries();
          }
        }
        else MessageBox.Show("Error: No playlist to delete.");
      }
      catch (Exception) { }   
    }

    private void btnAddPL_Click(object sender, System.EventArgs e)
    {
      // The panel lies over the combo and the list at the same spot and covers them until Add or
      // Cancel hides it.
      pnPL.Visible = true;
      pnPL.BringToFront();
    }

    private void btnAddPL1_Click(object sender, System.EventArgs e)
    {
      pnPL.Visible = false;
      pnPL.SendToBack();
                
      try
      {
        // The text is passed unchecked, so an empty name goes straight to newPlaylist. The box is
        // cleared only when every call succeeds.
        player.playlistCollection.newPlaylist(tbNewPL.Text);    
        PopulatePlaylists(tbNewPL.Text);
        PopulateMediaEntries();
        tbNewPL.Text = "";
      }
      catch (Exception) { }        
    }

    private void btnCancelPL_Click(object sender, System.EventArgs e)
    {
      pnPL.Visible = false;
      pnPL.SendToBack();    
    }

    private void btnPlay_Click(object sender, System.EventArgs e)
    {
      try{
        // Toggles between states: it pauses while playing and otherwise calls play from whatever
        // state the player is in.
        if (player.playState == WMPPlayState.wmppsPlaying)          
          player.Ctlcontrols.pause();
        else
          player.Ctlcontrols.play();          
      }
      catch (Exception) { }
    }

    private void btnStop_Click(object sender, System.EventArgs e)
    {
      try{player.Ctlcontrols.stop();}
      catch (Exception) { }
    }

    /// <summary>
    /// Each sort choice pairs a sort attribute with a shown attribute; for example, Album shows
    /// each entry's album title in parentheses and Genre shows its genre.
    /// </summary>
    private void cm_Title(object sender, System.EventArgs e) {
      SortOrder = "Title"; DispInfo = "Author"; PopulateMediaEntries(); }
    private void cm_Album(object sender, System.EventArgs e) {
      SortOrder = "AlbumTitleSortOrder"; DispInfo = "WM/AlbumTitle"; PopulateMediaEntries(); }
    private void cm_Artist(object sender, System.EventArgs e) {
      SortOrder = "AlbumArtistSortOrder"; DispInfo = "Author"; PopulateMediaEntries(); }
    private void cm_Genre(object sender, System.EventArgs e) {
      SortOrder = "Genre"; DispInfo = "WM/Genre"; PopulateMediaEntries(); }
  }      
}
