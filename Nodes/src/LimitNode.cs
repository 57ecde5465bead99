/*
 * Limits each value passed to Transform to the range from lowerLimit to upperLimit, which starts
 * as -1 to 1. The two limits are saved as XML attributes, and the options dialog changes them
 * through the history helper.
 */
using System;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes
{
	[TestAddMenuItem("Math\0Limit")]
	[TestNode("LimitOp")]
	public class LimitNode : WaveformNode
	{
		private double lowerLimit;
		private double upperLimit;

		/// <summary>
		/// Constructor
		/// </summary>
		public LimitNode ( )
		{
			lowerLimit = -1.0;
			upperLimit = 1.0;
		}

		/// <summary>
		/// Performs the opertion
		/// </summary>
		protected override double Transform ( double value )
		{
			// Min is applied before Max. With limits -1 and 1, a value of 2.5 gives 1 and -3 gives
			// -1. If the lower limit is above the upper, the result is always lowerLimit: with
			// limits 2 and 1, a value of 0 gives 2.
			return Math.Max (lowerLimit, Math.Min (upperLimit, value));
		}

		/// <summary>
		/// Deserialize the node
		/// </summary>
		/// <param name="parent"></param>
		public override void Deserialize (XElement parent)
		{
			// A cast to a non-nullable double throws when the attribute is missing, so a saved
			// element must hold both limits.
			lowerLimit = (double) parent.Attribute (IntegratorNode2.DecodeSeventhTable (1833298754));
			upperLimit = (double) parent.Attribute (IntegratorNode2.DecodeFifthTable (1024955016));
		}

		/// <summary>
		/// Serialize the node to XML
		/// </summary>
		/// <param name="parent"></param>
		public override void Serialize (XElement parent)
		{
			// Uses the same attribute keys that Deserialize reads, so the two methods must change
			// together.
			parent.SetAttributeValue (IntegratorNode2.DecodeSeventhTable (1833298754), lowerLimit);
			parent.SetAttributeValue (IntegratorNode2.DecodeFifthTable (1024955016), upperLimit);
		}

		public override void ShowOptions (IConfigGui parentWindow)
		{
			object[] values = parentWindow.ShowOptions (new OptionsQuery ("Limits",
				new IField[] {
					ToggleButtonNode.MakeNumericField (new TextBoxField ("Lower limit:", lowerLimit), 67, 67),
					ToggleButtonNode.MakeNumericField (new TextBoxField ("Upper limit:", upperLimit), 584, 584)
				}));
			// A null result leaves both limits as they were.
			if (values == null) {
				return;
			}

			// values[0] is the lower limit and values[1] the upper, in dialog field order. The two
			// are recorded as separate changes, and the order of the limits is not checked.
			HistoryHelper.RecordSet (parentWindow.History, this, (double) values[0],
									 n => n.lowerLimit,
									 (n, v) => n.lowerLimit = v);
			HistoryHelper.RecordSet (parentWindow.History, this, (double) values[1],
									 n => n.upperLimit,
									 (n, v) => n.upperLimit = v);
		}

		public override System.Collections.Generic.IEnumerable<string> Description
		{
			get
			{
				yield return IntegratorNode2.DecodeThirdTable (2091148275);
				// The limits are formatted with the current culture's number format.
				yield return MelleniaNative.LookupText (1613392235) + lowerLimit.ToString () +
					MelleniaNative.LookupText (1613392234) + upperLimit.ToString () +
					MelleniaNative.LookupText (1613392233);
			}
		}

		/// <summary>
		/// String.Split returns the text between separator characters, and two separators next to
		/// each other give an empty string.
		/// </summary>
		internal static string[] SplitText (string text, char[] separators, int key1, int key2)
		{
			return text.Split (separators);
		}

		/// <summary>
		/// Lower limit
		/// </summary>
		public double Min
		{
			get
			{
				return lowerLimit;
			}
			set
			{
				lowerLimit = value;
			}
		}

		/// <summary>
		/// Upper limit
		/// </summary>
		public double Max
		{
			get
			{
				return upperLimit;
			}
			set
			{
				upperLimit = value;
			}
		}
	}
}
