/*
 * Holds one piece of a curve: 1, 2 or 4 control values that begin at the integer position Start,
 * plus Reversed and Mirrored flags. Evaluate turns a 0..1 parameter into a value limited to -1..1.
 * EvaluateNormalized maps a position between Start and a caller-given end onto that parameter.
 * Subdivide uses EvaluateNormalized to cut a segment in two and copies both flags to each half,
 * and Parse and Serialize convert a segment to and from text.
 */
using System;

using Mellenia.PluginApi;

using System.Linq;

namespace Nodes
{
	public class CurveSegment
	{
		/// <summary>
		/// Set when the flags part of parsed text contains 'L'; Subdivide copies it to both halves.
		/// </summary>
		public bool Reversed;

		/// <summary>
		/// Set when the flags part contains 'M'; Subdivide copies it to both halves.
		/// </summary>
		public bool Mirrored;

		/// <summary>
		/// Position where the segment begins; EvaluateNormalized measures offsets from it.
		/// </summary>
		public int Start;

		/// <summary>
		/// Evaluate and Subdivide accept only 1, 2 or 4 entries; any other length throws
		/// NotSupportedException.
		/// </summary>
		public double [] ControlPoints;

		public CurveSegment ()
		{
		}

		public CurveSegment (int start, params double [] controlPoints)
		{
			this.Start = start;
			this.ControlPoints = (double [])SerialPortNode.CloneArray (controlPoints, 177, 154);
		}

		/// <summary>
		/// Spreads indices evenly over 0..1, so with 4 points index 2 gives 2/3; a single point
		/// sits at 0.5.
		/// </summary>
		public double ParameterAt (int index)
		{
			double result;
			if (this.ControlPoints.Length == 1)
			{
				result = 0.5;
			}
			else
			{
				result =(double)index / (double)(this.ControlPoints.Length - 1);
			}
			return result;
		}

		public double [] GetTransformedPoints (bool reverse, bool negate)
		{
			double [] array = (double [])SerialPortNode.CloneArray (this.ControlPoints, 608, 587);
			// Negation runs before reversal: [1, -0.5, 0] with both flags becomes [-1, 0.5, 0] and
			// then [0, 0.5, -1].
			if (negate)
			{
				for (int i = 0;i < array.Length;i++)
				{
					array [i] = -array [i];
				}
			}
			if (reverse)
			{
				Array.Reverse (array);
			}
			return array;
		}

		/// <summary>
		/// One point is a constant, two are interpolated linearly ([0.2, 0.6] at 0.5 gives 0.4),
		/// and four go to Polynomial.InterpolateCubic; position itself is not clamped.
		/// </summary>
		public double Evaluate (double position)
		{
			double result;
			switch (this.ControlPoints.Length)
			{
				case 1 :
					result = this.ControlPoints [0];
					break;
				case 2 :
					result = this.ControlPoints [0] + (this.ControlPoints [1] - this.ControlPoints [0]) * position;
					break;
				case 4 :
					result = Polynomial.InterpolateCubic (this.ControlPoints [0], this.ControlPoints [1], this.ControlPoints [2], this.ControlPoints [3], position);
					break;
				default :
					throw new NotSupportedException ();
			}
			// Math.Max keeps the result at or above -1, and SizedNode.Smaller receives 1.0 for the
			// upper side.
			return System.Math.Max (-1.0, SizedNode.Smaller (1.0, result, 772, 871));
		}

		/// <summary>
		/// Positions Start..end-1 map to 0..1. For example, Start 2, end 6 and position 4 give
		/// (4-2)/3 ≈ 0.667. A zero or negative span
		/// evaluates at 0.
		/// </summary>
		public double EvaluateNormalized (double position, int end)
		{
			double offset = position - this.Start;
			double span = end - this.Start - 1;
			double parameter;
			if (span > 0.0)
			{
				parameter = offset / span;
			}
			else
			{
				parameter = 0.0;
			}
			return this.Evaluate (parameter);
		}

