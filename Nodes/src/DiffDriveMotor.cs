/*
 * Drives a two-channel motor driver over a serial port from throttle and turning inputs.
 * ProvideValue records the latest values. Output opens the port and sends them, either through the
 * shared SerialPortNode packet helper or through DualMotorDriver's simplified-serial byte encoder,
 * depending on PortInfo.PacketSerial. Reset clears the values and the last-sent commands.
 */
using System.Collections.Generic;
using Mellenia.PluginApi;
using Mellenia.PluginApi.SerialPorts;

namespace Nodes {
	[Mellenia.PluginApi.TestAddMenuItem("Motor Drivers\0Mellenia (diff drive)")]
	[Mellenia.PluginApi.TestNode("MelleniaDiffDriveMotor")]
	public class DiffDriveMotor : SerialPortNode {
		private double throttle;
		private double turning;
		/// <summary>
		/// These last-sent records are passed by ref into the send helpers, so they persist across
		/// Output calls. The byte fields are shared by both serial modes.
		/// </summary>
		private ShortPacketCommand? firstPacketCommand;
		private ShortPacketCommand? secondPacketCommand;
		private byte? firstCommand;
		private byte? secondCommand;
		private ISerialPort serialPort;

		public override void ProvideValue(TestEndPoint endpoint, double value) {
			base.ProvideValue(endpoint, value);

			// The two checks are independent, so an endpoint matching neither leaves both stored
			// values unchanged.
			if (endpoint == TestEndPoints.Throttle) this.throttle = value;
			if (endpoint == TestEndPoints.Turning) this.turning = value;
		}

		public override void Reset() {
			base.Reset();
			throttle = turning = 0;
			firstPacketCommand = secondPacketCommand = null;
			firstCommand = secondCommand = null;
			serialPort = null;
		}

		/// <summary>
		/// Throttle and turning go out once per pass when they changed: in packet serial as the
		/// mixed drive and turn commands, otherwise as the simplified-serial bytes of the two
		/// channels (the driver mixes them).
		/// </summary>
		public override void Output() {
			base.Output();
			// When the port cannot be opened, nothing is sent this pass and the stored values wait
			// for the next call.
			if (!TryOpenPort(out serialPort)) return;
			if (PortInfo.PacketSerial) {
				SerialPortNode.SendPacket(serialPort, this, ShortPacketCommand.High, ShortPacketCommand.Severe, throttle, ref firstPacketCommand, ref firstCommand);
				SerialPortNode.SendPacket(serialPort, this, ShortPacketCommand.Critical, ShortPacketCommand.Fatal, turning, ref secondPacketCommand, ref secondCommand);
			} else {
				// Channel 0 carries throttle as a byte in 1..127 and channel 1 carries turning in
				// 128..255. For example, throttle 0 becomes 64.
				DualMotorDriver.SendPowerCommand(serialPort, this, 0, throttle, ref firstCommand);
				DualMotorDriver.SendPowerCommand(serialPort, this, 1, turning, ref secondCommand);
			}
		}

		internal static void SetReadTimeout(System.IO.Ports.SerialPort port, int milliseconds, int key1, int key2) {
			port.ReadTimeout = milliseconds;
		}

		public override System.Collections.Generic.IEnumerable<TestEndPoint> AvailableInput { get {	yield return TestEndPoints.Turning; yield return TestEndPoints.Throttle; }
		}

		public override System.Collections.Generic.IEnumerable<string> Description {
			get {
				{
					foreach (string name in base.Description) {
						yield return name; }
				}
			}
		}
	}
}
