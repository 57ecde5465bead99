/*
 * A math node that remembers the last number given to its Value input and reports it split into
 * two outputs: Integer, its Math.Floor, and Fraction, the value minus CheckBoxNode.RoundDown of
 * it. Reset clears the stored number back to 0.
 */
using System;
using System.Collections.Generic;
using Mellenia.PluginApi;

namespace Nodes
{
	[TestNode("FloorOp")]
	[TestAddMenuItem("Math\0Floor")]
	public class FloorOperation : TestNode
	{
		private double lastValue;

		public override void Reset()
		{
			base.Reset();
			lastValue = 0.0;
		}

		public override void ProvideValue(TestEndPoint endPoint, double value)
		{
			base.ProvideValue(endPoint, value);
			if (endPoint == TestEndPoints.Value)
			{
				lastValue = value;
			}
		}

		public sealed override double QueryValue(TestEndPoint endPoint)
		{
			if (endPoint == TestEndPoints.Integer)
			{
				// Math.Floor rounds toward negative infinity, so 3.7 gives 3 but -1.2 gives -2.
				return Math.Floor(lastValue);
			}
			if (endPoint == TestEndPoints.Fraction)
			{
				return lastValue - CheckBoxNode.RoundDown(lastValue, 312, 281);
			}
			// Any other end point reads as 0.
			return 0.0;
		}

		public override IEnumerable<TestEndPoint> AvailableInput
		{
			get
			{
				yield return TestEndPoints.Value;
			}
		}

		public sealed override IEnumerable<TestEndPoint> AvailableOutput
		{
			get
			{
				yield return TestEndPoints.Integer;
				yield return TestEndPoints.Fraction;
			}
		}

		public override IEnumerable<string> Description
		{
			get
			{
				yield return PortUtilities.DecodeStringB(1081917170);
			}
		}

		internal static ITestEnvironment GetEnvironment(TestNode node, int key1, int key2)
		{
			return node.Environment;
		}
	}
}
