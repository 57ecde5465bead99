/*
 * Rescales waveform values linearly from an input range onto an output range, clamping inputs
 * first. The four bounds are set by the constructor, read and written as XML attributes by
 * Deserialize and Serialize, and shown in Description. ShowOptions edits them and sends each
 * confirmed value through gui.History.RecordSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
using System.Xml.Linq;
namespace Nodes
{
	[TestAddMenuItem("Math\0Set Range")]
	[TestNode("SetRangeOp")]
	public class SetRangeNode : WaveformNode
	{
		/// <summary>
		/// The defaults map -1..1 onto -1..1, so values in that range pass through unchanged and
		/// values outside it are clamped to -1 or 1.
		/// </summary>
		public SetRangeNode()
			: base()
		{
			InputMin = -1.0;
			InputMax = 1.0;
			OutputMin = -1;
			OutputMax = 1;
		}
		protected override double Transform(double memberValue)
		{
			// If InputMax is not above InputMin, the fraction is forced to 0 instead of dividing
			// by zero or a negative span, so every input yields OutputMin.
			double val, val2;
			// first clamp input between bounds of input, because you cant project values out of domain
			val = Math.Max(InputMin, Math.Min(InputMax, memberValue));

			// calc percentage of value inside input range
			if (InputMax > InputMin)
				val2 = (val - InputMin) / (InputMax - InputMin);
			else
				val2 = 0;
			// Maps the clamped fraction linearly onto OutputMin..OutputMax. Example: input
			// range -1..1 and output 0..10, a value of 0 gives fraction 0.5 and returns 5.
			return OutputMin + val2 * (OutputMax - OutputMin);
		}
		public override void Deserialize(XElement element)
		{
			// Each explicit double conversion throws when its attribute is absent, and these names
			// must match the ones written in Serialize.
			InputMin = (double)element.Attribute("signal_minimum");
			InputMax = (double)element.Attribute("signal_maximum");
			OutputMin = (double)element.Attribute("specified_minimum");
			OutputMax = (double)element.Attribute("specified_maximum");
		}
		public override void Serialize(XElement element)
		{
			element.SetAttributeValue("signal_minimum", InputMin);
			element.SetAttributeValue("signal_maximum", InputMax);
			element.SetAttributeValue("specified_minimum", OutputMin);
			element.SetAttributeValue("specified_maximum", OutputMax);
		}
		public override void ShowOptions(IConfigGui gui)
		{
			object[] v;

			// The returned array follows the field order, so indices 0 to 3 are InputMin,
			// InputMax, OutputMin and OutputMax.
			v = gui.ShowOptions(
				new OptionsQuery("Scale and Offset",
					ToggleButtonNode.MakeNumericField(new TextBoxField("Signal Minimum", InputMin), 419, 419),
					ToggleButtonNode.MakeNumericField(new TextBoxField("Signal Maximum", InputMax), 743, 743),
					ToggleButtonNode.MakeNumericField(new TextBoxField("Specified Minimum", OutputMin), 262, 262),
					ToggleButtonNode.MakeNumericField(new TextBoxField("Specified Maximum", OutputMax), 588, 588)
				));

			// A null result leaves all four bounds unchanged.
			if (v != null)
			{
				gui.History.RecordSet(this, (double)v[0], node => node.InputMin, (node, value) => node.InputMin = value);
				gui.History.RecordSet(this, (double)v[1], node => node.InputMax, (node, value) => node.InputMax = value);
				gui.History.RecordSet(this, (double)v[2], node => node.OutputMin, (node, value) => node.OutputMin = value);
				gui.History.RecordSet(this, (double)v[3], node => node.OutputMax, (node, value) => node.OutputMax = value);
			}
		}
		public override IEnumerable<string> Description
		{
			get
			{
				// The first line is the category, matching the menu group.
				yield return "Math";
				yield return String.Format("Set Range From: {0} to {1}", InputMin, InputMax);
				yield return String.Format("Set Range To: {0} to {1}", OutputMin, OutputMax);
			}
		}
		public double InputMin
		{
			get;
			set;
		}
		public double InputMax
		{
			get;
			set;
		}
		public double OutputMin
		{
			get;
			set;
		}
		public double OutputMax
		{
			get;
			set;
		}
	}
}
