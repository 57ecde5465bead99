/*
 * Serial port handle: received bytes by count, by sequence or at an offset, a refresh call, a
 * broken flag, and sending.
 */
using System.Collections.Generic;
namespace Mellenia.PluginApi.SerialPorts
{
	public interface ISerialPort
	{
		int ByteCount
		{
			get;
		}

		IEnumerable<byte> Bytes
		{
			get;
		}

		bool IsBroken
		{
			get;
		}

		void GetNewData();

		byte PeekByte(int offset);

		void SendData(byte[] buffer, int offset, int count);
	}
}
