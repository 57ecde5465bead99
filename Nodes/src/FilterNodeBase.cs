using System.Collections.Generic;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes
{
	/// <summary>
	/// A filter is an integrator whose step is its Filter function: Input in, Output out, with one
	/// Gain setting.
	/// </summary>
	public abstract class FilterNodeBase : IntegratorNode
	{
		protected FilterNodeBase()
		{
			Gain = 1.0;
		}

		public double Gain { get; set; }

		protected abstract double Filter(double inVal, double outVal, double deltaT);

		protected override double Integrate(double inValue, double outValue, double deltaT)
		{
			return Filter(inValue, outValue, deltaT);
		}

		/// <summary>
		/// The header lines of the filter's settings.
		/// </summary>
		public IEnumerable<string> FilterNames
		{
			get { yield return "Gain: " + Gain.ToString(); }
		}

		public override void Deserialize(XElement element)
		{
			Gain = (double)element.Attribute("Gain");
		}

		public override void Serialize(XElement element)
		{
			element.SetAttributeValue("Gain", Gain);
		}

		public override void ShowOptions(IConfigGui gui)
		{
			object[] values = gui.ShowOptions(new OptionsQuery("Filter", new IField[] {
				ToggleButtonNode.MakeNumericField(new TextBoxField("Gain", Gain), 81, 81)
			}));
			if (values == null)
				return;
			gui.History.RecordSet(this, (double)values[0], n => n.Gain, (n, v) => n.Gain = v);
		}
	}
}
