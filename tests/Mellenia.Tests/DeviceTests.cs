using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using AboutDialogs;
using Mellenia.PluginApi;
using Mellenia.PluginApi.SerialPorts;
using Nodes;
using Xunit;
using Timer = System.Windows.Forms.Timer;
using static Mellenia.Tests.Reflect;

namespace Mellenia.Tests
{
	/// <summary>The device nodes and tools against stubs/motor_device.py on a pty (run with stubs/build/ptyshim.so preloaded).</summary>
	[Collection ("WinForms")]
	public class DeviceTests
	{
		static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

		static string Temp (string name)
		{
			return Path.Combine (Path.GetTempPath (), "devtest-" + Process.GetCurrentProcess ().Id + "-" + name);
		}

		/// <summary>The controller stand-in on a new pty linked at Link, logging to Log.</summary>
		sealed class Device : IDisposable
		{
			public readonly string Link, Log;
			readonly Process process;

			public Device (string name, string args = "", string link = null)
			{
				Link = link ?? Temp (name);
				Log = Temp (name + ".log");
				File.Delete (Log);
				File.Delete (Link);
				process = Process.Start (new ProcessStartInfo ("python3", $"\"{Path.Combine (Bin, "../stubs/motor_device.py")}\" --link {Link} --log {Log} {args}") { UseShellExecute = false });
				Until (() => File.Exists (Link), "the device's link");
			}

			public string[] Lines { get { return File.Exists (Log) ? File.ReadAllLines (Log) : new string[0]; } }

			public void Dispose ()
			{
				process.Kill ();
				process.WaitForExit ();
			}
		}

		static void Until (Func<bool> condition, string what, int seconds = 10)
		{
			var watch = Stopwatch.StartNew ();
			while (!condition ()) {
				Assert.True (watch.Elapsed.TotalSeconds < seconds, "waiting for " + what);
				Thread.Sleep (20);
			}
		}

		static T Add<T> (NodeGraph graph, T node) where T : ITestNode
		{
			graph.AddNode (node);
			return node;
		}

		static ConstantNode Wire (NodeGraph graph, double value, ITestNode to, TestEndPoint input)
		{
			var constant = Add (graph, new ConstantNode { Value = value });
			graph.AddIfAbsent (new EndPointBinding { First = constant, FirstUsed = TestEndPoints.Result, Second = to, SecondUsed = input });
			return constant;
		}

		static SerialPortInfo Port (string name, bool packet = true, int address = 128)
		{
			return new SerialPortInfo { PortName = name, BaudRate = 9600, PacketSerial = packet, Address = address };
		}

		[Fact]
		public void PortsAreSharedByNameBaudAndProtocolAndClosedWhenTheRunEnds ()
		{
			using (var device = new Device ("share")) {
				var env = new SerialTestEnvironment ();
				ISerialPort first, second;
				Assert.Equal (OpenSerialPortResult.OK, env.OpenSerialPort (device.Link, 9600, SerialProtocol.Raw, out first));
				Assert.Equal (OpenSerialPortResult.OK, env.OpenSerialPort (device.Link, 9600, SerialProtocol.Raw, out second));
				Assert.Same (first, second);
				Assert.Equal (OpenSerialPortResult.BaudRateConflict, env.OpenSerialPort (device.Link, 19200, SerialProtocol.Raw, out second));
				Assert.Equal (OpenSerialPortResult.ProtocolConflict, env.OpenSerialPort (device.Link, 9600, SerialProtocol.PacketSerial, out second));
				Assert.Equal (OpenSerialPortResult.NotConfigured, env.OpenSerialPort ("", 9600, SerialProtocol.Raw, out second));
				Assert.Equal (OpenSerialPortResult.Failed, env.OpenSerialPort (Temp ("none"), 9600, SerialProtocol.Raw, out second));
				first.SendData (new byte[] { 200, 1, 0, 73 }, 0, 4);
				Until (() => device.Lines.Contains ("other address=200"), "the bytes sent");

				env.BeginRun (false);
				Thread.Sleep (100);
				env.StopRun ();
				// The run's end closed the port: it opens again at another speed.
				Assert.Equal (OpenSerialPortResult.OK, env.OpenSerialPort (device.Link, 19200, SerialProtocol.Raw, out second));
				env.StopRun ();
			}
		}

