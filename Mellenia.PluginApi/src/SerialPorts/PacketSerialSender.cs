using System;

namespace Mellenia.PluginApi.SerialPorts
{
    /// <summary>
    /// Allows sending Packet Serial commands.
    /// </summary>
    public static class PacketSerialSender
    {
        /// <summary>
        /// Gets the bytes for a Short Packet Serial transfer. Use this to include
        /// these bytes in a larger command packet.
        /// </summary>
        /// <param name="address">The receiving address.</param>
        /// <param name="command">The command.</param>
        /// <param name="data">The data to send with the command.</param>
        /// <returns>The bytes to send.</returns>
        public static byte[] GetShortPacketBytes(byte address, byte command, byte data)
        {
            // Only an address byte may have the high bit set. This lets a receiver find the start
            // of a packet by that bit alone.
            if (address < 128)
                throw new ArgumentOutOfRangeException(SerialPorts.PacketSerialHelper.m(505479874));
            // The command and data bytes must stay below 128, so they are never mistaken for an
            // address byte.
            if (command >= 128)
                throw new ArgumentOutOfRangeException(SerialPorts.PacketSerialHelper.O(45447522));
            if (data >= 128)
                throw new ArgumentOutOfRangeException(SerialPorts.PacketSerialHelper.m(505479877));

            // The layout is address, command, data, then a checksum over the first three bytes.
            byte[] bytes = new byte[4];
            bytes[0] = address;
            bytes[1] = command;
            bytes[2] = data;
            bytes[3] = PacketSerialHelper.Checksum(bytes, 0, 3);

            return bytes;
        }

        /// <summary>
        /// Sends a Short Packet Serial command.
        /// </summary>
        /// <param name="port">The port to send the command on.</param>
        /// <param name="address">The device address.</param>
        /// <param name="command">The command.</param>
        /// <param name="data">The command's, um, data.</param>
        public static void SendShortPacket(ISerialPort port, byte address, byte command, byte data)
        {
            // Fails before any bytes are built if there is no port.
            PluginHelper.CheckForNull(port);
            byte[] bytes = GetShortPacketBytes(address, command, data);
            port.SendData(bytes, 0, bytes.Length);
        }
        
        /// <summary>
        /// Gets the bytes for a Long Packet Serial transfer. Use this to include
        /// these bytes in a larger command packet.
        /// </summary>
        /// <param name="address">The receiver's address.</param>
        /// <param name="command">The command to send.</param>
        /// <param name="data">The data to send with the command. The length
        /// of this array should not exceed 61 bytes, because the device's
        /// receive buffer is 64 bytes in size, which includes
        /// this array, plus all of the other bytes in the command packet. And
        /// don't forget that there are an extra two bytes for each one that
        /// you put in this array.</param>
        /// <returns>The bytes to send.</returns>
        public static byte[] GetLongPacketBytes(byte address, byte command, byte[] data)
        {
            PluginHelper.CheckForNull(data);

            if (address < 128)
                throw new ArgumentOutOfRangeException(SerialPorts.PacketSerialHelper.m(505479874));
            if (command >= 128)
                throw new ArgumentOutOfRangeException(SerialPorts.PacketSerialHelper.O(45447522));
            // Limits the payload to 61 bytes. The device buffer is 64 bytes, and each payload byte
            // is sent as two bytes.
            if (data.Length > 61)
                throw new ArgumentException(SerialPorts.PacketSerialHelper.O(45447525));

            // Each data byte becomes two 7-bit bytes, and five framing bytes are added. Example: 3
            // data bytes give 3*2+5 = 11 bytes.
            byte[] bytes = new byte[data.Length * 2 + 5];
            bytes[0] = address;
            // The value 127 at index 1 marks this as a long packet, and it cannot be an address
            // because it is below 128.
            bytes[1] = 127;
            // Holds the number of bytes that follow the address. In the 11-byte example this is
            // 10.
            bytes[2] = (byte)(bytes.Length - 1);
            bytes[3] = command;
            for (int i = 0; i < data.Length; i++)
            {
                // Each byte is split into its top bit (0 or 1) and its low 7 bits, so no
                // transmitted byte reaches 128. Example: 0xC5 is sent as 1, 0x45.
                bytes[4 + i * 2] = (byte)(data[i] >> 7);
                bytes[5 + i * 2] = (byte)(data[i] & 0x7F); // 7 bits mask: 1111111
            }
            // The checksum covers every byte before it, including the header.
            bytes[bytes.Length - 1] = PacketSerialHelper.Checksum(bytes, 0, bytes.Length - 1);

            return bytes;
        }

        /// <summary>
        /// Sends a Long Packet Serial command.
        /// </summary>
        /// <param name="port">The port to send the command to.</param>
        /// <param name="address">The receiver's address.</param>
        /// <param name="command">The command to send.</param>
        /// <param name="data">The data to send with the command. The length
        /// of this array should not exceed 61 bytes, because the device's
        /// receive buffer is 64 bytes in size, which includes
        /// this array, plus all of the other bytes in the command packet. And
        /// don't forget that there are an extra two bytes for each one that
        /// you put in this array.</param>
        public static void SendLongPacket(ISerialPort port, byte address, byte command, byte[] data)
        {
            // Fails before any bytes are built if there is no port.
            PluginHelper.CheckForNull(port);
            byte[] bytes = GetLongPacketBytes(address, command, data);
            port.SendData(bytes, 0, bytes.Length);
        }
    }
}
