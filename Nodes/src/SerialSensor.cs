/*
 * Sets up a curve profile with a single Limit parameter using a linear mapper and a 19.53 scale,
 * and adds helpers that compare command strings and set a serial port's baud rate.
 */
namespace Nodes {
    public class SerialSensor : CurveProfile {
        public SerialSensor() {
            var mapping = new LinearMapper(0, 19.53, 0, 400);
            const double scale = 19.53;

            AddParameter(ParameterCatalog.Limit, 0, 259, 2, mapping, scale);
        }

        public override byte FormatVersion => 3;

        public override string Title => IntegratorNode2.DecodeFirstTable(711273361);

        /// <summary>
        /// Ordinal string equality; null matches only null.
        /// </summary>
        internal static bool MatchCommand(string value, string expected, int keyA, int keyB) {
            return value == expected;
        }

        internal static void ApplyBaudRate(System.IO.Ports.SerialPort port, int baudRate, int keyA, int keyB) {
            port.BaudRate = baudRate;
        }
    }
}
