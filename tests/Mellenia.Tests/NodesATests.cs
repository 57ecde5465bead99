using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Nodes;
using Xunit;

namespace Mellenia.Tests
{
	/// <summary>The built-in nodes, each stepped with a fixed time step, the calibration curve and the settings profiles.</summary>
	public class NodesATests
	{
		static TestEndPoint E (string name) => (TestEndPoint)typeof (TestEndPoints).GetField (name).GetValue (null);

		static TestNode New (string type) => (TestNode)Activator.CreateInstance (typeof (ConstantNode).Assembly.GetType ("Nodes." + type));

		/// <summary>Texts split on ';', with True/False as check box answers.</summary>
		static object[] Answers (string text) => text?.Split (';').Select (a => a == "True" || a == "False" ? (object)bool.Parse (a) : a).ToArray ();

		static XElement Save (TestNode node)
		{
			var element = new XElement ("Node");
			node.Serialize (element);
			return element;
		}

		/// <summary>
		/// Each node in a graph, set up through its options dialog, then stepped: steps are split on '|',
		/// each "End=value,...*repeats".
		/// </summary>
		[Theory]
		[InlineData ("BinaryAndNode", null, 0.1, "Value1=0.3,Value2=0.8", "Result", 0.3)]
		[InlineData ("BinaryAndNode", null, 0.1, "Value1=1,Value2=0", "Result", 0)]
		[InlineData ("BinaryNotNode", null, 0.1, "Value=0.3", "Result", 0.7)]
		[InlineData ("ByteToBitsNode", null, 0.1, "Byte=5", "Bit3", 1)]
		[InlineData ("ByteToBitsNode", null, 0.1, "Byte=5", "Bit2", 0)]
		[InlineData ("ByteToBitsNode", null, 0.1, "Byte=2.5", "Bit2", 1)]
		[InlineData ("FloorOperation", null, 0.1, "Value=-2.3", "Integer", -3)]
		[InlineData ("FloorOperation", null, 0.1, "Value=-2.3", "Fraction", 0.7)]
		[InlineData ("ConstantNode", "2.5", 0.1, "", "Result", 2.5)]
		[InlineData ("ExponentNode", "2", 0.1, "Value=3", "Result", 8)]
		[InlineData ("ExponentNode", "-1", 0.1, "Value=3", "Result", 0)]
		[InlineData ("LogarithmNode", "10", 0.1, "Value=100", "Result", 2)]
		[InlineData ("LogarithmNode", "10", 0.1, "Value=0", "Result", double.NegativeInfinity)]
		[InlineData ("LimitNode", null, 0.1, "Value=3.5", "Result", 1)]
		[InlineData ("LimitNode", "-5;5", 0.1, "Value=-7", "Result", -5)]
		[InlineData ("DerivativeNode", null, 0.5, "Input=2|Input=5", "Output", 6)]
		[InlineData ("IntegralNode", null, 0.1, "Input=1*10", "Output", 1)]
		[InlineData ("IntegralNode", null, 0.1, "Input=1*200", "Output", 10)]
		[InlineData ("IntegralNode", "-10;10;3", 0.1, "Input=1*5|Reset=1", "Output", 3)]
		[InlineData ("CounterNode", null, 0.01, "*100", "Value", 1)]
		[InlineData ("CounterNode", null, 0.01, "Enable=0*5", "Value", 0)]
		[InlineData ("CounterNode", null, 0.01, "*5|Reset=1", "Value", 0.01)]
		[InlineData ("HighPassFilterNode", "1", 0.25, "Input=0|Input=1", "Output", 0.8)]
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
		[InlineData ("OnOffNode", "0.2;0.8", 0.1, "Become1=0.5", "Output", 1)]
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
					node.Prepare ();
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
			Assert.NotNull (node.Description.ToList ());
		}

