using System;
using System.Xml.Linq;

namespace Nodes
{
	/// <summary>
	/// Maps raw device values linearly onto user units. Without a raw range the raw values are the
	/// user values; for example 0..34 over raw 0..696 maps raw 348 to 17.
	/// </summary>
	public class LinearMapper : IMapping
	{
		private readonly double minimum, maximum, rawMinimum, rawMaximum;

		public LinearMapper(double minimum, double maximum)
			: this(minimum, maximum, minimum, maximum)
		{
		}

		public LinearMapper(double minimum, double maximum, double rawMinimum, double rawMaximum)
		{
			this.minimum = minimum;
			this.maximum = maximum;
			this.rawMinimum = rawMinimum;
			this.rawMaximum = rawMaximum;
		}

		public double Minimum { get { return minimum; } }

		public double Maximum { get { return maximum; } }

		/// <summary>
		/// Raw value to user units.
		/// </summary>
		public double Forward(double value)
		{
			return minimum + (value - rawMinimum) * (maximum - minimum) / (rawMaximum - rawMinimum);
		}

		/// <summary>
		/// User units to raw value.
		/// </summary>
		public double Inverse(double value)
		{
			return rawMinimum + (value - minimum) * (rawMaximum - rawMinimum) / (maximum - minimum);
		}

		internal static XName ToXName(string name, int key1, int key2)
		{
			// The two integer arguments are ignored.
			return XName.Get(name);
		}

		internal static void Signal(object obj, int key1, int key2)
		{
			// The two integer arguments are ignored.
			System.Threading.Monitor.Pulse(obj);
		}
	}

	/// <summary>
	/// Maps raw device values onto user units through a pair of functions.
	/// </summary>
	public class FunctionMapper : IMapping
	{
		private readonly double minimum, maximum;
		private readonly Func<double, double> forward, inverse;

		public FunctionMapper(double minimum, double maximum, Func<double, double> forward, Func<double, double> inverse)
		{
			this.minimum = minimum;
			this.maximum = maximum;
			this.forward = forward;
			this.inverse = inverse;
		}

		public double Minimum { get { return minimum; } }

		public double Maximum { get { return maximum; } }

		public double Forward(double value)
		{
			return forward(value);
		}

		public double Inverse(double value)
		{
			return inverse(value);
		}
	}
}
