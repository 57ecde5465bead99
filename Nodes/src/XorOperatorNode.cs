/*
 * Combines two inputs with a fuzzy xor: max(min(a, 1 − b), min(b, 1 − a)).
 */
using Mellenia.PluginApi;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Nodes
{
    [TestAddMenuItem("Math\0Binary\0Xor")]
    [TestNode("BinaryXorOp")]
    public class XorOperatorNode : BinaryOperatorNode
    {
        protected override double Combine(double left, double right)
        {
            // With left 1 and right 0, the result is max(1, 0) = 1. With left 0.7 and right 0.4,
            // the result is max(0.6, 0.3) = 0.6.
            return System.Math.Max(Math.Min(left, 1.0 - right), Math.Min(right, 1.0 - left));
        }
        public override IEnumerable<string> Description
        {
            get
            {
                yield return PortUtilities.DecodeStringB(1081917182);
            }
        }
        public XorOperatorNode()
        {
            
        }

        /// <summary>
        /// The calling thread must hold the lock on lockObject, otherwise Monitor.Exit throws.
        /// </summary>
        internal static void ReleaseLock(object lockObject, int key1, int key2)
        {
            System.Threading.Monitor.Exit(lockObject);
        }
    }
}