		[Fact]
		public void PortDialogSetsTheNodesPortCancelKeepsItAndTheNodeSavesIt ()
		{
			var node = new DiffDriveMotor ();
			SerialPortInfo before = node.PortInfo;
			using (var owner = new Form ()) {
				var gui = new BusyConfigGui (owner);
				Timer ok = TestEnvTests.WhenShown ("PortSelectionForm", f => {
					Get<ComboBox> (f, "portComboBox").Text = "/tmp/ttyX";
					Get<ComboBox> (f, "baudRateComboBox").SelectedItem = "19200";
					Get<ComboBox> (f, "addressComboBox").SelectedItem = "130";
					Get<RadioButton> (f, "packetSerialRadioButton").Checked = true;
					Assert.True (Get<CheckBox> (f, "emergencyStopCheckBox").Visible);
					Get<CheckBox> (f, "emergencyStopCheckBox").Checked = true;
					Get<Button> (f, "okButton").PerformClick ();
				});
				node.ShowOptions (gui);
				ok.Dispose ();
				var chosen = new SerialPortInfo { PortName = "/tmp/ttyX", BaudRate = 19200, Address = 130, PacketSerial = true, DisableEmergencyStop = true };
				Assert.Equal (chosen, node.PortInfo);

				Timer cancel = TestEnvTests.WhenShown ("PortSelectionForm", f => {
					Get<ComboBox> (f, "baudRateComboBox").SelectedItem = "2400";
					Get<Button> (f, "cancelButton").PerformClick ();
				});
				node.ShowOptions (gui);
				cancel.Dispose ();
				Assert.Equal (chosen, node.PortInfo);

				HistoryManager.Instance.Undo ();
				Assert.Equal (before, node.PortInfo);
				HistoryManager.Instance.Redo ();
			}
			var saved = new XElement ("node");
			node.Serialize (saved);
			var loaded = new DiffDriveMotor ();
			loaded.Deserialize (saved);
			Assert.Equal (node.PortInfo, loaded.PortInfo);

			var input = new SimplifiedSerialNode { PortInfo = Port ("/tmp/ttyY") };
			saved = new XElement ("node");
			input.Serialize (saved);
			var input2 = new SimplifiedSerialNode ();
			input2.Deserialize (saved);
			Assert.Equal ("/tmp/ttyY", input2.PortInfo.PortName);
			Assert.Equal (9600, input2.PortInfo.BaudRate);
		}

		[Fact]
		public void MotorNodesSendTheirCommandsToTheDevice ()
		{
			using (var packet = new Device ("packet"))
			using (var dual = new Device ("dual", "--mode dual"))
			using (var single = new Device ("single", "--mode single")) {
				var env = new SerialTestEnvironment ();
				NodeGraph graph = env.Port;
				var syren = Add (graph, new SyRenMotorNode { PortInfo = Port (packet.Link) });
				var diff = Add (graph, new DiffDriveMotor { PortInfo = Port (packet.Link) });
				var motor = Add (graph, new DualMotorDriver { PortInfo = Port (dual.Link, false) });
				var syrenRaw = Add (graph, new SyRenMotorNode { PortInfo = Port (single.Link, false) });
				Wire (graph, 1, syren, TestEndPoints.Motor1);
				Wire (graph, 0.5, diff, TestEndPoints.Throttle);
				Wire (graph, -1, diff, TestEndPoints.Turning);
				Wire (graph, -1, motor, TestEndPoints.Motor1);
				Wire (graph, 1, motor, TestEndPoints.Motor2);
				Wire (graph, -1, syrenRaw, TestEndPoints.Motor1);
				env.BeginRun (true);
				try {
					Until (() => packet.Lines.Length >= 3 && dual.Lines.Length >= 2 && single.Lines.Length >= 1, "the commands");
					Thread.Sleep (200);
				} finally {
					env.StopRun ();
				}
				// Each changed command goes out once.
				Assert.Equal (new[] { "short address=128 command=0 data=127", "short address=128 command=11 data=127", "short address=128 command=8 data=64" },
					packet.Lines.OrderBy (l => l, StringComparer.Ordinal));
				Assert.Equal (new[] { "raw 1 register4=0 register5=0", "raw 255 register4=255 register5=0" }, dual.Lines);
				Assert.Equal (new[] { "raw 0 register4=0 register5=0" }, single.Lines);
				Assert.Null (syren.Error);
			}
		}

