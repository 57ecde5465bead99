/*
 * Takes the logarithm of each waveform sample in a configurable base, with e as the default base.
 * Setting the base also caches the reciprocal of its base-10 logarithm, so each sample costs one
 * Math.Log10 call and one multiply. The base is saved as an XML attribute, edited through a dialog
 * recorded in the GUI history, and shown in the description.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes
{
	[TestNode ("LogarithmOp")]
	[TestAddMenuItem ("Math\0Logarithm")]
	public class LogarithmNode : WaveformNode
	{
		public LogarithmNode()
		{
			LogBase = 2.718281828459045;
		}
		
		double baseVar;
		double baseVarForInv;
		public double LogBase { 
			get { return baseVar; }
			set {
				// Bases below 0.01 are raised to 0.01. A base of 1 has a Math.Log10 of 0, so the
				// cached factor becomes positive infinity.
				baseVar = Math.Max(0.01, value);
				baseVarForInv = 1/Math.Log10 (baseVar);
			}
		}
		
		protected override double Transform(double value)
		{
			// This uses the change-of-base rule log_b(x) = log10(x) / log10(b); with base 10 and x
			// = 100 it gives 2 * 1 = 2. Inputs at or below 0 become 0, and Math.Log10(0) makes the
			// result infinite.
			return Math.Log10(Math.Max(0, value)) * baseVarForInv;
		}
		
		public override void Deserialize (XElement value)
		{
			LogBase = (double)value.Attribute (IntegratorNode2.DecodeSeventhTable (1833298782));
		}
		
		public override void Serialize (XElement value)
		{
			value.SetAttributeValue (IntegratorNode2.DecodeSeventhTable (1833298782), LogBase);
		}
		
		public override void ShowOptions (IConfigGui gui)
		{
			object[] result = gui.ShowOptions (new OptionsQuery (
				PortUtilities.DecodeStringA (109460583), 
				ToggleButtonNode.MakeNumericField (new TextBoxField (IntegratorNode2.DecodeFourthTable (1205728962), LogBase), 562, 562)));
			if (result == null)
				return;
			var history = gui.History;
			var target = this;
			var newValue = (double)result[0];
			history.RecordSet (target, newValue, o => o.LogBase, (o, v) => o.LogBase = v);
		}
		
        public override IEnumerable<string> Description
        {
            get {
				yield return IntegratorNode2.DecodeSixthTable (1796000970);
				yield return IntegratorNode2.DecodeSeventhTable (1833298768) + LogBase.ToString (PortUtilities.DecodeStringB (1081917176));
			}
        }
    }
}
