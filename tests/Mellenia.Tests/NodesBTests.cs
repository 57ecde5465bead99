using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Nodes;
using Xunit;

namespace Mellenia.Tests
{
	/// <summary>The built-in nodes Misc.cs .. XorOperatorNode.cs, each in a graph with a fixed time step.</summary>
	public class NodesBTests
	{
		static TestEndPoint E (string name) => (TestEndPoint)typeof (TestEndPoints).GetField (name).GetValue (null);

		static TestNode New (string type) => (TestNode)Activator.CreateInstance (typeof (NegateNode).Assembly.GetType ("Nodes." + type));

		/// <summary>Texts split on ';', with True/False as check box answers.</summary>
		static object[] Answers (string text) => text?.Split (';').Select (a => a == "True" || a == "False" ? (object)bool.Parse (a) : a).ToArray ();

		static XElement Save (TestNode node)
		{
			var element = new XElement ("Node");
			node.Serialize (element);
			return element;
		}

		/// <summary>Steps are split on '|', each "End=value,...*repeats".</summary>
		[Theory]
		[InlineData ("NegateNode", null, 0.1, "Value=2.5", "Result", -2.5)]
		[InlineData ("ScaleNode", "2", 0.1, "Value=3", "Result", 6)]
		[InlineData ("SetRangeNode", null, 0.1, "Value=0.3", "Result", 0.3)]
		[InlineData ("SetRangeNode", "-1;1;0;10", 0.1, "Value=0", "Result", 5)]
		[InlineData ("SetRangeNode", "-1;1;0;10", 0.1, "Value=5", "Result", 10)]
		[InlineData ("SetRangeNode", "1;1;0;10", 0.1, "Value=0.5", "Result", 0)]
		[InlineData ("ConvertToBinaryNode", "0.3;0.7", 0.1, "Value=0.8|Value=0.5", "Result", 1)]
		[InlineData ("ConvertToBinaryNode", "0.3;0.7", 0.1, "Value=0.2|Value=0.5", "Result", 0)]
		[InlineData ("AddNode", null, 0.1, "Value1=2,Value2=3", "Result", 5)]
		[InlineData ("XorOperatorNode", null, 0.1, "Value1=0.8,Value2=0.3", "Result", 0.7)]
		[InlineData ("XorOperatorNode", null, 0.1, "Value1=1,Value2=1", "Result", 0)]
		[InlineData ("SwitchNode", "0.3;0.7", 0.1, "Input1=1,Input2=2,Control=0.8|Control=0.5", "Output", 2)]
		[InlineData ("SwitchNode", "0.3;0.7", 0.1, "Input1=1,Input2=2,Control=0.2", "Output", 1)]
		[InlineData ("OnOffNode", null, 0.1, "Become1=1", "Output", 1)]
		[InlineData ("OnOffNode", null, 0.1, "Become1=1|Become1=0", "Output", 1)]
		[InlineData ("OnOffNode", null, 0.1, "Become1=1|Become1=0,Become0=1", "Output", 0)]
		[InlineData ("TimerNode", null, 0.3, "*3", "Edge", 0)]
		[InlineData ("TimerNode", null, 0.3, "*4", "Edge", 1)]
		[InlineData ("TimerNode", null, 0.3, "*5", "Level", 1)]
		[InlineData ("TimerNode", null, 0.3, "*5|Reset=1|Reset=0", "Level", 0)]
		[InlineData ("TimerNode", null, 0.3, "*2", "CountDown", 0.4)]
		[InlineData ("TimerNode", null, 0.3, "Period=2*4", "Edge", 0)]
		[InlineData ("TimerNode", null, 0.3, "Enable=0*5", "CountUp", 0)]
		[InlineData ("SineNode", "2;1;0", 0.25, "", "Value", 2)]
		[InlineData ("SineNode", "2;1;0", 0.25, "*3", "Value", -2)]
		[InlineData ("SineNode", "2;1;90", 0.25, "", "Value", 0)]
		[InlineData ("SineNode", "2;1;0", 0.25, "Amplitude=5", "Value", 5)]
		[InlineData ("SineNode", "2;1;0", 0.25, "*2|Reset=1", "Value", 0)]
		[InlineData ("TriangleWaveform", "2;1;0", 0.25, "", "Value", 2)]
		[InlineData ("SawtoothNode", "2;1;0", 0.25, "", "Value", 1)]
		[InlineData ("SquareNode", "2;1;0;50", 0.25, "", "Value", 2)]
		[InlineData ("SquareNode", "2;1;0;50", 0.25, "*3", "Value", -2)]
		[InlineData ("SquareNode", "2;1;0;20", 0.25, "", "Value", -2)]
		public void NodeComputes (string type, string answers, double deltaT, string steps, string output, double expected)
		{
			var node = New (type);
			new SerialTestEnvironment ().Port.AddNode (node);
			node.Environment = new FakeEnvironment { DeltaT = deltaT };
			if (answers != null)
				node.ShowOptions (new FakeGui { Answers = Answers (answers) });
			node.Reset ();
			foreach (string step in steps.Split ('|')) {
				string[] parts = step.Split ('*');
				for (int repeat = 0; repeat < (parts.Length > 1 ? int.Parse (parts [1]) : 1); repeat++) {
					foreach (string assignment in parts [0].Split (new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
						string[] pair = assignment.Split ('=');
						Assert.Contains (E (pair [0]), node.AvailableInput);
						node.ProvideValue (E (pair [0]), double.Parse (pair [1], CultureInfo.InvariantCulture));
					}
					node.Compute ();
					// A wired output is read every pass; switches with hysteresis update then.
					node.QueryValue (E (output));
				}
			}
			Assert.Contains (E (output), node.AvailableOutput);
			Assert.Equal (expected, node.QueryValue (E (output)), 9);
			Assert.NotEmpty (node.Description);
		}

		/// <summary>Every answer is saved, a copy reads the same settings, and undo restores the node.</summary>
		[Theory]
		[InlineData ("ScaleNode", "2.5")]
		[InlineData ("SetRangeNode", "-2;2;0;10")]
		[InlineData ("SwitchNode", "0.3;0.7")]
		[InlineData ("OnOffNode", "0.2;0.8")]
		[InlineData ("TimerNode", "3")]
		[InlineData ("ConvertToBinaryNode", "0.3;0.7")]
		[InlineData ("SineNode", "2;3;45")]
		[InlineData ("SquareNode", "2;3;45;25")]
		[InlineData ("TextBoxNode", "abc")]
		[InlineData ("ToggleButtonNode", "Var;True")]
		public void OptionsApplyWithUndoAndSettingsRoundTrip (string type, string answers)
		{
			var node = New (type);
			string before = Save (node).ToString ();
			var gui = new FakeGui { Answers = Answers (answers) };
			node.ShowOptions (gui);
			XElement after = Save (node);
			foreach (object answer in gui.Answers)
				Assert.Contains (after.Attributes (), a => string.Equals (a.Value, answer.ToString (), StringComparison.OrdinalIgnoreCase));
			var copy = New (type);
			copy.Deserialize (new XElement (after));
			Assert.Equal (after.ToString (), Save (copy).ToString ());
			gui.history.UndoAll ();
			Assert.Equal (before, Save (node).ToString ());
		}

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
			Assert.Equal ("x", ((TextNodeBase)box).OffsetY);

			var toggle = new ToggleButtonNode { OffsetY = true };
			toggle.Reset ();
			Assert.Equal (1, toggle.QueryValue (TestEndPoints.Set));
			toggle.ProvideValue (TestEndPoints.Text, 2.5);
			Assert.Equal ("2.500", ((TextNodeBase)toggle).OffsetY);
			toggle.Reset ();
			Assert.Equal ("Toggle Button", ((TextNodeBase)toggle).OffsetY);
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
