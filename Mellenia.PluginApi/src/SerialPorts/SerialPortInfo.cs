using System;
using System.Reflection;

namespace Mellenia.PluginApi.SerialPorts
{
	/// <summary>
	/// Contains information about a specific serial port.
	/// </summary>
	public class SerialPortInfo : IEquatable<SerialPortInfo>, ICloneable
	{
		string serialPortName;
		int baudRate;
		int address;
		bool packetSerial;
		bool disableEMStop;

		/// <summary>
		/// Initializes a new instance of the <see cref="SerialPortInfo"/> class.
		/// </summary>
		public SerialPortInfo ()
		{
			// The defaults are address 128 and 9600 baud; 128 is also the lowest address
			// IsComplete accepts when packet serial is on.
			Address = 128;
			BaudRate = 9600;
		}

		/// <summary>
		/// Creates a copy of this instance.
		/// </summary>
		/// <returns>The duplicate object.</returns>
		public SerialPortInfo Clone ()
		{
			// Setting PortName from the getter turns a null name into the getter's fallback value
			// in the copy.
			return new SerialPortInfo {
				Address = Address,
				BaudRate = BaudRate,
				DisableEmergencyStop = DisableEmergencyStop,
				PacketSerial = PacketSerial,
				PortName = PortName
			};
		}

		object ICloneable.Clone ()
		{
			return Clone ();
		}

		/// <summary>
		/// Determines whether the specified <see cref="Mellenia.PluginApi.SerialPorts.SerialPortInfo"/> is equal to the current <see cref="Mellenia.PluginApi.SerialPorts.SerialPortInfo"/>.
		/// </summary>
		/// <param name="pi">The <see cref="Mellenia.PluginApi.SerialPorts.SerialPortInfo"/> to compare with the current <see cref="Mellenia.PluginApi.SerialPorts.SerialPortInfo"/>.</param>
		/// <returns><c>true</c> if the specified <see cref="Mellenia.PluginApi.SerialPorts.SerialPortInfo"/> is equal to the current
		/// <see cref="Mellenia.PluginApi.SerialPorts.SerialPortInfo"/>; otherwise, <c>false</c>.</returns>
		public bool Equals (SerialPortInfo pi)
		{
			// PortName is compared through its getter, so a null name and the fallback name count
			// as equal.
			return pi != null &&
			string.Equals (PortName, pi.PortName) &&
			BaudRate == pi.BaudRate &&
			Address == pi.Address &&
			PacketSerial == pi.PacketSerial &&
			DisableEmergencyStop == pi.DisableEmergencyStop;
		}

		/// <summary>
		/// Determines whether the specified <see cref="object"/> is equal to the current <see cref="object"/>.
		/// </summary>
		/// <param name="obj">The <see cref="object"/> to compare with the current <see cref="Mellenia.PluginApi.SerialPorts.SerialPortInfo"/>.</param>
		/// <returns><c>true</c> if the specified <see cref="object"/> is equal to the current
		/// <see cref="object"/>; otherwise, <c>false</c>.</returns>
		public override bool Equals (object obj)
		{
			return obj is SerialPortInfo &&
			Equals ((SerialPortInfo)obj);
		}

		/// <summary>
		/// Serves as a hash function for a <see cref="object"/> object.
		/// </summary>
		/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
		public override int GetHashCode ()
		{
			// The hash uses the same five values as Equals, so equal instances hash alike; because
			// XOR is used, swapping equal contributions between fields can produce collisions.
			return BaudRate.GetHashCode () ^ Address.GetHashCode () ^
			PacketSerial.GetHashCode () ^ DisableEmergencyStop.GetHashCode () ^
			PortName.GetHashCode ();
		}
			
		/// <summary>
		/// Gets or sets the name of the serial port.
		/// </summary>
		/// <value>The name of the serial port.</value>
		public string PortName {
			get {
				// A null name is never returned; the getter falls back to a fixed value instead.
				return serialPortName ?? PacketSerialHelper.m (505479873);
			}
			set {
				serialPortName = value;
			}
		}
	
		/// <summary>
		/// Gets or sets the baud rate to be used when communicating via this serial port.
		/// </summary>
		/// <value>The baud rate used for serial port communication.</value>
		public int BaudRate {
			get {
				return baudRate;
			}
			set {
				baudRate = value;
			}
		}
	
		/// <summary>
		/// Gets or sets the address used for serial port communication.
		/// </summary>
		/// <value>The address used for serial port communication. Default value is 128.</value>
		public int Address {
			get {
				return address;
			}
			set {
				address = value;
			}
		}
	
		/// <summary>
		/// Gets or sets whether or not packet serial communications is being used.
		/// </summary>
		/// <value><c>true</c> if packet serial communications is being used; otherwise, <c>false</c>.</value>
		public bool PacketSerial {
			get {
				return packetSerial;
			}
			set {
				packetSerial = value;
			}
		}
	
		/// <summary>
		/// Gets or sets a value indicating whether or not emergency stop features on Mellenia drivers are disabled.
		/// </summary>
		/// <value><c>true</c> if emergency stop are disabled; otherwise, <c>false</c>.</value>
		public bool DisableEmergencyStop {
			get {
				return disableEMStop;
			}
			set {
				disableEMStop = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is complete.
		/// </summary>
		/// <value><c>true</c> if this instance is complete; otherwise, <c>false</c>.</value>
		public bool IsComplete {
			get {
				// The address only has to be 128 or more when packet serial is on; without packet
				// serial, any address is accepted. A baud rate of zero or less always counts as
				// incomplete.
				return !string.IsNullOrEmpty (PortName) &&
				(Address >= 128 || !PacketSerial) &&
				BaudRate > 0;
			}
		}
	}
}
