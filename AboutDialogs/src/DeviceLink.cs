using System;
using System.IO.Ports;
using Mellenia.Core;
using Mellenia.PluginApi.SerialPorts;
using Nodes;

namespace AboutDialogs
{
	/// <summary>
	/// The main window's device side: the settings block of the device on the port the user picks,
	/// read into a document or written from one through the profile the device's identification
	/// selects (ConverterRegistry), one register at a time (SerialPacketIo). The last block read or
	/// written is kept for Help › packet dump.
	/// </summary>
	internal static class DeviceLink
	{
		private static NodeRef lastNode;
		private static ByteSource lastSource;
		private static ByteBuffer lastPacket;

		/// <summary>
		/// Asks for the port, opens it and identifies the device: its profile and its settings
		/// block as it stands. False (the user told why) when cancelled or nothing usable answers.
		/// </summary>
		private static bool Open(BusyConfigGui gui, out SerialPort port, out int address, out BytePair pair, out SettingsProfile profile, out ByteBuffer block)
		{
			PortSelectionForm dialog;
			port = null;
			address = 0;
			pair = default(BytePair);
			profile = null;
			block = null;
			if (!PortSelectionForm.ShowDevicePortDialog(gui, out dialog))
				return false;
			SerialPortInfo info = dialog.PortInfo;
			address = info.Address;
			port = new SerialPort(info.PortName, info.BaudRate) { ReadTimeout = 500, WriteTimeout = 500 };
			try
			{
				port.Open();
				BytePair? reading = SerialPacketIo.ReadPair(port, info.Address);
				if (reading == null)
					throw new System.IO.IOException("No device answered at this port, baud rate and address.");
				pair = reading.Value;
				profile = ConverterRegistry.FindConverter(pair);
				if (profile == null)
					throw new System.IO.IOException(string.Format("The device's format ({0}, {1}) is not known.", pair.Low, pair.High));
				block = new ByteBuffer(profile.GetBlockSize(pair));
				for (int register = 0; register < block.Length; register++)
					block.SetByte(register, SerialPacketIo.QueryByte(port, info.Address, register));
				lastNode = new NodeRef();
				lastSource = new ByteSource();
				lastPacket = block;
				return true;
			}
			catch (Exception e)
			{
				port.Close();
				port = null;
				gui.Error(e.Message, null);
				return false;
			}
		}

		/// <summary>
		/// The device's profile and values; false when cancelled or failed.
		/// </summary>
		public static bool Read(BusyConfigGui gui, out SettingsProfile profile, out PropertyBag values)
		{
			SerialPort port;
			int address;
			BytePair pair;
			ByteBuffer block;
			values = null;
			if (!Open(gui, out port, out address, out pair, out profile, out block))
				return false;
			port.Close();
			values = profile.Read(pair, block);
			return true;
		}

		/// <summary>
		/// Writes the values to the device, through its own profile: only the registers whose
		/// bytes change are written. False when cancelled or failed.
		/// </summary>
		public static bool Write(BusyConfigGui gui, PropertyBag values)
		{
			SerialPort port;
			int address;
			BytePair pair;
			SettingsProfile profile;
			ByteBuffer block;
			if (!Open(gui, out port, out address, out pair, out profile, out block))
				return false;
			using (port)
			{
				try
				{
					byte[] before = (byte[])block.ToArray().Clone();
					profile.Write(pair, block, values);
					for (int register = 0; register < block.Length; register++)
					{
						if (block.GetByte(register) != before[register])
							SerialPacketIo.WriteValue(port, address, register, block.GetByte(register));
					}
				}
				catch (Exception e)
				{
					gui.Error(e.Message, null);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The last block read from or written to the device; false before any.
		/// </summary>
		public static bool TryGetPacket(out NodeRef node, out ByteSource source, out ByteBuffer packet)
		{
			node = lastNode;
			source = lastSource;
			packet = lastPacket;
			return packet != null;
		}
	}
}
