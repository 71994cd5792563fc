using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// Caches compiled widget libraries on disk, keyed by a hash of each description file's
	/// content, so a file is compiled only once per distinct content.
	/// </summary>
	public class DulComponents
	{
		private InnerDulComponents data = new InnerDulComponents();
		
		public InnerDulComponents Data
		{
			get{return(data);}
		}

		public DulComponents()
		{
			// Creating the folder first lets the first run write an empty cache file instead of
			// failing on a missing directory.
			string strFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dashboard\\DulComponents\\dulcomponents.xml";
			if(!Directory.Exists(Path.GetDirectoryName(strFile)))
				Directory.CreateDirectory(Path.GetDirectoryName(strFile));
			if(File.Exists(strFile))
				Deserialize();
			else
				Serialize();
		}	

		public void Serialize()
		{
			string strFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dashboard\\DulComponents\\dulcomponents.xml";
			DulComponentsSerializer.Serialize(ref data, strFile);
		}

		public void Deserialize()
		{
			string strFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dashboard\\DulComponents\\dulcomponents.xml";
			DulComponentsSerializer.Deserialize(ref data, strFile);
		}

		/// <summary>
		/// Creates an MD5 hash of the contents of the given file.
		/// </summary>
		/// <param name="strFile">The file whose contents are hashed.</param>
		/// <returns>A <b>base64</b> encoded string of the binary hash data, with any
		/// "/" and "\" characters removed.</returns>
		public static string GetHashValue( string strFile )
		{
			// Read the file.
			StreamReader sr = new StreamReader( strFile );
			// The whole file is read as text, so the hash follows its decoded characters rather
			// than its raw bytes.
			string strToHash = sr.ReadToEnd();
			sr.Close();

			// Convert the string to binary data as UTF-8, which takes any character; ASCII text
			// gives one byte a character.
			byte[] toHash = System.Text.Encoding.UTF8.GetBytes( strToHash );

			// Use the built-in Crypto service (MD5CryptoServiceProvider) to hash the binary
			// data.
			MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();
			byte[] hashedData = hasher.ComputeHash( toHash );

			// Convert the hashedData back to a string using base64.
			return Convert.ToBase64String( hashedData ).Replace( "/", "" ).Replace( "\\", "" );
		}

		/// <summary>
		/// Returns the path of the compiled library for a description file, compiling it on a cache
		/// miss. An empty string means the file could not be parsed.
		/// </summary>
		public string GetComponentBinary(string strDulFile)
		{
			string strHash = GetHashValue(strDulFile);
			if(data.Components==null)
				return(CreateComponentBinary(strDulFile, strHash));
			else
			{
				for(int nComp=0; nComp<data.Components.Length; nComp++)
				{
					// Only the hash is compared, so two different description files with identical
					// content share one cached library.
					if(data.Components[nComp].Hash==strHash)
						return(data.Components[nComp].ComponentBinary);
				}
				return(CreateComponentBinary(strDulFile, strHash));
			}
		}

		private string CreateComponentBinary(string strDulFile, string strHash)
		{
			string strFileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dashboard\\DulComponents\\" + Path.GetFileName(strDulFile) + "\\" + strHash + "\\" + Path.GetFileNameWithoutExtension(strDulFile) + ".dll";
			Dul.MultiDulFile mdf = new QuaviLor.Dul.MultiDulFile();
			try
			{
				mdf.Deserialize(strDulFile);
			}
			catch(InvalidOperationException) 
			{
				// Only a parse failure is caught here; source that does not compile leaves no
				// DLL, which the caller reports as a missing file.
				MessageBox.Show("An error occurred loading this component. There is a syntax error in the DUL file.", "Load Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return("");
			}
			DulCompilingForm dcf = new DulCompilingForm();
			dcf.ComponentName = mdf.theData.Version.AssemblyTitle;
			dcf.Show();
			dcf.Refresh();
			if(!Directory.Exists(Path.GetDirectoryName(strFileName)))
				Directory.CreateDirectory(Path.GetDirectoryName(strFileName));
			Dul.DulCreator dc = new Dul.DulCreator();
			dc.Debug = true;
			dc.ProjectFile = strDulFile;
			dc.OutputFile = strFileName;
			try
			{
				dc.CreateAssembly();
			}
			finally
			{
				// The compiling window closes even when compiling throws.
				dcf.Close();
			}
			DulComponentClass dcc = new DulComponentClass();
			dcc.ComponentBinary = strFileName;
			dcc.Hash = strHash;
			// The entry is saved to disk right after compiling so later runs find it without
			// recompiling.
			data.AddComponent(dcc);
			Serialize();
			return(strFileName);
		}
	}


	/// <summary>
	/// The ArrayList-backed array property lets XmlSerializer read and write the list as repeated
	/// Component elements.
	/// </summary>
	[XmlRoot("DulComponents")]
	public class InnerDulComponents
	{
		ArrayList alComponents = new ArrayList();
 
		[XmlElement("Component")]
		public DulComponentClass[] Components 
		{
			get 
			{
				DulComponentClass[] components = new DulComponentClass[alComponents.Count];
				for(int i=0;i<components.Length;i++) 
					components[i] = ((DulComponentClass)alComponents[i]);
				return components;
			}
			set 
			{
				// A null assignment leaves the list empty instead of failing.
				alComponents.Clear();
				if (value == null) 
					return;
				for (int i=0;i<value.Length;i++) 
					alComponents.Add(value[i]);
			}
		}

		public InnerDulComponents()
		{
		}

		public void AddComponent(DulComponentClass NewComponent)
		{
			alComponents.Add(NewComponent);
		}
	}

	public class DulComponentClass
	{
		[XmlAttribute("Hash")]
		public string Hash="";
		[XmlText]
		public string ComponentBinary="";

		public DulComponentClass()
		{
		}
	}

	public class DulComponentsSerializer
	{
		public static void Serialize(ref InnerDulComponents data, string strFile)
		{
			XmlSerializer xs = new XmlSerializer(typeof(InnerDulComponents));
			// StreamWriter overwrites the whole file; an exception before Close leaves it unclosed
			// and possibly truncated.
			StreamWriter sw = new StreamWriter(strFile);
			xs.Serialize(sw, data);
			// now lets cleanup
			sw.Close();
		}

		public static void Deserialize(ref InnerDulComponents data, string strFile)
		{
			XmlSerializer xs = new XmlSerializer( typeof(InnerDulComponents) );
			// Replaces the whole object, which is why it is passed by ref; a malformed file
			// throws with the file closed.
			using( StreamReader sr = new StreamReader( strFile ) )
				data = (InnerDulComponents) xs.Deserialize( sr );
		}
	}
}
