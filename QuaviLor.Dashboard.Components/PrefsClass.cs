/*
 * Holds the dashboard's preferences as an object tree that XmlSerializer maps to and from XML, and
 * saves and loads it as prefs.xml under the user's application data folder. The root holds a
 * version attribute, the general settings, three pin groups of installed features and a list of
 * dependency files. InstallGroup rebuilds its public array on every change, and DependenciesClass
 * keeps a private list behind an array property, so the serializer only ever sees plain arrays.
 * PrefsSerializer guards both saving and loading with one static reader-writer lock. On both paths
 * it cuts rooted feature paths down to bare file names.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Threading;

namespace QuaviLor.Dashboard
{
	// These are all the preference data structures so the XML serializer
	// knows what to do.

	[XmlRoot("Dashboard")]
	public sealed class PrefsClass
	{
		[XmlAttribute("version")]
		public int Version = 0;
		[XmlElement("Prefs")]
		public PrefsNode pnPrefs = new PrefsNode();
		[XmlElement("TopPin")]
		public InstallGroup igTopPin = new InstallGroup();
		[XmlElement("BottomPin")]
		public InstallGroup igBottomPin = new InstallGroup();
		[XmlElement("NonePin")]
		public InstallGroup igNonePin = new InstallGroup();
        [XmlElement("Dependencies")]
        public DependenciesClass dcDepends = new DependenciesClass();
	}


	// The preferences
	public sealed class PrefsNode
	{
		[XmlElement("StartWithWindows")]
		public bool bStartWithWindows = false;
		[XmlElement("StartSuspended")]
		public bool bStartSuspended = false;
		[XmlElement("ShowSplash")]
		public bool ShowSplash=true;
		[XmlElement("UpdateServer")]
		public string UpdateServer="http://www.updates.example";
		[XmlElement("Side")]
		public string strSide = "Right";
		[XmlElement("CurrentTheme")]
		public string strCurrentTheme = "V12";
		[XmlElement("BrowserLocation")]
		public string BrowserLocation = "iexplore.exe";
		[XmlElement("AutoHide")]
		public bool AutoHide=false;
		[XmlElement("CheckForUpdates")]
		public bool CheckForUpdates=true;
		[XmlElement("ShowSystemButtons")]
		public bool ShowSystemButtons = true;
		[XmlElement("AlwaysOnTop")]
		public bool AlwaysOnTop = true;
		[XmlElement("DockScreen")]
		public string DockScreen="Primary Screen";
	}


	// The installation groups (Top, Bottom, None)
	public sealed class InstallGroup
	{
		/// <summary>
		/// Deserialization can leave this null, so every method checks for null first, and
		/// AddFeature replaces null with an empty array.
		/// </summary>
		[XmlElement("Feature")]
		public InstalledFeature[] ifFeature = new InstalledFeature[0];


		public void AddFeature(InstalledFeature newFeature)
		{
			// Only DLLName, InitialHeight and Title are copied into a new object, so the caller's
			// Minimized value and the caller's instance itself are not stored.
			AddFeature(newFeature.DLLName, newFeature.InitialHeight, newFeature.Title);
		}

		public void AddFeature(string strDLLName, int InitialHeight, string Title)
		{
			ArrayList alFeature = new ArrayList();
			if(ifFeature==null)
				ifFeature = new InstalledFeature[0];
			for(int nFeat = 0; nFeat < ifFeature.Length; nFeat++)
				alFeature.Add(ifFeature[nFeat]);
			InstalledFeature theFeature = new InstalledFeature();

			theFeature.DLLName=strDLLName;
			theFeature.InitialHeight=InitialHeight;
			theFeature.Title=Title;
			alFeature.Add(theFeature);
			// The array is rebuilt one slot larger with the new feature last. With two features,
			// the new array has three and the new one is at index 2.
			ifFeature = new InstalledFeature[alFeature.Count];
			for(int nFeat = 0; nFeat < alFeature.Count; nFeat++)
				ifFeature[nFeat] = (InstalledFeature) alFeature[nFeat];
		}
		
		/// <summary>
		/// Keeps every entry except the one at nIndex. With [A,B,C] and nIndex 1 the result is
		/// [A,C]. An index outside the range leaves the contents unchanged, though the array is
		/// still replaced.
		/// </summary>
		public void RemoveFeature(int nIndex)
		{
			ArrayList alFeature = new ArrayList();
			if(ifFeature==null)
				return;
			for(int nFeat = 0; nFeat<ifFeature.Length; nFeat++)
				if(nFeat!=nIndex)
					alFeature.Add(ifFeature[nFeat]);
			ifFeature = new InstalledFeature[alFeature.Count];
			for(int nFeat = 0; nFeat < alFeature.Count; nFeat++)
				ifFeature[nFeat] = (InstalledFeature) alFeature[nFeat];
		}

		public void RemoveFeature(string DLLName)
		{
			if(ifFeature==null)
				return;
			for(int nFeat = 0; nFeat<ifFeature.Length; nFeat++)
			{
				// Stored rooted names are compared by file name only, ignoring case. The argument
				// itself is compared as given, so passing a full path never matches a rooted
				// entry.
				if(Path.IsPathRooted(ifFeature[nFeat].DLLName))
				{
					if(Path.GetFileName(ifFeature[nFeat].DLLName).ToLower()==DLLName.ToLower())
					{
						RemoveFeature(nFeat);
						// Only the first match is removed. The loop has to stop here because
						// RemoveFeature(int) has just swapped in a shorter array.
						break;
					}
				}
				else
				{
					if(ifFeature[nFeat].DLLName.ToLower()==DLLName.ToLower())
					{
						RemoveFeature(nFeat);
						break;
					}
				}

			}
		}

		public int FindComponent(string DLLName)
		{
			if(ifFeature==null)
				return(-1);
            // Both sides are cut to file names and lowercased, so a stored rooted "Clock.dll" path
            // matches "clock.dll". Returns the first matching index, or -1.
            for(int nFeat=0; nFeat<ifFeature.Length; nFeat++)
				if(Path.GetFileName(ifFeature[nFeat].DLLName).ToLower()==
					Path.GetFileName(DLLName).ToLower())
						return(nFeat);
			return(-1);
		}

		public void ClearFeatures()
		{
			ifFeature = new InstalledFeature[0];
		}

		public void MoveFeature(int nFeature, int nNewIndex)
		{
			ArrayList alFeature = new ArrayList();
			if(ifFeature==null)
				return;
			for(int nFeat=0; nFeat<ifFeature.Length; nFeat++)
				alFeature.Add(ifFeature[nFeat]);
			// Removes the item first and then inserts it into the shortened list. Moving index 0
			// to 2 in [A,B,C] gives [B,C,A]. Either index being out of range throws
			// ArgumentOutOfRangeException from ArrayList.
			object temp = alFeature[nFeature];
			alFeature.RemoveAt(nFeature);
			alFeature.Insert(nNewIndex, temp);
			ifFeature = new InstalledFeature[alFeature.Count];
			for(int nFeat = 0; nFeat < alFeature.Count; nFeat++)
				ifFeature[nFeat] = (InstalledFeature) alFeature[nFeat];
		}

		public void CheckBadFiles()
		{
			if(ifFeature==null)
				return;
			for(int nFeat=0; nFeat<ifFeature.Length; nFeat++)
			{
				if(Path.IsPathRooted(ifFeature[nFeat].DLLName))
				{
					// Rewrites the entry in place, so a rooted path such as C:\Apps\Clock.dll
					// becomes Clock.dll.
					ifFeature[nFeat].DLLName = Path.GetFileName(ifFeature[nFeat].DLLName);
				}
			}
		}
	}



	// The dependency file structures
    public class DependenciesClass
    {
        /// <summary>
        /// XmlSerializer does not write private fields, so this list reaches the XML only through
        /// the File property.
        /// </summary>
        ArrayList alFiles = new ArrayList();

        [XmlIgnore()]
        public DependFileClass this[int Index]
        {
            get { return((DependFileClass) alFiles[Index]); }
        }

        [XmlIgnore()]
        public int Count
        {
            get{return(alFiles.Count);}
        }

        [XmlElement("File")]
        public DependFileClass[] File
        {
            get
            {
                // Each get builds a new array, so changing that array does not change the list.
                DependFileClass[] files = 
                    new DependFileClass[alFiles.Count];
                for (int i=0; i < alFiles.Count; i++) 
                    files[i] = ((DependFileClass) alFiles[i]);
                return files;
            }
            set
            {
                // The list is cleared before the null and empty checks, so either input leaves no
                // dependencies.
                alFiles.Clear();
                if (value==null) 
                    return;
                if(value.Length==0) 
                    return;
                for (int i=0;i<value.Length;i++) 
                    alFiles.Add(value[i]);
            }
        }

        public void AddDependency(string Name, string Component)
        {
            alFiles.Add(new DependFileClass(Name, Component));
        }

        public void RemoveDependency(string Name, string Component)
        {
            for(int nDepend=0; nDepend<alFiles.Count; nDepend++)
            {
                // The non-short-circuit & evaluates both exact, case-sensitive comparisons. Only
                // the first matching entry is removed.
                if((alFiles[nDepend] as DependFileClass).Name==Name &
                    (alFiles[nDepend] as DependFileClass).Component==Component)
                {
                    alFiles.RemoveAt(nDepend);
                    break;
                }
            }
        }

        public void RemoveDependenciesForComponent(string Component)
        {
            // Matches ignore case and may carry a ".dll" suffix, so "Clock" removes entries for
            // both "clock" and "CLOCK.DLL".
            string strLowerComponent = Component.ToLower();
            string strLowerComponentWithExt = Component.ToLower() + ".dll";
            for(int nDepend=0; nDepend<alFiles.Count; nDepend++)
            {
                string strComponent = 
                    ((DependFileClass) alFiles[nDepend]).Component.ToLower();
                if((strComponent==strLowerComponent) | 
                    (strComponent==strLowerComponentWithExt))
                {
                    alFiles.RemoveAt(nDepend);
                    // Stepping back after RemoveAt keeps the loop on the item that moved into this
                    // slot, so adjacent matches are not skipped.
                    nDepend--;
                    if(alFiles.Count==0)
                        return;
                }
            }
        }

        public bool FindComponentForDependency(string Name)
        {
            // Only the argument is lowercased, and stored names are compared as they are. A stored
            // name containing capitals therefore never matches.
            string strLowerName = Name.ToLower();
            for(int nDepend=0; nDepend<alFiles.Count; nDepend++)
                if(((DependFileClass) alFiles[nDepend]).Name==strLowerName)
                    return(true);
            return(false);
        }
    }

    public class DependFileClass
    {
        [XmlAttribute("name")]
        public string Name = "";
        [XmlAttribute("component")]
        public string Component = "";

        public DependFileClass()
        {
        }

        public DependFileClass(string strName, string strComponent)
        {
            Name = strName;
            Component = strComponent;
        }
    }



    // The installed feature structure
	public sealed class InstalledFeature
	{
		[XmlAttribute("initialheight")]
		public int InitialHeight = 100;
		[XmlAttribute("minimized")]
		public bool Minimized = false;
		[XmlAttribute("title")]
		public string Title = "";
		[XmlText]
		public string DLLName = "";

		public InstalledFeature()
		{
		}

		public InstalledFeature(string strDLLName, bool bSafeForThreading, int nInitHeight, string strTitle)
		{
			DLLName = strDLLName;
			InitialHeight = nInitHeight;
			Title = strTitle;
		}
	}


	// The preferences serializer object
	public sealed class PrefsSerializer
	{
		/// <summary>
		/// This single static lock serves both methods. Loads can run at the same time, while a
		/// save waits for all of them and excludes everything else. The -1 timeout waits
		/// indefinitely.
		/// </summary>
		static ReaderWriterLock mainLock = new ReaderWriterLock();

        public static void Serialize(ref PrefsClass pcPrefs)
        {
            mainLock.AcquireWriterLock(-1);
            try
            {
                // Names are cut to bare file names before writing, so the saved file holds no
                // rooted paths.
                pcPrefs.igTopPin.CheckBadFiles();
                pcPrefs.igBottomPin.CheckBadFiles();
                pcPrefs.igNonePin.CheckBadFiles();
                string strFileName = 
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // The Dashboard folder is not created here. If it is missing, StreamWriter throws
                // DirectoryNotFoundException.
                strFileName+="\\Dashboard\\prefs.xml";
                XmlSerializer xs = new XmlSerializer(typeof(PrefsClass));
                // StreamWriter overwrites any existing prefs.xml.
                using (StreamWriter sw = new StreamWriter(strFileName))
                    xs.Serialize(sw, pcPrefs);
            }
            finally
            {
                try
                {
                    // Released and closed even when the write fails, so later loads and saves
                    // do not wait forever; release failures are swallowed.
                    mainLock.ReleaseWriterLock();
                }
                catch(ApplicationException) 
                {
                }
            }
        }

        /// <summary>
        /// The caller's object is replaced through ref only once deserialization succeeds. If it
        /// throws, the caller keeps its previous reference.
        /// </summary>
        public static void Deserialize(ref PrefsClass pcPrefs)
        {
            mainLock.AcquireReaderLock(-1);
            try
            {
                string strFileName = 
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                strFileName+="\\Dashboard\\prefs.xml";
                XmlSerializer xs = 
                    new XmlSerializer(typeof(PrefsClass));
                // A missing or malformed file throws to the caller with the file closed and the
                // lock released.
                using (StreamReader sr = new StreamReader(strFileName))
                    pcPrefs = (PrefsClass)xs.Deserialize(sr);
                // Names are normalized right after loading, so a hand-edited file with full paths
                // still gives bare names to FindComponent and RemoveFeature.
                pcPrefs.igTopPin.CheckBadFiles();
                pcPrefs.igBottomPin.CheckBadFiles();
                pcPrefs.igNonePin.CheckBadFiles();
            }
            finally
            {
                try
                {
                    mainLock.ReleaseReaderLock();
                }
                catch(ApplicationException) 
                {
                }
            }
        }
	}
}
