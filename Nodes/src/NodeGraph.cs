/*
 * Keeps a graph of nodes and the wires between their end points, and saves or restores it as XML.
 * AddNode hands each node this graph and the shared environment, and wires are kept unique by
 * Name. ToXDocument writes every node with its registered type name, position and own settings,
 * then every wire as node list positions plus end point names. Read rebuilds the nodes first, in
 * document order, so those positions resolve, and then adds the wires. Threshold, 0.5 by default,
 * is exposed again as TruthThreshold.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Mono.Addins;
using Mellenia.PluginApi;

namespace Nodes
{
	public partial class NodeGraph : ITestGraph
	{
		/// <summary>
		/// List order is meaningful, because a node's position is how saved wires refer to it.
		/// </summary>
		List<ITestNode> nodes;

		List<EndPointBinding> inputs;

		readonly SerialTestEnvironment environment;

		/// <summary>
		/// An empty graph whose nodes run under <paramref name="environment"/>. A value of 0.5 or
		/// more counts as true.
		/// </summary>
		public NodeGraph (SerialTestEnvironment environment)
		{
			nodes = new List<ITestNode> ();
			inputs = new List<EndPointBinding> ();
			this.environment = environment;
			Threshold = 0.5;
		}

		public IEnumerable<ITestNode> TestNodes  {
			get {
				return nodes;
			}
		}

		public void AddNode (ITestNode node)
		{
			nodes.Add (node);
			node.Graph = this;
			node.Environment = environment;
		}

		/// <summary>
		/// Only the node list changes; wires that refer to the node stay in inputs until RemoveEdge
		/// removes them.
		/// </summary>
		public void RemoveNode (ITestNode node)
		{
			nodes.Remove (node);
		}

		public IEnumerable<EndPointBinding> Inputs  {
			get {
				return inputs;
			}
		}

		public void AddIfAbsent (EndPointBinding input)
		{
			// A binding whose Name equals a stored one is ignored, so the first one added wins;
			// Read goes through here, so repeated wires in a file are dropped.
			if (inputs.Any (c=>c.Name.Equals (input.Name)))
				return;
			inputs.Add (input);
		}

		public void RemoveEdge (EndPointBinding input)
		{
			inputs.Remove (input);
		}

		public bool IsSerialInput { get; set; }
		public bool IsPaused { get; set; }
		public double Threshold { get; set; }
		public double Mass { get; set; }
		public int Count { get; set; }
		public string WorkingDir { get; set; }
		public double SourceY { get; set; }
		public double Gain { get; set; }
		public double Precision { get; set; }
		public double Bias { get; set; }
		public double Limit { get; set; }

		public double TruthThreshold {
			get { return Threshold; }
		}

		public bool NodeHasInputWired (ITestNode node, TestEndPoint endPoint)
		{
			// True when any wire ends at this node on this end point.
			return inputs.Any (c => c.Second == node && c.SecondUsed == endPoint);
		}

		/// <summary>
		/// An unregistered node type throws IOException inside ToXDocument, so Export never reaches
		/// Save and writes nothing.
		/// </summary>
		private static string GetNodeName (Type type)
		{
			string nodeName = type.GetNodeName ();
			if (nodeName == null) {
				throw new IOException ();
			}
			return nodeName;
		}

		private static Type GetNodeType (string name)
		{
			Type type = TestNodeLoader.GetTypeFromName (name);
			if (type == null) {
				throw new IOException ();
			}
			return type;
		}

		public static NodeGraph Load (SerialTestEnvironment environment, string file)
		{
			using (var reader = new StreamReader (file)) {
				return Read (environment, XDocument.Load (reader));
			}
		}

		public void Export (string file)
		{
			ToXDocument ().Save (file);
		}

		/// <summary>
		/// Reads a graph written by <see cref="ToXDocument"/>: each node by its XML name, placed at
		/// X, Y and given its own settings, then each wire between two nodes by index and end point
		/// name.
		/// </summary>
		public static NodeGraph Read (SerialTestEnvironment environment, XDocument document)
		{
			var graph = new NodeGraph (environment);
			foreach (XElement element in document.Root.Elements ("Node")) {
				var node = (ITestNode)Activator.CreateInstance (GetNodeType ((string)element.Attribute ("Type") ?? ""));
				node.X = (double)element.Attribute ("X");
				node.Y = (double)element.Attribute ("Y");
				// The node is added before Deserialize, so its Graph and Environment are already
				// set while it reads its settings.
				graph.AddNode (node);
				node.Deserialize (element);
			}
			// Wires are read only after all nodes exist; a From or To outside the node list throws
			// ArgumentOutOfRangeException.
			foreach (XElement element in document.Root.Elements ("Wire")) {
				graph.AddIfAbsent (new EndPointBinding {
					First = graph.nodes [(int)element.Attribute ("From")],
					FirstUsed = GetEndPoint ((string)element.Attribute ("Output")),
					Second = graph.nodes [(int)element.Attribute ("To")],
					SecondUsed = GetEndPoint ((string)element.Attribute ("Input"))
				});
			}
			return graph;
		}

		public XDocument ToXDocument ()
		{
			var root = new XElement ("Graph");
			foreach (ITestNode node in nodes) {
				var element = new XElement ("Node", new XAttribute ("Type", GetNodeName (node.GetType ())),
					new XAttribute ("X", node.X), new XAttribute ("Y", node.Y));
				node.Serialize (element);
				root.Add (element);
			}
			foreach (EndPointBinding input in inputs) {
				root.Add (new XElement ("Wire",
					new XAttribute ("From", nodes.IndexOf (input.First)), new XAttribute ("Output", input.FirstUsed.Name),
					new XAttribute ("To", nodes.IndexOf (input.Second)), new XAttribute ("Input", input.SecondUsed.Name)));
			}
			return new XDocument (root);
		}

		private static TestEndPoint GetEndPoint (string name)
		{
			// A missing Output or Input attribute gives null and is rejected the same way as an
			// unknown name.
			TestEndPoint endPoint = name == null ? null : TestNodeLoader.GetEndPoint (name);
			if (endPoint == null) {
				// A wire naming an end point no plug-in provides cannot be restored.
				throw new IOException ();
			}
			return endPoint;
		}

		internal static void WriteMessage (string format, object argument, int key1, int key2)
		{
			Console.WriteLine (format, argument);
		}
	}
}
