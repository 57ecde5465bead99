using Mellenia.PluginApi;
using Mellenia.PluginApi.SerialPorts;
using System.Xml.Linq;

namespace Nodes {
	public abstract class SerialTestNode : TestNode {
		private SerialPortInfo portInfo;

		public abstract bool IsEnabled {
			get;
		}

		public SerialPortInfo PortInfo {
			get {
				return portInfo;
			}
			set {
				portInfo = value;
			}
		}

		public SerialTestNode() {
			this.PortInfo = new SerialPortInfo();
		}

		public override void Deserialize(XElement element) {
			// Throws if the port element or the baud attribute is missing, since the int cast does
			// not accept a null attribute.
			XElement portElement = element.Element(PortUtilities.DecodeStringB(1081917157));
			SerialPortInfo info = new SerialPortInfo();
			info.PortName = (string)portElement.Attribute(IntegratorNode2.DecodeSecondTable(1991270629));
			info.BaudRate = (int)portElement.Attribute(PortUtilities.DecodeStringA(109460587));
			// A new settings object replaces the old one instead of updating it.
			this.PortInfo = info;
		}

		/// <summary>
		/// Writes the port element Deserialize reads.
		/// </summary>
		public override void Serialize(XElement element) {
			element.Add(new XElement(PortUtilities.DecodeStringB(1081917157),
				new XAttribute(IntegratorNode2.DecodeSecondTable(1991270629), PortInfo.PortName ?? ""),
				new XAttribute(PortUtilities.DecodeStringA(109460587), PortInfo.BaudRate)));
		}

		/// <summary>
		/// The port dialog for a simplified-serial port; a changed choice is recorded in the
		/// history, Cancel keeps the old one.
		/// </summary>
		public override void ShowOptions(IConfigGui gui) {
			SerialPortInfo info = gui.ShowSerialPortDialog(PortInfo, SerialPortDialogOptions.SimplifiedSerial);
			if (info == null || info.Equals(PortInfo)) return;
			gui.History.RecordSet(this, info, node => node.PortInfo, (node, value) => node.PortInfo = value);
		}

		/// <summary>
		/// Opens this node's configured port through the environment; false (with Error set) when
		/// it cannot be had.
		/// </summary>
		protected bool TryOpenPort(SerialProtocol protocol, out ISerialPort port) {
			return OpenSerialPort(PortInfo.PortName, PortInfo.BaudRate, protocol, out port);
		}
	}
}
