/*
 * A GUI slider node that the menu creates in vertical or horizontal form, with a range, a stored
 * Value and a separate live Position. Reset copies Value into Position, and the Value output
 * endpoint reports Position, so a read just after a reset returns Value. Orientation is the only
 * state this class itself writes to and reads from XML. The static helpers give range limiting,
 * rounding and a millisecond tick reading.
 */
namespace Nodes
{
	[global::Mellenia.PluginApi.TestAddMenuItemAttribute ("GUI\0Vertical Slider", ConstructorParams = new object [] { false })]
	[global::Mellenia.PluginApi.TestAddMenuItemAttribute ("GUI\0Horizontal Slider", ConstructorParams = new object [] { true })]
	[global::Mellenia.PluginApi.TestNode ("GuiSlider")]
	public partial class GuiSlider : global::Nodes.SizedNodeBase
	{
		private bool horizontal;
		private double minimum;
		private double maximum;
		// The live position, kept apart from currentValue; Reset sets it from Value, and
		// QueryValue returns it for the Value endpoint.
		private double position;
		private double currentValue;

		private static double GetMaximum (GuiSlider z)
		{
			return z.Maximum;
		}
		
		private static void SetMaximum (GuiSlider z, double value)
		{
			z.Maximum = value;
		}
		
		private static double GetValue (GuiSlider z)
		{
			return z.Value;
		}
		
		private static void SetValue (GuiSlider z, double value)
		{
			z.Value = value;
		}

		public static double Clamp (double limit1, double limit2, double value)
		{
			// Min caps value at Larger's result, then Max raises that to at least Smaller's
			// result, so the lower bound wins if the two cross; if they return 0 and 1, a value of
			// 1.5 gives 1 and -0.2 gives 0.
			return global::System.Math.Max (global::Nodes.SizedNode.Smaller (limit1, limit2, 812, 847), global::System.Math.Min (global::Nodes.SettingsStorage.Larger (limit1, limit2, 124, 66), value));
		}
		
		// Passes false, so a parameterless creation, as on reload, gives a vertical slider until
		// Deserialize sets Horizontal.
		public GuiSlider () : this (false)
		{
		}

		public GuiSlider (bool horizontal)
		{
			this.Horizontal = horizontal;
			// Minimum keeps its default of 0, so a new slider spans 0 to 1.
			this.Maximum = 1;
		}
		
		public override void Reset ()
		{
			base.Reset ();
			// Runs after base.Reset so that Position picks up Value as it stands once the base reset
			// has finished.
			Position = this.Value;
		}
		
		// The orientation comes from the menu entry's constructor argument, so it is saved with the
		// node; reloading goes through the parameterless constructor.
		public override void Serialize (global::System.Xml.Linq.XElement element)
		{
			base.Serialize (element);
			element.SetAttributeValue ("Horizontal", this.Horizontal);
		}

		public override void Deserialize (global::System.Xml.Linq.XElement element)
		{
			base.Deserialize (element);
			// A missing attribute casts to null and loads as vertical; a value that is not a
			// boolean makes the explicit conversion throw.
			this.Horizontal = (bool?)element.Attribute ("Horizontal") ?? false;
		}

		public override double QueryValue (global::Mellenia.PluginApi.TestEndPoint endPoint)
		{
			if (endPoint == global::Mellenia.PluginApi.TestEndPoints.Value) {
				// The Value endpoint reports the live position, which Reset starts at Value.
				return this.Position;
			}
			// Every endpoint other than Value is answered by the base class.
			return base.QueryValue (endPoint);
		}
		
		public override global::System.Collections.Generic.IEnumerable<global::Mellenia.PluginApi.TestEndPoint> AvailableOutput {
			get {
				yield return global::Mellenia.PluginApi.TestEndPoints.Value;
			}
		}
		
		public override global::System.Collections.Generic.IEnumerable<string> Description {
			get {
				yield return "Deadband Behavior";
			}
		}
		
		public override double MinHeight {
			get {
				// The node cannot be sized below 25 in either direction.
				return 25;
			}
		}
		
		public override double MinWidth {
			get {
				return 25;
			}
		}

		public bool Horizontal {
			get {
				return this.horizontal;
			}
			set {
				this.horizontal = value;
			}
		}

		public double Minimum {
			get {
				return this.minimum;
			}
			set {
				this.minimum = value;
			}
		}

		public double Maximum {
			get {
				return maximum;
			}
			set {
				maximum = value;
			}
		}

		public double Position {
			get {
				return position;
			}
			set {
				position = value;
			}
		}
		
		public double Value {
			get {
				return currentValue;
			}
			set {
				currentValue = value;
			}
		}

		internal static double RoundValue (double value, int key1, int key2)
		{
			// Math.Round rounds midpoints to the even neighbour, so 2.5 gives 2 and 3.5 gives 4.
			return global::System.Math.Round (value);
		}

		internal static int ReadTickCount (int key1, int key2)
		{
			// Environment.TickCount counts milliseconds since system start as an int and wraps to
			// negative after about 24.9 days.
			return global::System.Environment.TickCount;
		}
	}
}
