using System.IO;
using System;
using System.Collections.Generic;

namespace Mellenia.PluginApi.SerialPorts
{
    /// <summary>
    /// Parses incoming bytes according to the Packet Serial protocol, and
    /// provides information regarding incomplete and complete packets.
    /// </summary>
    public class PacketSerialReceiver
    {
        private List<byte> _workingPacket;
        private bool _packetStarted;
        private Queue<byte[]> _packets;
        private byte _address;

        /// <summary>
        /// Instantiate a new intance.
        /// </summary>
        /// <param name="address">The address to listen for.
        /// Must be 128 or greater.</param>
        public PacketSerialReceiver(byte address)
        {
            // Only values of 128 or above can appear as packet-start bytes, so a lower address
            // could never be matched.
            if (address < 128)
                throw new ArgumentOutOfRangeException(SerialPorts.PacketSerialHelper.m(505479874));
            // Created once here. ResetPacket only clears it, so it must exist before Reset runs.
            _workingPacket = new List<byte>();
            Address = address;
            // Sets up the queue and an empty working packet.
            Reset();
        }

        /// <summary>
        /// Resets to an empty state. All unread packets and information about
        /// incomplete packets is discarded.
        /// </summary>
        public void Reset()
        {
            // Replaces the queue rather than clearing it, so an array already returned by
            // GetPacket stays valid.
            _packets = new Queue<byte[]>();
            ResetPacket();
        }

        private void ResetPacket()
        {
            _workingPacket.Clear();
            _packetStarted = false;
        }

        /// <summary>
        /// Gets the next available packet.
        /// </summary>
        /// <param name="consume">True to consume the next available packet,
        /// removing it from the queue, false to keep the packet as
        /// unconsumed.</param>
        /// <param name="packet">The bytes of the next packet.</param>
        /// <returns>True if a packet was extracted, false if no packets are
        /// available.</returns>
        public bool GetPacket(bool consume, out byte[] packet)
        {
            if (!HasPackets)
            {
                packet = null;
                return false;
            }

            // Peek leaves the packet queued, so the same array is returned again until it is
            // consumed.
            packet = consume ? _packets.Dequeue()
                : _packets.Peek();
            return true;
        }

        /// <summary>
        /// Extracts bytes from the specified port.
        /// </summary>
        /// <param name="port">The port.</param>
        public void ReadBytesFrom(ISerialPort port)
        {
            PluginHelper.CheckForNull(port);

            // Bytes are read with PeekByte and not removed here. Removing them from the port is up
            // to the caller.
            int byteCount = port.ByteCount;
            for (int i = 0; i < byteCount; i++)
            {
                // The loop takes the byte count once, so bytes that arrive during the loop wait
                // for the next call.
                byte data = port.PeekByte(i);

                // An address (packet start) byte always starts over. Only
                // packets addressed to us are collected.
                if (data >= 128)
                {
                    // Any address byte, including one addressed elsewhere, abandons a packet in
                    // progress.
                    ResetPacket();
                    if (data == Address)
                    {
                        _packetStarted = true;
                        _workingPacket.Add(data);
                    }
                    continue;
                }

                // Discard bytes that are not part of a packet of ours
                if (!_packetStarted)
                    continue;

                // Read packet bytes
                _workingPacket.Add(data);
                // Runs after every byte added, so a packet is queued as soon as its last byte
                // arrives.
                ProcessPacket();
            }
        }

        /// <summary>
        /// The working packet holds the address, then a size byte, then two bytes per data byte,
        /// then a checksum.
        /// </summary>
        private void ProcessPacket()
        {
            // Address, size, two bytes for each data byte, and the checksum.
            int size = _workingPacket[1];
            // Example: size 2 gives 3 + 4 = 7 bytes, made of the address, size, four data bytes
            // and the checksum.
            int packetLength = 3 + size * 2;

            // Is the current size at least the packet length?
            if (_workingPacket.Count < packetLength)
                return;

            // The last byte is the checksum. Check the sum.
            if (_workingPacket[packetLength - 1]
                != PacketSerialHelper.Checksum(_workingPacket.ToArray(),
                    0, packetLength - 1))
            {
                // Start over
                ResetPacket();
                // On a bad checksum the bytes are dropped, and the receiver waits for the next
                // address byte.
                return;
            }

            // Result of the extraction
            byte[] resultPacket = new byte[size];

            for (int resultIndex = 0; resultIndex < resultPacket.Length; resultIndex++)
            {
                // Get the high bit and the low 7 bits
                byte highPart = _workingPacket[2 + resultIndex * 2];
                // Each pair is the top bit and the low seven bits. Example: 1 and 0x45 combine to
                // 0xC5.
                byte lowPart = _workingPacket[3 + resultIndex * 2];

                // Verify bytes
                if (highPart > 1)
                {
                    // A high part above 1 cannot come from splitting one byte, so the whole packet
                    // is discarded.
                    ResetPacket();
                    return;
                }

                // Combine into 8-bit value
                resultPacket[resultIndex] = (byte)(
                    (highPart << 7) | lowPart);
            }

            // Done!
            _packets.Enqueue(resultPacket);
            // Clears the state after a good packet, so that later non-address bytes are ignored
            // until the next address byte.
            ResetPacket();
        }

        /// <summary>
        /// Gets the address to listen for.
        /// </summary>
        public byte Address
        {
            get { return _address; }
            private set { _address = value; }
        }

        /// <summary>
        /// Gets whether there are available packets.
        /// </summary>
        public bool HasPackets
        {
            // Packets from completed, validated frames stay here until GetPacket consumes them or
            // Reset discards them.
            get { return _packets.Count > 0; }
        }
    }
}
