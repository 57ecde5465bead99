/*
 * Registers the plugin and loads the endpoints declared on PidEndPoints.
 */
using Mellenia.PluginApi;

namespace PidController
{
    [TestPlugin]
    public class PidPlugin : TestPlugin
    {
        public PidPlugin()
        {
            LoadEndPointsFromType(typeof(PidEndPoints));
        }
    }
}
