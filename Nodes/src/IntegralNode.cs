/*
 * Integrates its input over time, one clamped step at a time. Integrate adds input times deltaT to
 * the previous output and keeps the sum between LowerLimit and UpperLimit, and Result is handed
 * out as InitialValue. A true value on the Reset end point sets a flag that holds the output at
 * Result until a false value arrives or Reset is called. The three settings are stored under XML
 * attribute names that differ from the property names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes
{
	[TestNode ("Integral")]
	[TestAddMenuItem ("Math\0Integral")]
	public class IntegralNode : IntegratorNode
	{
		bool resetting;

		public double Result { get; set; }
		public double LowerLimit { get; set; }
		public double UpperLimit { get; set; }

		public IntegralNode ()
			: base ()
		{
			this.LowerLimit = -10;
			this.UpperLimit = 10;
		}

		protected override double InitialValue ()
		{
			return Result;
		}

		public override void Reset ()
		{
			base.Reset ();
			resetting = false;
		}

		public override void ProvideValue (TestEndPoint pin, double value)
		{
			base.ProvideValue (pin, value);
			if (pin == TestEndPoints.Reset) {
				// Each value on the Reset end point overwrites the flag, so holding follows the
				// latest level rather than a single pulse.
				resetting = PluginHelper.IsValueTrue (Graph, value);
			}
		}

		/// <summary>
		/// When LowerLimit exceeds UpperLimit, the clamp below always yields LowerLimit: with
		/// limits 5 and 1, Min gives at most 1 and Max then gives 5.
		/// </summary>
		protected override double Integrate (double inValue, double outValue, double deltaT)
		{
			if (resetting) {
				return Result;
			}
			// Clamps the step into [LowerLimit, UpperLimit]; with limits -10 and 10, outValue 9.5,
			// inValue 0.1 and deltaT 10 gives 10.5, so 10 is returned.
			return System.Math.Max (LowerLimit, System.Math.Min (UpperLimit, outValue + inValue * deltaT));
		}

		public override void Deserialize (XElement Element)
		{
			// InitialValue may be absent and then defaults to 0, while a missing StartValue or
			// Multiplier throws.
			Result = (double?)Element.Attribute ("InitialValue") ?? 0;
			LowerLimit = (double)Element.Attribute ("StartValue");
			UpperLimit = (double)Element.Attribute ("Multiplier");
		}

		public override void Serialize (XElement Element)
		{
			Element.SetAttributeValue ("InitialValue", Result);
			Element.SetAttributeValue ("StartValue", LowerLimit);
			Element.SetAttributeValue ("Multiplier", UpperLimit);
		}
		public override void ShowOptions (IConfigGui gui)
		{
			object[] vals = gui.ShowOptions (new OptionsQuery ("Integral Test", new IField[] {
				ToggleButtonNode.MakeNumericField (new TextBoxField ("StartValue", LowerLimit), 81, 81),
				ToggleButtonNode.MakeNumericField (new TextBoxField ("Multiplier", UpperLimit), 81, 81),
				ToggleButtonNode.MakeNumericField (new TextBoxField ("InitialValue", Result), 81, 81),
			}));
			if (vals == null) {
				return;
			}
			// vals follows the field order above: index 0 is StartValue, 1 is Multiplier and 2 is
			// InitialValue, and each change becomes its own history entry.
			gui.History.RecordSet (this, (double)vals [0], d => d.LowerLimit, (d, f) => d.LowerLimit = f);
			gui.History.RecordSet (this, (double)vals [1], d => d.UpperLimit, (d, f) => d.UpperLimit = f);
			gui.History.RecordSet (this, (double)vals [2], d => d.Result, (d, f) => d.Result = f);
		}

		internal static int GetThreadId (System.Threading.Thread thread, int key1, int key2)
		{
			return thread.ManagedThreadId;
		}

		public override IEnumerable<TestEndPoint> AvailableInput {
			get {
				yield return TestEndPoints.Input;
				yield return TestEndPoints.Reset;
			}
		}

		public override IEnumerable<string> Description {
			get {
				yield return "Integral";
				yield return string.Format ("[{0}, {1}]", LowerLimit, UpperLimit);
				yield return "Initial: " + Result.ToString ();
			}
		}

	}
}
