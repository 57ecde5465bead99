/*
 * Base for nodes with a single output whose value is computed on demand. QueryValue and
 * AvailableOutput are sealed, so subclasses supply only OutputEndPoint and ComputeValue.
 */
using Mellenia.PluginApi;
namespace Nodes
{
    public abstract class ValueNode : TestNode
    {
        protected abstract TestEndPoint OutputEndPoint
        {
            get;
        }
        public abstract double ComputeValue();
        /// <summary>
        /// Any endpoint other than OutputEndPoint yields 0.0 rather than an error.
        /// </summary>
        public sealed override double QueryValue(TestEndPoint endPoint)
        {
            if (endPoint == OutputEndPoint) {
                // The value is computed again on every query and never cached.
                return ComputeValue();
            }
            return 0.0;
        }
        public sealed override System.Collections.Generic.IEnumerable<TestEndPoint> AvailableOutput
        {
            get
            {
                yield return OutputEndPoint;
            }
        }
    }
}
