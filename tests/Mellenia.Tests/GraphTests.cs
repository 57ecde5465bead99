using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Nodes;
using PidController;
using Xunit;

namespace Mellenia.Tests
{
	/// <summary>The graph model: a NodeGraph run by a SerialTestEnvironment, saved and read back, and the node-type tables.</summary>
	public class GraphTests
	{
		static EndPointBinding Wire (NodeGraph graph, ITestNode from, TestEndPoint output, ITestNode to, TestEndPoint input)
		{
			var wire = new EndPointBinding { First = from, FirstUsed = output, Second = to, SecondUsed = input };
			graph.AddIfAbsent (wire);
			return wire;
		}

		static T Add<T> (NodeGraph graph, T node) where T : ITestNode
		{
			graph.AddNode (node);
			return node;
		}

		[Fact]
		public void RunCarriesOutputsToInputsEachPass ()
		{
			var env = new SerialTestEnvironment ();
			NodeGraph graph = env.Port;
			var scale = Add (graph, new ScaleNode { Factor = 2 });
			var neg = Add (graph, new NegateNode ());
			var a = Add (graph, new ConstantNode { Value = 0.8 });
			var b = Add (graph, new ConstantNode { Value = 0.3 });
			var xor = Add (graph, new XorOperatorNode ());
			var range = Add (graph, new SetRangeNode { OutputMax = 10, OutputMin = 0 });
			var sw = Add (graph, new SwitchNode ());
			var sum = Add (graph, new AddNode ());
			var toggle = Add (graph, new ToggleButtonNode { Invert = true });
			var onOff = Add (graph, new OnOffNode ());
			var box = Add (graph, new TextBoxNode { Text = "0.75" });
			var binary = Add (graph, new ConvertToBinaryNode ());
			var timer = Add (graph, new TimerNode { Duration = 1000 });
			var sine = Add (graph, new SineNode ());
			var pid = Add (graph, new PidNode { Ki = 0.5 });
			var serial = Add (graph, new SimplifiedSerialNode ());
			Wire (graph, neg, TestEndPoints.Result, scale, TestEndPoints.Value);
			Wire (graph, a, TestEndPoints.Result, neg, TestEndPoints.Value);
			Wire (graph, a, TestEndPoints.Result, xor, TestEndPoints.Value1);
			Wire (graph, b, TestEndPoints.Result, xor, TestEndPoints.Value2);
			Wire (graph, xor, TestEndPoints.Result, range, TestEndPoints.Value);
			Wire (graph, a, TestEndPoints.Result, sw, TestEndPoints.Control);
			Wire (graph, b, TestEndPoints.Result, sw, TestEndPoints.Input1);
			Wire (graph, neg, TestEndPoints.Result, sw, TestEndPoints.Input2);
			Wire (graph, a, TestEndPoints.Result, sum, TestEndPoints.Value1);
			Wire (graph, b, TestEndPoints.Result, sum, TestEndPoints.Value2);
			Wire (graph, toggle, TestEndPoints.Set, onOff, TestEndPoints.Become1);
			Wire (graph, a, TestEndPoints.Result, toggle, TestEndPoints.Text);
			Wire (graph, box, TestEndPoints.Value, binary, TestEndPoints.Value);
			Wire (graph, b, TestEndPoints.Result, sine, TestEndPoints.Amplitude);
			Wire (graph, a, TestEndPoints.Result, pid, PidEndPoints.Setpoint);
			Wire (graph, b, TestEndPoints.Result, pid, PidEndPoints.Measurement);
			// A second wire into a wired input is not added.
			Wire (graph, b, TestEndPoints.Result, neg, TestEndPoints.Value);
			Assert.Equal (16, graph.Inputs.Count ());

			env.BeginRun (false);
			for (int i = 0; i < 200 && env.Elapsed < 0.05; i++)
				Thread.Sleep (10);
			Assert.Equal (TestMode.Simulating, env.Mode);
			env.StopRun ();
			Assert.Equal (TestMode.Editing, env.Mode);
			Assert.True (env.Elapsed > 0);

			Assert.Equal (-1.6, scale.QueryValue (TestEndPoints.Result), 9);
			Assert.Equal (0.7, xor.QueryValue (TestEndPoints.Result), 9);
			Assert.Equal (8.5, range.QueryValue (TestEndPoints.Result), 9);
			Assert.Equal (-0.8, sw.QueryValue (TestEndPoints.Output), 9);
			Assert.Equal (1.1, sum.QueryValue (TestEndPoints.Result), 9);
			Assert.Equal (1, onOff.QueryValue (TestEndPoints.Output));
			Assert.Equal ("0.800", toggle.DisplayText);
			Assert.Equal (1, binary.QueryValue (TestEndPoints.Result));
			Assert.Equal (env.Elapsed, timer.QueryValue (TestEndPoints.CountUp), 9);
			Assert.Equal (env.Elapsed % 1, sine.QueryValue (TestEndPoints.Position), 6);
			Assert.Equal (0.3 * Math.Sin (2 * Math.PI * sine.QueryValue (TestEndPoints.Position)), sine.QueryValue (TestEndPoints.Value), 9);
			Assert.Equal (0.5 + 0.5 * 0.5 * env.Elapsed, pid.QueryValue (PidEndPoints.Command), 9);
			Assert.NotNull (serial.Error);
			Assert.Equal (0, serial.QueryValue (TestEndPoints.Motor1));
			// The wired setting is left out of the header.
			Assert.Equal (3, sine.Description.Count ());
			Assert.True (graph.NodeHasInputWired (sine, TestEndPoints.Amplitude));
			Assert.False (graph.NodeHasInputWired (sine, TestEndPoints.Frequency));
		}

