/*
 * The host's current phase, which nodes read through ITestEnvironment.Mode.
 */
using Mellenia.PluginApi;
namespace Mellenia.PluginApi
{
	public enum TestMode
	{
		Editing,
		Simulating,
		Testing
	}
}
