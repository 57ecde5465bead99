using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using Mellenia.PluginApi.SerialPorts;

namespace Nodes
{
	/// <summary>
	/// Packet serial framing on a plain SerialPort, for the register reads and writes of
	/// SerialPacketIo and the port scan.
	/// </summary>
	public static class PacketIo
	{
		/// <summary>
		/// The baud rates a scan tries, in order.
		/// </summary>
		public static IEnumerable<int> BaudRateCycleValues
		{
			get { return new[] { 2400, 9600, 19200, 38400, 115200 }; }
		}

		/// <summary>
		/// The device addresses: the byte values with the high bit set.
		/// </summary>
		public static IEnumerable<int> ExtendedByteValues
		{
			get { return Enumerable.Range(128, 128); }
		}

		/// <summary>
		/// Sends a short packet: address, command, data, checksum.
		/// </summary>
		public static void WriteCommand(SerialPort port, int address, ShortPacketCommand command, byte data)
		{
			byte[] bytes = PacketSerialSender.GetShortPacketBytes((byte)address, (byte)command, data);
			port.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Sends a long packet whose data bytes are already 7-bit: address, 127, the count of bytes
		/// after the address, command, data, checksum.
		/// </summary>
		public static void WritePacket(SerialPort port, int address, LongPacketCommand command, byte[] data)
		{
			byte[] bytes = new byte[data.Length + 5];
			bytes[0] = (byte)address;
			bytes[1] = 127;
			bytes[2] = (byte)(bytes.Length - 1);
			bytes[3] = (byte)command;
			Array.Copy(data, 0, bytes, 4, data.Length);
			bytes[bytes.Length - 1] = PacketSerialHelper.Checksum(bytes, 0, bytes.Length - 1);
			port.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Reads the next reply from <paramref name="address"/> (address, count, a high and a low
		/// part per byte, checksum) and returns its bytes; null when none arrives in time.
		/// </summary>
		public static byte[] ReadPacket(SerialPort port, int address, int? timeout)
		{
			int oldTimeout = port.ReadTimeout;
			if (timeout != null) port.ReadTimeout = timeout.Value;
			try
			{
				var frame = new List<byte>();
				while (true)
				{
					byte value = (byte)port.ReadByte();
					// A byte with the high bit starts a frame; frames of other addresses are skipped.
					if (value >= 128)
					{
						frame.Clear();
						if (value == address) frame.Add(value);
						continue;
					}
					if (frame.Count == 0) continue;
					frame.Add(value);
					int length = 3 + frame[1] * 2;
					if (frame.Count < length) continue;
					if (frame[length - 1] != PacketSerialHelper.Checksum(frame.ToArray(), 0, length - 1))
					{
						frame.Clear();
						continue;
					}
					byte[] result = new byte[frame[1]];
					for (int index = 0; index < result.Length; index++)
						result[index] = (byte)((frame[2 + index * 2] << 7) | frame[3 + index * 2]);
					return result;
				}
			}
			catch (TimeoutException)
			{
				return null;
			}
			finally
			{
				port.ReadTimeout = oldTimeout;
			}
		}

		/// <summary>
		/// Reads the next reply with the port's own timeout.
		/// </summary>
		public static byte[] ReadPacketSimple(SerialPort port, int address)
		{
			return ReadPacket(port, address, null);
		}
	}
}
