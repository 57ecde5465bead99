/*
 * Each Integrate call returns the input's change since the previous call divided by the time step,
 * and stores the input for the next call; Reset clears that stored input so the following call
 * returns zero.
 */
using System;
using System.Collections.Generic;

namespace Nodes
{
    [Mellenia.PluginApi.TestNode("Derivative")]
    [Mellenia.PluginApi.TestAddMenuItem("Math\0Derivative")]
    public class DerivativeNode : IntegratorNode
    {
        #region Node Members
        /// <summary>
        /// Null until the first sample after construction or Reset.
        /// </summary>
        private double? previousValue;
        #endregion

        #region Node Members
        public override void Reset()
        {
            base.Reset();
            this.previousValue = null;
        }
        #endregion

        #region Node Members
        protected override double Integrate(double value, double outValue, double timeStep)
        {
            double d;
            if (!this.previousValue.HasValue)
            {
                d = 0;
            }
            else
            {
                // Previous 2, value 5, timeStep 0.5 gives (5 - 2) / 0.5 = 6.
                d = (value - this.previousValue.Value) / timeStep;
            }
            this.previousValue = value;
            return d;
        }
        #endregion

        #region Node Members
        public override IEnumerable<string> Description
        {
            get
            {
                yield return PortUtilities.DecodeStringB(1081917151);
            }
        }
        #endregion
    }
}
