using System;
using System.Collections.Generic;
using Mellenia.PluginApi;

namespace Nodes
{
	[TestNode("FloorOp")]
	[TestAddMenuItem("Math\0Floor")]
	public class FloorOperation : TestNode
	{
		/// <summary>
		/// Last input received on the Value endpoint; Reset sets it back to 0.
		/// </summary>
		private double g;

		public override void Reset()
		{
			base.Reset();
			g = 0.0;
		}

		public override void ProvideValue(TestEndPoint m, double Y)
		{
			base.ProvideValue(m, Y);
			// Only the Value endpoint stores input; input on any other endpoint is ignored.
			if (m == TestEndPoints.Value)
			{
				g = Y;
			}
		}

		public sealed override double QueryValue(TestEndPoint m)
		{
			if (m == TestEndPoints.Integer)
			{
				return Math.Floor(g);
			}
			if (m == TestEndPoints.Fraction)
			{
				return g - CheckBoxNode.RoundDown(g, 312, 281);
			}
			// Unknown endpoints read 0.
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
