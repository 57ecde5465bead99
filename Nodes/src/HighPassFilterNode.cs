/*
 * Implements a first-order high-pass filter whose output for each step is Gain/(Gain+deltaT) times
 * the sum of the outVal passed in and the change in input since the previous step.
 */
using System.Collections.Generic;
using Mellenia.PluginApi;

namespace Nodes
{
    [TestNode("HighPassFilter")]
	[TestAddMenuItem("Filters\0High-Pass")]
    public class HighPassFilterNode : FilterNodeBase
    {
        /// <summary>
        /// Null means no input has been seen yet, so there is no previous input to take the
        /// difference from.
        /// </summary>
        private double? _lastInValue = null;
        public override void Reset()
        {
            base.Reset();
            // Clearing this makes the next sample act as the first one again.
            _lastInValue = null;
        }

        protected override double Filter(double inVal, double outVal, double deltaT)
        {
            double res;
            if (_lastInValue != null)
            {
                // For example, Gain 1 and deltaT 1 give 0.5, so under a constant input the output
                // halves at every step.
                double flt = Gain/(Gain + deltaT);
                res = flt*(outVal + inVal - _lastInValue.Value);
            }
            else
                res = outVal;
            _lastInValue = inVal;
            return res;
        }

        public override IEnumerable<string> Description
        {
            get
            {
                yield return "High-Pass";
                foreach (var name in FilterNames)
                    yield return name;
            }
        }
    }
}
