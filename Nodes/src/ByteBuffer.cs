/*
 * Defines several graph node types and one byte-array holder with a property bag.
 * ConvertToBinaryNode turns a stream of samples into 0 or 1 with hysteresis. AddNode sums its two
 * inputs. SyRenSerialNode reads raw serial bytes into a motor value between -1 and 1. Each node
 * keeps per-run state that Reset clears, and each exposes its settings through Serialize,
 * Deserialize, ShowOptions and Description.
 */
namespace Nodes {
	public class ByteBuffer {
		/// <summary>
		/// The array passed in is kept by reference, so SetByte changes show in the array ToArray
		/// returns, and changes to that array show in GetByte.
		/// </summary>
		private byte[] data;
		private System.Collections.Generic.Dictionary<string,object> properties;
		/// <summary>
		/// Starts with a zero-filled array of the given length.
		/// </summary>
		public ByteBuffer (int length) : this (new byte[length]) {}
		public ByteBuffer (byte[] data) {
			this.data=data;
			Properties=new System.Collections.Generic.Dictionary<string,object> ();
		}
		/// <summary>
		/// An index outside 0 to Length-1 throws IndexOutOfRangeException, as does SetByte.
		/// </summary>
		public byte GetByte (int index) {
			return data[index];
		}
		public void SetByte (int index,byte value) {
			data[index]=value;
		}
		public byte[] ToArray () {
			return data;
		}
		public System.Collections.Generic.Dictionary<string,object> Properties {
			get {
				return properties;
			}
			private set {
				properties=value;
			}
		}
		public int Length {
			get {
				return data.Length;
			}
		}
		/// <summary>
		/// Reads bytes up to the first zero byte; for IntPtr.Zero the marshaller returns null.
		/// </summary>
		internal static string ReadAnsiString (System.IntPtr pointer,int key1,int key2) {
			return System.Runtime.InteropServices.Marshal.PtrToStringAnsi (pointer);
		}
		internal static char CharAt (string text,int index,int key1,int key2) {
			return text[index];
		}
	}
	[Mellenia.PluginApi.TestNodeAttribute ("ConvertToBinaryOp")][Mellenia.PluginApi.TestAddMenuItemAttribute ("Math\0Binary\0Convert")] public class ConvertToBinaryNode : WaveformNode {
		/// <summary>
		/// Carries the output level from one sample to the next, which gives the hysteresis.
		/// </summary>
		private bool isHigh;
		private double lowThreshold;
		private double highThreshold;
		/// <summary>
		/// With both thresholds at 0.5, values of 0.5 or more give 1 and values below give 0, with
		/// no band between them.
		/// </summary>
		public ConvertToBinaryNode () {
			LowThreshold=0.5d;
			HighThreshold=0.5d;
		}
		/// <summary>
		/// After a reset the output stays 0 until a sample reaches HighThreshold.
		/// </summary>
		public override void Reset () {
			base.Reset ();
			isHigh=false;
		}
		/// <summary>
		/// With Low 0.3 and High 0.7, an input of 0.5 keeps whatever the previous level was. If Low
		/// is above High, for example 0.7 and 0.3, an input of 0.5 passes both checks and the later
		/// check wins, so the output is 1.
		/// </summary>
		protected override double Transform (double value) {
			if (value<LowThreshold) isHigh=false;
			if (value>=HighThreshold) isHigh=true;
			return isHigh?1:0;
		}
		public override void Deserialize (System.Xml.Linq.XElement element) {
			LowThreshold=(double) SettingsStorage.AttributeAsDouble (GuiLabelNode.GetAttribute (element,LinearMapper.ToXName (PortUtilities.DecodeStringA (109460556),466,418),505,474),776,864);
			// The explicit double conversion throws if the attribute is missing.
			HighThreshold=(double) element.Attribute (IntegratorNode2.DecodeFirstTable (711273385));
		}
		public override void Serialize (System.Xml.Linq.XElement element) {
			// Uses the same attribute names that Deserialize reads, so a saved node loads back
			// with the same thresholds.
			OnOffPlugin.SetAttribute (element,LinearMapper.ToXName (PortUtilities.DecodeStringA (109460556),154,234),LowThreshold,472,459);
			element.SetAttributeValue (IntegratorNode2.DecodeFirstTable (711273385),HighThreshold);
		}
		public override void ShowOptions (Mellenia.PluginApi.IConfigGui gui) {
			Mellenia.PluginApi.Options.IField[] fields=new Mellenia.PluginApi.Options.IField[2] {
				ToggleButtonNode.MakeNumericField (new Mellenia.PluginApi.Options.TextBoxField (IntegratorNode2.DecodeThirdTable (2091148226),LowThreshold),327,327),
				ToggleButtonNode.MakeNumericField (new Mellenia.PluginApi.Options.TextBoxField (IntegratorNode2.DecodeFourthTable (1205728977),HighThreshold),43,43)
			};
			// A null result leaves both thresholds unchanged.
			object[] results=gui.ShowOptions (new Mellenia.PluginApi.Options.OptionsQuery (MelleniaNative.LookupText (1613392249),fields));
			if (results==null) return;
			// Results come back in the order of the fields array, so index 0 is the low threshold
			// and index 1 is the high one; each change is recorded in the history through the
			// getter and setter lambdas.
			Mellenia.PluginApi.HistoryHelper.RecordSet<ConvertToBinaryNode,double> (gui.History,this,(double) results[0],node => node.LowThreshold,(node,value) => node.LowThreshold=value);
			Mellenia.PluginApi.HistoryHelper.RecordSet<ConvertToBinaryNode,double> (gui.History,this,(double) results[1],node => node.HighThreshold,(node,value) => node.HighThreshold=value);
		}
		public override System.Collections.Generic.IEnumerable<string> Description {
			get {
				yield return IntegratorNode2.DecodeSeventhTable (1833298800);
				// The title line comes first, then one line for each threshold with its current
				// value.
				yield return LayoutDefaults.Join (IntegratorNode2.DecodeFifthTable (1024955050),LowThreshold.ToString (),11,8);
				yield return LayoutDefaults.Join (IntegratorNode2.DecodeFirstTable (711273362),HighThreshold.ToString (),808,811);
			}
		}
		public double LowThreshold {
			get {
				return lowThreshold;
			}
			set {
				lowThreshold=value;
			}
		}
		public double HighThreshold {
			get {
				return highThreshold;
			}
			set {
				highThreshold=value;
			}
		}
		internal static void SetButtonText (Mellenia.PluginApi.Options.ButtonField field,string text,int key1,int key2) {
			field.ButtonText=text;
		}
	}
	[Mellenia.PluginApi.TestAddMenuItemAttribute ("Math\0Add")][Mellenia.PluginApi.TestNodeAttribute ("AddOp")] public class AddNode : BinaryOperatorNode {
		protected override double Combine (double left,double right) {
			return left+right;
		}
		public override System.Collections.Generic.IEnumerable<string> Description {
			get {
				yield return PortUtilities.DecodeStringB (1081917131);
			}
		}
		public AddNode () {}
		/// <summary>
		/// Throws if the file cannot be read.
		/// </summary>
		internal static string[] ReadLines (string path,int key1,int key2) {
			return System.IO.File.ReadAllLines (path);
		}
	}
	[Mellenia.PluginApi.TestNodeAttribute ("SyRenSimplifiedSerial")][Mellenia.PluginApi.TestAddMenuItemAttribute ("Input Devices\0SyRen Simplified Serial")] public partial class SyRenSerialNode : SerialTestNode {
		/// <summary>
		/// Holds only the value decoded from the most recent byte.
		/// </summary>
		private double motorValue;
		public override void Reset () {
			base.Reset ();
			motorValue=0d;
		}
		/// <summary>
		/// Reads every pending byte, so only the last one decides motorValue. If the port does not
		/// open, the previous value stays.
		/// </summary>
		public override void Prepare () {
			base.Prepare ();
			Mellenia.PluginApi.SerialPorts.ISerialPort port;
			if (TryOpenPort (Mellenia.PluginApi.SerialPorts.SerialProtocol.Raw,out port)) {
				foreach (byte value in port.Bytes) {
					// Maps 0 to -1 and 255 to 1; for example, 64 gives about -0.498. Bytes 0x7f
					// and 0x80 are forced to 0 as a dead zone around the centre.
					motorValue=value>=0x7f&&value<=0x80?0d:value/127.5d-1d;
				}
			}
		}
		public override double QueryValue (Mellenia.PluginApi.TestEndPoint endPoint) {
			if (endPoint==Mellenia.PluginApi.TestEndPoints.Motor1) {
				return motorValue;
			}
			// Only Motor1 is answered here; every other endpoint goes to the base class.
			return base.QueryValue (endPoint);
		}
		public override System.Collections.Generic.IEnumerable<Mellenia.PluginApi.TestEndPoint> AvailableOutput {
			get {
				yield return Mellenia.PluginApi.TestEndPoints.Motor1;
			}
		}
		public override bool IsEnabled {
			get {
				return true;
			}
		}
		public override System.Collections.Generic.IEnumerable<string> Description {
			get {
				// State -2 marks a new, not yet enumerated sequence that GetEnumerator can hand
				// out as itself.
				ParameterLabelEnumerator enumerator=new ParameterLabelEnumerator (-2);
				enumerator.Owner=this;
				return enumerator;
			}
		}
		public SyRenSerialNode () {}
		internal static bool InTestEnvironment (Mellenia.PluginApi.ITestEnvironment environment,int key1,int key2) {
			return Mellenia.PluginApi.PluginHelper.IsTesting (environment);
		}
		/// <summary>
		/// Overflows to positive infinity for inputs above about 709.
		/// </summary>
		internal static double Exponential (double value,int key1,int key2) {
			return System.Math.Exp (value);
		}
		private sealed partial class ParameterLabelEnumerator : System.Collections.Generic.IEnumerable<string>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<string>, System.Collections.IEnumerator, System.IDisposable {
			private string current;
			private int state;
			private int initialThreadId;
			public SyRenSerialNode Owner;
			public string Label;
			public System.Collections.Generic.IEnumerator<string> Inner;
			System.Collections.Generic.IEnumerator<string> System.Collections.Generic.IEnumerable<string>.GetEnumerator () {
				ParameterLabelEnumerator enumerator;
				// The instance is reused only on the thread that created it and only once; any
				// other call gets a fresh copy in state 0, so separate loops do not share state.
				if (IntegralNode.GetThreadId (DualMotorDriver.GetCurrentThread (980,909),737,748)==initialThreadId&&state==-2) {
					state=0;
					enumerator=this;
				} else {
					enumerator=new ParameterLabelEnumerator (0);
					enumerator.Owner=Owner;
				}
				return enumerator;
			}
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator () {
				return ((System.Collections.Generic.IEnumerable<string>) this).GetEnumerator ();
			}
			string System.Collections.Generic.IEnumerator<string>.Current {
				get {
					return current;
				}
			}
			void System.Collections.IEnumerator.Reset () {
				// To enumerate again, read Description again instead of resetting.
				throw new System.NotSupportedException ();
			}
			void System.IDisposable.Dispose () {
				// Inner is released only in states 2 and 3; in every other state Dispose does
				// nothing.
				if (state==2||state==3) {
					DisposeInner ();
				}
			}
			object System.Collections.IEnumerator.Current {
				get {
					return current;
				}
			}
			public ParameterLabelEnumerator (int state) {
				this.state=state;
				initialThreadId=DualMotorDriver.GetCurrentThread (733,644).ManagedThreadId;
			}
			bool System.Collections.IEnumerator.MoveNext () {
				// State 0 gives the node's one header line; any later call ends the sequence.
				if (state==0) {
					state=1;
					current="SyRen Simplified Serial";
					return true;
				}
				// After the single line, this and every later call return false.
				state=-1;
				return false;
			}
			private void DisposeInner () {
				// The state is set to -1 first, so the enumerator counts as finished even if
				// disposing Inner throws.
				state=-1;
				if (Inner!=null) {
					Inner.Dispose ();
				}
			}
		}
	}
}
