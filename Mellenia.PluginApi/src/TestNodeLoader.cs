using System;
namespace Mellenia.PluginApi
{
	/// <summary>
	/// The node-type lookups of the add-in loader, as the graph model reads and writes them.
	/// </summary>
	public static class TestNodeLoader
	{
		public static Type GetTypeFromName (string xmlName)
		{
			return AddinLoader.GetTypeFromName (xmlName);
		}

		public static string GetNodeName (this Type type)
		{
			return AddinLoader.GetNodeName (type);
		}

		public static TestEndPoint GetEndPoint (string name)
		{
			return AddinLoader.GetEndPoint (name);
		}
	}
}
