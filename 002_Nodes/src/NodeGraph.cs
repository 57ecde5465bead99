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
		List<ITestNode> nodes;

		List<EndPointBinding> inputs;

		public IEnumerable<ITestNode> TestNodes  {
			get {
				return nodes;
			}
		}

		public void AddNode (ITestNode t)
		{
			nodes.Add (t);
		}

		public IEnumerable<EndPointBinding> Inputs  {
			get {
				return inputs;
			}
		}

		public void AddIfAbsent (EndPointBinding input)
		{
			// Names are compared exactly, so a second binding with the same name is silently
			// dropped and the first is kept.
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

		private static string GetType (Type t)
		{
			string nodeName = t.GetNodeName ();
			if (nodeName == null) {
				// A type without a node name cannot be written to the file, so saving fails with
				// an IOException.
				throw new IOException ();
			}
			return nodeName;
		}

		private static Type GetType (string s)
		{
			Type t = TestNodeLoader.GetTypeFromName (s);
			if (t == null) {
				// An unknown type name in a saved file aborts loading with an IOException rather
				// than skipping the node.
				throw new IOException ();
			}
			return t;
		}

		public static NodeGraph Load (SerialTestEnvironment environment, string file)
		{
			// The reader is disposed once the document is parsed, even when Read throws.
			using (var reader = new StreamReader (file)) {
				return Read (environment, XDocument.Load (reader));
			}
		}

		public void Export (string file)
		{
			ToXDocument ().Save (file);
		}
	}
}
