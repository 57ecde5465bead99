/*
 * Combines two inputs by taking the smaller one. For inputs of 0 or 1 this gives 1 only when both
 * are 1, which matches logical AND.
 */
using System;
using Mellenia.PluginApi;

namespace Nodes
{
    [TestNode("BinaryAndOp")]
	[TestAddMenuItem("Math\0Binary\0And")]
	[TestAddMenuItem("Math\0Minimum")]
    public class BinaryAndNode : BinaryOperatorNode
    {
        protected override double Combine(double lhs, double rhs)
        {
            return Math.Min(lhs, rhs);
        }

        /// <summary>
        /// Yields a single fixed label.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<string> Description
        {
            get
            {
                yield return "FirstFormula";
            }
        }
    }
}
