/*
 * Abstract test-node base holding an integer Position that Deserialize reads from the element's
 * "period" attribute.
 */
using System;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
namespace Nodes
{
	public abstract class IndexedNode : TestNode
	{
		public override void Deserialize(XElement element)
		{
			Position = (int)element.Attribute("period");
		}
		public int Position
		{
			get;
			set;
		}
		protected IndexedNode()
		{
		}
		internal static void CopyStrings(System.Collections.Specialized.StringCollection collection, string[] values, int key1, int key2)
		{
			// Appends every entry of values to collection, in order.
			collection.AddRange(values);
		}
	}    
}
