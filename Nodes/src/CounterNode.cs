using System;
using System.IO.Ports;
using System.Collections.Generic;

using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes
{
    [TestAddMenuItem("Control\0Counter")]
    [TestNode("Counter")]
    public class CounterNode : TestNode
    {
        /// <summary>
        /// Counting is on by default and is turned on again by Reset.
        /// </summary>
        bool enabled = true;
        bool resetting;
        double count;

        public CounterNode()
        {
        }

        public override void Reset()
        {
            base.Reset();
            resetting = false;
            enabled = true;
            count = 0;
        }

        /// <summary>
        /// While resetting is held, count is cleared before the step is added, so count equals
        /// exactly one deltaT per step (for example 0.01) rather than zero.
        /// </summary>
        public override void Compute()
        {
            double deltaT;
            base.Compute();
            GuiSlider.ReadTickCount(223, 183);
            deltaT = base.Environment.DeltaT;
            if (resetting)
            {
                count = 0;
            }
            if (enabled)
            {
                // Time accumulates in the units of Environment.DeltaT; for example, 100 steps of
                // 0.01 give 1.0.
                count += deltaT;
                enabled = true;
            }
        }

        public override void ProvideValue(TestEndPoint endPoint, double value)
        {
            base.ProvideValue(endPoint, value);
            // Enable and Reset are both latched here and take effect on the next Compute.
            if (endPoint == TestEndPoints.Enable)
            {
                this.enabled = ConstantNode.IsGraphValueTrue(base.Graph, value, 198, 141);
                return;
            }
            if (endPoint == TestEndPoints.Reset)
            {
                this.resetting = Mellenia.PluginApi.PluginHelper.IsValueTrue(base.Graph, value);
            }
        }

        public override double QueryValue(TestEndPoint endPoint)
        {
            if (endPoint == TestEndPoints.Value)
            {
                return count;
            }
            return base.QueryValue(endPoint);
        }

        public override IEnumerable<TestEndPoint> AvailableInput
        {
            get
            {
                yield return TestEndPoints.Enable;
                yield return TestEndPoints.Reset;
            }
        }

        public override IEnumerable<TestEndPoint> AvailableOutput
        {
            get
            {
                yield return TestEndPoints.Value;
            }
        }

        public override IEnumerable<string> Description
        {
            get
            {
                yield return "Control/Counter/";
            }
        }

        internal static int ReadPort(SerialPort port, byte[] buffer, int offset, int count, int keyA, int keyB)
        {
            return port.Read(buffer, offset, count);
        }
    }
}
