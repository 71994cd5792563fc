/*
 * Unit-tests QuickLaunchPrefs in memory, without the control or the prefs file. It covers adding,
 * finding, removing and moving shortcuts by name or index, and the Exceptions list. Shortcuts are
 * built with Setup.With and read back with Setup.Names.
 */
using System.Linq;
using Dashboard.Tests.Search;
using QuaviLor.Dashboard.QuickLaunch;
using static Dashboard.Tests.QuickLaunch.Setup;
using Xunit;

namespace Dashboard.Tests.QuickLaunch
{
	using Bar = Dashboard.Tests.Search.Bar;
	public class QuickLaunchPrefsTests
	{
		public QuickLaunchPrefsTests()
		{
			Bar.Ready();
		}

		[Fact]
		public void AddRemoveAndFindShortcuts()
		{
			QuickLaunchPrefs p = new QuickLaunchPrefs();
			Assert.False(p.FindShortcut("a"));
			p = With("a");
			// Keeps the array from before the adds; Assert.Single shows that adding builds a new
			// array and leaves this one at one item.
			ShortCutClass[] before = p.Shortcut;
			p.AddShortcut(new ShortCutClass { Name = "b" });
			// A duplicate name is accepted.
			p.AddShortcut(new ShortCutClass { Name = "a" });
			Assert.Single(before);
			Assert.True(p.FindShortcut("b"));
			// Lookup is case sensitive.
			Assert.False(p.FindShortcut("B"));

			// An index past the end removes nothing.
			p.RemoveShortcut(5);
			Assert.Equal(new[] { "a", "b", "a" }, Names(p));
			p.RemoveShortcut(1);
			Assert.Equal(new[] { "a", "a" }, Names(p));
			// Removing by name drops every shortcut with that name.
			p.RemoveShortcut("a");
			Assert.Empty(p.Shortcut);
		}

		[Fact]
		public void MoveShortcutsUpAndDownButNotPastTheEnds()
		{
			QuickLaunchPrefs p = With("a", "b", "c");
			// Moving the first item up or the last one down changes nothing.
			p.MoveShortcutUp("a");
			p.MoveShortcutDown("c");
			Assert.Equal(new[] { "a", "b", "c" }, Names(p));
			p.MoveShortcutUp("c");
			Assert.Equal(new[] { "a", "c", "b" }, Names(p));
			p.MoveShortcutDown("a");
			Assert.Equal(new[] { "c", "a", "b" }, Names(p));
		}

		[Fact]
		public void ExceptionsAreAddedFoundAndRemoved()
		{
			QuickLaunchPrefs p = new QuickLaunchPrefs();
			// Exceptions is set up before any of its methods are called.
			p.InitializeExceptions();
			Assert.False(p.Exceptions.FindException("x"));
			p.Exceptions.AddException("x");
			p.Exceptions.AddException("y");
			Assert.True(p.Exceptions.FindException("x"));
			p.Exceptions.RemoveException("x");
			Assert.False(p.Exceptions.FindException("x"));
			Assert.True(p.Exceptions.FindException("y"));
		}
	}
}
