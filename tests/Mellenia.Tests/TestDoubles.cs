using System;
using System.Collections.Generic;
using System.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
using Mellenia.PluginApi.SerialPorts;

// The add-in loader, the history and the open windows are one per process: the test classes run one at a time.
[assembly: Xunit.CollectionBehavior (DisableTestParallelization = true)]

namespace Mellenia.Tests
{
	/// <summary>Undo/redo pairs kept in order, as the program's history does.</summary>
	public class FakeHistory : IHistoryManager
	{
		public readonly List<Tuple<Action, Action>> Actions = new List<Tuple<Action, Action>> ();

		public void RecordAction (Action redo, Action undo)
		{
			Actions.Add (Tuple.Create (redo, undo));
		}

		public void UndoAll ()
		{
			for (int i = Actions.Count - 1; i >= 0; i--)
				Actions [i].Item2 ();
		}
	}

	/// <summary>An options GUI that answers each dialog with typed texts, validated through the fields.</summary>
	public class FakeGui : IConfigGui
	{
		public readonly FakeHistory history = new FakeHistory ();
		public object[] Answers;
		public OptionsQuery LastQuery;
		public string LastError;
		public bool Busy { get; set; }
		public IHistoryManager History { get { return history; } }
		public void Error (string message, string title) { LastError = message; }
		public void Info (string message, string title) { }
		public void NoOptions () { }
		public void Warning (string message, string title) { }
		public string ShowFileDialog (string defaultExtension, string filter, bool saving) { return Answers? [0] as string; }
		public SerialPortInfo ShowSerialPortDialog (SerialPortInfo portInfo, SerialPortDialogOptions options) { return null; }

		public object[] ShowOptions (OptionsQuery query)
		{
			LastQuery = query;
			if (Answers == null)
				return null;
			var fields = query.Fields.ToList ();
			var result = new object[fields.Count];
			for (int i = 0; i < fields.Count; i++) {
				object value = Answers [i];
				string error;
				if (!fields [i].Validate (ref value, out error))
					throw new ArgumentException (error);
				result [i] = value;
			}
			return result;
		}
	}

	public class FakeEnvironment : ITestEnvironment
	{
		public double DeltaT { get; set; } = 0.1;
		public TestMode Mode { get; set; }
		public OpenSerialPortResult Result;
		public OpenSerialPortResult OpenSerialPort (string portName, int baudRate, SerialProtocol protocol, out ISerialPort port)
		{
			port = Result == OpenSerialPortResult.OK ? new FakePort () : null;
			return Result;
		}
	}

	public class FakeGraph : ITestGraph
	{
		public double TruthThreshold { get; set; } = 0.5;
		public bool NodeHasInputWired (ITestNode node, TestEndPoint endPoint) { return false; }
	}

	/// <summary>A serial port whose received bytes are given, and whose sent bytes are kept.</summary>
	public class FakePort : ISerialPort
	{
		public readonly List<byte> Received = new List<byte> ();
		public readonly List<byte> Sent = new List<byte> ();
		public int ByteCount { get { return Received.Count; } }
		public IEnumerable<byte> Bytes { get { return Received; } }
		public bool IsBroken { get { return false; } }
		public void GetNewData () { }
		public byte PeekByte (int offset) { return Received [offset]; }
		public void SendData (byte[] buffer, int offset, int count) { Sent.AddRange (buffer.Skip (offset).Take (count)); }
	}
}

namespace Mellenia.Tests
{
	/// <summary>
	/// The window tests share one collection; before its first test the X display must answer, since
	/// WinForms under Mono opens it once per process and a refusal then stands for the whole run.
	/// </summary>
	[Xunit.CollectionDefinition ("WinForms")]
	public class WinFormsCollection : Xunit.ICollectionFixture<WinFormsCollection.Display>
	{
		public class Display
		{
			[System.Runtime.InteropServices.DllImport ("libX11.so.6")]
			static extern IntPtr XOpenDisplay (IntPtr name);

			static IntPtr handle;

			public Display ()
			{
				for (int i = 0; i < 100 && handle == IntPtr.Zero; i++) {
					handle = XOpenDisplay (IntPtr.Zero);
					if (handle == IntPtr.Zero)
						System.Threading.Thread.Sleep (200);
				}
			}
		}
	}

	/// <summary>Reaches the private fields and handlers of the program's windows, as a user's clicks do.</summary>
	static class Reflect
	{
		internal const System.Reflection.BindingFlags Any = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static;

		internal static T Get<T> (object target, string name)
		{
			return (T)target.GetType ().GetField (name, Any).GetValue (target);
		}

		internal static object Call (object target, string name, params object[] args)
		{
			try {
				return target.GetType ().GetMethod (name, Any).Invoke (target, args);
			} catch (System.Reflection.TargetInvocationException e) {
				throw e.InnerException;
			}
		}
	}
}