		[Fact]
		public void CollectorsQueryTheRegistersAtTheirIntervalAndSimplifiedInputsReadMotorBytes ()
		{
			using (var first = new Device ("collect1", "--set 0=129 --set 1=51 --set 3=255 --set 5=255 --set 4=0"))
			using (var second = new Device ("collect2", "--address 131 --set 4=255 --set 0=4"))
			using (var emit = new Device ("emit", "--emit 255,1,192")) {
				var env = new SerialTestEnvironment ();
				NodeGraph graph = env.Port;
				var mellenia = Add (graph, new DataCollector { PortInfo = Port (first.Link), IntervalMs = 20 });
				var syren = Add (graph, new SyRenDataCollector { PortInfo = Port (second.Link, address: 131), IntervalMs = 20 });
				var input = Add (graph, new SimplifiedSerialNode { PortInfo = Port (emit.Link) });
				var syrenInput = Add (graph, new SyRenSerialNode { PortInfo = Port (emit.Link) });
				env.BeginRun (true);
				try {
					Until (() => mellenia.QueryValue (TestEndPoints.Motor1) == 1 && syren.QueryValue (TestEndPoints.Motor1) == 1
						&& input.QueryValue (TestEndPoints.Motor1) == -1 && input.QueryValue (TestEndPoints.Motor2) == 0 && syrenInput.QueryValue (TestEndPoints.Motor1) == 192 / 127.5 - 1, "the outputs");
				} finally {
					env.StopRun ();
				}
				Assert.Equal (1, mellenia.QueryValue (TestEndPoints.ErrorOvercurrent));
				Assert.Equal (1, mellenia.QueryValue (TestEndPoints.ErrorTimedOut));
				Assert.Equal (0, mellenia.QueryValue (TestEndPoints.ErrorOvervoltage));
				Assert.Equal (50, mellenia.QueryValue (TestEndPoints.BatteryVoltage), 9);
				Assert.Equal (-1, mellenia.QueryValue (TestEndPoints.Motor2));
				Assert.Equal (1, syren.QueryValue (TestEndPoints.ErrorOvertemperature));
				var reads = first.Lines.Where (l => l.StartsWith ("read register=")).Select (l => l.Split ('=', ' ') [2]).ToList ();
				Assert.Equal (new[] { "0", "1", "2", "3", "4", "5" }, reads.Take (6));
				Assert.DoesNotContain (second.Lines, l => l.StartsWith ("read register=5"));
			}
		}

		[Fact]
		public void PacketIoReadsAndWritesARegisterAndTheScannerFindsTheDevice ()
		{
			using (var device = new Device ("io", "--baud 2400 --address 129 --id 2,1")) {
				using (var port = new SerialPort (device.Link, 2400) { ReadTimeout = 500 }) {
					port.Open ();
					SerialPacketIo.WriteValue (port, 129, 200, 200);
					Assert.Equal (200, SerialPacketIo.QueryByte (port, 129, 200));
					Assert.Throws<IOException> (() => SerialPacketIo.QueryByte (port, 130, 200));
				}
				Assert.Contains ("write register=200 value=200", device.Lines);

				// One port (the scan of every port tries each address at each speed, 16 s a speed).
				var found = new System.Collections.Generic.List<PortScanner.PortInfo> ();
				typeof (PortScanner).GetMethod ("ProbePort", BindingFlags.Static | BindingFlags.NonPublic).Invoke (null, new object[] { found, device.Link });
				PortScanner.PortInfo info = found.Single ();
				Assert.Equal (device.Link, info.Name);
				Assert.Equal (2400, info.BaudRate);
				Assert.Equal (129, info.Address);
				Assert.Equal (2, info.Result.Low);
				Assert.Equal (1, info.Result.High);
			}
		}

