/*
 * Declares the three shared endpoint objects the PID node checks incoming and outgoing values
 * against: setpoint, measurement and command.
 */
using Mellenia.PluginApi;

namespace PidController
{
    public static class PidEndPoints
    {
        public static readonly TestEndPoint Command =
            TestEndPoint.New("pidx_Command", "Command");

        public static readonly TestEndPoint Measurement =
            TestEndPoint.New("pidx_Measurement", "Measurement");

        public static readonly TestEndPoint Setpoint =
            TestEndPoint.New("pidx_Setpoint", "Setpoint");
    }
}
