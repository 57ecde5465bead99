/*
 * A Mono.Addins attribute that marks ITestNode implementations. NodeAttribute maps XmlName, set by
 * property or constructor, to the extension node's XmlName attribute.
 */
using Mono.Addins;
namespace Mellenia.PluginApi
{
	public class TestNodeAttribute : CustomExtensionAttribute
	{
		private string xmlName;

		[NodeAttribute("XmlName")]
		public string XmlName
		{
			get
			{
				return xmlName;
			}
			set
			{
				xmlName = value;
			}
		}

		public TestNodeAttribute()
		{
		}

		public TestNodeAttribute([NodeAttribute("XmlName")] string xmlName)
		{
			XmlName = xmlName;
		}
	}
}
