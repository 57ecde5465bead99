/*
 * Host services for nodes: a DeltaT value, the current TestMode, and opening a serial port
 * returned through an out parameter.
 */
using Mellenia.PluginApi;
using Mellenia.PluginApi.SerialPorts;
namespace Mellenia.PluginApi
{
	public interface ITestEnvironment
	{
		double DeltaT
		{
			get;
		}

		TestMode Mode
		{
			get;
		}

		OpenSerialPortResult OpenSerialPort(string portName, int baudRate, SerialProtocol protocol, out ISerialPort port);
	}
}
