/*
 * Drives the media player panel on a real shown form, along with its Playlists dialog. The tests
 * open, drop, seek, pause and stop media, and create, fill and delete stored playlists. The
 * constructor makes two zero-filled WAV files of known length and removes any stored playlist
 * folder. That way every test starts with no playlists, and the expected media info and seek
 * positions can be worked out exactly. Dialogs are answered by steps handed to Bar.Steps before
 * the action that opens them. Dispose removes the host form, any About windows and the files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AxWMPLib;
using Dashboard.Tests.AddRemove;
using Dashboard.Tests.QuickLaunch;
using Dashboard.Tests.Search;
using DorviVio.Dashboard.MediaPlayer;
using WMPLib;
using Xunit;

namespace Dashboard.Tests.Media
{
	using Bar = Dashboard.Tests.Search.Bar;
	/// <summary>
	/// Job M through the real WMP panel on a shown form and its Playlists dialog, on two silent
	/// WAV files made here (alpha 3 s, bravo 1 s); playlists live in the test HOME's My Music.
	/// </summary>
	public class MediaTests : IDisposable
	{
		/// <summary>
		/// The playlists folder is deleted before and after each test, so stored playlists never
		/// carry over from one test to the next.
		/// </summary>
		static readonly string strLists = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "My Playlists");
		/// <summary>
		/// A fresh Guid directory per instance holds the WAV files. Dispose deletes it recursively.
		/// </summary>
		readonly string strDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
		readonly string strA, strB;
		Form host;

		public MediaTests()
		{
			Bar.Ready();
			if (Directory.Exists(strLists))
				Directory.Delete(strLists, true);
			strA = Wav("alpha", 3);
			strB = Wav("bravo", 1);
		}

		public void Dispose()
		{
			if (host != null)
				host.Dispose();
			// The About test leaves its window open, so it is closed here.
			foreach (Form f in Application.OpenForms.OfType<About>().ToArray())
				f.Close();
			if (Directory.Exists(strLists))
				Directory.Delete(strLists, true);
			Directory.Delete(strDir, true);
		}

		/// <summary>Mono, 8 kHz, 8-bit silence.</summary>
		string Wav(string strName, int nSeconds)
		{
			string strFile = Path.Combine(strDir, strName + ".wav");
			using (BinaryWriter bw = new BinaryWriter(File.Create(strFile)))
			{
				bw.Write(Encoding.ASCII.GetBytes("RIFF"));
				// RIFF size = 36 + data length. For 3 s: 36 + 24000 = 24036, so the file is 24044
				// bytes, which is the size the media info shows.
				bw.Write(36 + 8000 * nSeconds);
				bw.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
				// fmt chunk: 16-byte chunk, PCM (1), one channel, 8000 samples/s, 8000 bytes/s,
				// block align 1, 8 bits per sample. One byte per sample gives 8000 bytes per
				// second.
				bw.Write(16); bw.Write((short)1); bw.Write((short)1); bw.Write(8000); bw.Write(8000); bw.Write((short)1); bw.Write((short)8);
				bw.Write(Encoding.ASCII.GetBytes("data"));
				bw.Write(8000 * nSeconds);
				bw.Write(new byte[8000 * nSeconds]);
			}
			return strFile;
		}

		/// <summary>A stored playlist, made as the Playlists dialog makes it.</summary>
		static void Store(string strName, params string[] strFiles)
		{
			AxWindowsMediaPlayer wmp = new AxWindowsMediaPlayer();
			// The playlist is kept in the player's stored playlist collection, which is how the
			// panel and a new dialog find it later.
			IWMPPlaylist p = wmp.playlistCollection.newPlaylist(strName);
			foreach (string strFile in strFiles)
				p.appendItem(wmp.newMedia(strFile));
		}

		static T Get<T>(object o, string strField)
		{
			// Reads a private instance field by name. A wrong name makes GetField return null and
			// the call throws.
			return (T)o.GetType().GetField(strField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>A step that picks the file in an open file dialog.</summary>
		static Action<Form> Pick(string strFile)
		{
			// Types the file path into the dialog's single plain drop-down ComboBox and presses
			// the accept button.
			return f => { f.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = strFile; f.AcceptButton.PerformClick(); };
		}

		static string[] Items(Form f)
		{
			return Setup.Find<ListBox>(f, "lbItems").Items.Cast<string>().ToArray();
		}

		/// <summary>The panel on a shown form, as on the bar, once its Load has put the player in.</summary>
		WMP Start(out AxWindowsMediaPlayer wmp)
		{
			// The panel sits three levels deep after Bar.Start, so the outermost of those
			// ancestors is put on the host form.
			WMP c = Bar.Start(new WMP());
			host = new Form();
			host.Controls.Add(c.Parent.Parent.Parent);
			c.Visible = true;
			host.Show();
			// The player control is added during Load, so the test must see it among the panel's
			// controls before looking it up.
			Components.Until(() => c.Controls.OfType<AxWindowsMediaPlayer>().Any());
			wmp = c.Controls.OfType<AxWindowsMediaPlayer>().Single();
			return c;
		}

		[Fact]
		public void OpenedFilePlaysAndIsPausedSoughtStoppedWithVolumeVideoModeAndAbout()
		{
			AxWindowsMediaPlayer wmp;
			WMP c = Start(out wmp);
			// Each button has a picture to be seen and clicked.
			Assert.DoesNotContain(c.Controls.OfType<PictureBox>(), pb => pb.Image == null);
			ContextMenu menu = Get<ContextMenu>(c, "MMenu");
			DorviVio.Dashboard.MediaPlayer.ProgressBar bar = (DorviVio.Dashboard.MediaPlayer.ProgressBar)c.Controls["WMPBar"];
			Bar.Steps(Pick(strA));
			// Menu item 0 opens the file dialog, which the Pick step queued above answers with
			// alpha.
			menu.MenuItems[0].PerformClick();
			Components.Until(() => c.Controls["label1"].Text.EndsWith(" - 00:03") && bar.Value > 0 && c.Controls["btn_Pause"].Visible);
			// Alpha is 3 s long. Its size is 44 header bytes plus 24000 data bytes.
			Assert.Equal("alpha\nLength: 00:03\nType: wav\nSize: 24044 bytes\n", c.Controls["tbMediaInfo"].Text);

			Bar.Raise(c.Controls["btn_Pause"], "Click", EventArgs.Empty);
			Components.Until(() => c.Controls["btnPlay_GREEN"].Visible);
			double dPaused = wmp.Ctlcontrols.currentPosition;
			System.Threading.Thread.Sleep(300);
			// While paused, the position must not move over 300 ms.
			Assert.Equal(dPaused, wmp.Ctlcontrols.currentPosition);

			// A click in the middle of the 112 px bar seeks to the middle of the track.
			Bar.Raise(bar.Controls["pbGrey"], "MouseUp", new MouseEventArgs(MouseButtons.Left, 1, 56, 5, 0));
			// x = 56 on the 112 px bar is halfway, which gives 500 on the bar and 1.5 s of the 3 s
			// track.
			Assert.Equal(500, bar.Value);
			Assert.Equal(1.5, wmp.Ctlcontrols.currentPosition, 3);
			Bar.Raise(bar, "MouseUp", new MouseEventArgs(MouseButtons.Left, 1, 56, 5, 0));
			// The label shows 1.5 s as 00:01.
			Assert.Equal("00:01", c.Controls["label1"].Text);

			Bar.Raise(c.Controls["btnStop"], "Click", EventArgs.Empty);
			Components.Until(() => c.Controls["btnPlay"].Visible && wmp.playState == WMPPlayState.wmppsStopped);
			Assert.Equal(0, wmp.Ctlcontrols.currentPosition);
			Assert.Equal(0, bar.Value);

			TrackBar tbVolume = (TrackBar)c.Controls["tbVolume"];
			menu.MenuItems[2].PerformClick();
			Assert.True(tbVolume.Visible);
			Assert.Equal(50, tbVolume.Value);
			tbVolume.Value = 80;
			// Setting Value does not raise Scroll, so OnScroll is called directly to push the new
			// volume to the player.
			typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tbVolume, new object[] { EventArgs.Empty });
			Assert.Equal(80, wmp.settings.volume);

			menu.MenuItems[1].PerformClick();
			// Item 1 toggles between the video view and the text info box, and its caption changes
			// to the other mode.
			Assert.True(wmp.Visible && !c.Controls["tbMediaInfo"].Visible);
			Assert.Equal("Text Mode", menu.MenuItems[1].Text);
			menu.MenuItems[1].PerformClick();
			Assert.True(!wmp.Visible && c.Controls["tbMediaInfo"].Visible);

			menu.MenuItems[4].PerformClick();
			Assert.True(Application.OpenForms.OfType<About>().Single().Visible);
		}

		[Fact]
		public void StoredPlaylistLoadsSortedStepsNextAndPreviousAndPlaysThrough()
		{
			// Stored as bravo then alpha, but the panel shows alpha first, so the playlist is
			// loaded sorted by title.
			Store("Mix", strB, strA);
			AxWindowsMediaPlayer wmp;
			WMP c = Start(out wmp);
			Assert.StartsWith("alpha\n", c.Controls["tbMediaInfo"].Text);
			Bar.Raise(c.Controls["btnFF"], "Click", EventArgs.Empty);
			Assert.StartsWith("bravo\nLength: 00:01\n", c.Controls["tbMediaInfo"].Text);
			Bar.Raise(c.Controls["btnRewind"], "Click", EventArgs.Empty);
			Assert.StartsWith("alpha\n", c.Controls["tbMediaInfo"].Text);

			Bar.Raise(c.Controls["btnPlay"], "Click", EventArgs.Empty);
			// Playing from alpha runs through its 3 s and moves on to bravo.
			Components.Until(() => wmp.currentMedia.name == "bravo" && wmp.playState == WMPPlayState.wmppsPlaying);
			Assert.StartsWith("bravo\n", c.Controls["tbMediaInfo"].Text);
			// After the last item the player stops and the Play button comes back.
			Components.Until(() => wmp.playState == WMPPlayState.wmppsStopped && c.Controls["btnPlay"].Visible);
		}

		[Fact]
		public void DroppedMediaFilePlaysAndAnyOtherFileIsRefused()
		{
			AxWindowsMediaPlayer wmp;
			WMP c = Start(out wmp);
			Setup.Drop(c.Controls["tbMediaInfo"], strB);
			Assert.Equal("bravo", wmp.currentMedia.name);
			Assert.Equal(WMPPlayState.wmppsPlaying, wmp.playState);

			List<string> lCaptions = new List<string>();
			// Every message box that appears while the timer runs is closed, and its caption is
			// recorded.
			Timer t = Components.CloseMessageBoxes(lCaptions);
			Setup.Drop(c.Controls["tbMediaInfo"], Path.Combine(strDir, "notes.txt"));
			t.Stop();
			// Dropping a .txt file raises exactly one message box and leaves bravo as the current
			// media.
			Assert.Equal(new[] { "Codename: Dashboard" }, lCaptions);
			Assert.Equal("bravo", wmp.currentMedia.name);
		}

		[Fact]
		public void PreferencesCreateAPlaylistAddEachFileOnceSortedByTitleAndKeepItAcrossARestart()
		{
			AxWindowsMediaPlayer wmp;
			WMP c = Start(out wmp);
			string[] strShown = null;
			Action<Form> add = f => Setup.Find<Button>(f, "btnAdd").PerformClick();
			// The steps create the playlist Mix, then add bravo, alpha and bravo through the file
			// dialog, and finally record the list box and close the dialog.
			Bar.Steps(f =>
				{
					Setup.Find<Button>(f, "btnAddPL").PerformClick();
					Setup.Find<TextBox>(f, "tbNewPL").Text = "Mix";
					Setup.Find<Button>(f, "btnAddPL1").PerformClick();
				},
				add, Pick(strB), add, Pick(strA), add, Pick(strB),
				f => { strShown = Items(f); f.Close(); });
			c.ShowPreferences();
			// The second bravo is not added again, and the items are shown sorted by title.
			Assert.Equal(new[] { "alpha ()", "bravo ()" }, strShown);

			// A new dialog with a new player shows Mix and its items, so the playlist was stored
			// and not just held by the first dialog.
			Playlists pl = new Playlists(new AxWindowsMediaPlayer());
			pl.Show();
			Assert.Equal("Mix", Setup.Find<ComboBox>(pl, "ddPlaylists").Text);
			Assert.Equal(new[] { "alpha ()", "bravo ()" }, Items(pl));
			pl.Close();
		}

		[Fact]
		public void PlaylistItemsPlayOnDoubleClickAndAreRemovedAndPlaylistsDeleted()
		{
			Store("Mix", strA, strB);
			Store("Other", strA);
			AxWindowsMediaPlayer wmp = new AxWindowsMediaPlayer();
			Playlists pl = new Playlists(wmp);
			pl.Show();
			ListBox lbItems = Setup.Find<ListBox>(pl, "lbItems");
			ComboBox ddPlaylists = Setup.Find<ComboBox>(pl, "ddPlaylists");
			// The dialog selects the first playlist by name, Mix.
			Assert.Equal("Mix", ddPlaylists.Text);

			lbItems.SelectedIndex = 1;
			Bar.Raise(lbItems, "DoubleClick", EventArgs.Empty);
			Assert.Equal("bravo", wmp.currentMedia.name);
			Assert.Equal(WMPPlayState.wmppsPlaying, wmp.playState);

			// Clearing first leaves only item 0 selected, so Remove takes alpha alone.
			lbItems.ClearSelected();
			lbItems.SelectedIndex = 0;
			Setup.Find<Button>(pl, "btnRemove").PerformClick();
			Assert.Equal(new[] { "bravo ()" }, Items(pl));

			ddPlaylists.SelectedItem = "Other";
			// The step answers Yes to the confirmation that the remove button raises.
			Bar.Steps(f => f.Controls.OfType<Button>().Single(b => b.Text == "Yes").PerformClick());
			Setup.Find<Button>(pl, "btnRemPL").PerformClick();
			Assert.Equal(new[] { "Mix" }, ddPlaylists.Items.Cast<string>().ToArray());
			pl.Close();

			// A new player's collection confirms the deletion and the removal were stored: only
			// Mix remains, holding bravo.
			IWMPPlaylistCollection plc = new AxWindowsMediaPlayer().playlistCollection;
			Assert.Equal(1, plc.getAll().count);
			Assert.Equal("bravo", plc.getByName("Mix").Item(0)[0].name);
		}
	}
}