		[Fact]
		public void MainWindowReadsAndWritesTheDeviceAndDumpsTheBlock ()
		{
			string link = "/dev/ttyUSB" + (90 + Process.GetCurrentProcess ().Id % 10);
			using (var device = new Device ("main", "--set 273=3", link))
			using (var form = new MainForm2 ()) {
				form.Show ();
				Action<Form> pick = f => {
					Get<ComboBox> (f, "portComboBox").SelectedItem = link;
					Get<Button> (f, "okButton").PerformClick ();
				};
				Timer ok = TestEnvTests.WhenShown ("PortSelectionForm", pick);
				Call (form, "readDeviceButton_Click");
				ok.Dispose ();
				var speed = new Slot (ParameterCatalog.Speed, 0);
				Assert.IsType<CurveProfile> (form.AppInfo.Profile);
				Assert.Equal (3.0, form.AppInfo.Values.Get (speed));
				Assert.Equal (289, device.Lines.Count (l => l.StartsWith ("read register=")));

				form.AppInfo.Values.Set (new Slot (ParameterCatalog.Limit, 0), 28.32);
				ok = TestEnvTests.WhenShown ("PortSelectionForm", pick);
				Call (form, "writeDeviceButton_Click");
				ok.Dispose ();
				Until (() => device.Lines.Count (l => l.StartsWith ("write")) >= 3, "the writes");
				Thread.Sleep (100);
				// Only the changed registers: the limit's two bytes (580), and the scale's raw 0, which
				// reads as raw 3's percent.
				Assert.Equal (new[] { "write register=258 value=3", "write register=259 value=68", "write register=260 value=2" }, device.Lines.Where (l => l.StartsWith ("write")));

				string dump = null;
				Timer box = TestEnvTests.WhenShown ("MessageBoxForm", f => { dump = Get<string> (f, "msgbox_text"); f.Close (); });
				Call (form, "packetDumpMenuItem_Click");
				box.Dispose ();
				// The count, then the block written, in rows of 16 (the separators are the code's own texts).
				Assert.StartsWith ("289", dump);
				Assert.Equal (19, dump.Split ('\n').Length);
				Assert.Contains (" 3 68 2 ", dump.Split ('\n') [16]);
			}
		}

