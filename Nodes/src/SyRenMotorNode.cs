using Mono.Addins;
using Mellenia.PluginApi;
using Mellenia.PluginApi.SerialPorts;
using System;
using System.Collections.Generic;

namespace Nodes {
	[TestNode("SyRenMotor")]
	[TestAddMenuItem("Motor Drivers\0SyRen")]
	public class SyRenMotorNode : SerialPortNode {
		/// <summary>
		/// Last value given to Motor1; later Motor1 values overwrite it.
		/// </summary>
		private double motorSpeed;
		private byte? lastMotorCommand;
		private ShortPacketCommand? lastPacketCommand;
		private ISerialPort serialPort;

		public override IEnumerable<TestEndPoint> AvailableInput {
			get {
				yield return TestEndPoints.Motor1;
			}
		}

		public override void ProvideValue(TestEndPoint endPoint, double value) {
			base.ProvideValue(endPoint, value);
			if (endPoint == TestEndPoints.Motor1) motorSpeed = value;
		}

		public override void Reset() {
			base.Reset();
			motorSpeed = 0;
			lastMotorCommand = null;
			lastPacketCommand = null;
			serialPort = null;
		}

		/// <summary>
		/// The speed goes out once per pass when it changed: in packet serial as the motor 1
		/// forward/backward command, otherwise as the single simplified-serial byte.
		/// </summary>
		public override void Output() {
			base.Output();
			if (!TryOpenPort(out serialPort)) return;
			if (PortInfo.PacketSerial) SerialPortNode.SendPacket(serialPort, this, ShortPacketCommand.None, ShortPacketCommand.Minimal, motorSpeed, ref lastPacketCommand, ref lastMotorCommand);
			else SendSpeed(serialPort, this, motorSpeed, ref lastMotorCommand);
		}

		protected override SerialPortDialogOptions DialogOptions {
			get { return SerialPortDialogOptions.SimplifiedSerial | SerialPortDialogOptions.PacketSerial; }
		}

		public static void SendSpeed(ISerialPort port, SerialPortNode device, double motorSpeed, ref byte? lastSpeedCommand) {
			// Maps speed -1..1 onto 0..255, so full reverse is 0, stop rounds 127.5 to 128, and
			// full forward is 255. Out-of-range speeds are clamped to 0..255 before the byte cast.
			byte speedByte = (byte)Math.Max(0, Math.Min(255, Math.Round(127.5 * (1 + motorSpeed))));
			SerialPortNode.SendCommand(port, device, speedByte, ref lastSpeedCommand);
		}
	}
}
