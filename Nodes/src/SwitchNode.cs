/*
 * Two-input node that passes one of its inputs through, chosen by a separate control value.
 * ProvideValue stores values arriving on the control endpoint. Combine compares the latest stored
 * value with Threshold and ResetLevel to pick the left or right input, and keeps an on/off state
 * between calls. The two levels are saved as the Min and Max attributes and are edited through an
 * options dialog whose changes are recorded in the undo history.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

#endregion

namespace Nodes
{
	/// <summary>
	/// Control-driven switch that chooses between two inputs
	/// </summary>
	[TestNode("Switch")]
	[TestAddMenuItem("Control\0Switch")]
	public class SwitchNode : BinaryOperatorNode
	{
		private double inputValue;
		private bool isOn;

		/// <summary>
		/// Creates a new instance of the <see cref="SwitchNode" /> class
		/// </summary>
		public SwitchNode()
		{
			Threshold = 0.5;
			ResetLevel = 0.5;
		}

		public override void Reset()
		{
			base.Reset();

			inputValue = 0;
			isOn = false;
		}

		/// <summary>
		/// A value below Threshold turns the switch off, and a value at or above ResetLevel turns
		/// it on. The second test runs last, so it wins when both hold. If Threshold is below
		/// ResetLevel, values between them keep the previous state: with 0.3 and 0.7, an input of
		/// 0.5 changes nothing.
		/// </summary>
		protected override double Combine(double a, double b)
		{
			if (inputValue < Threshold)
				isOn = false;
			if (inputValue >= ResetLevel)
				isOn = true;

			return isOn ? b : a;
		}

		public override void ProvideValue(TestEndPoint endpoint, double value)
		{
			base.ProvideValue(endpoint, value);

			if (endpoint == TestEndPoints.Control)
				this.inputValue = value;
		}

		#region Serialization

		public override void Deserialize(XElement element)
		{
			Threshold = (double)element.Attribute("Min");
			ResetLevel = (double)element.Attribute("Max");
		}

		public override void Serialize(XElement element)
		{
			element.SetAttributeValue("Min", Threshold);
			element.SetAttributeValue("Max", ResetLevel);
		}

		#endregion

		#region Options

		public override void ShowOptions(IConfigGui gui)
		{
			object[] options = gui.ShowOptions(new OptionsQuery(
				"Switch",
				ToggleButtonNode.MakeNumericField(new TextBoxField("Min", Threshold), 612, 612),
				ToggleButtonNode.MakeNumericField(new TextBoxField("Max", ResetLevel), 431, 431)
				));

			if (options == null)
				return;

			// The dialog returns its values in field order, so index 0 is Min and index 1 is Max.
			gui.History.RecordSet(this, (double)options[0],
				o => o.Threshold,
				(o, v) => o.Threshold = v);
			gui.History.RecordSet(this, (double)options[1],
				o => o.ResetLevel,
				(o, v) => o.ResetLevel = v);
		}

		#endregion

		#region Endpoints

		public override IEnumerable<TestEndPoint> AvailableInput
		{
			get
			{
				yield return TestEndPoints.Control;

				foreach (var ep in base.AvailableInput)
					yield return ep;
			}
		}

		public override IEnumerable<string> Description
		{
			get
			{
				yield return "Switch";
				yield return "Min=" + Threshold.ToString();
				yield return "Max=" + ResetLevel.ToString();
			}
		}

		protected override TestEndPoint OutputEndPoint
		{
			get { return TestEndPoints.Output; }
		}

		protected override TestEndPoint LeftEndPoint
		{
			get { return TestEndPoints.Input1; }
		}

		protected override TestEndPoint RightEndPoint
		{
			get { return TestEndPoints.Input2; }
		}

		#endregion

		public double Threshold { get; set; }
		public double ResetLevel { get; set; }

		internal static void SetError(TestNode node, string message, int key1, int key2)
		{
			node.Error = message;
		}
	}
}