		[Fact]
		public void SavedGraphReadsBackTheSame ()
		{
			AddinLoader.LoadAddins ();
			var env = new SerialTestEnvironment ();
			var graph = new NodeGraph (env);
			var square = Add (graph, new SquareNode { Frequency = 3, Phase = 45, DutyCycle = 20 });
			var sw = Add (graph, new SwitchNode { Threshold = 0.2, ResetLevel = 0.9 });
			var box = Add (graph, new TextBoxNode { Text = "abc", X = 10, Y = 20 });
			var toggle = Add (graph, new ToggleButtonNode { Invert = true, Width = 120 });
			var pid = Add (graph, new PidNode { Kp = 3 });
			Add (graph, new ScaleNode { Factor = 2.5 });
			Add (graph, new SyRenMotorNode ()).PortInfo.PortName = "COM3";
			Add (graph, new SimplifiedSerialNode ()).PortInfo.BaudRate = 2400;
			Wire (graph, square, TestEndPoints.Value, sw, TestEndPoints.Control);
			Wire (graph, toggle, TestEndPoints.Set, sw, TestEndPoints.Input2);
			Wire (graph, box, TestEndPoints.Value, pid, PidEndPoints.Setpoint);
			string file = Path.GetTempFileName ();
			try {
				graph.Export (file);
				NodeGraph loaded = NodeGraph.Load (env, file);
				Assert.Equal (graph.TestNodes.Select (n => n.GetType ()), loaded.TestNodes.Select (n => n.GetType ()));
				Assert.True (XNode.DeepEquals (graph.ToXDocument (), loaded.ToXDocument ()));
				Assert.All (loaded.TestNodes, n => Assert.Same (loaded, n.Graph));
				Assert.All (loaded.TestNodes, n => Assert.Same (env, n.Environment));
				Assert.True (loaded.NodeHasInputWired (loaded.TestNodes.ElementAt (1), TestEndPoints.Input2));
				Assert.True (((ToggleButtonNode)loaded.TestNodes.ElementAt (3)).Invert);
			} finally {
				File.Delete (file);
			}
			var unknown = new XDocument (new XElement ("Graph", new XElement ("Node", new XAttribute ("Type", "NoSuchNode"), new XAttribute ("X", 0), new XAttribute ("Y", 0))));
			Assert.Throws<IOException> (() => NodeGraph.Read (env, unknown));
		}

		[Fact]
		public void LoaderListsEveryNodeTypeWithMenuPathAndEveryEndPoint ()
		{
			AddinLoader.LoadAddins ();
			var types = new[] { typeof (NegateNode).Assembly, typeof (PidNode).Assembly }
				.SelectMany (a => a.GetTypes ())
				.Where (t => !t.IsAbstract && t.GetCustomAttribute<TestNodeAttribute> () != null).ToList ();
			Assert.True (types.Count > 30);
			foreach (Type type in types) {
				string name = type.GetCustomAttribute<TestNodeAttribute> ().XmlName;
				Assert.Equal (type, TestNodeLoader.GetTypeFromName (name));
				Assert.Equal (name, type.GetNodeName ());
				Assert.Equal (type.GetCustomAttributes<TestAddMenuItemAttribute> ().Select (m => m.Description),
					AddinLoader.AddItemTypes.Where (i => i.Type == type).Select (i => i.Attribute.Description));
				var node = (ITestNode)Activator.CreateInstance (type);
				new NodeGraph (null).AddNode (node);
				Assert.NotNull (node.Description.ToList ());
				foreach (TestEndPoint endPoint in node.AvailableInput.Concat (node.AvailableOutput))
					Assert.Same (endPoint, TestNodeLoader.GetEndPoint (endPoint.Name));
			}
			foreach (Type table in new[] { typeof (TestEndPoints), typeof (PidEndPoints) })
				foreach (TestEndPoint endPoint in PluginHelper.EndPointsFromType (table))
					Assert.Contains (endPoint, AddinLoader.AllEndPoints);
		}
	}
}
