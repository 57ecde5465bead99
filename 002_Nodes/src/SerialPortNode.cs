using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.SerialPorts;

namespace Nodes
{
    public abstract class SerialPortNode : TestNode
    {
        private double currentValue;
        private SerialPortInfo portInfo;

        /// <summary>
        /// Defaults apply until Deserialize replaces PortInfo: 9600 baud, address 128, packet
        /// serial on.
        /// </summary>
        public SerialPortNode()
        {
            SerialPortInfo serialPortInfo = new SerialPortInfo();
            serialPortInfo.BaudRate = 9600;
            serialPortInfo.Address = 128;
            serialPortInfo.PacketSerial = true;
            this.PortInfo = serialPortInfo;
        }

        /// <summary>
        /// Writes the PortInfo element Deserialize reads.
        /// </summary>
        public override void Serialize(XElement element)
        {
            element.Add(new XElement("PortInfo",
                new XAttribute("PortName", PortInfo.PortName ?? ""),
                new XAttribute("BaudRate", PortInfo.BaudRate),
                new XAttribute("PacketSerial", PortInfo.PacketSerial),
                new XAttribute("DisableEmergencyStop", PortInfo.DisableEmergencyStop)));
        }

        /// <summary>
        /// Sends one command byte when it differs from the last one sent, and remembers it.
        /// </summary>
        public static void SendCommand(ISerialPort port, SerialPortNode node, byte command, ref byte? lastCommand)
        {
            if (lastCommand == command)
                return;
            port.SendData(new byte[] { command }, 0, 1);
            lastCommand = command;
        }

        internal static object CloneArray(Array array, int key1, int key2)
        {
            // The two integer arguments are ignored.
            return array.Clone();
        }

        public override void Reset()
        {
            this.currentValue = 0.0;
            base.Reset();
        }

        public override void Deserialize(XElement element)
        {
            // A missing PortInfo element or PortName attribute throws a NullReferenceException
            // here.
            XElement xelement = element.Element("PortInfo");
            SerialPortInfo serialPortInfo = new SerialPortInfo
            {
                PortName = xelement.Attribute("PortName").Value
            };
            SerialPortInfo serialPortInfo2 = serialPortInfo;
            int? num = (int?)xelement.Attribute("BaudRate");
            // A missing BaudRate becomes 0, not the 9600 default.
            serialPortInfo2.BaudRate = ((num != null) ? num.GetValueOrDefault() : 0);
            SerialPortInfo serialPortInfo3 = serialPortInfo;
            bool? flag = (bool?)xelement.Attribute("PacketSerial");
            // A missing attribute keeps the packet serial default (true).
            serialPortInfo3.PacketSerial = !((flag != null) && !flag.GetValueOrDefault());
            SerialPortInfo serialPortInfo4 = serialPortInfo;
            bool? flag2 = (bool?)xelement.Attribute("DisableEmergencyStop");
            // A missing DisableEmergencyStop attribute gives false.
            serialPortInfo4.DisableEmergencyStop = ((flag2 != null) && flag2.GetValueOrDefault());
            this.PortInfo = serialPortInfo;
        }

        public override IEnumerable<string> Description
        {
            get
            {
                yield return string.Format("Not supported on this platform\n(PlatformID={0})", System.Environment.OSVersion.Platform);
                yield break;
            }
        }

        public SerialPortInfo PortInfo
        {
            get
            {
                return this.portInfo;
            }
            set
            {
                this.portInfo = value;
            }
        }

        private static void SetPortInfo(SerialPortNode node, SerialPortInfo serialPortInfo)
        {
            node.PortInfo = serialPortInfo;
        }
    }
}
