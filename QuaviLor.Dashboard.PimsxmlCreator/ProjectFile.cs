/*
 * Keeps an editable project record, made of a component's details plus a list of file paths with
 * target folders, and saves or loads it as PimsxmlProject XML through ProjectFileSerializer. Files
 * are kept as paths, not contents. Changing a field or the file list marks the project dirty. A
 * successful load or save clears that flag and records the path used, and ClearProject resets the
 * record, the path and the flag together. Loading and saving can go through Windows Forms open and
 * save dialogs or take a path directly.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;

namespace QuaviLor.Dashboard.PimsxmlCreator
{
		public class ProjectFile
		{
				public ProjectFile()
				{
				}
				
				/// <summary>
				/// Set whenever a field or the file list changes; cleared only by ClearProject and
				/// by successful loads and saves.
				/// </summary>
				private bool bIsDirty = false;
				
				/// <summary>
				/// Empty means there is no save target yet, which makes SaveProject ask for one.
				/// </summary>
				private string strProjectFile = "";
				
				public bool IsDirty
				{
						get{return bIsDirty;}
				}
				
				public void ClearProject()
				{
						// Set all of the values to nothing or zero
						
						bIsDirty = false;
						
						strProjectFile = "";
						
						theData = new ProjectFileData();
				}
				
				private ProjectFileData theData = new ProjectFileData();
				
				public string ComponentName
				{
						get{return theData.ComponentName;}
						set
						{
								theData.ComponentName = value;
								bIsDirty = true;
						}
				}
				
				public string Publisher
				{
						get{return theData.Publisher;}
						set
						{
								theData.Publisher = value;
								bIsDirty = true;
						}
				}
				
				public string SupportURL
				{
						get{return theData.SupportURL;}
						set
						{
								theData.SupportURL = value;
								bIsDirty = true;
						}
				}
				public string SupportEmail
				{
						get{return theData.SupportEmail;}
						set
						{
								theData.SupportEmail = value;
								bIsDirty = true;
						}
				}
				public string Description
				{
						get{return theData.Description;}
						set
						{
								theData.Description = value;
								bIsDirty = true;
						}
				}
				public bool RestartRequired
				{
						get{return theData.RestartRequired;}
						set
						{
								theData.RestartRequired = value;
								bIsDirty = true;
						}
				}
				/// <summary>
				/// The getter returns the record's own array, so changing an element's fields
				/// alters the project without marking it dirty.
				/// </summary>
				public FileClass[] Files
				{
						get{return theData.File;}
						set
						{
						}
				}
				public string ProjectFilePath
				{
						get{return strProjectFile;}
				}
				
				public string MainFile
				{
						get{return theData.MainFile;}
						set
						{
								theData.MainFile = value;
								bIsDirty = true;
						}
				}
				
				/// <summary>
				/// If the dialog is cancelled, the current record, path and dirty flag stay as they
				/// were; the file is read only after OK.
				/// </summary>
				public void LoadProject()
				{
						OpenFileDialog theDialog = new OpenFileDialog();
						theDialog.Title = "Open a Project";
						theDialog.Multiselect = false;
						theDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
						theDialog.Filter = "Pimsxml Projects|*.pxp";
						
						if(theDialog.ShowDialog() == DialogResult.OK)
						{
								// Deserialize replaces theData, so unsaved edits are dropped
								// without any check of IsDirty.
								ProjectFileSerializer.Deserialize(ref theData, theDialog.FileName);
								strProjectFile = theDialog.FileName;
								bIsDirty = false;
						}
				}
				
				/// <summary>
				/// A path that does not exist is ignored, with no error and no change to the loaded
				/// project.
				/// </summary>
				public void LoadProjectFromFile(string Filepath)
				{
						if(File.Exists(Filepath))
						{
								ProjectFileSerializer.Deserialize(ref theData, Filepath);
								strProjectFile = Filepath;
								bIsDirty = false;
						}
				}

				public void SaveProject()
				{
						SaveProject(false);
				}
				
				/// <summary>
				/// With no remembered path, or when bShowDialog is true, a save dialog picks the
				/// target, and cancelling leaves the file unwritten and IsDirty unchanged.
				/// Otherwise the record is written straight to the remembered path.
				/// </summary>
				public void SaveProject(bool bShowDialog)
				{
						// See if we don't have a project file.  If so then show the dialog
						
						if((strProjectFile == "")|bShowDialog)
						{
								SaveFileDialog theDialog = new SaveFileDialog();
								theDialog.Title = "Save This Project";
								theDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
								theDialog.Filter = "Pimsxml Projects|*.pxp";
								theDialog.OverwritePrompt = true;
								
								if(theDialog.ShowDialog() == DialogResult.OK)
								{
										ProjectFileSerializer.Serialize(ref theData, theDialog.FileName);
										strProjectFile = theDialog.FileName;
										bIsDirty = false;
								}
						}
						else
						{
								ProjectFileSerializer.Serialize(ref theData, strProjectFile);
								bIsDirty = false;
						}
				}
				
				public void AddFile(string FilePath)
				{
						AddFile(FilePath, "Components");
				}
				
				/// <summary>
				/// Appends an entry by copying into an array one longer, so the same path can be
				/// added more than once. FilePath is stored as given, with the full path included,
				/// and the FileClass constructor takes the filename before the folder.
				/// </summary>
				public void AddFile(string FilePath, string Folder)
				{
						// This will add the incoming file to the file list
						
						ArrayList FilesList = new ArrayList();
						
						if(theData.File != null)
						{
								for(int iLoop = 0; iLoop < theData.File.Length; iLoop++)
										FilesList.Add(theData.File[iLoop]);
						}
						
						FilesList.Add(new FileClass(FilePath, Folder));
						
						theData.File = new FileClass[FilesList.Count];
						
						for(int iLoop = 0; iLoop < FilesList.Count; iLoop++)
								theData.File[iLoop] = (FileClass)FilesList[iLoop];
								
						bIsDirty = true;
				}
				
				/// <summary>
				/// Drops every entry whose Filename equals FilePath by ordinal, case-sensitive
				/// comparison, so all duplicates go; the project is marked dirty even when nothing
				/// matched.
				/// </summary>
				public void RemoveFile(string FilePath)
				{
						ArrayList FilesList = new ArrayList();
						
						if(theData.File == null)
								return;
								
						for(int iLoop = 0; iLoop < theData.File.Length; iLoop++)
								if(theData.File[iLoop].Filename != FilePath)
										FilesList.Add(theData.File[iLoop]);
						
						theData.File = new FileClass[FilesList.Count];
						
						for(int iLoop = 0; iLoop < FilesList.Count; iLoop++)
								theData.File[iLoop] = (FileClass)FilesList[iLoop];

						bIsDirty = true;
				}
				
				/// <summary>
				/// Leaves an empty array rather than null, so the later loops in AddFile and
				/// RemoveFile still run.
				/// </summary>
				public void ClearFiles()
				{
						theData.File = new FileClass[0];
						bIsDirty = true;
				}
		}
		
		[XmlRoot("PimsxmlProject")]
		public class ProjectFileData
		{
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
				[XmlElement("MainFile")]
				public string MainFile = "";
				/// <summary>
				/// Each entry is a separate File element directly under PimsxmlProject, with no
				/// wrapper element, unlike ComponentFiles in the package format.
				/// </summary>
				[XmlElement("File")]
				public FileClass[] File = new FileClass[0];
				[XmlElement("RestartRequired")]
				public bool RestartRequired = false;
		}
		
		public class FileClass
		{
				// Generically, go from folder name to filename
				//
				// This is intended to be added as a child
				
				[XmlAttribute("folder")]
				public string Folder = "Components";
				
				/// <summary>
				/// The path is the File element's text and the folder is its attribute.
				/// </summary>
				[XmlText]
				public string Filename = "";
				
				public FileClass()
				{
				}
				
				public FileClass(string strFilename, string strFolder)
				{
						Folder = strFolder;
						Filename = strFilename;
				}
				
				/// <summary>
				/// Keeps the default Components folder.
				/// </summary>
				public FileClass(string strFilename)
				{
						Filename = strFilename;
				}
		}
		
		class ProjectFileSerializer
		{
				public static void Serialize(ref ProjectFileData theData, string ProjectFile)
				{
						XmlSerializer theSerializer = new XmlSerializer(typeof(ProjectFileData));
						
						StreamWriter theWriter = new StreamWriter(ProjectFile);
						
						theSerializer.Serialize(theWriter, theData);
						
						theWriter.Close();
				}
				
				/// <summary>
				/// Replaces the caller's record with a new instance, so fields absent from the file
				/// fall back to their initializer defaults.
				/// </summary>
				public static void Deserialize(ref ProjectFileData theData, string ProjectFile)
				{
						XmlSerializer theSerializer = new XmlSerializer(typeof(ProjectFileData));
						
						// The reader is closed also when the file does not deserialize.
						using(StreamReader theReader = new StreamReader(ProjectFile))
						{
								theData = (ProjectFileData)theSerializer.Deserialize(theReader);
						}
				}
		}
}