		static void Call (object target, string handler)
		{
			target.GetType ().GetMethod (handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke (target, new object[] { target, EventArgs.Empty });
		}

		[Fact]
		public void DataLoggerWritesItsHeaderAndALinePerStep ()
		{
			string file = Temp ("log.txt");
			File.WriteAllText (file, "old");
			var env = new SerialTestEnvironment ();
			var logger = Add (env.Port, new DataLoggerNode { FileName = file, FlushInterval = 0 });
			Wire (env.Port, 0.5, logger, TestEndPoints.Logs [1]);
			env.BeginRun (false);
			try {
				// Elapsed grows as each pass begins: once it grows past a value read in the second
				// pass or later, a third has begun and two steps are logged.
				Until (() => env.Elapsed > 0, "the second pass", 5);
				double second = env.Elapsed;
				Until (() => env.Elapsed > second, "the third pass", 5);
			} finally {
				env.StopRun ();
			}
			string text;
			using (var reader = new StreamReader (new FileStream (file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				text = reader.ReadToEnd ();
			// The line end and the separator are the code's own (hidden) texts.
			string[] lines = text.Split (new[] { "s1613392247" }, StringSplitOptions.None);
			Assert.True (lines.Length > 3);
			Assert.Equal ("", lines.Last ());
			string[] header = lines [0].Split (new[] { "Mellenia.{0}" }, StringSplitOptions.None);
			Assert.Equal (new[] { "t", "q1s1833298757", "q2s1833298757" }, header.Take (3));
			Assert.Equal (10, header.Length);
			string[] step = lines [2].Split (new[] { "Mellenia.{0}" }, StringSplitOptions.None);
			Assert.Equal (new[] { "0", "0.5", "0" }, step.Skip (1).Take (3));

			var saved = new XElement ("node");
			logger.Serialize (saved);
			var loaded = new DataLoggerNode ();
			loaded.Deserialize (saved);
			Assert.Equal (file, loaded.FileName);
		}

		[Fact]
		public void WavNodePlaysAWavOrTextFile ()
		{
			string wav = Temp ("a.wav"), text = Temp ("a.txt");
			using (var w = new BinaryWriter (File.Create (wav))) {
				short[] samples = { 0, 16384, -32768, 32767 };
				w.Write ("RIFF".ToCharArray ()); w.Write (36 + 8); w.Write ("WAVE".ToCharArray ());
				w.Write ("fmt ".ToCharArray ()); w.Write (16); w.Write ((short)1); w.Write ((short)1);
				w.Write (4); w.Write (8); w.Write ((short)2); w.Write ((short)16);
				w.Write ("LIST".ToCharArray ()); w.Write (3); w.Write ("abc\0".ToCharArray ()); // odd size, then a pad byte
				w.Write ("data".ToCharArray ()); w.Write (8);
				foreach (short s in samples) w.Write (s);
			}
			File.WriteAllLines (text, new[] { "0,5", "-1", "1" });
			var env = new FakeEnvironment { DeltaT = 0.25 };
			var node = new WavSource { Environment = env, Graph = new FakeGraph () };
			node.FileName = wav;
			node.Reset ();
			var played = Enumerable.Range (0, 4).Select (i => { node.Compute (); return node.QueryValue (TestEndPoints.L); }).ToList ();
			Assert.Equal (new[] { 16384.5 / 32767.5, -32767.5 / 32767.5, 1, 1 }, played.Select (v => Math.Round (v, 6)), new Rounded ());
			Assert.Equal (node.QueryValue (TestEndPoints.L), node.QueryValue (TestEndPoints.R));

			var saved = new XElement ("node", new XAttribute ("FileName", text), new XAttribute ("SampleRate", 6));
			node.Deserialize (saved);
			node.Reset ();
			Assert.Equal (0.5, node.QueryValue (TestEndPoints.L));
			node.Compute ();
			Assert.Equal (-1, node.QueryValue (TestEndPoints.L));
		}

		sealed class Rounded : System.Collections.Generic.IEqualityComparer<double>
		{
			public bool Equals (double a, double b) { return Math.Abs (a - b) < 1e-5; }
			public int GetHashCode (double a) { return 0; }
		}

		[Fact]
		public void JoystickNodeReadsAxesHatsAndButtons ()
		{
			string sticks = Temp ("sticks.txt");
			File.WriteAllText (sticks, "Test stick | -32768 32767 0 16384 | 1 0 1 0 0 0 0 0 0 0 0 1 | 8 5\n");
			System.Environment.SetEnvironmentVariable ("MELLENIA_JOYSTICK_FILE", sticks);
			JoystickTable.Reload ();
			Assert.Equal (1, JoystickTable.Count);
			var node = new JoystickNode ();
			node.Prepare ();
			Assert.Equal ("Test stick", node.Description.Single ());
			Assert.Equal (new double[] { -1, 1, 0, 16384 / 32767.0, -1, 0, 0, -1, 1, 0, 1 },
				new[] { TestEndPoints.X, TestEndPoints.Y, TestEndPoints.Z, TestEndPoints.W, TestEndPoints.Hat1X, TestEndPoints.Hat1Y, TestEndPoints.Hat2X, TestEndPoints.Hat2Y, TestEndPoints.Button1, TestEndPoints.Button2, TestEndPoints.Button12 }.Select (node.QueryValue));
			node.Position = 1;
			node.Prepare ();
			Assert.Equal (0, node.QueryValue (TestEndPoints.X));
		}
	}
}
