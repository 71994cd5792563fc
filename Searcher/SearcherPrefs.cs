/*
 * Holds the settings saved as XML: the ordered list of searches and the mini-mode flag.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

using QuaviLor.Dashboard.Components;

namespace Belravan.Dashboard.Searcher
{
	public class SearcherPrefs
	{
		/// <summary>
		/// Each entry serializes as a repeated Search element with no wrapper; these eight entries
		/// are the defaults used when no file loads.
		/// </summary>
		[XmlElement("Search")]
		public Search[] SearchData = new Search[8]{	new Search("Google Search", "http://www.google.com/search?q=", ""),
													new Search("Google Images", "http://images.google.com/images?q=", ""),
													new Search("Google Groups", "http://groups.google.com/groups?q=", ""),
													new Search("Google Directory", "http://www.google.com/search?cat=gwd%2FTop&q=", ""),
													new Search("Google News", "http://news.google.com/news?q=", ""),
													new Search("Dictionary", "http://dictionary.reference.com/search?q=", ""),
													new Search("Thesaurus", "http://thesaurus.reference.com/search?q=", ""),
													new Search("Stock Quotes", "http://www.google.com/search?&q=stocks:+", "")};
		
		/// <summary>
		/// False means the full two-row layout.
		/// </summary>
		public bool MiniMode = false;
	}
}
