using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;

namespace QuaviLor.Classes
{
	public class Shell32
	{
		/// <summary>
		/// Field sizes must match the native structure, or SHGetFileInfo writes past or misreads
		/// the fields.
		/// </summary>
		public struct SHFILEINFO
		{
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=MAX_PATH)] public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=NAMESIZE)] public string szTypeName;
		};

		public const int NAMESIZE = 80;
		public const int MAX_PATH = 256;

		public const uint SHGFI_ICON = 0x000000100;     // get icon
		public const uint SHGFI_DISPLAYNAME = 0x000000200;     // get display name
		public const uint SHGFI_TYPENAME = 0x000000400;     // get type name
		public const uint SHGFI_ATTRIBUTES = 0x000000800;     // get attributes
		public const uint SHGFI_ICONLOCATION = 0x000001000;     // get icon location
		public const uint SHGFI_EXETYPE = 0x000002000;     // return exe type
		public const uint SHGFI_SYSICONINDEX = 0x000004000;     // get system icon index
		public const uint SHGFI_LINKOVERLAY = 0x000008000;     // put a link overlay on icon
		public const uint SHGFI_SELECTED = 0x000010000;     // show icon in selected state
		public const uint SHGFI_ATTR_SPECIFIED = 0x000020000;     // get only specified attributes
		public const uint SHGFI_LARGEICON = 0x000000000;     // get large icon
		public const uint SHGFI_SMALLICON = 0x000000001;     // get small icon
		public const uint SHGFI_OPENICON = 0x000000002;     // get open icon
		public const uint SHGFI_SHELLICONSIZE = 0x000000004;     // get shell size icon
		public const uint SHGFI_PIDL = 0x000000008;     // pszPath is a pidl
		public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;     // use passed dwFileAttribute
		public const uint SHGFI_ADDOVERLAYS = 0x000000020;     // apply the appropriate overlays
		public const uint SHGFI_OVERLAYINDEX = 0x000000040;     // Get the index of the overlay

		public const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
		public const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

		public const IconSize IconTypeLarge = IconSize.Large;
		public const IconSize IconTypeSmall = IconSize.Small;

		[DllImport("shell32.dll", SetLastError=false)]
		public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);
		
		/// <summary>
		/// pFrom and pTo are raw pointers so the lists may hold embedded nulls, which a marshalled
		/// string would cut off.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		public struct SHFILEOPSTRUCT
		{
			public IntPtr hwnd;
			public uint wFunc;
			public IntPtr pFrom;
			public IntPtr pTo;
			public ushort fFlags;
			public int fAnyOperationsAborted;
			public IntPtr hNameMappings;
			[MarshalAs(UnmanagedType.LPWStr)] public string lpszProgressTitle;
		};

		public const uint FO_MOVE = 0x0001;
		public const uint FO_COPY = 0x0002;
		public const uint FO_DELETE = 0x0003;
		public const uint FO_RENAME = 0x0004;

		public const uint FOF_MULTIDESTFILES = 0x0001;
		public const uint FOF_CONFIRMMOUSE = 0x0002;
		public const uint FOF_SILENT = 0x0004;
		public const uint FOF_RENAMEONCOLLISION = 0x0008;
		public const uint FOF_NOCONFIRMATION = 0x0010;
		public const uint FOF_WANTMAPPINGHANDLE = 0x0020;
		public const uint FOF_ALLOWUNDO = 0x0040;
		public const uint FOF_FILESONLY = 0x0080;
		public const uint FOF_SIMPLEPROGRESS = 0x0100;
		public const uint FOF_NOCONFIRMMKDIR = 0x0200;
		public const uint FOF_NOERRORUI = 0x0400;
		public const uint FOF_NOCOPYSECURITYATTRIBS = 0x0800;
		public const uint FOF_NORECURSION = 0x1000;
		public const uint FOF_NO_CONNECTED_ELEMENTS = 0x2000;
		public const uint FOF_WANTNUKEWARNING = 0x4000;
		public const uint FOF_NORECURSEREPARSE = 0x8000;

		[DllImport("shell32.dll")]
		public static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

		[DllImport("user32.dll")]
		public static extern bool DestroyIcon(IntPtr hIcon);

		public static bool CopyFiles(IntPtr hOwnerWnd, string[] strFiles, string strDestination) 
		{
			SHFILEOPSTRUCT shfos = new SHFILEOPSTRUCT();
			shfos.hwnd = hOwnerWnd;
			shfos.wFunc = FO_COPY;
			string strMulFiles = StringArrayToMultiString(strFiles);
			// The shell reads pTo as a list of names, so it must end with two null characters.
			string strDest = strDestination + "\0" + "\0";
			// The shell reads these buffers until a double null, which StringArrayToMultiString
			// supplies. The buffers are freed once the operation has returned.
			shfos.pFrom = Marshal.StringToHGlobalAnsi(strMulFiles);
			shfos.pTo = Marshal.StringToHGlobalAnsi(strDest);
			shfos.lpszProgressTitle = "Copying Files...";
			// Only directory-creation prompts are suppressed; overwrite confirmations and error
			// dialogs still show.
			shfos.fFlags = (ushort)FOF_NOCONFIRMMKDIR;
			shfos.fAnyOperationsAborted = 0;
			shfos.hNameMappings = IntPtr.Zero;
			
			// Create the copy operation
			int nResult = SHFileOperation(ref shfos);
			Marshal.FreeHGlobal(shfos.pFrom);
			Marshal.FreeHGlobal(shfos.pTo);
			
			// Success requires both a zero result and no operation cancelled by the user.
			if((nResult == 0) && (shfos.fAnyOperationsAborted == 0))
				return true;
			else
				return false;
		}
		
		public static bool MoveFiles(IntPtr hOwnerWnd, string[] strFiles, string strDestination) 
		{
			SHFILEOPSTRUCT shfos = new SHFILEOPSTRUCT();
			shfos.hwnd = hOwnerWnd;
			shfos.wFunc = FO_MOVE;
			string strMulFiles = StringArrayToMultiString(strFiles);
			string strDest = strDestination + "\0" + "\0";
			shfos.pFrom = Marshal.StringToHGlobalAnsi(strMulFiles);
			shfos.pTo = Marshal.StringToHGlobalAnsi(strDest);
			shfos.lpszProgressTitle = "Moving Files...";
			shfos.fFlags = (ushort)FOF_NOCONFIRMMKDIR;
			shfos.fAnyOperationsAborted = 0;
			shfos.hNameMappings = IntPtr.Zero;
			
			// Create the move operation
			int nResult = SHFileOperation(ref shfos);
			Marshal.FreeHGlobal(shfos.pFrom);
			Marshal.FreeHGlobal(shfos.pTo);
			
			if((nResult == 0) && (shfos.fAnyOperationsAborted == 0))
				return true;
			else
				return false;
		}
		
		public static bool DeleteFiles(IntPtr hOwnerWnd, string[] strFiles) 
		{
			SHFILEOPSTRUCT shfos = new SHFILEOPSTRUCT();
			shfos.hwnd = hOwnerWnd;
			shfos.wFunc = FO_DELETE;
			string strMulFiles = StringArrayToMultiString(strFiles);
			shfos.pFrom = Marshal.StringToHGlobalAnsi(strMulFiles);
			// Delete ignores pTo; it gets an empty buffer.
			shfos.pTo = Marshal.StringToHGlobalAnsi("");
			shfos.lpszProgressTitle = "Deleting Files...";
			shfos.fAnyOperationsAborted = 0;
			shfos.hNameMappings = IntPtr.Zero;
			// Deleted files go to the Recycle Bin when possible rather than being removed
			// outright.
			shfos.fFlags = (ushort)FOF_ALLOWUNDO;
	
			// Create the delete operation
			int nResult = SHFileOperation(ref shfos);
			Marshal.FreeHGlobal(shfos.pFrom);
			Marshal.FreeHGlobal(shfos.pTo);
	
			if((nResult == 0) && (shfos.fAnyOperationsAborted == 0))
				return true;
			else
				return false;
		}
		
		public static Icon ExtractIcon(string strFileName, IconSize iSize)
		{
			Icon res;
			
			uint suImage;
			
			if (iSize == IconSize.Large)
				suImage = SHGFI_LARGEICON;
			else 
				suImage = SHGFI_SMALLICON;
		
			// There is no shell here: the icon comes from ExtractIcon(string), at the asked size.
			// The icon keeps a copy of the handle GetHicon makes, which is then destroyed.
			try 
			{
				int nSize = (suImage == SHGFI_LARGEICON) ? 32 : 16;
				IntPtr hIcon = new Bitmap(ExtractIcon(strFileName).ToBitmap(), nSize, nSize).GetHicon();
				res = (Icon)Icon.FromHandle(hIcon).Clone();
				DestroyIcon(hIcon);
			} 
			catch (ArgumentException)
			{
				res = null;
			}
		
			return res;
		}
		
		/// <summary>
		/// The icon for a file without the shell: the file's own .ico, the folder icon for a
		/// folder, else (also for an .ico that cannot be read) the application icon.
		/// </summary>
		public static Icon ExtractIcon(string strFileName)
		{
			if (Directory.Exists(strFileName))
				return new Icon(typeof(Shell32).Assembly.GetManifestResourceStream("QuaviLor.Classes.folder.ico"));
			if (Path.GetExtension(strFileName).ToLower() == ".ico" && File.Exists(strFileName))
			{
				try
				{
					return new Icon(strFileName);
				}
				catch (Exception)
				{
					// Not a readable icon file: the application icon below.
				}
			}
			return SystemIcons.Application;
		}
		
		/// <summary>
		/// Builds a list with each name followed by a null and a final extra null. For example,
		/// {"a","b"} gives "a\0b\0\0". A null array gives an empty string with no terminator.
		/// </summary>
		private static string StringArrayToMultiString(string[] stringArray)
		{
			string multiString = "";
	
			if (stringArray == null)
				return "";
				
			for (int i = 0; i < stringArray.Length ; i++)
				multiString += stringArray[i] + '\0';
	
			multiString += '\0';
	
			return multiString;
		}
		
		/// <summary>
		/// Pairs each source with strDestination plus its file name, for use with
		/// FOF_MULTIDESTFILES; strDestination must already end with a separator.
		/// </summary>
		private static string DestinationToMultiString(string[] strFiles, string strDestination)
		{
			string multiString = "";
	
			if (strFiles == null)
				return "";
				
			for (int i = 0; i < strFiles.Length ; i++)
				multiString += strDestination + Path.GetFileName(strFiles[i]) + '\0';
	
			multiString += '\0';
	
			return multiString;
		}
	}
}
