namespace Nodes
{
	/// <summary>
	/// The two identification bytes a device answers with: Low is the format version and High the
	/// device type (SerialPacketIo.ReadPair builds it from the answer's first and second byte).
	/// </summary>
	public struct BytePair
	{
		public byte Low;
		public byte High;

		public BytePair(byte low, byte high)
		{
			Low = low;
			High = high;
		}
	}
}
