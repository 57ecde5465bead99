namespace Mellenia.PluginApi
{
    /// <summary>
    /// Returned by <see cref="ITestEnvironment.ShowTestGraph"/>. This provides
    /// utility methods that you can use from a test node.
    /// </summary>
    public interface ITestGraph
    {
        /// <summary>
        /// Threshold for treating a numeric value as true in the graph.
        /// </summary>
        double TruthThreshold
        {
            get;
        }

        /// <summary>
        /// Returns whether there is an input wired to the specified test node's
        /// input end point.
        /// </summary>
        /// <param name="node">The test node.</param>
        /// <param name="endPoint">The input end point to check.</param>
        /// <returns>Whether a wire is attached there.</returns>
        bool NodeHasInputWired(ITestNode node, TestEndPoint endPoint);
    }
}
