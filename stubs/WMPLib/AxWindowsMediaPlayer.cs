// Stand-in for AxWMPLib.AxWindowsMediaPlayer, the Windows Media Player ActiveX control, with the
// members the Media Player component calls. There is no sound device: the control shows a black
// video surface, and a clock moves the position, ends a track, goes on to the next item of the
// current playlist, and raises PlayStateChange on the UI thread at its next tick.
using System;
using System.Drawing;
using System.Windows.Forms;
using WMPLib;

namespace AxWMPLib
{
	public class _WMPOCXEvents_PlayStateChangeEvent { }

	public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

	public class AxWindowsMediaPlayer : Control
	{
		public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

		private readonly IWMPControls controls;
		private readonly IWMPSettings wmpSettings = new IWMPSettings();
		private readonly IWMPPlaylistCollection collection = new IWMPPlaylistCollection();
		private IWMPPlaylist playlist = new IWMPPlaylist("", null);
		private IWMPMedia media;
		private WMPPlayState state = WMPPlayState.wmppsUndefined;
		private bool bChanged;
		// The position at dtFrom; while playing it grows with the clock.
		private double dPos;
		private DateTime dtFrom;
		private readonly Timer tmrClock = new Timer();

		public AxWindowsMediaPlayer()
		{
			controls = new IWMPControls(this);
			BackColor = Color.Black;
			tmrClock.Interval = 100;
			tmrClock.Tick += new EventHandler(tmrClock_Tick);
		}

		public IWMPControls Ctlcontrols { get { return controls; } }
		public IWMPSettings settings { get { return wmpSettings; } }
		public IWMPPlaylistCollection playlistCollection { get { return collection; } }
		public string uiMode { get; set; }
		public bool windowlessVideo { get; set; }
		public WMPPlayState playState { get { return state; } }
		public IWMPMedia newMedia(string bstrURL) { return new IWMPMedia(bstrURL); }

		public IWMPPlaylist currentPlaylist
		{
			get { return playlist; }
			set
			{
				playlist = value;
				Open(playlist.count > 0 ? playlist[0] : null);
			}
		}

		/// <summary>A media that is not in the current playlist replaces it by a playlist of its own.</summary>
		public IWMPMedia currentMedia
		{
			get { return media; }
			set
			{
				if (!playlist.items.Contains(value))
				{
					playlist = new IWMPPlaylist(value.name, null);
					playlist.items.Add(value);
				}
				Open(value);
			}
		}

		internal double Position
		{
			get
			{
				double d = state == WMPPlayState.wmppsPlaying ? dPos + (DateTime.Now - dtFrom).TotalSeconds : dPos;
				return media != null && media.duration > 0 ? Math.Min(d, media.duration) : d;
			}
		}

		internal void Seek(double dSeconds)
		{
			dPos = dSeconds;
			dtFrom = DateTime.Now;
		}

		private void Open(IWMPMedia m)
		{
			media = m;
			Seek(0);
			if (state == WMPPlayState.wmppsPlaying || state == WMPPlayState.wmppsPaused)
				SetState(WMPPlayState.wmppsStopped);
			if (media != null && wmpSettings.autoStart)
				Play();
		}

		internal void Play()
		{
			if (media == null)
				return;
			dtFrom = DateTime.Now;
			SetState(WMPPlayState.wmppsPlaying);
		}

		internal void Pause()
		{
			if (state != WMPPlayState.wmppsPlaying)
				return;
			Seek(Position);
			SetState(WMPPlayState.wmppsPaused);
		}

		internal void Stop()
		{
			Seek(0);
			if (media != null)
				SetState(WMPPlayState.wmppsStopped);
		}

		/// <summary>next() and previous(): the neighbouring item of the current playlist, playing on if it was playing.</summary>
		internal void Step(int nBy)
		{
			int n = playlist.items.IndexOf(media) + nBy;
			if (n < 0 || n >= playlist.count)
				return;
			bool bPlaying = state == WMPPlayState.wmppsPlaying;
			Open(playlist[n]);
			if (bPlaying)
				Play();
		}

		private void SetState(WMPPlayState s)
		{
			bChanged |= state != s;
			state = s;
			tmrClock.Start();
		}

		/// <summary>A track that reaches its duration ends; one tick later the next item plays, or the player stops after the last.</summary>
		private void tmrClock_Tick(object sender, EventArgs e)
		{
			if (state == WMPPlayState.wmppsPlaying && media.duration > 0 && Position >= media.duration)
			{
				Seek(media.duration);
				SetState(WMPPlayState.wmppsMediaEnded);
			}
			else if (state == WMPPlayState.wmppsMediaEnded)
			{
				int n = playlist.items.IndexOf(media) + 1;
				if (n < playlist.count)
				{
					Open(playlist[n]);
					Play();
				}
				else
				{
					Seek(0);
					SetState(WMPPlayState.wmppsStopped);
				}
			}
			if (bChanged)
			{
				bChanged = false;
				if (PlayStateChange != null)
					PlayStateChange(this, new _WMPOCXEvents_PlayStateChangeEvent());
			}
			tmrClock.Enabled = bChanged || state == WMPPlayState.wmppsPlaying || state == WMPPlayState.wmppsMediaEnded;
		}
	}
}
