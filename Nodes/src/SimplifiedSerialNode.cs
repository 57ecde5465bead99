/*
 * Turns a raw serial byte stream into two motor set-points in [-1.0, 1.0]. Prepare decodes every
 * pending byte, keeping only the latest value per motor in two fields; QueryValue reports those
 * fields for Motor1 and Motor2, and Reset zeroes them.
 */
using System;
using System.Collections.Generic;
using Mellenia.PluginApi;
using Mellenia.PluginApi.SerialPorts;

namespace Nodes
{
	/// <summary>
	/// Implements support for the Mellenia Simplified Serial protocol.
	/// </summary>
	[TestAddMenuItem("Input Devices\0Mellenia Simplified Serial")]
	[TestNode("MelleniaSimplifiedSerial")]
	public class SimplifiedSerialNode : SerialTestNode
	{
		private double _setM1;
		private double _setM2;

		public override void Reset()
		{
			base.Reset();
			
			_setM1 = _setM2 = 0;
		}

		/// <summary>
		/// Converts from the packet encoding to [-1.0, 1.0].
		/// </summary>
		private static double Unpack(int analog)
		{
			// Codes 63 and 64 form a dead band that maps to zero; elsewhere the code scales
			// linearly, so 0 gives -1 and 127 gives 1.0.
			if (analog < 63)
				return analog / 63.5 - 1;
			else if (analog <= 64)
				return 0.0;
			else if (analog == 128)
				return 1;
			else
				return analog / 63.5 - 1;
		}

		public override void Prepare()
		{
			base.Prepare();

			// Capture any incoming data.
			ISerialPort Port;
			// If the port cannot be opened, the previous set-points stay in place.
			if (!this.TryOpenPort(SerialProtocol.Raw, out Port))
				return;
			
			foreach (byte Byte in Port.Bytes)
			{
				// Stop both motors.
				if (Byte == 0)
				{
					_setM1 = _setM2 = 0;
					continue;
				}
				
				// Bytes 1–127 drive motor 1, shifted to 0–126, so 64 becomes Unpack(63), which is
				// 0; bytes 128–255 drive motor 2, shifted to 0–127.
				if (Byte < 128)
				{
					// Motor 1.
					_setM1 = Unpack(Byte - 1);
				}
				else
				{
					// Motor 2.
					_setM2 = Unpack(Byte - 128);
				}
			}
		}

		public override double QueryValue(TestEndPoint target)
		{
			// Return last received input.
			if (target == TestEndPoints.Motor1)
				return _setM1;
			else if (target == TestEndPoints.Motor2)
				return _setM2;
			else
				return base.QueryValue(target);
		}

		public override IEnumerable<TestEndPoint> AvailableOutput
		{
			get
			{
				yield return TestEndPoints.Motor1;
				yield return TestEndPoints.Motor2;
			}
		}

		public override IEnumerable<string> Description
		{
			get
			{
				yield return "Mellenia Simplified Serial";
			}
		}

		public override bool IsEnabled
		{
			get
			{
				return true;
			}
		}
	}
}
