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
            // Registers the endpoints declared on TestEndPoints so that nodes can refer to them.
            LoadEndPointsFromType(typeof(TestEndPoints));
        }
    }
}
