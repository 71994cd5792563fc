// Stand-in for WMPLib, the Windows Media Player type library: the media, playlist, playlist
// collection, controls and settings objects that the Media Player component calls (the COM
// interfaces are plain classes here). Playlists are kept as .m3u files in My Music/My Playlists;
// a WAV file's duration is read from its header. No sound is played: AxWindowsMediaPlayer runs
// playback on a clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AxWMPLib;

namespace WMPLib
{
	public enum WMPPlayState { wmppsUndefined = 0, wmppsStopped = 1, wmppsPaused = 2, wmppsPlaying = 3, wmppsMediaEnded = 8, wmppsTransitioning = 9 }

	public class IWMPMedia
	{
		internal readonly string strPath;
		private readonly string strSize = "";
		private readonly double dDuration;

		internal IWMPMedia(string strFile)
		{
			strPath = Path.GetFullPath(strFile);
			if (!File.Exists(strPath))
				return;
			strSize = new FileInfo(strPath).Length.ToString();
			if (Path.GetExtension(strPath).ToLower() == ".wav")
				dDuration = WavDuration(strPath);
		}

		public string name { get { return Path.GetFileNameWithoutExtension(strPath); } }
		public double duration { get { return dDuration; } }
		public string durationString { get { return Clock(dDuration); } }

		/// <summary>FileType, FileSize and Title come from the file; no tags are read, so any other attribute is empty.</summary>
		public string getItemInfo(string strAttribute)
		{
			switch (strAttribute)
			{
				case "FileType": return Path.GetExtension(strPath).TrimStart('.');
				case "FileSize": return strSize;
				case "Title": return name;
			}
			return "";
		}

		internal static string Clock(double dSeconds)
		{
			int n = (int)dSeconds;
			return (n / 60).ToString("00") + ":" + (n % 60).ToString("00");
		}

		/// <summary>The data chunk's size over the fmt chunk's byte rate; 0 when the file is no RIFF/WAVE.</summary>
		private static double WavDuration(string strFile)
		{
			using (BinaryReader br = new BinaryReader(File.OpenRead(strFile)))
			{
				int nByteRate = 0;
				if (br.BaseStream.Length < 12 || Encoding.ASCII.GetString(br.ReadBytes(4)) != "RIFF" || Encoding.ASCII.GetString(br.ReadBytes(8), 4, 4) != "WAVE")
					return 0;
				while (br.BaseStream.Length - br.BaseStream.Position >= 8)
				{
					string strChunk = Encoding.ASCII.GetString(br.ReadBytes(4));
					long nSize = br.ReadUInt32();
					long nNext = br.BaseStream.Position + nSize + (nSize & 1);
					if (strChunk == "fmt " && nSize >= 12)
					{
						br.ReadBytes(8);
						nByteRate = br.ReadInt32();
					}
					else if (strChunk == "data")
						return nByteRate > 0 ? (double)nSize / nByteRate : 0;
					br.BaseStream.Position = nNext;
				}
			}
			return 0;
		}
	}

	public class IWMPPlaylist
	{
		internal List<IWMPMedia> items = new List<IWMPMedia>();
		private readonly string strName;
		// The .m3u file the playlist is kept in; null for the player's unsaved playlist.
		internal readonly string strFile;

		internal IWMPPlaylist(string strName, string strFile)
		{
			this.strName = strName;
			this.strFile = strFile;
			if (strFile != null && File.Exists(strFile))
				foreach (string strLine in File.ReadAllLines(strFile))
					if (strLine != "" && !strLine.StartsWith("#"))
						items.Add(new IWMPMedia(strLine));
		}

		public string name { get { return strName; } }
		public int count { get { return items.Count; } }
		public IWMPMedia this[int lIndex] { get { return items[lIndex]; } }

		public void appendItem(IWMPMedia pIWMPMedia) { items.Add(pIWMPMedia); Save(); }
		public void removeItem(IWMPMedia pIWMPMedia) { items.Remove(pIWMPMedia); Save(); }

		/// <summary>"SortAttribute" reorders the items by that attribute (stable, case-insensitive) and keeps the order.</summary>
		public void setItemInfo(string bstrName, string bstrVal)
		{
			if (bstrName != "SortAttribute")
				return;
			items = items.OrderBy(m => m.getItemInfo(bstrVal), StringComparer.CurrentCultureIgnoreCase).ToList();
			Save();
		}

		internal void Save()
		{
			if (strFile != null)
				File.WriteAllLines(strFile, items.Select(m => m.strPath).ToArray());
		}
	}

	public class IWMPPlaylistArray
	{
		private readonly List<IWMPPlaylist> lists;
		internal IWMPPlaylistArray(List<IWMPPlaylist> lists) { this.lists = lists; }
		public int count { get { return lists.Count; } }
		public IWMPPlaylist Item(int lIndex) { return lists[lIndex]; }
	}

	/// <summary>The stored playlists, read once from My Music/My Playlists/*.m3u and ordered by name.</summary>
	public class IWMPPlaylistCollection
	{
		private readonly string strFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "My Playlists");
		private readonly List<IWMPPlaylist> lists = new List<IWMPPlaylist>();

		internal IWMPPlaylistCollection()
		{
			if (Directory.Exists(strFolder))
				foreach (string strFile in Directory.GetFiles(strFolder, "*.m3u"))
					lists.Add(new IWMPPlaylist(Path.GetFileNameWithoutExtension(strFile), strFile));
			lists.Sort(ByName);
		}

		private static int ByName(IWMPPlaylist a, IWMPPlaylist b) { return string.Compare(a.name, b.name, StringComparison.CurrentCultureIgnoreCase); }

		public IWMPPlaylistArray getAll() { return new IWMPPlaylistArray(lists); }
		public IWMPPlaylistArray getByName(string bstrName) { return new IWMPPlaylistArray(lists.FindAll(p => p.name == bstrName)); }

		public IWMPPlaylist newPlaylist(string bstrName)
		{
			Directory.CreateDirectory(strFolder);
			IWMPPlaylist p = new IWMPPlaylist(bstrName, Path.Combine(strFolder, bstrName + ".m3u"));
			p.Save();
			lists.Add(p);
			lists.Sort(ByName);
			return p;
		}

		public void remove(IWMPPlaylist pItem)
		{
			lists.Remove(pItem);
			File.Delete(pItem.strFile);
		}
	}

	public class IWMPSettings
	{
		public bool autoStart = true;
		public int volume = 50;
	}

	public class IWMPControls
	{
		private readonly AxWindowsMediaPlayer wmp;
		internal IWMPControls(AxWindowsMediaPlayer wmp) { this.wmp = wmp; }

		public double currentPosition { get { return wmp.Position; } set { wmp.Seek(value); } }
		public string currentPositionString { get { return IWMPMedia.Clock(wmp.Position); } }
		public void play() { wmp.Play(); }
		public void pause() { wmp.Pause(); }
		public void stop() { wmp.Stop(); }
		public void next() { wmp.Step(1); }
		public void previous() { wmp.Step(-1); }
		public void playItem(IWMPMedia pIWMPMedia) { wmp.currentMedia = pIWMPMedia; wmp.Play(); }
	}
}
