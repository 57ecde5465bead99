using System;

using System.IO.Ports;

namespace Mellenia.PluginApi.SerialPorts
{
    /// <summary>
    /// Helper functions for dealing with packet serial and performing
    /// checksums on packet serial data.
    /// </summary>
    public static class PacketSerialHelper
    {
        /// <summary>
        /// Compute the checksum of the data in the provided array.
        /// </summary>
        /// <param name="data">Array containing data over which the checksum
        /// should be calculated.</param>
        /// <param name="offset">Offset to the start where the byte array 
        /// will be read.</param>
        /// <param name="count">Number of bytes to checksum.</param>
        /// <remarks>At this time, the only checksum method supported is
        /// the byte sum, which returns an 8-bit value using the lower 7 bits.</remarks>
        public static byte Checksum(byte[] data, int offset, int count)
        {
            byte checksum = 0;

            for (int i = 0; i < count; ++i)
            {
                checksum += data[offset + i];
            }

            checksum &= 0x7F;
            return checksum;
        }

        internal static string m(int id) => "s" + id;

        internal static string O(int id) => "s" + id;
    }
}
