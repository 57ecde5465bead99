using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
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
                new XAttribute("Address", PortInfo.Address),
                new XAttribute("PacketSerial", PortInfo.PacketSerial),
                new XAttribute("DisableEmergencyStop", PortInfo.DisableEmergencyStop)));
        }

        /// <summary>
        /// The choices the port dialog offers for this node.
        /// </summary>
        protected virtual SerialPortDialogOptions DialogOptions
        {
            get { return SerialPortDialogOptions.SimplifiedSerial | SerialPortDialogOptions.PacketSerial | SerialPortDialogOptions.EmergencyStop; }
        }

        /// <summary>
        /// The port dialog; a changed choice is recorded in the history, Cancel keeps the old one.
        /// </summary>
        public override void ShowOptions(IConfigGui gui)
        {
            SerialPortInfo info = gui.ShowSerialPortDialog(PortInfo, DialogOptions);
            if (info == null || info.Equals(PortInfo))
                return;
            gui.History.RecordSet(this, info, node => node.PortInfo, SetPortInfo);
        }

        /// <summary>
        /// The port this node drives, by the protocol its PortInfo names; false (with Error set)
        /// when it cannot be had.
        /// </summary>
        protected bool TryOpenPort(out ISerialPort port)
        {
            return OpenSerialPort(PortInfo.PortName, PortInfo.BaudRate, PortInfo.PacketSerial ? SerialProtocol.PacketSerial : SerialProtocol.Raw, out port);
        }

        /// <summary>
        /// Sends a motor value as a packet-serial command to the node's address: the forward
        /// command with 0..127 for 0..1, the backward command for values below 0; only when the
        /// command or its data differ from the last ones sent.
        /// </summary>
        public static void SendPacket(ISerialPort port, SerialPortNode node, ShortPacketCommand forward, ShortPacketCommand backward, double value, ref ShortPacketCommand? lastCommand, ref byte? lastData)
        {
            ShortPacketCommand command = value < 0 ? backward : forward;
            byte data = (byte)Math.Min(127, Math.Round(Math.Abs(value) * 127));
            if (lastCommand == command && lastData == data)
                return;
            PacketSerialSender.SendShortPacket(port, (byte)node.PortInfo.Address, (byte)command, data);
            lastCommand = command;
            lastData = data;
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
            XElement portElement = element.Element("PortInfo");
            SerialPortInfo info = new SerialPortInfo
            {
                PortName = portElement.Attribute("PortName").Value
            };
            // A missing BaudRate becomes 0, not the 9600 default.
            info.BaudRate = (int?)portElement.Attribute("BaudRate") ?? 0;
            // A missing Address keeps the default, 128.
            info.Address = (int?)portElement.Attribute("Address") ?? info.Address;
            // A missing attribute keeps the packet serial default (true).
            info.PacketSerial = (bool?)portElement.Attribute("PacketSerial") ?? true;
            // A missing DisableEmergencyStop attribute gives false.
            info.DisableEmergencyStop = (bool?)portElement.Attribute("DisableEmergencyStop") ?? false;
            this.PortInfo = info;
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
