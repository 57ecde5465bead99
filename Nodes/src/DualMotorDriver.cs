/*
 * Drives two motors over a serial port from the Motor1 and Motor2 inputs, and supplies the
 * simplified-serial byte encoding that DiffDriveMotor also calls. ProvideValue records the values.
 * Output sends both motors once the port opens, using packet commands or SendPowerCommand bytes
 * depending on PortInfo.PacketSerial. Reset zeroes the values and forgets the last-sent commands.
 * Small static wrappers forward to thread and string calls.
 */
using System;
using System.Collections.Generic;
using Mellenia.PluginApi;
using Mellenia.PluginApi.SerialPorts;

namespace Nodes {
	[Mellenia.PluginApi.TestAddMenuItem("Motor Drivers\0Mellenia")]
	[Mellenia.PluginApi.TestNode("MelleniaMotor")]
	public class DualMotorDriver : SerialPortNode {
		private double motor1;
		private double motor2;
		private ShortPacketCommand? firstPacketCommand;
		private ShortPacketCommand? secondPacketCommand;
		private byte? firstCommand;
		private byte? secondCommand;
		private ISerialPort serialPort;

		/// <summary>
		/// Maps power in -1..1 to one byte whose range marks the motor. Motor 0 uses round(1 +
		/// 63(1+power)) clamped to 1..127, and any other index uses round(128 + 63.5(1+power))
		/// clamped to 128..255. Example: power 0 gives 64 for motor 0, and 191.5 rounded to even
		/// gives 192 for motor 1. Power -1 gives 1 and 128. The clamps keep out-of-range power
		/// inside each band.
		/// </summary>
		public static void SendPowerCommand(ISerialPort port, SerialPortNode node, int motor, double power, ref byte? lastCommand) {
			byte command;
			if (motor == 0) command = (byte) Math.Max(1, Math.Min(127, Math.Round(1 + 63 * (1 + power))));
			else command = (byte) Math.Max(128, Math.Min(255, Math.Round(128 + 63.5 * (1 + power))));

			SerialPortNode.SendCommand(port, node, command, ref lastCommand);
		}

		internal static System.Threading.Thread GetCurrentThread(int key1, int key2) {
			return System.Threading.Thread.CurrentThread;
		}

		internal static int IndexOfChar(string text, char value, int key1, int key2) {
			return text.IndexOf(value);
		}

		internal static void Delay(int milliseconds, int key1, int key2) {
			System.Threading.Thread.Sleep(milliseconds);
		}

		public override void Reset() {
			base.Reset();
			motor1 = motor2 = 0;
			// Nulling the last-sent records means no earlier command is kept after a reset.
			firstPacketCommand = secondPacketCommand = null;
			firstCommand = secondCommand = null;
			serialPort = null;
		}

		/// <summary>
		/// Both motors go out once per pass when they changed: in packet serial as the motor 1 and
		/// motor 2 forward/backward commands, otherwise as simplified-serial bytes.
		/// </summary>
		public override void Output() {
			base.Output();
			// A failed open skips both motors for this pass.
			if (!TryOpenPort(out serialPort)) return;
			if (PortInfo.PacketSerial) {
				SerialPortNode.SendPacket(serialPort, this, ShortPacketCommand.None, ShortPacketCommand.Minimal, motor1, ref firstPacketCommand, ref firstCommand);
				SerialPortNode.SendPacket(serialPort, this, ShortPacketCommand.Low, ShortPacketCommand.Moderate, motor2, ref secondPacketCommand, ref secondCommand);
			} else {
				SendPowerCommand(serialPort, this, 0, motor1, ref firstCommand);
				SendPowerCommand(serialPort, this, 1, motor2, ref secondCommand);
			}
		}

		public override void ProvideValue(TestEndPoint endpoint, double value) {
			base.ProvideValue(endpoint, value);

			// Because of the else-if, an endpoint other than Motor1 or Motor2 is ignored.
			if (endpoint == TestEndPoints.Motor1) this.motor1 = value;
			else if (endpoint == TestEndPoints.Motor2) this.motor2 = value;
		}

		public override System.Collections.Generic.IEnumerable<TestEndPoint> AvailableInput { get {	yield return TestEndPoints.Motor1; yield return TestEndPoints.Motor2; }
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
