/*
 * Tests SearcherControl and SearcherSerializer: running searches in a stub browser, mini mode, the
 * preferences dialog, and the Searcher.xml file under Bar.PrefsDir. The stub browser is set as
 * BrowserLocation before each control starts. It logs its command line to the file named in
 * BROWSER_LOG, and Bar.Wait returns those lines. The constructor and Dispose delete the XML, so
 * each control starts from the default searches.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belravan.Dashboard.Searcher;
using Xunit;

namespace Dashboard.Tests.Search
{
	public class SearcherTests : IDisposable
	{
		readonly string strXml = Path.Combine(Bar.PrefsDir, "Searcher.xml");
		readonly string strLog = Path.GetTempFileName();

		public SearcherTests()
		{
			Bar.Ready();
			File.Delete(strXml);
			File.Delete(strLog);
			Environment.SetEnvironmentVariable("BROWSER_LOG", strLog);
		}

		public void Dispose()
		{
			File.Delete(strXml);
			File.Delete(strLog);
		}

		static SearcherControl Searcher()
		{
			SearcherControl sc = new SearcherControl();
			// BrowserLocation is set before Bar.Start, so every launch already goes to the stub.
			sc.BrowserLocation = Path.Combine(Bar.Stubs, "browser/browser");
			return Bar.Start(sc);
		}

		static string[] Combo(SearcherControl sc)
		{
			return ((ComboBox)sc.Controls["comboBoxSearches"]).Items.Cast<string>().ToArray();
		}

		static void Enter(SearcherControl sc, string strText, int nSearch)
		{
			sc.Controls["textBoxInput"].Text = strText;
			((ComboBox)sc.Controls["comboBoxSearches"]).SelectedIndex = nSearch;
			// A carriage-return KeyPress is what triggers the search.
			Bar.Raise(sc.Controls["textBoxInput"], "KeyPress", new KeyPressEventArgs('\r'));
		}

		[Fact]
		public void EnterSearchesTheChosenEngineInTheBrowserAndAnEmptyQueryDoesNothing()
		{
			SearcherControl sc = Searcher();
			// An empty query at index 0 must launch nothing.
			Enter(sc, "", 0);
			Enter(sc, "two words", 0);
			Enter(sc, "two words", 5);

			string strBrowser = Path.Combine(Bar.Stubs, "browser/browser");
			// Sorted by length because the two launches may log in either order; the space becomes
			// '+' in the query.
			Assert.Equal(new[] { strBrowser + " http://www.google.com/search?q=two+words",
				strBrowser + " http://dictionary.reference.com/search?q=two+words" }, Bar.Wait(strLog, 2).OrderBy(s => s.Length));
			// Waits a little longer, so a late line from the empty query would still be caught.
			System.Threading.Thread.Sleep(300);
			Assert.Equal(2, File.ReadAllLines(strLog).Length);
		}

		[Fact]
		public void MiniModeShrinksThePanelAndIsKeptAcrossARestart()
		{
			SearcherControl sc = Searcher();
			Bar.Item(sc, "Mini Mode").PerformClick();
			// The height changes over time, so this polls up to 100 × 20 ms = 2 s for it to reach
			// 44.
			for (int n = 0; n < 100 && sc.Height != 44; n++)
				System.Threading.Thread.Sleep(20);
			Assert.Equal(44, sc.Height);
			// Closing stores mini mode for the next control.
			sc.ClosingComponent();

			sc = Searcher();
			Assert.Equal(44, sc.Height);
			// Mini mode hides the engine combo.
			Assert.False(sc.Controls["comboBoxSearches"].Visible);
			Bar.Item(sc, "Normal Mode").PerformClick();
			for (int n = 0; n < 100 && sc.Height != 68; n++)
				System.Threading.Thread.Sleep(20);
			Assert.Equal(68, sc.Height);
			// Switching back restores the Mini Mode menu item.
			Assert.NotNull(Bar.Item(sc, "Mini Mode"));
		}

		[Fact]
		public void PreferencesReorderDeleteEditAndAddSearchesAndTheComboFollows()
		{
			SearcherControl sc = Searcher();
			ListBox list = null;
			// Each step answers the next dialog in turn: the list is reordered, trimmed, edited
			// and extended, then closed.
			Bar.Steps(
				f => { list = (ListBox)f.Controls["listBoxSearches"]; list.SelectedIndex = 1; Bar.Click(f, "buttonMoveUp"); },
				f => { list.SelectedIndex = 7; Bar.Click(f, "buttonDelete"); },
				f => { list.SelectedIndex = 0; Bar.Click(f, "buttonEdit"); },
				f => { f.Controls["textBoxName"].Text = "Pictures"; Bar.Click(f, "buttonOK"); },
				f => Bar.Click(f, "buttonNew"),
				f => { f.Controls["textBoxName"].Text = "Local"; f.Controls["textBoxUrlPart1"].Text = "http://127.0.0.1/?q="; Bar.Click(f, "buttonOK"); },
				f => f.Close());
			sc.ShowPreferences();

			// The item at index 1 moved to the top and was renamed Pictures, the eighth default
			// was deleted, and Local was added last.
			Assert.Equal(new[] { "Pictures", "Google Search", "Google Groups", "Google Directory", "Google News", "Dictionary", "Thesaurus", "Local" }, Combo(sc));
			Enter(sc, "a&b", 7);
			// The query is URL-encoded, so & becomes %26, and is appended to urlpart1 with an
			// empty urlpart2.
			Assert.Equal(Path.Combine(Bar.Stubs, "browser/browser") + " http://127.0.0.1/?q=a%26b", Bar.Wait(strLog, 1).Single());
		}

		[Fact]
		public void PreferencesMoveOnlyWithinTheListDeleteSelectsTheOneBeforeAndCancelAddsNothing()
		{
			SearcherPrefs pcPrefs = new SearcherPrefs();
			pcPrefs.SearchData = new[] { new Belravan.Dashboard.Searcher.Search("One", "a", ""), new Belravan.Dashboard.Searcher.Search("Two", "b", "") };
			SearcherSerializer.Serialize(pcPrefs);
			SearcherControl sc = Searcher();
			string strSeen = "";
			Bar.Steps(
				f => { ListBox list = (ListBox)f.Controls["listBoxSearches"]; list.SelectedIndex = 1;
					strSeen += f.Controls["buttonMoveUp"].Enabled + " " + f.Controls["buttonMoveDown"].Enabled;
					Bar.Click(f, "buttonDelete");
					strSeen += " " + list.SelectedIndex + " " + f.Controls["buttonMoveUp"].Enabled + " " + f.Controls["buttonMoveDown"].Enabled; },
				f => Bar.Click(f, "buttonNew"),
				f => { f.Controls["textBoxName"].Text = "Three"; Bar.Click(f, "buttonCancel"); },
				f => f.Close());
			sc.ShowPreferences();

			// With the last item selected only Move Up is enabled; deleting it selects the one
			// before, index 0, and with one item left both moves are off.
			Assert.Equal("True False 0 False False", strSeen);
			// Cancel in the new-search dialog adds nothing.
			Assert.Equal(new[] { "One" }, Combo(sc));
		}

		[Fact]
		public void SerializerWritesSearchesUnwrappedAndReadsThemBack()
		{
			SearcherPrefs pcPrefs = new SearcherPrefs();
			// A new SearcherPrefs starts with the eight default searches.
			Assert.Equal(8, pcPrefs.SearchData.Length);
			pcPrefs.SearchData = new[] { new Belravan.Dashboard.Searcher.Search("One", "http://127.0.0.1/?q=", "&x=1"), new Belravan.Dashboard.Searcher.Search("Two", "u", "") };
			pcPrefs.MiniMode = true;
			SearcherSerializer.Serialize(pcPrefs);

			// Each search is a Search element directly under the root, with no wrapper element.
			Assert.Equal(2, System.Xml.Linq.XDocument.Load(strXml).Root.Elements("Search").Count());
			SearcherPrefs pcRead = SearcherSerializer.Deserialize();
			Assert.True(pcRead.MiniMode);
			// The & in urlpart2 and the empty urlpart2 both survive the round trip.
			Assert.Equal(new[] { "One|http://127.0.0.1/?q=|&x=1", "Two|u|" }, pcRead.SearchData.Select(s => s.name + "|" + s.urlpart1 + "|" + s.urlpart2));
			// A new control reads the saved file, so its combo lists only these two.
			Assert.Equal(new[] { "One", "Two" }, Combo(Searcher()));
		}

		[Fact]
		public void AnUnreadableFileGivesTheDefaultSearches()
		{
			// With no file, Deserialize throws an IOException or a subclass of it.
			Assert.ThrowsAny<IOException>(() => SearcherSerializer.Deserialize());
			File.WriteAllText(strXml, "not xml");
			// A file that is not XML still gives a control with the eight defaults.
			Assert.Equal(8, Combo(Searcher()).Length);
		}
	}
}
