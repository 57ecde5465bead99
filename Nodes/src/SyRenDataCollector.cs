/*
 * A monitoring node that adds to CollectorBase an answer for the Motor1 endpoint, read from
 * register 4 and scaled through CollectorBase.ConvertToUnitRange before it is returned. Every
 * other endpoint goes to the base class. ChannelCount sets how many registers the base handles.
 * The two static helpers read a port's PacketSerial flag and have a receiver pull bytes from a
 * port.
 */
namespace Nodes
{
	[global::Mellenia.PluginApi.TestNode ("SyRenDataCollector")]
	[global::Mellenia.PluginApi.TestAddMenuItemAttribute ("Monitoring\0SyRen Data Collector")]
	public class SyRenDataCollector : global::Nodes.CollectorBase
	{
		public override double QueryValue (global::Mellenia.PluginApi.TestEndPoint endPoint)
		{
			if (endPoint == global::Mellenia.PluginApi.TestEndPoints.Motor1) {
				// Register 4 is the highest index within the five that ChannelCount declares.
				return global::Nodes.CollectorBase.ConvertToUnitRange (this.ReadRegister (4));
			}
			return base.QueryValue (endPoint);
		}
		
		/// <summary>
		/// Of these ten endpoints only Motor1 is matched in this class's QueryValue; the
		/// temperature, voltage and error values come from base.QueryValue.
		/// </summary>
		public override global::System.Collections.Generic.IEnumerable<global::Mellenia.PluginApi.TestEndPoint> AvailableOutput {
			get {
				yield return global::Mellenia.PluginApi.TestEndPoints.Motor1;
				yield return global::Mellenia.PluginApi.TestEndPoints.Temperature1;
				yield return global::Mellenia.PluginApi.TestEndPoints.Temperature2;
				yield return global::Mellenia.PluginApi.TestEndPoints.BatteryVoltage;
				yield return global::Mellenia.PluginApi.TestEndPoints.ErrorOvercurrent;
				yield return global::Mellenia.PluginApi.TestEndPoints.ErrorOvervoltage;
				yield return global::Mellenia.PluginApi.TestEndPoints.ErrorUndervoltage;
				yield return global::Mellenia.PluginApi.TestEndPoints.ErrorOvertemperature;
				yield return global::Mellenia.PluginApi.TestEndPoints.ErrorDeadband1;
				yield return global::Mellenia.PluginApi.TestEndPoints.ErrorTimedOut;
			}
		}
		
		public override global::System.Collections.Generic.IEnumerable<string> Description {
			get {
				yield return "Device Address";
			}
		}

		/// <summary>
		/// The base class sizes its channel handling from this count: registers 0 to 4, the last
		/// being Motor1's.
		/// </summary>
		protected override int ChannelCount {
			get {
				return 5;
			}
		}

		internal static bool IsPacketSerial (global::Mellenia.PluginApi.SerialPorts.SerialPortInfo port, int key1, int key2)
		{
			// Returns the PacketSerial flag of the given port info as it stands.
			return port.PacketSerial;
		}
		
		internal static void ReadBytes (global::Mellenia.PluginApi.SerialPorts.PacketSerialReceiver s, global::Mellenia.PluginApi.SerialPorts.ISerialPort port, int key1, int key2)
		{
			// Hands the port to the receiver, which does the reading itself.
			s.ReadBytesFrom (port);
		}
	}
}
