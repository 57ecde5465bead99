/*
 * Polls a device over packet serial one register at a time and caches each one-byte answer under
 * its register index. It then turns cached registers into test endpoint values such as error
 * flags, temperatures and battery voltage. Each Prepare call takes in any answers that have
 * arrived, moves on to the next register in the range PlcIndexOffset to
 * PlcIndexOffset+ChannelCount-1, and sends a new query when the interval allows. Reset drops the
 * cache and the receiver, so the next Prepare starts again at PlcIndexOffset. Subclasses supply
 * ChannelCount and map further registers to endpoints.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
using Mellenia.PluginApi.SerialPorts;

namespace Nodes
{
    public abstract class CollectorBase : SerialPortNode
    {
        protected abstract int ChannelCount { get; }
        protected virtual int PlcIndexOffset { get { return 0; } }
        /// <summary>
        /// Milliseconds added up since the last query was sent; set back to 0 on each send.
        /// </summary>
        private double _interval;
        /// <summary>
        /// Register now being queried; its answer is stored under this index.
        /// </summary>
        private int _address;
        private ISerialPort _port;
        /// <summary>
        /// Last answer (0 to 255) per register index; a register missing here has not answered yet.
        /// </summary>
        private readonly Dictionary<int, int> _plcValues = new Dictionary<int, int>();
        /// <summary>
        /// Built on the first Prepare after construction or Reset; building it also restarts
        /// polling at PlcIndexOffset.
        /// </summary>
        private PacketSerialReceiver _receiver;
        private double _intervalMs;
        /// <summary>
        /// True while a query waits for its answer.
        /// </summary>
        private bool _pending;

        private static readonly ButtonClickCallback SettingsCallback = new ButtonClickCallback(Settings);

        /// <summary>
        /// The dialog's result becomes the button field's value, which ShowOptions reads back as
        /// values[0].
        /// </summary>
        private static object Settings(object serializedinfo, IConfigGui gui)
        {
            return gui.ShowSerialPortDialog((SerialPortInfo)serializedinfo, SerialPortDialogOptions.PacketSerial);
        }

        /// <summary>
        /// Passed to History.RecordSet as the setter that applies a recorded port value.
        /// </summary>
        private static void SetPortInfo(CollectorBase node, SerialPortInfo info)
        {
            node.PortInfo = info;
        }

        private static void SetInterval(CollectorBase node, double value)
        {
            node.IntervalMs = value;
        }

        public CollectorBase()
        {
            IntervalMs = 10;
        }

        public override void Reset()
        {
            base.Reset();
            // With the receiver cleared, the next Prepare builds a new one and restarts at
            // PlcIndexOffset; clearing _pending drops any query still unanswered.
            _interval = 0;
            _address = 0;
            _port = null;
            _plcValues.Clear();
            _receiver = null;
            _pending = false;
        }

        /// <summary>
        /// Takes the answers that arrived (each the value of the register last queried, which then
        /// moves on to the next of PlcIndexOffset..+ChannelCount), and queries the register once
        /// IntervalMs has passed since the last query, or again when its answer is late.
        /// </summary>
        public override void Prepare()
        {
            base.Prepare();
            if (!SyRenDataCollector.IsPacketSerial(PortInfo, 402, 417))
                return;
            // _port is assigned through the out argument on each call; if opening fails, nothing
            // is read or sent this time.
            if (!OpenSerialPort(PortInfo.PortName, PortInfo.BaudRate, SerialProtocol.PacketSerial, out _port))
                return;
            if (_receiver == null)
            {
                _receiver = new PacketSerialReceiver((byte)PortInfo.Address);
                _address = PlcIndexOffset;
            }
            SyRenDataCollector.ReadBytes(_receiver, _port, 388, 371);
            byte[] packet;
            while (_receiver.GetPacket(true, out packet))
            {
                // Packets of any other length, and any that arrive with no query outstanding, are
                // dropped so they are not stored under the wrong register.
                if (packet.Length != 1 || !_pending)
                    continue;
                _plcValues[_address] = packet[0];
                // With offset 0 and six channels, the answer for register 5 moves polling back to
                // register 0.
                _address = _address + 1 < PlcIndexOffset + ChannelCount ? _address + 1 : PlcIndexOffset;
                _pending = false;
            }
            // DeltaT is added as milliseconds.
            _interval += Environment.DeltaT * 1000;
            // With IntervalMs 10, a query goes out after 10 ms. While an answer is outstanding,
            // nothing is sent until 260 ms. The same register is then queried again, because
            // _address only moves when an answer comes.
            if (_interval < IntervalMs || (_pending && _interval < IntervalMs + 250))
                return;
            _interval = 0;
            _pending = true;
            PacketSerialSender.SendLongPacket(_port, (byte)PortInfo.Address, (byte)LongPacketCommand.Middle, new byte[] { (byte)_address });
        }

        /// <summary>
        /// The port (through the port dialog) and the query interval; each change is recorded in
        /// the history.
        /// </summary>
        public override void ShowOptions(IConfigGui gui)
        {
            // The values come back in field order: [0] is the port info and [1] is the interval.
            object[] values = gui.ShowOptions(new OptionsQuery("Data Collector",
                new ButtonField { Message = "Serial port", ButtonText = "Port...", Value = PortInfo, ButtonClickCallback = SettingsCallback },
                ToggleButtonNode.MakeNumericField(new TextBoxField("Interval (ms)", IntervalMs), 37, 37)));
            if (values == null)
                return;
            // Only changed values are recorded, so an unchanged field adds no history entry.
            if (!PortInfo.Equals(values[0]))
                gui.History.RecordSet(this, (SerialPortInfo)values[0], node => node.PortInfo, SetPortInfo);
            if (IntervalMs != (double)values[1])
                gui.History.RecordSet(this, (double)values[1], node => node.IntervalMs, SetInterval);
        }

        public override void Serialize(XElement xmlConfig)
        {
            base.Serialize(xmlConfig);
            xmlConfig.SetAttributeValue("interval_ms", IntervalMs);
        }

        public override void Deserialize(XElement xmlConfig)
        {
            base.Deserialize(xmlConfig);
            // The explicit XAttribute cast throws if interval_ms is missing.
            IntervalMs = (double)xmlConfig.Attribute("interval_ms");
        }

        // PLC value getter
        public int ReadRegister(int index)
        {
            // A register that has not answered yet reads as 0.
            return LookupRegister(index, 0); 
        }

        public int LookupRegister(int index, int defaultValue)
        {
            int val;
            return _plcValues.TryGetValue(index, out val) ? val : defaultValue;
        }

        #region Conversion functions

        /// <summary>
        /// Beta equation in kelvin; with T0 = 298 and Rint = 10000 this becomes 1/T = 1/298 +
        /// ln(R/10000)/B.
        /// </summary>
        private static double ConvBeta(double B, double R0, double T0, double Rint)
        {
            return B / Math.Log(R0 / (Rint * Math.Exp(-B / T0)));
        }

        protected static double ConvertThermistorToCelsius(int val)
        {
            const double v = 5.0;
            double vs = val * v / 0xff; // value * 5V / 255 (volts)
            // Divider with a 1100 Ω resistor; a reading of 230 gives about 10.1 kΩ, which is about
            // 25 °C.
            double rntc = 1100 * vs / (v - vs); // resistance NTC (ohms)
            return ConvBeta(3455, rntc, 298, 10000) - 273;
        }

        protected static double ConvertToUnitRange(int val)
        {
            // 0 maps to -1.0, 127.5 to 0.0 and 255 to 1.0.
            return val / 127.5 - 1.0;
        }
        #endregion

        public override double QueryValue(TestEndPoint te)
        {
            // Register 0 is a bit field of error flags; these mappings use bits 0 to 3 and 5 to 7,
            // and bit 4 is not read.
            if (te == TestEndPoints.ErrorOvercurrent)
                return ReadRegister(0) >> 0 & 0x01;
            if (te == TestEndPoints.ErrorOvervoltage)
                return ReadRegister(0) >> 1 & 0x01;
            if (te == TestEndPoints.ErrorOvertemperature)
                return ReadRegister(0) >> 2 & 0x01;
            if (te == TestEndPoints.ErrorUndervoltage)
                return ReadRegister(0) >> 3 & 0x01;
            if (te == TestEndPoints.ErrorDeadband1)
                return ReadRegister(0) >> 5 & 0x01;
            if (te == TestEndPoints.ErrorDeadband2)
                return ReadRegister(0) >> 6 & 0x01;
            if (te == TestEndPoints.ErrorTimedOut)
                return ReadRegister(0) >> 7 & 0x01;
            if (te == TestEndPoints.Temperature1)
                return ConvertThermistorToCelsius(ReadRegister(1));
            if (te == TestEndPoints.Temperature2)
                return ConvertThermistorToCelsius(ReadRegister(2));
            // 255 gives 50 V, about 0.196 V per count.
            if (te == TestEndPoints.BatteryVoltage)
                return ReadRegister(3) * (50.0/255.0); // 1/255*50V
            
            return base.QueryValue(te);
        }

        public double IntervalMs
        {
            get { return _intervalMs; }
            set { _intervalMs = value; }
        }

        /// <summary>
        /// One "QUERY=n" string per polled register, produced lazily in index order.
        /// </summary>
        protected IEnumerable<string> PlcQueries
        {
            get
            {
                for (int i = PlcIndexOffset; i < PlcIndexOffset + ChannelCount; ++i)
                    yield return "QUERY=" + i;
            }
        }

        protected int UsedChannelCount
        {
            get { return ChannelCount; }
        }
    }
}