		[Theory]
		[InlineData ("ConstantNode", "2.5")]
		[InlineData ("ExponentNode", "3")]
		[InlineData ("LogarithmNode", "3")]
		[InlineData ("LimitNode", "-5;5")]
		[InlineData ("IntegralNode", "-2;2;1")]
		[InlineData ("HighPassFilterNode", "0.5")]
		[InlineData ("ButtonTestNode", "Go")]
		[InlineData ("GuiLabelNode", "Hi")]
		[InlineData ("CheckBoxNode", "Var;True")]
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
			Assert.NotEqual (before, after.ToString ());
			var copy = New (type);
			copy.Deserialize (after);
			Assert.Equal (after.ToString (), Save (copy).ToString ());
			gui.history.UndoAll ();
			Assert.Equal (before, Save (node).ToString ());
		}

		[Fact]
		public void OscillatorDialogShowsEachValueUnderItsName ()
		{
			var gui = new FakeGui ();
			new SquareNode { Frequency = 3, Phase = 45 }.ShowOptions (gui);
			Assert.Equal (new[] { "3", "45" }, new[] { "Frequency", "Phase" }.Select (name => (string)gui.LastQuery.Fields.Single (f => f.Message == name).Value));
		}

		[Fact]
		public void NumericDialogRejectsTextAndCancelChangesNothing ()
		{
			var node = new ConstantNode { Value = 1 };
			Assert.Throws<ArgumentException> (() => node.ShowOptions (new FakeGui { Answers = new object[] { "abc" } }));
			node.ShowOptions (new FakeGui ());
			Assert.Equal (1, node.Value);
		}

		[Fact]
		public void GuiNodesFollowTheirControls ()
		{
			var env = new FakeEnvironment { DeltaT = 0.02 };
			var button = new ButtonTestNode { Environment = env };
			button.Reset ();
			button.Start ();
			button.Stop ();
			var set = Enumerable.Range (0, 4).Select (i => { button.Compute (); return button.QueryValue (TestEndPoints.Set); }).ToArray ();
			Assert.Equal (new double[] { 1, 1, 1, 0 }, set);
			Assert.Equal (new[] { button.Text }, button.Description);
			button.ProvideValue (TestEndPoints.Text, 2.5);
			Assert.Equal ("2.500", button.DisplayText);

			var label = new GuiLabelNode ();
			Assert.Equal (new[] { "Hello World!" }, label.Description);
			label.ProvideValue (TestEndPoints.Text, 1);
			Assert.Equal ("1.000", label.DisplayText);

			var check = new CheckBoxNode ();
			check.Invert = true;
			check.Reset ();
			Assert.Equal (1, check.QueryValue (TestEndPoints.Set));
			Assert.Contains (TestEndPoints.Set, check.AvailableOutput);

			var slider = new GuiSlider (true) { Value = 0.3 };
			slider.Reset ();
			Assert.Equal (0.3, slider.QueryValue (TestEndPoints.Value));
			slider.Position = 0.6;
			Assert.Equal (0.6, slider.QueryValue (TestEndPoints.Value));
			var reloaded = new GuiSlider ();
			reloaded.Deserialize (Save (slider));
			Assert.True (reloaded.Horizontal);
			Assert.False (new GuiSlider ().Horizontal);

			MouseInputNode.CursorX = 10;
			MouseInputNode.CursorY = 20;
			var mouse = new MouseInputNode ();
			Assert.Equal (new double[] { 10, 20 }, mouse.AvailableOutput.Select (mouse.QueryValue));
		}

		[Fact]
		public void GraphRunCarriesValuesAlongWires ()
		{
			var env = new SerialTestEnvironment ();
			var graph = env.Port;
			var low = new ConstantNode { Value = 0.3 };
			var high = new ConstantNode { Value = 0.8 };
			var and = new BinaryAndNode ();
			var not = new BinaryNotNode ();
			var counter = new CounterNode ();
			var integral = new IntegralNode ();
			foreach (TestNode node in new TestNode[] { not, counter, integral, and, low, high })
				graph.AddNode (node);
			void Wire (TestNode from, string output, TestNode to, string input) =>
				graph.AddIfAbsent (new EndPointBinding { First = from, FirstUsed = E (output), Second = to, SecondUsed = E (input) });
			Wire (low, "Result", and, "Value1");
			Wire (high, "Result", and, "Value2");
			Wire (and, "Result", not, "Value");
			Wire (high, "Result", integral, "Input");
			env.BeginRun (false);
			// Elapsed grows from the second pass on, once the first has carried the values.
			for (int i = 0; i < 300 && env.Elapsed == 0; i++)
				Thread.Sleep (10);
			env.StopRun ();
			Assert.Equal (0.7, not.QueryValue (TestEndPoints.Result), 9);
			Assert.True (env.Elapsed > 0);
			Assert.Equal (env.Elapsed, counter.QueryValue (TestEndPoints.Value), 9);
			Assert.Equal (0.8 * env.Elapsed, integral.QueryValue (TestEndPoints.Output), 9);
		}

		[Fact]
		public void LoaderListsTheseNodeTypesWithMenuPaths ()
		{
			AddinLoader.LoadAddins ();
			Assert.Equal (typeof (ConstantNode), TestNodeLoader.GetTypeFromName ("ConstantOp"));
			Assert.Equal ("GuiSlider", typeof (GuiSlider).GetNodeName ());
			var items = AddinLoader.AddItemTypes.ToList ();
			Assert.Equal (new[] { "Math\0Binary\0And", "Math\0Minimum" },
				items.Where (i => i.Type == typeof (BinaryAndNode)).Select (i => i.Attribute.Description).OrderBy (d => d));
			Assert.Equal (new object[] { false, true },
				items.Where (i => i.Type == typeof (GuiSlider)).OrderBy (i => i.Attribute.Description.Length).Select (i => i.Attribute.ConstructorParams [0]));
			foreach (var type in new[] { typeof (HighPassFilterNode), typeof (MouseInputNode), typeof (JoystickNode), typeof (DataLoggerNode), typeof (CheckBoxNode) })
				Assert.Contains (items, i => i.Type == type);
			Assert.Contains (TestEndPoints.Bit8, AddinLoader.AllEndPoints);
		}

		static CalibrationTable Table (System.Collections.Generic.IEnumerable<CurveSegment> segments)
		{
			var table = new CalibrationTable ();
			table.Segments.Clear ();
			foreach (var segment in segments)
				table.Segments.Add (segment);
			return table;
		}

		[Fact]
		public void CurveSegmentsParseEvaluateAndSplit ()
		{
			var culture = Thread.CurrentThread.CurrentCulture;
			try {
				Thread.CurrentThread.CurrentCulture = new CultureInfo ("de-DE");
				var segment = CurveSegment.Parse ("LM:10:0.5,1");
				Assert.True (segment.Reversed && segment.Mirrored);
				Assert.Equal (10, segment.Start);
				Assert.Equal (new[] { 0.5, 1 }, segment.ControlPoints);
			} finally {
				Thread.CurrentThread.CurrentCulture = culture;
			}
			var line = new CurveSegment (10, 0, 1);
			Assert.Null (line.Subdivide (5, 20));
			var halves = line.Subdivide (15, 20);
			Assert.Equal (new[] { 10, 15 }, halves.Select (s => s.Start));
			Assert.Equal (halves [0].ControlPoints [1], halves [1].ControlPoints [0]);
			Assert.Equal (1, new CurveSegment (0, 3).Evaluate (0.5));
			Assert.Throws<NotSupportedException> (() => new CurveSegment (0, 1, 2, 3).Evaluate (0.5));
		}

		[Fact]
		public void CalibrationTableSamplesMirrorsAndFits ()
		{
			double[] samples = new CalibrationTable ().ComputeSamples ();
			Assert.Equal (0.98039, samples [255], 5);
			Assert.Equal (-samples [255], samples [0], 9);

			var table = CalibrationTable.FromString (":0:-1,-0.5;:64:0;:200:0.5,1");
			Assert.Equal (-0.5, table.ComputeSamples () [63], 9);
			Assert.Equal (1, table.FindSegmentAt (64));
			var rebalanced = Table (CalibrationTable.RebalanceSegments (table.Segments, true));
			Assert.Equal (new[] { 0, 64, 128, 192 }, rebalanced.Segments.Select (s => s.Start));
			Assert.Equal (1, rebalanced.ComputeSamples () [255], 9);
			var expanded = Table (CalibrationTable.ExpandSegments (table.Segments, false));
			Assert.Equal (expanded.ComputeSamples () [255], expanded.ComputeSamples () [0], 9);

			double[] line = Enumerable.Range (0, 256).Select (i => (i - 127.5) / 127.5).ToArray ();
			var fitted = CalibrationTable.BuildCurve (line, 0.99);
			Assert.Equal (new[] { 0, 128 }, fitted.Select (s => s.Start));
			Assert.All (fitted, s => Assert.Equal (2, s.ControlPoints.Length));
			Assert.Equal (line [3], Table (fitted).ComputeSamples () [3], 6);

			// The last point of a span counts in its fit: an outlier there gets its own segment.
			line [255] = 0.5;
			Assert.Equal (0.5, Table (CalibrationTable.BuildCurve (line, 0.9995)).ComputeSamples () [255], 9);
		}

		[Fact]
		public void ProfilesMapWriteAndReadSettings ()
		{
			Assert.IsType<CurveProfile> (ConverterRegistry.FindConverter (new BytePair (1, 0)));
			Assert.IsType<Sampler> (ConverterRegistry.FindConverter (new BytePair (5, 2)));
			Assert.Null (ConverterRegistry.FindConverter (new BytePair (99, 0)));

			var linear = new LinearMapper (0, 34, 0, 696);
			Assert.Equal (17, linear.Forward (348), 9);
			Assert.Equal (348, linear.Inverse (17), 9);

			var profile = new CurveProfile ();
			IMapping Mapping (TypedValue value) => ((ConvertedBinding)profile.GetBinding (new Slot (value, 0))).Source;
			Assert.Equal (2.362, Mapping (ParameterCatalog.Scale).Forward (3), 3);
			Assert.Equal (2.362, Mapping (ParameterCatalog.Scale).Forward (0), 3);
			Assert.Equal (1, Mapping (ParameterCatalog.Scale).Inverse (0));
			Assert.Equal (40, Mapping (ParameterCatalog.Reference).Inverse (2.5));

			var pair = new BytePair (1, 0);
			var buffer = new ByteBuffer (profile.GetBlockSize (pair));
			var defaults = profile.CreateDefaults ();
			profile.Write (pair, buffer, defaults);
			Assert.Equal (1000, buffer.GetByte (263) + 256 * buffer.GetByte (264));
			var read = profile.Read (pair, buffer);
			foreach (var entry in defaults)
				Assert.Equal ((double)entry.Value, (double)read.Get (entry.Key), 2);

			string file = Path.GetTempFileName ();
			try {
				var bag = new PropertyBag ();
				bag.Set (new Slot (ParameterCatalog.Gain, 0), 1.5);
				bag.Set (new Slot (ParameterCatalog.Ratio, 1), 2000.0);
				SettingsStorage.SaveDocument (profile, bag, file);
				SettingsProfile format;
				var loaded = SettingsStorage.LoadDocument (file, out format);
				Assert.IsType<CurveProfile> (format);
				Assert.Equal (bag.OrderBy (e => e.Key.Index), loaded.OrderBy (e => e.Key.Index));
				File.WriteAllText (file, "<mellenia formatVersion=\"99\" type=\"0\"><nodeStates/></mellenia>");
				Assert.Throws<IOException> (() => SettingsStorage.LoadDocument (file, out format));
			} finally {
				File.Delete (file);
			}
		}
	}
}
