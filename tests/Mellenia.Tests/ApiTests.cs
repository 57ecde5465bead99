using System;
using System.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
using Mellenia.PluginApi.SerialPorts;
using Xunit;

namespace Mellenia.Tests
{
	public class ApiTests
	{
		[Fact]
		public void PacketSerialSenderBuildsAndChecksPackets ()
		{
			var port = new FakePort ();
			PacketSerialSender.SendShortPacket (port, 128, 0, 64);
			Assert.Equal (new byte[] { 0x80, 0x00, 0x40, 0x40 }, port.Sent);
			Assert.Equal (new byte[] { 0x82, 0x7F, 0x08, 0x05, 0x01, 0x45, 0x00, 0x01, 0x55 },
				PacketSerialSender.GetLongPacketBytes (130, 5, new byte[] { 0xC5, 0x01 }));
			Assert.Throws<ArgumentOutOfRangeException> (() => PacketSerialSender.GetShortPacketBytes (127, 0, 0));
			Assert.Throws<ArgumentOutOfRangeException> (() => PacketSerialSender.GetShortPacketBytes (128, 128, 0));
			Assert.Throws<ArgumentOutOfRangeException> (() => PacketSerialSender.GetShortPacketBytes (128, 0, 128));
			Assert.Throws<ArgumentException> (() => PacketSerialSender.GetLongPacketBytes (128, 0, new byte[62]));
			Assert.Throws<ArgumentNullException> (() => PacketSerialSender.SendShortPacket (null, 128, 0, 0));
		}

		[Fact]
		public void PacketSerialReceiverKeepsOwnFramesAndDropsBadChecksum ()
		{
			byte[] frame = { 0x82, 0x02, 0x01, 0x45, 0x00, 0x01, 0 };
			frame [6] = PacketSerialHelper.Checksum (frame, 0, 6);
			var port = new FakePort ();
			port.Received.AddRange (new byte[] { 0x83, 0x01, 0x00, 0x05, 0x09 }); // another address
			port.Received.AddRange (frame);
			var receiver = new PacketSerialReceiver (130);
			receiver.ReadBytesFrom (port);
			Assert.True (receiver.GetPacket (true, out var packet));
			Assert.Equal (new byte[] { 0xC5, 0x01 }, packet);
			Assert.False (receiver.GetPacket (true, out packet));
			Assert.Null (packet);

			frame [6] ^= 1;
			port.Received.Clear ();
			port.Received.AddRange (frame);
			receiver.ReadBytesFrom (port);
			Assert.False (receiver.HasPackets);
			Assert.Throws<ArgumentOutOfRangeException> (() => new PacketSerialReceiver (100));
		}

		[Fact]
		public void OptionsModelValidatesFields ()
		{
			var field = new TextBoxField ("a", 12.0).MakeNumeric (0, 10, "lim");
			Assert.Equal ("12", field.Value);
			Assert.True (field.RightAlign);
			object value = "12";
			Assert.False (field.Validate (ref value, out var error));
			Assert.Equal ("lim", error);
			Assert.Equal ("12", value);
			value = "abc";
			Assert.False (field.Validate (ref value, out error));
			Assert.Equal ("", error);
			value = "7";
			Assert.True (field.Validate (ref value, out error));
			Assert.Equal (7.0, value);
			field.MakeNumeric (5, null, "low"); // both range checks apply
			value = "3";
			Assert.False (field.Validate (ref value, out error));
			Assert.Equal ("low", error);

			var args = new ValidatingEventArgs ("x");
			args.ValidationFailed ("first");
			args.ValidationFailed ("second");
			args.Validated ("y");
			Assert.Equal ("first", args.ErrorMessage);
			Assert.Equal ("x", args.Value);

			var query = new OptionsQuery ("t", new CheckBoxField ("c", true), new FilenameField ("f", null), new ButtonField ());
			Assert.Equal (new[] { typeof (CheckBoxField), typeof (FilenameField), typeof (ButtonField) }, query.Fields.Select (f => f.GetType ()));
			Assert.Equal ("", ((FilenameField)query.Fields.ElementAt (1)).Value);
			Assert.Equal ("v", ((ButtonField)query.Fields.Last ()).ButtonClick ("v", null));
			Assert.Throws<ArgumentNullException> (() => new OptionsQuery ("t", null));
		}

		[Fact]
		public void SerialPortInfoClonesComparesAndChecksCompleteness ()
		{
			var info = new SerialPortInfo { PortName = "" };
			Assert.False (info.IsComplete);
			info.PortName = "COM3";
			Assert.True (info.IsComplete);
			var clone = (SerialPortInfo)info.Clone ();
			Assert.True (clone.Equals (info));
			Assert.Equal (info.GetHashCode (), clone.GetHashCode ());
			clone.BaudRate = 19200;
			Assert.False (clone.Equals (info));
			info.PacketSerial = true;
			info.Address = 100;
			Assert.False (info.IsComplete);
		}

		class TwoPoints : TestPlugin
		{
			public static readonly TestEndPoint A = TestEndPoint.New ("a", "A");
			public static readonly TestEndPoint Missing = null;
			public static readonly string NotAnEndPoint = "x";
			public TwoPoints (Type type) { LoadEndPointsFromType (type); }
		}

		class PortNode : TestNode
		{
			public override System.Collections.Generic.IEnumerable<string> Description { get { yield break; } }
			public bool Open () { return OpenSerialPort ("COM1", 9600, SerialProtocol.Raw, out _); }
		}

		[Fact]
		public void PluginHelpersAndEndPointLoading ()
		{
			Assert.Equal (new[] { "a" }, new TwoPoints (null).AllEndPoints.Select (e => e.Name));
			Assert.Empty (new TwoPoints (typeof (string)).AllEndPoints);
			Assert.Throws<ArgumentNullException> (() => PluginHelper.CheckForNull<object> (null));
			var env = new FakeEnvironment { Mode = TestMode.Simulating };
			Assert.False (env.IsTesting ());
			env.Mode = TestMode.Testing;
			Assert.True (env.IsTesting ());
			var graph = new FakeGraph ();
			Assert.True (graph.IsValueTrue (0.5));
			Assert.False (graph.IsValueTrue (0.49));
		}

		[Fact]
		public void OpenSerialPortMapsEachResult ()
		{
			var env = new FakeEnvironment ();
			var node = new PortNode { Environment = env, Error = "old" };
			Assert.True (node.Open ());
			Assert.Null (node.Error);
			var errors = new[] { OpenSerialPortResult.Failed, OpenSerialPortResult.NotConfigured, OpenSerialPortResult.ProtocolConflict, OpenSerialPortResult.BaudRateConflict, (OpenSerialPortResult)99 }
				.Select (r => { env.Result = r; Assert.False (node.Open ()); return node.Error; }).ToList ();
			Assert.DoesNotContain (null, errors);
			Assert.Equal (errors.Count, errors.Distinct ().Count ());
		}

		[Fact]
		public void RecordSetAppliesUndoesAndRedoes ()
		{
			var history = new FakeHistory ();
			var node = new PidController.PidNode ();
			history.RecordSet (node, 2.0, n => n.Kp, (n, v) => n.Kp = v);
			Assert.Equal (2.0, node.Kp);
			history.Actions [0].Item2 ();
			Assert.Equal (1.0, node.Kp);
			history.Actions [0].Item1 ();
			Assert.Equal (2.0, node.Kp);
		}
	}
}
