/*
 * Finds devices on serial ports by trying baud rates and addresses on every listed port and
 * keeping each address that answers. Refresh probes the ports one after another through
 * ScanContext.ProcessName. That method appends to a shared list under the list's lock and counts
 * finished ports. Refresh then waits on the list until the count matches the number of ports and
 * publishes the list as FoundPorts.
 */
using Mellenia.PluginApi;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace Nodes {

	public class PortScanner {

		/// <summary>
		/// One responding device: the port, baud rate and address it answered on, and the pair it
		/// returned.
		/// </summary>
		public struct PortInfo {
			public string Name;
			public int BaudRate;
			public int Address;
			public BytePair Result;
		}

		/// <summary>
		/// Null until a Refresh gets a port list; FoundPorts turns null into an empty sequence.
		/// </summary>
		private List<PortScanner.PortInfo> found;

		public PortScanner() {
		}

		private static void ProbePort(List<PortScanner.PortInfo> results, string portName) {
			bool detected = false;
			NodeGraph.WriteMessage(PortUtilities.DecodeStringB(1081917132), portName, 210, 203);
			// Rates are tried in order until one gets a reply, and later rates are then skipped.
			// Every address at the answering rate is still tried, so replies at two addresses on
			// the first rate give two entries with the same Name and BaudRate.
			foreach (int baudRate in PacketIo.BaudRateCycleValues) {
				if (detected) {
					break;
				}
				try {
					using (SerialPort port = new SerialPort(portName, baudRate)) {
						DiffDriveMotor.SetReadTimeout(port, 125, 153, 128);
						WaveformBase.SetWriteTimeout(port, 250, 555, 638);
						RegistryHelper.OpenPort(port, 29, 51);
						foreach (int address in PacketIo.ExtendedByteValues) {
							BytePair? reading = SerialPacketIo.ReadPair(port, address, 125);
							// No value means nothing answered at this address.
							if (!reading.HasValue) {
								continue;
							}
							EncodingAndLockHelper.Lock(results, 991, 1016);
							try {
								PortScanner.PortInfo info = default(PortScanner.PortInfo);
								info.Name = portName;
								info.BaudRate = baudRate;
								info.Address = address;
								info.Result = reading.Value;
								results.Add(info);
							} finally {
								// Released in finally so that a failing Add cannot leave the list
								// locked.
								XorOperatorNode.ReleaseLock(results, 553, 592);
							}
							detected = true;
						}
					}
				} catch (System.Exception ex) {
					// A failure at one rate is printed, and the loop goes on to the next rate.
					Console.WriteLine(ex);
				}
			}
			Console.WriteLine(IntegratorNode2.DecodeSecondTable(1991270620), (object)portName);
		}

		public void Refresh() {
			string[] names;
			object[] results;
			PortScanner.ScanContext context = new PortScanner.ScanContext();
			context.scanner = this;
			context.collected = new List<PortScanner.PortInfo>();
			context.counter = 0;
			try {
				names = OnOffPlugin.ListSerialPorts(954, 1021);
			} catch {
				// If listing ports throws, Refresh returns early and found keeps its previous
				// value.
				return;
			}
			// ToArray enumerates the Select, so ProcessName runs for each name in turn on this
			// thread before the wait below.
			results = System.Linq.Enumerable.ToArray<object>(System.Linq.Enumerable.Select<string, object>(names, new Func<string, object>(context.ProcessName)));
			List<PortScanner.PortInfo> collected = context.collected;
			EncodingAndLockHelper.Lock(collected, 632, 607);
			try {
				// The wait happens inside the lock on the list, the same lock ProcessName takes to
				// update counter.
				while (context.counter < results.Length) {
					ConstantNode.WaitOnLock(context.collected, 662, 677);
				}
			} finally {
				Monitor.Exit(collected);
			}
			found = context.collected;
		}

		public IEnumerable<PortScanner.PortInfo> FoundPorts {
			get {
				IEnumerable<PortScanner.PortInfo> ports = found;
				if (ports == null) {
					ports = System.Linq.Enumerable.Empty<PortScanner.PortInfo>();
				}
				return ports;
			}
		}

		/// <summary>
		/// Uses double.TryParse with the current culture, so value becomes 0 on failure; key1 and
		/// key2 do not affect the result.
		/// </summary>
		internal static bool TryParseValue(string text, ref double value, int key1, int key2) {
			return double.TryParse(text, out value);
		}

		private sealed class ScanContext {

			/// <summary>
			/// counter is only changed while holding this list's lock.
			/// </summary>
			public List<PortScanner.PortInfo> collected;

			public int counter;

			public PortScanner scanner;

			public ScanContext() {
			}

			public object ProcessName(string portName) {
				PortScanner.ProbePort(this.collected, portName);
				List<PortScanner.PortInfo> list = this.collected;
				EncodingAndLockHelper.Lock(list, 743, 704);
				try {
					counter++;
					LinearMapper.Signal(this.collected, 715, 698);
				} finally {
					Monitor.Exit(list);
				}
				// The return value is ignored; Select only needs some value for each name.
				return null;
			}
		}
	}
}