		public CurveSegment [] Subdivide (int split, int end)
		{
			// Returns null unless Start < split < end.
			if (split > this.Start)
			{
				if (split < end)
				{
					// The value at the split becomes the shared end point of both halves, so they
					// meet there. For example, Start 0, end 5, points [0, 1] and split 2 give
					// parameter 2/4 = 0.5, producing halves [0, 0.5] from 0 and [0.5, 1] from 2.
					double splitValue = this.EvaluateNormalized (split, end);
					switch (this.ControlPoints.Length)
					{
						// A constant segment yields two constant halves, each holding splitValue,
						// which is the original value after the -1..1 limit.
						case 1 :
						{
							CurveSegment result = new CurveSegment (this.Start, new double [1]
							{
								splitValue
							});
							result.Reversed = this.Reversed;
							result.Mirrored = this.Mirrored;
							CurveSegment result2 = new CurveSegment (split, new double [1]
							{
								splitValue
							});
							result2.Reversed = this.Reversed;
							result2.Mirrored = this.Mirrored;
							return new CurveSegment [2]
							{
								result,
								result2
							};
						}
						case 2 :
						{
							CurveSegment result3 = new CurveSegment (this.Start, new double [2]
							{
								this.ControlPoints [0],
								splitValue
							});
							result3.Reversed = this.Reversed;
							result3.Mirrored = this.Mirrored;
							CurveSegment result4 = new CurveSegment (split, new double [2]
							{
								splitValue,
								this.ControlPoints [1]
							});
							result4.Reversed = this.Reversed;
							result4.Mirrored = this.Mirrored;
							return new CurveSegment [2]
							{
								result3,
								result4
							};
						}
						case 4 :
						{
							// Each half's inner points are values read off this curve at one third
							// and two thirds of that half's position range.
							double leftThird = this.EvaluateNormalized (this.Start + (split - this.Start) * 1.0 / 3.0, end);
							double leftTwoThirds = this.EvaluateNormalized (this.Start + (split - this.Start) * 2.0 / 3.0, end);
							double rightThird = this.EvaluateNormalized (split + (end - split) * 1.0 / 3.0, end);
							double rightTwoThirds = this.EvaluateNormalized (split + (end - split) * 2.0 / 3.0, end);
							CurveSegment result5 = new CurveSegment (this.Start, new double [4]
							{
								this.ControlPoints [0],
								leftThird,
								leftTwoThirds,
								splitValue
							});
							result5.Reversed = this.Reversed;
							result5.Mirrored = this.Mirrored;
							CurveSegment result6 = new CurveSegment (split, new double [4]
							{
								splitValue,
								rightThird,
								rightTwoThirds,
								this.ControlPoints [3]
							});
							result6.Reversed = this.Reversed;
							result6.Mirrored = this.Mirrored;
							return new CurveSegment [2]
							{
								result5,
								result6
							};
						}
						default :
							throw new NotSupportedException ();
					}
				}
			}
			return null;
		}

		public static CurveSegment Parse (string text)
		{
			CurveSegment segment = new CurveSegment ();
			// Text is split on ':' into at most three parts: flags, start and comma-separated
			// points. Input with fewer parts fails when the missing part is indexed.
			string [] parts = TextSplitter.SplitText (text, new char [1]
			{
				':'
			}, 3, 877, 808);
			// A flag letter may appear anywhere in the first part; if it is absent, the flag stays
			// false.
			if (DualMotorDriver.IndexOfChar (parts [0], 'L', 528, 588) >= 0)
			{
				segment.Reversed = true;
			}
			if (DualMotorDriver.IndexOfChar (parts [0], 'M', 624, 556) >= 0)
			{
				segment.Mirrored = true;
			}
			segment.Start = TriangleWaveform.ParseInt (parts [1], 620, 607);
			// Each comma-separated piece goes through double.Parse with the same culture source
			// that Serialize formats with; a piece that is not a number throws FormatException.
			segment.ControlPoints = Enumerable.ToArray <double> (Enumerable.Select <string, double> (LimitNode.SplitText (parts [2], new char [1]
			{
				','
			}, 293, 297), value => double.Parse (value, GuiLabelNode.GetInvariantCulture (823, 884))));
			return segment;
		}

		public string Serialize ()
		{
			// Concatenates six pieces: a marker for Reversed, one for Mirrored, a fixed piece,
			// Start, another fixed piece, then the control points joined by a fixed separator. The
			// fixed pieces come from PortUtilities and IntegratorNode2 lookups.
			string [] array = new string [6];
			array [0] = (this.Reversed ? IntegratorNode2.DecodeFirstTable (711273382) : PortUtilities.DecodeStringA (109460599));
			array [1] = (this.Mirrored ? PortUtilities.DecodeStringA (109460592) : IntegratorNode2.DecodeSecondTable (1991270619));
			array [2] = PortUtilities.DecodeStringB (1081917134);
			array [3] = this.Start.ToString ();
			array [4] = PortUtilities.DecodeStringA (109460593);
			array [5] = OnOffPlugin.JoinWith (PortUtilities.DecodeStringB (1081917133), Enumerable.ToArray <string> (Enumerable.Select <double, string> (this.ControlPoints, value => value.ToString (GuiLabelNode.GetInvariantCulture (175, 140)))), 317, 324);
			return string.Concat (array);
		}
	}
}
