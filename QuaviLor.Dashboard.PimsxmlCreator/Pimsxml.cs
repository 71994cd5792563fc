/*
 * Builds and reads an InstallComponent XML document in which component files travel as base64
 * text. Pimsxml keeps one PimsxmlData record and passes its property reads and writes straight
 * through to it. It grows the record's ComponentFiles array as files are added, and Serialize and
 * Deserialize hand the record to PimsxmlSerializer. SaveFile works the other way: it decodes a
 * stored entry back to disk and, for library files, writes the support email and URL beside it
 * through ExtraSerializer.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections;

namespace QuaviLor.Dashboard.PimsxmlCreator
{
		public class Pimsxml
		{
				private PimsxmlData theData = new PimsxmlData();    // The data of this class
				public Pimsxml()
				{
				}
				public double Version
				{
						get{return theData.Version;}
						set{theData.Version = value;}
				}
				public string ComponentName
				{
						get{return theData.ComponentName;}
						set{theData.ComponentName = value;}
				}
				public string Publisher
				{
						get{return theData.Publisher;}
						set{theData.Publisher = value;}
				}
				public string SupportURL
				{
						get{return theData.SupportURL;}
						set{theData.SupportURL = value;}
				}
				public string SupportEmail
				{
						get{return theData.SupportEmail;}
						set{theData.SupportEmail = value;}
				}
				public string Description
				{
						get{return theData.Description;}
						set{theData.Description = value;}
				}
				/// <summary>
				/// Returns -1 rather than 0 when the File array is null, so callers can tell an
				/// absent list from an empty one; a freshly constructed record starts with an empty
				/// array and reports 0.
				/// </summary>
				public int NumberOfFiles
				{
						get
						{
								if(theData.ComponentFiles.File == null)
										return -1;
								return theData.ComponentFiles.File.Length;
						}
				}
				public string MainFile
				{
						get{return theData.MainFile;}
						set{theData.MainFile = value;}
				}
				public bool RestartRequired
				{
						get{return theData.RestartRequired;}
						set{theData.RestartRequired = value;}
				}
				public void Serialize(string strFile)
				{
						PimsxmlSerializer.Serialize(ref theData, strFile);
				}
				public void Deserialize(string strFile)
				{
						PimsxmlSerializer.Deserialize(ref theData, strFile);
				}
				public void AddFile(string FilePath)
				{
						AddFile(FilePath, "Components");
				}
				/// <summary>
				/// Reads the whole file into memory, encodes it as base64 and appends an entry
				/// named by the file name alone, without its directory; for example, three bytes
				/// become four base64 characters. The array is rebuilt one longer on each call, and
				/// a file added twice gets two entries.
				/// </summary>
				public void AddFile(string FilePath, string Folder)
				{
						FileStream theDataReader = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
						
						FileInfo theFileInfo = new FileInfo(FilePath);
						
						byte[] FileData = new byte[theFileInfo.Length];
						
						// Convert.ToInt32 throws OverflowException for a length beyond the int
						// range.
						theDataReader.Read(FileData, 0, System.Convert.ToInt32(theFileInfo.Length));
						
						theDataReader.Close();
						
						// Create base64 string from this array
						
						string B64String = System.Convert.ToBase64String(FileData);
						
						// Now add this to files...
						
						ArrayList FilesList = new ArrayList();
						
						if(theData.ComponentFiles.File != null)
						{
								for(int iLoop = 0; iLoop < theData.ComponentFiles.File.Length; iLoop++)
										FilesList.Add(theData.ComponentFiles.File[iLoop]);
						}
						
						FilesList.Add(new ComponentFileClass(Folder, B64String, Path.GetFileName(FilePath)));
						
						theData.ComponentFiles.File = new ComponentFileClass[FilesList.Count];
						
						for(int iLoop = 0; iLoop < FilesList.Count; iLoop++)
								theData.ComponentFiles.File[iLoop] = (ComponentFileClass)FilesList[iLoop];
				}
				
				/// <summary>
				/// Writes entry Index back out as FilePath, overwriting any existing file, and
				/// returns silently when there are no entries or Index is past the last one.
				/// </summary>
				public void SaveFile(string FilePath, int Index)
				{
						if(theData.ComponentFiles.File == null)
								return;
								
						if(Index > theData.ComponentFiles.File.Length-1)
								return;
						
						string B64String = theData.ComponentFiles.File[Index].FileData;
						
						byte[] FileData;
						
						FileData = System.Convert.FromBase64String(B64String);
						
						// The support file sits beside the output with .extra appended to the
						// whole name, so out\a.dll gets out\a.dll.extra.
						string extrafilepath = FilePath + ".extra";
						
						// Now convert back into the properfile
						
						FileStream theDataWriter = new FileStream(FilePath, FileMode.Create, FileAccess.Write);
						
						theDataWriter.Write(FileData, 0, FileData.Length);
						
						theDataWriter.Close();
						
						// The extension comparison ignores case, so ".DLL" gets its support file too.
						if((Path.GetExtension(FilePath).ToLower() == ".dll")|(Path.GetExtension(FilePath).ToLower() == ".dul"))
						{
								ExtraPimsXml extradata = new ExtraPimsXml();
								
								// The support details come from this record's current values, so
								// set or load them before extracting.
								extradata.SupportEmail = SupportEmail;
								extradata.SupportURL = SupportURL;
								
								ExtraSerializer.Serialize(ref extradata, extrafilepath);
						}
				}
				/// <summary>
				/// Index is not range-checked here; the valid range is 0 to NumberOfFiles-1.
				/// </summary>
				public string GetFileName(int Index)
				{
						return theData.ComponentFiles.File[Index].Filename;
				}
				public string GetFileFolder(int Index)
				{
						return theData.ComponentFiles.File[Index].Folder;
				}
		}

		[XmlRoot("InstallComponent")]
		public class PimsxmlData
		{
				/// <summary>
				/// Written as a version attribute on the root element; a new record starts at 3.
				/// </summary>
				[XmlAttribute("version")]
				public double Version = 3;
				[XmlElement("ComponentName")]
				public string ComponentName = "";
				[XmlElement("Publisher")]
				public string Publisher = "";
				[XmlElement("SupportURL")]
				public string SupportURL = "";
				[XmlElement("SupportEmail")]
				public string SupportEmail = "";
				[XmlElement("Description")]
				public string Description = "";
				[XmlElement("ComponentFiles")]
				public ComponentFilesClass ComponentFiles = new ComponentFilesClass();
				[XmlElement("MainFile")]
				public string MainFile = "";
				[XmlElement("RestartRequired")]
				public bool RestartRequired = false;
		}
		
		public class ComponentFilesClass
		{
				/// <summary>
				/// Each array entry is written as a separate File element inside the ComponentFiles
				/// wrapper, with no further nesting.
				/// </summary>
				[XmlElement("File")]
				public ComponentFileClass[] File = new ComponentFileClass[0];
		}
		
		public class ComponentFileClass
		{
				public ComponentFileClass()
				{
						
				}
				/// <summary>
				/// The argument order is folder, data, filename, unlike FileClass, which takes
				/// filename first.
				/// </summary>
				public ComponentFileClass(string strFolder, string strFileData, string strFilename)
				{
						Folder = strFolder;
						FileData = strFileData;
						Filename = strFilename;
				}
				[XmlAttribute("filename")]
				public string Filename = "";
				[XmlAttribute("folder")]
				public string Folder = "Components";
				/// <summary>
				/// The base64 content is the element's text, while the filename and folder are
				/// attributes.
				/// </summary>
				[XmlText]
				public string FileData = "";
		}
		
		public class PimsxmlSerializer
		{
				public static void Serialize(ref PimsxmlData theData, string strFile)
				{
						XmlSerializer theSerializer = new XmlSerializer(typeof(PimsxmlData));
						
						StreamWriter theWriter = new StreamWriter(strFile);
						
						theSerializer.Serialize(theWriter, theData);
						
						theWriter.Close();
				}
				
				/// <summary>
				/// Replaces the caller's record with the one read, so fields missing from the file
				/// take their initializer defaults instead of keeping earlier values.
				/// </summary>
				public static void Deserialize(ref PimsxmlData theData, string strFile)
				{
						XmlSerializer theSerializer = new XmlSerializer(typeof(PimsxmlData));
						
						// The reader is closed also when the file does not deserialize.
						using(StreamReader theReader = new StreamReader(strFile))
						{
								theData = (PimsxmlData)theSerializer.Deserialize(theReader);
						}
				}
		}
}
