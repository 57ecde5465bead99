/*
 * Mono.Addins extension point for plugins tagged with TestPluginAttribute, each listing all its
 * endpoints.
 */
using System.Collections.Generic;
using Mono.Addins;
namespace Mellenia.PluginApi
{
	[TypeExtensionPoint(ExtensionAttributeType = typeof(TestPluginAttribute))]
	public interface ITestPlugin
	{
		IEnumerable<TestEndPoint> AllEndPoints
		{
			get;
		}
	}
}
