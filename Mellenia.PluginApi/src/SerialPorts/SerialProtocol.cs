/*
 * Protocols compare by reference. The private constructor means each New call yields a distinct
 * token, and Raw and PacketSerial are predefined.
 */
namespace Mellenia.PluginApi.SerialPorts
{
	public class SerialProtocol
	{
		public static readonly SerialProtocol Raw = New();

		public static readonly SerialProtocol PacketSerial = New();

		private SerialProtocol()
		{
		}

		public static SerialProtocol New()
		{
			return new SerialProtocol();
		}
	}
}
