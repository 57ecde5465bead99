using System.Linq.Expressions;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
namespace Mellenia.PluginApi
{
	/// <summary>
	/// Static class with no members.
	/// </summary>
	public static class HistoryHelper
	{
	}
}
