using System;
using Mellenia.PluginApi;
using Nodes;
using Xunit;

namespace Mellenia.Tests
{
	/// <summary>Faults of single built-in nodes: the switch dialog, the text nodes, the recent files.</summary>
	public class NodesBTests
	{
		[Fact]
		public void SwitchDialogRejectsText ()
		{
			Assert.Throws<ArgumentException> (() => new SwitchNode ().ShowOptions (new FakeGui { Answers = new object[] { "abc", "1" } }));
		}

		[Fact]
		public void TextNodesShowAndAnswerTheirText ()
		{
			var box = new TextBoxNode ();
			box.ShowOptions (new FakeGui { Answers = new object[] { "0.25" } });
			Assert.Equal (0.25, box.QueryValue (TestEndPoints.Value));
			Assert.Equal (new[] { "0.25" }, box.Description);
			box.SetText ("x");
			Assert.Equal ("x", box.DisplayText);

			var toggle = new ToggleButtonNode { Invert = true };
			toggle.Reset ();
			Assert.Equal (1, toggle.QueryValue (TestEndPoints.Set));
			toggle.ProvideValue (TestEndPoints.Text, 2.5);
			Assert.Equal ("2.500", toggle.DisplayText);
			toggle.Reset ();
			Assert.Equal ("Toggle Button", toggle.DisplayText);
		}

		[Fact]
		public void RecentFilesKeepNineNewestFirst ()
		{
			var list = new RecentFileList (new System.Collections.Specialized.StringCollection ());
			int changes = 0;
			list.Changed += (s, e) => changes++;
			for (int i = 0; i < 10; i++)
				list.Add ("C:\\f" + i + ".mel");
			Assert.Equal (9, list.Count);
			Assert.Equal ("C:\\f9.mel", list [0]);
			list.Add ("c:\\F9.MEL");
			Assert.Equal (10, changes);
			list.Touch ("C:\\g.mel", "C:\\f5.mel");
			Assert.Equal (9, list.Count);
			Assert.Equal ("C:\\g.mel", list [4]);
			Assert.DoesNotContain ("C:\\f5.mel", list);
		}
	}
}
