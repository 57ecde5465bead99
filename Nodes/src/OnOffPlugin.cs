/*
 * Registers the end points declared on TestEndPoints when the plugin is constructed. It also
 * offers static helpers that pass straight through to string.Join, XElement.SetAttributeValue and
 * SerialPort.GetPortNames.
 */
using System.IO.Ports;
using Mellenia.PluginApi;

namespace Nodes
{
    /// <summary>
    /// ALL END POINT TYPES
    /// </summary>
    [TestPlugin]
    public class OnOffPlugin : TestPlugin
    {
        public OnOffPlugin()
        {
            LoadEndPointsFromType(typeof(TestEndPoints));
        }

        internal static string JoinWith(string separator, string[] values, int key1, int key2)
        {
            return string.Join(separator, values);
        }

        internal static void SetAttribute(System.Xml.Linq.XElement element, System.Xml.Linq.XName name, object value, int key1, int key2)
        {
            // A null value removes the attribute rather than writing an empty one.
            element.SetAttributeValue(name, value);
        }

        internal static string[] ListSerialPorts(int key1, int key2)
        {
            return SerialPort.GetPortNames();
        }
    }
}
