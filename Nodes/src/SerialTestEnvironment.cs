using Mellenia.PluginApi;
using Mellenia.PluginApi.SerialPorts;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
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
					// Mono's Read waits for a byte even when asked for none, so nothing waiting reads nothing.
					byteCount = newDataSize == 0 ? 0 : Port.Read(buffer, 0, newDataSize);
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

		/// <summary>
		/// Seconds between the start of the previous pass and the start of this one (0 in a run's
		/// first pass).
		/// </summary>
		public double DeltaT {
			get;
			private set;
		}

		public SerialTestEnvironment() {
			portTable = new Dictionary<string, PortEntry>();
			this.Port = new NodeGraph(this);
			Mode = TestMode.Editing;
		}
		private void RunTestingThread(object realTime) {
			KeyValuePair<ITestNode, EndPointBinding[]>[] testNodeList;

			Mode = (bool)realTime ? TestMode.Testing : TestMode.Simulating;
			lastTimestamp = null;
			elapsed = 0;
			foreach (ITestNode node in graph.TestNodes) node.Reset();

			JoystickTable.Reload();
			testNodeList = GetRawInstructions();
			// Each pass runs the same instruction list, built once per run, until StopRun sets
			// abortFlag.
			while (!abortFlag) {
				ProcessInstructions(testNodeList);
			}
			JoystickTable.Reload();
			// No port is in use once the run ends, so StopRun's CleanUp closes them all.
			foreach (PortEntry entry in portTable.Values) entry.IsActive = false;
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
			Mode = TestMode.Editing;
		}

		public static string FormatValue(object value) {
			if (value == null) return null;
			if (value is double) {
				double number = (double)value;
				return number.ToString(IntegratorNode2.DecodeSeventhTable(1833298783));
			}
			return value.ToString();
		}

		/// <summary>
		/// Orders the graph's nodes so that each comes after the nodes wired into it (in a loop,
		/// the first remaining node of the graph goes next), each with the wires into it.
		/// </summary>
		private KeyValuePair<ITestNode, EndPointBinding[]>[] GetRawInstructions() {
			var remaining = graph.TestNodes.ToList();
			var instructions = new List<KeyValuePair<ITestNode, EndPointBinding[]>>();
			while (remaining.Count > 0) {
				ITestNode next = remaining.FirstOrDefault(node => graph.Inputs.All(input => input.Second != node || input.First == node || !remaining.Contains(input.First))) ?? remaining[0];
				remaining.Remove(next);
				instructions.Add(new KeyValuePair<ITestNode, EndPointBinding[]>(next, graph.Inputs.Where(input => input.Second == next).ToArray()));
			}
			return instructions.ToArray();
		}

		/// <summary>
		/// One pass: ports not used in the previous pass are closed, every node prepares, then in
		/// order each node receives the values of the outputs wired into it and computes, then
		/// every node outputs.
		/// </summary>
		private void ProcessInstructions(KeyValuePair<ITestNode, EndPointBinding[]>[] instructions) {
			long now = Stopwatch.GetTimestamp();
			DeltaT = lastTimestamp == null ? 0 : (double)(now - lastTimestamp.Value) / Stopwatch.Frequency;
			lastTimestamp = now;
			elapsed += DeltaT;

			CleanUp();
			foreach (PortEntry entry in portTable.Values) entry.IsActive = false;
			foreach (var instruction in instructions) instruction.Key.Prepare();
			foreach (var instruction in instructions) {
				foreach (EndPointBinding input in instruction.Value)
					instruction.Key.ProvideValue(input.SecondUsed, input.First.QueryValue(input.FirstUsed));
				instruction.Key.Compute();
			}
			foreach (var instruction in instructions) instruction.Key.Output();
		}

		/// <summary>
		/// Shares one open port per name among the nodes of a run: a second user must ask for the
		/// same protocol and baud rate. The first user in a pass also reads the bytes that arrived.
		/// </summary>
		public OpenSerialPortResult OpenSerialPort(string portName, int baudRate, SerialProtocol protocol, out ISerialPort port) {
			port = null;
			if (string.IsNullOrEmpty(portName)) return OpenSerialPortResult.NotConfigured;
			PortEntry entry;
			if (portTable.TryGetValue(portName, out entry)) {
				if (entry.Protocol != protocol) return OpenSerialPortResult.ProtocolConflict;
				if (entry.Port.Port.BaudRate != baudRate) return OpenSerialPortResult.BaudRateConflict;
			} else {
				var serialPort = new SerialPort(portName, baudRate);
				try {
					serialPort.Open();
				}
				catch {
					return OpenSerialPortResult.Failed;
				}
				entry = new PortEntry { Port = new SerialPortBuffer { Port = serialPort }, PortIndex = portTable.Count, Protocol = protocol };
				portTable.Add(portName, entry);
			}
			if (!entry.IsActive) {
				entry.IsActive = true;
				entry.Port.GetNewData();
			}
			port = entry.Port;
			return OpenSerialPortResult.OK;
		}

		/// <summary>
		/// Closes and forgets the ports that are inactive or broken.
		/// </summary>
		private void CleanUp() {
			foreach (var pair in portTable.Where(ProcessPredicate).ToList()) {
				pair.Value.Port.Port.Close();
				portTable.Remove(pair.Key);
			}
		}

		private static bool ProcessPredicate(KeyValuePair<string, PortEntry> acceptPortPair) {
			// True for entries that are inactive or whose port has failed.
			return !acceptPortPair.Value.IsActive || acceptPortPair.Value.Port.IsBroken;
		}
	}
}
