/*
 * Saves and loads SearcherPrefs as XML in a fixed file under the user's application data folder,
 * using one shared XmlSerializer.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Belravan.Dashboard.Searcher
{
	public class SearcherSerializer
	{
		static string Path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\Dashboard\ComponentPrefs\Searcher.xml";
		static XmlSerializer Serializer = new XmlSerializer(typeof(SearcherPrefs));

		public static void Serialize(SearcherPrefs pcPrefs)
		{
			FileStream	fs = null;

			try
			{
				// Create truncates any existing file; the stream is closed in finally even if
				// serialization throws.
				fs = new FileStream( Path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);

				Serializer.Serialize(fs, pcPrefs);
			}
			finally
			{
				if (fs != null) fs.Close();
			}
		}

		public static SearcherPrefs Deserialize()
		{
			FileStream	fs = null;
		
			try
			{
				// Open throws when the file is absent, which LoadPrefs turns into defaults.
				fs = new FileStream(Path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);

				return Serializer.Deserialize( fs ) as SearcherPrefs;
			}
			finally
			{
				if (fs != null) fs.Close();
			}
		}
	}
}
