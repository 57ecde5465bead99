/*
 * Raises a configurable base to the power of each waveform sample, with e as the default base. The
 * base is clamped to be non-negative in its setter. It is saved to and restored from one XML
 * attribute, edited through an options dialog whose accepted change is recorded in the GUI
 * history, and shown in the node description.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes
{
	[TestNode ("ExponentOp")]
	[TestAddMenuItem ("Math\0Exponent")]
	public class ExponentNode : WaveformNode
	{
		public ExponentNode()
		{
			Base = 2.718281828459045;
		}
		
		double baseVar;
		public double Base {
			get { return baseVar; }
			// Negative bases become 0, for example -3 becomes 0, which stops Math.Pow from
			// returning NaN for a negative base raised to a fractional power.
			set { baseVar = Math.Max(0, value); }
		}
		
		protected override double Transform (double value)
		{
			return Math.Pow (Base, value);
		}
		
		public override void Deserialize (XElement value)
		{
			// Loading goes through the Base setter, so a stored negative value is also clamped to
			// 0.
			Base = (double)value.Attribute (IntegratorNode2.DecodeSeventhTable (1833298782));
		}
		
		public override void Serialize (XElement value)
		{
			value.SetAttributeValue (IntegratorNode2.DecodeSeventhTable (1833298782), Base);
		}
		
		public override void ShowOptions (IConfigGui gui)
		{
			object[] result = gui.ShowOptions (new OptionsQuery (
				PortUtilities.DecodeStringA (109460583), 
				ToggleButtonNode.MakeNumericField (new TextBoxField (IntegratorNode2.DecodeFourthTable (1205728962), Base), 45, 45)));
			// A null result means the dialog returned no values, so nothing is changed or
			// recorded.
			if (result == null)
				return;
			var history = gui.History;
			var target = this;
			var newValue = (double)result[0];
			history.RecordSet (target, newValue, o => o.Base, (o, v) => o.Base = v);
		}
		
		internal static int ComputeHash (object value, int key1, int key2)
		{
			return value.GetHashCode ();
		}

        public override IEnumerable<string> Description
        {
            get {
				yield return IntegratorNode2.DecodeSixthTable (1796000969);
				yield return IntegratorNode2.DecodeSeventhTable (1833298768) + Base.ToString (PortUtilities.DecodeStringB (1081917176));
			}
        }
    }
}
