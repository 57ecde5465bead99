/*
 * Supplies a fixed number as a graph node. ComputeValue returns Value, and Serialize and
 * Deserialize keep it in a "Value" XML attribute. ShowOptions lets the user edit it through one
 * numeric field and records the change with the GUI history.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes
{
	[TestNode ("ConstantOp")]
	[TestAddMenuItem ("Math\0Constant")]
	public class ConstantNode : ValueNode
	{
		public override double ComputeValue ()
		{
			return Value;
		}

		public override void Deserialize (XElement Element)
		{
			// The explicit double conversion throws when the attribute is missing, so every saved
			// constant must carry Value.
			Value = (double)Element.Attribute ("Value");
		}

		public override void Serialize (XElement Element)
		{
			Element.SetAttributeValue ("Value", Value);
		}

		public override void ShowOptions (IConfigGui gui)
		{
			object[] vals = gui.ShowOptions (new OptionsQuery ("Constant", new IField[] {
				ToggleButtonNode.MakeNumericField (new TextBoxField ("Value", Value), 37, 37)
			}));
			if (vals == null) {
				return;
			}
			gui.History.RecordSet (this, (double)vals [0], d => d.Value, (d, f) => d.Value = f);
		}

		protected override TestEndPoint OutputEndPoint {
			get {
				return TestEndPoints.Result;
			}
		}

		public double Value { get; set; }

		internal static bool IsGraphValueTrue (ITestGraph graph, double value, int key1, int key2)
		{
			return graph.IsValueTrue (value);
		}

		internal static bool WaitOnLock (object obj, int key1, int key2)
		{
			return System.Threading.Monitor.Wait (obj);
		}

		public override IEnumerable<string> Description {
			get {
				yield return "Value";
				// ToString here uses the current culture, unlike the XML attribute text that
				// Serialize writes.
				yield return Value.ToString ();
			}
		}
	}
}
