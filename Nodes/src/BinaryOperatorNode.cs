/*
 * Holds two double inputs and turns them into one output through the subclass's Combine. Values
 * arrive through ProvideValue and are stored by which endpoint they came on; ComputeValue reads
 * the stored pair each time it is called. Reset sets both back to 0.0, so before any input arrives
 * Combine sees 0.0 and 0.0.
 */
using Mellenia.PluginApi;
using System.Collections.Generic;
namespace Nodes
{
    public abstract class BinaryOperatorNode : ValueNode
    {
        private double left;
        private double right;
        /// <summary>
        /// Subclasses may override either endpoint. If both resolve to the same endpoint, only left
        /// is ever set, because the left check runs first.
        /// </summary>
        protected virtual TestEndPoint LeftEndPoint => TestEndPoints.Value1;
        protected virtual TestEndPoint RightEndPoint => TestEndPoints.Value2;
        protected abstract double Combine(double left, double right);
        public override void Reset()
        {
            base.Reset();
            this.left = 0.0;
            right = 0.0;
        }
        public override void ProvideValue(TestEndPoint endPoint, double value)
        {
            // The base call runs for every endpoint. A value on an endpoint that is neither left
            // nor right is passed to the base but not stored here.
            base.ProvideValue(endPoint, value);
            if (endPoint == this.LeftEndPoint) {
                this.left = value;
            } else {
                if (endPoint == this.RightEndPoint) {
                    this.right = value;
                }
            }
        }
        public override double ComputeValue()
        {
            return Combine(this.left, right);
        }
        public override System.Collections.Generic.IEnumerable<TestEndPoint> AvailableInput
        {
            get
            {
                yield return LeftEndPoint;
                yield return RightEndPoint;
            }
        }
        protected override TestEndPoint OutputEndPoint
        {
            get
            {
                return TestEndPoints.Result;
            }
        }
    }
}
