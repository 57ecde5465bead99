/*
 * Concrete collector that polls six registers from index 0 and reports them to the test system. It
 * adds two motor outputs read from registers 4 and 5. It also maps Deadband1 to bit 6 and
 * Deadband2 to bit 5 of register 0, the reverse of the base mapping. Every other endpoint falls
 * through to CollectorBase.
 */
using System.Collections.Generic;
using Mellenia.PluginApi;
using Mellenia.PluginApi.SerialPorts;

namespace Nodes
{
    [TestNode("MelleniaDataCollector")]
    [TestAddMenuItem("Monitoring\0Mellenia Data Collector")]
    public class DataCollector : CollectorBase
    {
        public override double QueryValue(TestEndPoint te)
        {
            // Motor values are scaled to the range -1 to 1.
            if (te == TestEndPoints.Motor1)
                return ConvertToUnitRange(ReadRegister(5));
            if (te == TestEndPoints.Motor2)
                return ConvertToUnitRange(ReadRegister(4));
            // Checked before the base call, so these bit positions replace the base class's.
            if (te == TestEndPoints.ErrorDeadband1)
                return ReadRegister(0) >> 6 & 0x01;
            if (te == TestEndPoints.ErrorDeadband2)
                return ReadRegister(0) >> 5 & 0x01;

            return base.QueryValue(te);
        }

        /// <summary>
        /// Lists all twelve endpoints that this QueryValue or the base QueryValue maps.
        /// </summary>
        public override IEnumerable<TestEndPoint> AvailableOutput
        {
            get
            {
                yield return TestEndPoints.Motor1;
                yield return TestEndPoints.Motor2;
                yield return TestEndPoints.Temperature1;
                yield return TestEndPoints.Temperature2;
                yield return TestEndPoints.BatteryVoltage;
                yield return TestEndPoints.ErrorOvercurrent;
                yield return TestEndPoints.ErrorOvervoltage;
                yield return TestEndPoints.ErrorUndervoltage;
                yield return TestEndPoints.ErrorOvertemperature;
                yield return TestEndPoints.ErrorDeadband1;
                yield return TestEndPoints.ErrorDeadband2;
                yield return TestEndPoints.ErrorTimedOut;
            }
        }

        public override IEnumerable<string> Description
        {
            get
            {
                // "INFO" comes first, and only when LogLevel is at least Info.
                if (this.LogInfo(TestLog.Info))
                    yield return "INFO";

                // Then "QUERY=0" through "QUERY=5", since the offset stays at its default of 0.
                foreach (string s in this.PlcQueries)
                    yield return s;
            }
        }

        /// <summary>
        /// Six registers, 0 through 5, are queried, register 5 being Motor 1's.
        /// </summary>
        protected override int ChannelCount { get { return 6; } }

        /// <summary>
        /// The level of logging asked of the device; None unless set.
        /// </summary>
        public TestLog LogLevel { get; set; }

        /// <summary>
        /// Relies on the enum's ordering, so a higher level also includes the lower ones.
        /// </summary>
        private bool LogInfo(TestLog level)
        {
            return LogLevel >= level;
        }
    }
}
