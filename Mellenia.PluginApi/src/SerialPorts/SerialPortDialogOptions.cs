/*
 * Combinable dialog flags; for example, SimplifiedSerial | EmergencyStop is 5.
 */
using System;
namespace Mellenia.PluginApi.SerialPorts
{
	[Flags]
	public enum SerialPortDialogOptions
	{
		None = 0,
		SimplifiedSerial = 1,
		PacketSerial = 2,
		EmergencyStop = 4
	}
}
