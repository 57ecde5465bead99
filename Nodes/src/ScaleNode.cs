/*
 * Multiplies each value passed to Transform by one factor, which starts at 1 so a new node leaves
 * values unchanged. The factor is saved as one XML attribute and edited through the options
 * dialog.
 */
using System;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes
{
	[TestNode("ScaleOp")]
	[TestAddMenuItem("Math\0Scale")]
	public class ScaleNode : WaveformNode
	{
		private double scale;

		/// <summary>
		/// Constructor
		/// </summary>
		public ScaleNode ( )
		{
			scale = 1.0;
		}

		/// <summary>
		/// Performs the opertion
		/// </summary>
		protected override double Transform ( double value )
		{
			// For example, a value of 2.5 with a scale of -2 gives -5.
			return value * scale;
		}

		/// <summary>
		/// Deserialize the node
		/// </summary>
		/// <param name="parent"></param>
		public override void Deserialize (XElement parent)
		{
			// A cast to a non-nullable double throws when the attribute is missing, and the
			// attribute key must match Serialize.
			scale = (double) parent.Attribute (IntegratorNode2.DecodeSeventhTable (1833298788));
		}

		/// <summary>
		/// Serialize the node to XML
		/// </summary>
		/// <param name="parent"></param>
		public override void Serialize (XElement parent)
		{
			parent.SetAttributeValue (IntegratorNode2.DecodeSeventhTable (1833298788), scale);
		}

		public override void ShowOptions (IConfigGui parentWindow)
		{
			object[] values = parentWindow.ShowOptions (new OptionsQuery ("Scale",
				new IField[] { ToggleButtonNode.MakeNumericField (new TextBoxField ("Scale:", scale), 952, 952) }));
			// A null result leaves the scale as it was.
			if (values == null) {
				return;
			}

			HistoryHelper.RecordSet (parentWindow.History, this, (double) values[0],
									 n => n.scale,
									 (n, v) => n.scale = v);
		}

		public override System.Collections.Generic.IEnumerable<string> Description
		{
			get
			{
				yield return IntegratorNode2.DecodeSixthTable (1796000962);
				// The scale is formatted with the current culture's number format.
				yield return scale.ToString () + PortUtilities.DecodeStringB (1081917147);
			}
		}

		/// <summary>
		/// The scale value
		/// </summary>
		public double Factor
		{
			get
			{
				return scale;
			}
			set
			{
				scale = value;
			}
		}
	}
}
