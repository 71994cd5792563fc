/*
 * Holds the Quicklaunch preferences: a display-mode flag, an ordered list of shortcuts, each with
 * a name, an icon path and one or more commands, and a list of excluded names.
 * QuickLaunchPrefsSerializer reads and writes them as XML at one fixed path under the user's
 * application data folder. Every add or remove copies the array into an ArrayList and builds a new
 * array, so callers must read the field again afterwards rather than keep the old reference. A
 * null array is treated as empty by catching NullReferenceException. Deserialize retries once
 * after escaping bare ampersands in the file.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace QuaviLor.Dashboard.QuickLaunch
{
	#region XML Class

	/// <summary>
	/// The root element name has to match the file on disk, or deserialization fails.
	/// </summary>
	[XmlRoot("QuicklaunchPrefs")]
	public class QuickLaunchPrefs
	{
		[XmlElement("FullButtons")]
		public bool FullButtons;

		/// <summary>
		/// With XmlElement on an array, each shortcut is a repeated ShortCut element directly under
		/// the root, with no wrapping element.
		/// </summary>
		[XmlElement("ShortCut")]
		public ShortCutClass[] Shortcut;

		[XmlElement("Exceptions")]
		public ExceptionClass Exceptions;

		//Default Constructor
		public QuickLaunchPrefs()
		{
		}

		public void InitializeExceptions()
		{
			Exceptions = new ExceptionClass();
		}

		/// <summary>
		/// Appends to the end without checking for duplicate names. For example, two shortcuts give
		/// three, with the new one last; a null array throws inside the foreach, the throw is
		/// caught, and the result has length 1.
		/// </summary>
		public void AddShortcut(ShortCutClass newShortcut)
		{
			//Create a custom storage mechanism
			System.Collections.ArrayList StoreShortcuts = new System.Collections.ArrayList();
			try
			{
				foreach (ShortCutClass thisShortcut in Shortcut)
				{
					StoreShortcuts.Add(thisShortcut);
				}
			}
			catch(NullReferenceException){}		
			StoreShortcuts.Add(newShortcut);

			//Convert back to the real thing...
			Shortcut = new ShortCutClass[StoreShortcuts.Count];
			for (int i = 0; i < StoreShortcuts.Count; i++)
			{
				Shortcut[i] = (ShortCutClass)StoreShortcuts[i];
			}
		}

		/// <summary>
		/// Drops every shortcut with this name, not only the first. If the array was null, it ends
		/// up as an empty array rather than null.
		/// </summary>
		public void RemoveShortcut(string Name)
		{
			//Create a custom storage mechanism
			System.Collections.ArrayList StoreShortcuts = new System.Collections.ArrayList();
			try
			{
				foreach (ShortCutClass thisShortcut in Shortcut)
				{
					if (thisShortcut.Name != Name)
					{
						StoreShortcuts.Add(thisShortcut);
					}
				}
			}
			catch(NullReferenceException){}

			//Convert back to the real thing...
			Shortcut = new ShortCutClass[StoreShortcuts.Count];
			for (int i = 0; i < StoreShortcuts.Count; i++)
			{
				Shortcut[i] = (ShortCutClass)StoreShortcuts[i];
			}
		}

		/// <summary>
		/// If Index is negative or past the end, every entry is kept, but the array is still
		/// rebuilt.
		/// </summary>
		public void RemoveShortcut(int Index)
		{
			//Create a custom storage mechanism
			System.Collections.ArrayList StoreShortcuts = new System.Collections.ArrayList();
			try
			{				
				for (int i = 0; i < Shortcut.Length; i++)
				{
					if (i != Index)
					{
						StoreShortcuts.Add(Shortcut[i]);
					}
				}
			}
			catch(NullReferenceException){}

			//Convert back to the real thing...
			Shortcut = new ShortCutClass[StoreShortcuts.Count];
			for (int i = 0; i < StoreShortcuts.Count; i++)
			{
				Shortcut[i] = (ShortCutClass)StoreShortcuts[i];
			}
		}

		/// <summary>
		/// Swaps only the first match with the entry before it. For example, [A,B,C] with "C"
		/// becomes [A,C,B]; a name at index 0, or one not found, leaves the order unchanged.
		/// </summary>
		public void MoveShortcutUp(string Name)
		{
			//create new object for swapping
			ShortCutClass shortcutUp, shortcutDown;
			try
			{
				for(int i = 0; i < Shortcut.Length; i++)
				{
					if(Shortcut[i].Name == Name)
					{
						if(i == 0)
							return;
						shortcutUp = Shortcut[i];
						shortcutDown = Shortcut[i-1];

						Shortcut[i-1] = shortcutUp;
						Shortcut[i] = shortcutDown;
						break;
					}
				}
			}
			catch(NullReferenceException) {}	
		}

		/// <summary>
		/// Mirror of MoveShortcutUp: the first match swaps with the entry after it, and the last
		/// entry stays put.
		/// </summary>
		public void MoveShortcutDown(string Name)
		{
			//create new object for swapping
			ShortCutClass shortcutUp, shortcutDown;
			try
			{
				for(int i = 0; i < Shortcut.Length; i++)
				{
					if(Shortcut[i].Name == Name)
					{
						if(i == Shortcut.Length - 1)
							return;
						shortcutUp = Shortcut[i];
						shortcutDown = Shortcut[i+1];

						Shortcut[i+1] = shortcutUp;
						Shortcut[i] = shortcutDown;
						break;
					}
				}
			}
			catch(NullReferenceException) {}	
		}

		/// <summary>
		/// Comparison is exact and case-sensitive; a null array yields false.
		/// </summary>
		public bool FindShortcut(string strName)
		{
			try
			{
				for(int i = 0; i < Shortcut.Length; i++)
				{
					if(Shortcut[i].Name == strName)
						return true;
				}
			}
			catch(NullReferenceException) {}
			return false;
		}
	}

	//Shortcut class
	public class ShortCutClass
	{
		[XmlAttribute("type")]
		public string Type;
		[XmlElement("IconPath")]
		public string Icon;
		[XmlElement("Name")]
		public string Name;
		[XmlElement("Command")]
		public string[] Command;

		/// <summary>
		/// One command makes a plain shortcut; each further call adds another command to the same
		/// batch. A null Command becomes a one-element array.
		/// </summary>
		public void AddCommand(string strCommand)
		{
			//Create a custom storage mechanism
			System.Collections.ArrayList StoreCommands = new System.Collections.ArrayList();
			try
			{
				foreach (string thisCommand in Command)
				{
					StoreCommands.Add(thisCommand);
				}
			}
			catch(NullReferenceException){}		
			StoreCommands.Add(strCommand);

			//Convert back to the real thing...
			Command = new string[StoreCommands.Count];
			for (int i = 0; i < StoreCommands.Count; i++)
			{
				Command[i] = StoreCommands[i].ToString();
			}
		}
	}

	//Exclusion class
	public class ExceptionClass
	{
		[XmlElement("Exception")]
		public string[] Exclusion;

		public void AddException(string strName)
		{
			//Create a custom storage mechanism
			System.Collections.ArrayList StoreExceptions = new System.Collections.ArrayList();
			try
			{
				for (int i = 0; i < Exclusion.Length; i++)
				{
					StoreExceptions.Add(Exclusion[i]);
				}
			}
			catch(NullReferenceException){}		
			StoreExceptions.Add(strName);

			//Convert back to the real thing...
			Exclusion = new string[StoreExceptions.Count];
			for (int i = 0; i < StoreExceptions.Count; i++)
			{
				Exclusion[i] = StoreExceptions[i].ToString();
			}
		}

		public void RemoveException(string strName)
		{
			//Create a custom storage mechanism
			System.Collections.ArrayList StoreExceptions = new System.Collections.ArrayList();
			try
			{
				for (int i = 0; i < Exclusion.Length; i++)
				{
					if (Exclusion[i] != strName)
					{
						StoreExceptions.Add(Exclusion[i]);
					}
				}
			}
			catch(NullReferenceException){}

			//Convert back to the real thing...
			Exclusion = new string[StoreExceptions.Count];
			for (int i = 0; i < StoreExceptions.Count; i++)
			{
				Exclusion[i] = StoreExceptions[i].ToString();
			}
		}

		/// <summary>
		/// Exact, case-sensitive match; a null list counts as no exclusions.
		/// </summary>
		public bool FindException(string strException)
		{
			try
			{
				for(int i = 0; i < Exclusion.Length; i++)
				{
					if(Exclusion[i] == strException)
						return true;
				}
			}
			catch(NullReferenceException) {}
			return false;
		}
	}

	#endregion

	#region Serialization Class
	//Module for XML object serialization of Preferences
	public class QuickLaunchPrefsSerializer
	{
		//Serialization to file
		public static void Serialize(ref QuickLaunchPrefs pcPrefs)
		{
			string strFilePath =System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			strFilePath += "\\Dashboard\\ComponentPrefs\\QuicklaunchPrefs.xml";

			XmlSerializer serializer = new XmlSerializer(typeof(QuickLaunchPrefs));
			// StreamWriter creates or overwrites the whole file, and it throws if the
			// Dashboard\ComponentPrefs folder does not exist.
			StreamWriter writer = new StreamWriter(strFilePath);
			serializer.Serialize(writer, pcPrefs);
			writer.Close();
		}

		//Deserialization from file
		public static void Deserialize(ref QuickLaunchPrefs pcPrefs)
		{
			string strFilePath =System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			strFilePath += "\\Dashboard\\ComponentPrefs\\QuicklaunchPrefs.xml";
			XmlSerializer serializer = new XmlSerializer(typeof(QuickLaunchPrefs));
			StreamReader reader = new StreamReader(strFilePath);
			// XmlSerializer throws InvalidOperationException for malformed XML, such as a path
			// containing a bare '&', which starts the repair below.
			try{pcPrefs = (QuickLaunchPrefs)serializer.Deserialize(reader);}
			catch(System.InvalidOperationException)
			{
				// The first reader must be closed before the same file is reopened and then
				// overwritten.
				reader.Close();
				
				string tempFile = System.IO.Path.GetTempFileName(); 
				
				StreamWriter swFix = new StreamWriter(tempFile);
				StreamReader srFix = new StreamReader(strFilePath);
				
				string line = srFix.ReadLine();
				while (line != null)
				{
					// The '&' of each existing entity ("&amp;", "&lt;", "&#38;"...) is masked
					// first with a null character, which no readable file holds, so it is not
					// double-escaped; then every bare '&' is escaped.
					line = System.Text.RegularExpressions.Regex.Replace(line, "&(?=(amp|lt|gt|quot|apos|#[0-9]+|#x[0-9a-fA-F]+);)", "\0");
					line = line.Replace("&", "&amp;");
					line = line.Replace("\0", "&");
					swFix.WriteLine(line);
					line = srFix.ReadLine();
				}
				
				srFix.Close();
				swFix.Close();
				
				// The escaped copy replaces the original, so the repair persists on disk.
				File.Copy(tempFile, strFilePath, true);
				File.Delete(tempFile);
				
				reader = new StreamReader(strFilePath);

				// Only one retry is made; if the file still fails to parse, the exception leaves
				// this method after the reader is closed.
				try{pcPrefs = (QuickLaunchPrefs)serializer.Deserialize(reader);}
				finally{reader.Close();}
			}
			reader.Close();
		}
	}
	#endregion
}
