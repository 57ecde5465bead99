/*
 * Builds a settings profile whose constructor registers a fixed set of parameters. Each has a
 * number, a width or value count, an optional mapper and a default. Mappers pair a raw-to-display
 * function with its inverse: linear ranges, a percent scale over raw 1..127, a divide-by-16 unit
 * scale, and a two-part curve held in CurveParams.
 */
using System;

namespace Nodes
{
	public class CurveProfile : SettingsProfile
	{
		public CurveProfile()
		{
			CurveParams curve = new CurveParams();
			SetTypedValue(TypeRegistry.DefaultInstance, ValueCount);
			LinearMapper d = new LinearMapper(0.0, 3.0);
			// Scale must be set before f is built, because f's upper bound 256 / Scale (16.777216)
			// reads it.
			curve.Scale = 15.2587890625;
			FunctionMapper f = new FunctionMapper(0.0, 256.0 / curve.Scale, new Func<double, double>(curve.EvaluateSegment), new Func<double, double>(curve.EvaluateCurve));
			// This lower bound equals RawToPercent(1), the smallest raw value PercentToRaw can
			// return.
			double num = 0.7874015748031495;
			double num2 = 100.0;
			Func<double, double> func = new Func<double, double>(RawToPercent);
			Func<double, double> func2 = new Func<double, double>(PercentToRaw);
			FunctionMapper n = new FunctionMapper(num, num2, func, func2);
			FunctionMapper unitsMapper = new FunctionMapper(0.0, 10.0, new Func<double, double>(RawToUnits), new Func<double, double>(UnitsToRaw));
			LinearMapper p = new LinearMapper(0.0, 28.32, 0.0, 580.0);
			LinearMapper tenBitMapper = new LinearMapper(0.0, 5.0, 0.0, 1024.0);
			AddBinding(ParameterCatalog.Unknown, 0, new SampleBinding(0));
			AddParameter(ParameterCatalog.Gain, 0, 256, 1, d, 1.0);
			AddParameter(ParameterCatalog.Offset, 0, 257, 1, f, 0.0);
			// The default 2.3622… is RawToPercent(3), which is also what RawToPercent shows for
			// raw 0.
			AddParameter(ParameterCatalog.Scale, 0, 258, 1, n, 2.3622047244094486);
			AddParameter(ParameterCatalog.Limit, 0, 259, 2, p, 28.32);
			// ValueCount is virtual, so a subclass override already decides the array length
			// inside this constructor.
			AddParameter(ParameterCatalog.Ratio, 261, 2, null, ResizeToValueCount(new double[] { 1000.0, 1000.0 }));
			AddParameter(ParameterCatalog.Threshold, 265, 2, null, ResizeToValueCount(new double[] { 2000.0, 2000.0 }));
			AddParameter(ParameterCatalog.Timeout, 269, 2, null, ResizeToValueCount(new double[] { 1500.0, 1500.0 }));
			AddParameter(ParameterCatalog.Speed, 0, 273, 1, null, 0.0);
			AddParameter(ParameterCatalog.Delay, 274, 2, tenBitMapper, ResizeToValueCount(new double[] { 0.0, 0.0 }));
			AddParameter(ParameterCatalog.Ceiling, 278, 2, tenBitMapper, ResizeToValueCount(new double[] { 5.0, 5.0 }));
			AddParameter(ParameterCatalog.Floor, 282, 2, tenBitMapper, ResizeToValueCount(new double[] { 2.5, 2.5 }));
			AddParameter(ParameterCatalog.Minimum, 0, 286, 1, null, 0.0);
			AddParameter(ParameterCatalog.Step, 0, 287, 1, null, 0.0);
			AddParameter(ParameterCatalog.Reference, 0, 288, 1, unitsMapper, 0.0);
		}

		public override int GetBlockSize(BytePair m)
		{
			// 289 is one past 288, the highest number passed to AddParameter in the constructor.
			return 289;
		}

		public override byte FormatVersion => 1;

		public override string Title => PortUtilities.DecodeStringB(1081917171);

		protected virtual int ValueCount => 2;

		protected double[] ResizeToValueCount(double[] m)
		{
			// Array.Resize pads with zeros or truncates, so ValueCount 3 turns {1000, 1000} into
			// {1000, 1000, 0}.
			Array.Resize(ref m, ValueCount);
			return m;
		}

		private static double RawToPercent(double m)
		{
			// Raw 0 is displayed as if it were 3, giving 2.362…%, while raw 127 gives 100%.
			if (m == 0.0)
			{
				m = 3.0;
			}
			return m / 127.0 * 100.0;
		}

		private static double PercentToRaw(double m)
		{
			return Math.Max(1.0, Math.Min(127.0, GuiSlider.RoundValue(m / 100.0 * 127.0, 772, 876)));
		}

		private static double RawToUnits(double m)
		{
			return m / 16.0;
		}

		private static double UnitsToRaw(double m)
		{
			if (m != 0.0)
			{
				// Zero stays 0, and any other value is scaled by 16 and kept at least 1, so 0.01
				// units still yields raw 1.
				return Math.Max(1.0, SizedNode.Smaller(160.0, GuiSlider.RoundValue(m * 16.0, 380, 276), 993, 898));
			}
			return 0.0;
		}

		internal static void PrintValue(int value, int key1, int key2)
		{
			Console.WriteLine(value);
		}

		internal static TimeSpan SecondsToTimeSpan(double seconds, int key1, int key2)
		{
			return TimeSpan.FromSeconds(seconds);
		}

		private sealed class CurveParams
		{
			public double Scale;

			public double EvaluateSegment(double m)
			{
				if (m == 0.0)
				{
					return 0.0;
				}
				// Raw 1..10 map to 256/(1000·m), so 2 gives 0.128, and raw 11 and up use Scale, so
				// 11 gives 16.777216.
				if (m < 11.0)
				{
					return 256.0 / (1000.0 * m);
				}
				return 256.0 / (Scale * (m - 10.0));
			}

			public double EvaluateCurve(double m)
			{
				if (m < 0.001)
				{
					return 0.0;
				}
				// d inverts the low branch and f the high one; input 1 gives d 0.256, so f ≈ 26.78
				// rounds to 27.
				double d = 256.0 / (1000.0 * m);
				double f = 256.0 / (m * Scale) + 10.0;
				// Inputs whose d rounds above 10 are too small for either branch and map to 0.
				if (GuiSlider.RoundValue(d, 543, 631) > 10.0)
				{
					return 0.0;
				}
				if (d >= 1.0)
				{
					return GuiSlider.RoundValue(d, 950, 990);
				}
				return Math.Max(11.0, Math.Min(77.0, Math.Round(f)));
			}
		}
	}
}
