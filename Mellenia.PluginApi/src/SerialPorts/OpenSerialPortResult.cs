/*
 * Outcome codes returned by ITestEnvironment.OpenSerialPort, with OK for success.
 */
namespace Mellenia.PluginApi.SerialPorts
{
	public enum OpenSerialPortResult
	{
		OK,
		BaudRateConflict,
		ProtocolConflict,
		Failed,
		NotConfigured
	}
}
