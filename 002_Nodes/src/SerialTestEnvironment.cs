using Mellenia.PluginApi;
using Mellenia.PluginApi.SerialPorts;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace Nodes {
	public partial class SerialTestEnvironment : ITestEnvironment {
		#region Nested Types
		private sealed class SerialPortBuffer : ISerialPort {
			public SerialPortBuffer() {
				buffer = new byte[0];
				byteCount = 0;
			}
			
			public void GetNewData() {
				int newDataSize;
				try {
					newDataSize = this.Port.BytesToRead;
				}
				catch {
					IsBroken = true;
					byteCount = 0;
					return;
				}
				// The buffer only grows, never shrinks, so ByteCount rather than buffer.Length
				// marks the valid bytes.
				if (newDataSize > buffer.Length) Array.Resize(ref buffer, newDataSize);
				try {
					byteCount = Port.Read(buffer, 0, newDataSize);
				}
				catch {
					IsBroken = true;
					byteCount = 0;
				}
			}

			public byte PeekByte(int index) {
				// Indexes past ByteCount are rejected even when the buffer is longer, because
				// those bytes are left over from an earlier read.
				if (index >= ByteCount) throw new ArgumentOutOfRangeException("index");
				return buffer[index];
			}

			public void SendData(byte[] data, int index, int byteCount) {
				try {
					Port.Write(data, index, byteCount);
				}
				catch {
					IsBroken = true;
					this.byteCount = 0;
				}
			}

			public IEnumerable<byte> Bytes {
				get {
					// ByteCount is read once at the start, so the loop covers only the data
					// present when enumeration began.
					for (int i = 0, iThresh = ByteCount; i < iThresh; i++) {
						yield return PeekByte(i);
					}
				}
			}

			private int byteCount;
			public int ByteCount {
				get {
					return byteCount;
				}
			}

			public bool IsBroken {
				get;
				private set;
			}

			public SerialPort Port { get; set; }

			private byte[] buffer;
		}

		private sealed class PortEntry {
			public SerialPortBuffer Port;
			public int PortIndex;
			public SerialProtocol Protocol;
			public bool IsActive;
		}
		#endregion

		private Dictionary<string, PortEntry> portTable;
		private long? lastTimestamp;
		private double elapsed;
		private volatile bool abortFlag;
		private Thread testingThread;
		private NodeGraph graph;

		public double Elapsed {
			get {
				return elapsed;
			}
		}
		public NodeGraph Port {
			get {
				return graph;
			}
			set {
				graph = value;
			}
		}
		public TestMode Mode {
			get;
			private set;
		}

		public SerialTestEnvironment() {
			portTable = new Dictionary<string, PortEntry>();
			this.Port = new NodeGraph();
			Mode = TestMode.NoTest;
		}
		private void RunTestingThread(object realTime) {
			KeyValuePair<ITestNode, EndPointBinding[]>[] testNodeList;

			Mode = (bool)realTime ? TestMode.Real : TestMode.RealFast;

			PageTable.Reload();
			testNodeList = GetRawInstructions();
			// Each pass runs the same instruction list, built once per run, until StopRun sets
			// abortFlag.
			while (!abortFlag) {
				ProcessInstructions(testNodeList);
			}
			PageTable.Reload();
			abortFlag = false;
		}

		public void BeginRun(bool realTime) {
			// Any earlier run is stopped and cleaned up first, so only one testing thread exists
			// at a time.
			StopRun();
			abortFlag = false;
			testingThread = new Thread(new ParameterizedThreadStart(RunTestingThread));
			testingThread.Priority = ThreadPriority.AboveNormal;
			testingThread.Start((object)realTime);
		}
		/// <summary>
		/// Stops the current test run.
		/// This also resets the testing program to the pre-testing state.
		/// </summary>
		public void StopRun() {
			if (testingThread != null) {
				abortFlag = true;
				// Spins until the testing thread clears abortFlag after its last pass and reload,
				// so CleanUp never runs while a pass is still going.
				do {
					// wait until it's done running. fixes a possible race condition
					Thread.Sleep(1);
				} while (abortFlag != false);
				testingThread = null;
			}
			CleanUp();
			Mode = TestMode.NoTest;
		}

		public static string FormatValue(object value) {
			if (value == null) return null;
			if (value is double) {
				double number = (double)value;
				return number.ToString(IntegratorNode2.DecodeSeventhTable(1833298783));
			}
			return value.ToString();
		}

		private static bool ProcessPredicate(KeyValuePair<string, PortEntry> acceptPortPair) {
			// True for entries that are inactive or whose port has failed.
			return !acceptPortPair.Value.IsActive || acceptPortPair.Value.Port.IsBroken;
		}
	}
}
