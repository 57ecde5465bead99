/*
 * Exchanges packets with a device at a given address over a SerialPort, using PacketIo. ReadPair
 * sends a Maximum short command and expects a two-byte reply. QueryByte sends a register in a
 * Middle long packet and expects one byte back. WriteValue sends a register and a value in a Start
 * packet and reads no reply.
 */
using System.IO.Ports;
namespace Nodes
{
    public static class SerialPacketIo
    {
        public static BytePair? ReadPair(SerialPort port, int address)
        {
            return SerialPacketIo.ReadPair(port, address, null);
        }
        /// <summary>
        /// A null timeout is passed on to ReadPacket unchanged. A missing reply or a reply of the
        /// wrong length gives null rather than an exception.
        /// </summary>
        public static BytePair? ReadPair(SerialPort port, int address, int? timeout)
        {
            byte[] response;
            PacketIo.WriteCommand(port, address, ShortPacketCommand.Maximum, 0);
            response = PacketIo.ReadPacket(port, address, timeout);
            if (response == null) {
                return null;
            }
            if (response.Length != 2) {
                return null;
            }
            return new BytePair(response[0], response[1]);
        }
        public static byte QueryByte(SerialPort port, int address, int register)
        {
            byte[] response;
            byte[] request;
            request = new byte[2];
            // The register is split into 7-bit halves. For example, 300 gives 2 and 44. Only
            // registers from 0 to 16383 survive the split intact.
            request[0] = (byte)(register >> 7);
            request[1] = (byte)(register & 127);
            PacketIo.WritePacket(port, address, LongPacketCommand.Middle, request);
            response = PacketIo.ReadPacketSimple(port, address);
            if (response == null) {
                throw new System.IO.IOException(PortUtilities.DecodeStringB(1081917183));
            }
            // Unlike ReadPair, a bad reply here throws an IOException instead of returning null.
            if (response.Length != 1) {
                throw new System.IO.IOException(PortUtilities.DecodeStringB(1081917183));
            }
            return response[0];
        }
        public static void WriteValue(SerialPort port, int address, int register, byte value)
        {
            byte[] data;
            data = new byte[4];
            data[0] = (byte)(register >> 7);
            data[1] = (byte)(register & 127);
            // Because value is a byte, its high half is only ever 0 or 1. For example, 200 gives 1
            // and 72.
            data[2] = (byte)(value >> 7);
            data[3] = (byte)(value & 127);
            PacketIo.WritePacket(port, address, LongPacketCommand.Start, data);
        }
    }
}
