using Mellenia.PluginApi;
namespace Mellenia.PluginApi
{
	public interface ITestGraph
	{
		/// <summary>
		/// Threshold for treating a numeric value as true in the graph.
		/// </summary>
		double TruthThreshold
		{
			get;
		}

		bool NodeHasInputWired(ITestNode node, TestEndPoint endPoint);
	}
}
