/*
 * Exposes one joystick, chosen by the inherited Position, as a node with twenty outputs: four
 * axes, two hats split into horizontal and vertical parts, and twelve buttons. Prepare reads all
 * of these from JoystickTable into fields, and QueryValue returns those cached values. As a
 * result, outputs read 0 until the first Prepare and change only when Prepare runs again.
 * Description yields the stick's name through the hand-written NameEnumerator, and Serialize
 * stores Position for reloading.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Mellenia.PluginApi;
using Microsoft.Win32;

namespace Nodes
{
	[TestAddMenuItem ("Input Devices\0Joystick")]
	[TestNode ("Joystick")]
	public partial class JoystickNode : IndexedNode
	{
		/// <summary>
		/// Compares endPoint with each output in turn; ButtonN maps to buttons[N-1], and any
		/// endpoint not listed falls through to the base class.
		/// </summary>
		public override double QueryValue (TestEndPoint endPoint)
		{
			if (endPoint == TestEndPoints.X)
			{
				return this.xAxis;
			}
			if (endPoint == TestEndPoints.Y)
			{
				return this.yAxis;
			}
			if (endPoint == TestEndPoints.Z)
			{
				return this.zAxis;
			}
			if (endPoint == TestEndPoints.W)
			{
				return this.wAxis;
			}
			if (endPoint == TestEndPoints.Hat1X)
			{
				return this.hat1X;
			}
			if (endPoint == TestEndPoints.Hat1Y)
			{
				return this.hat1Y;
			}
			if (endPoint == TestEndPoints.Hat2X)
			{
				return this.hat2X;
			}
			if (endPoint == TestEndPoints.Hat2Y)
			{
				return this.hat2Y;
			}
			if (endPoint == TestEndPoints.Button1)
			{
				return buttons [0];
			}
			if (endPoint == TestEndPoints.Button2)
			{
				return buttons [1];
			}
			if (endPoint == TestEndPoints.Button3)
			{
				return buttons [2];
			}
			if (endPoint == TestEndPoints.Button4)
			{
				return buttons [3];
			}
			if (endPoint == TestEndPoints.Button5)
			{
				return buttons [4];
			}
			if (endPoint == TestEndPoints.Button6)
			{
				return buttons [5];
			}
			if (endPoint == TestEndPoints.Button7)
			{
				return buttons [6];
			}
			if (endPoint == TestEndPoints.Button8)
			{
				return buttons [7];
			}
			if (endPoint == TestEndPoints.Button9)
			{
				return buttons [8];
			}
			if (endPoint == TestEndPoints.Button10)
			{
				return buttons [9];
			}
			if (endPoint == TestEndPoints.Button11)
			{
				return buttons [10];
			}
			if (endPoint == TestEndPoints.Button12)
			{
				return buttons [11];
			}
			return base.QueryValue (endPoint);
		}

		/// <summary>
		/// Lists the same twenty endpoints that QueryValue answers, in the same order.
		/// </summary>
		public override IEnumerable<TestEndPoint> AvailableOutput
		{
			get
			{
				yield return TestEndPoints.X;
				yield return TestEndPoints.Y;
				yield return TestEndPoints.Z;
				yield return TestEndPoints.W;
				yield return TestEndPoints.Hat1X;
				yield return TestEndPoints.Hat1Y;
				yield return TestEndPoints.Hat2X;
				yield return TestEndPoints.Hat2Y;
				yield return TestEndPoints.Button1;
				yield return TestEndPoints.Button2;
				yield return TestEndPoints.Button3;
				yield return TestEndPoints.Button4;
				yield return TestEndPoints.Button5;
				yield return TestEndPoints.Button6;
				yield return TestEndPoints.Button7;
				yield return TestEndPoints.Button8;
				yield return TestEndPoints.Button9;
				yield return TestEndPoints.Button10;
				yield return TestEndPoints.Button11;
				yield return TestEndPoints.Button12;
			}
		}

		public override IEnumerable<string> Description
		{
			get
			{
				// State -2 marks an enumerator not yet handed out, so the first GetEnumerator call
				// on the creating thread reuses this object.
				JoystickNode.NameEnumerator enumerator = new JoystickNode.NameEnumerator (-2);
				enumerator.Owner = this;
				return enumerator;
			}
		}

		/// <summary>
		/// One slot per button, each holding 1 when pressed and 0 otherwise as of the latest
		/// Prepare.
		/// </summary>
		private double [] buttons = new double [12];

		/// <summary>
		/// The axis and hat fields hold values from the latest Prepare and start at 0.
		/// </summary>
		private double xAxis;

		private double yAxis;

		private double zAxis;

		private double wAxis;

		private double hat1X;

		private double hat1Y;

		private double hat2X;

		private double hat2Y;

		public JoystickNode ()
		{
		}

		/// <summary>
		/// Reads the joystick at Position each pass: axes 0-3 as X, Y, Z, W, hats 0 and 1 as
		/// their horizontal and vertical directions, buttons 0-11 as 1 or 0. A missing stick or
		/// element reads 0.
		/// </summary>
		public override void Prepare ()
		{
			base.Prepare ();
			// The table is refreshed once in each pass, before any element is read.
			JoystickTable.Refresh ();
			xAxis = JoystickTable.ReadAxis (Position, 0);
			yAxis = JoystickTable.ReadAxis (Position, 1);
			zAxis = JoystickTable.ReadAxis (Position, 2);
			wAxis = JoystickTable.ReadAxis (Position, 3);
			hat1X = JoystickTable.GetHatX (Position, 0);
			hat1Y = JoystickTable.GetHatY (Position, 0);
			hat2X = JoystickTable.GetHatX (Position, 1);
			hat2Y = JoystickTable.GetHatY (Position, 1);
			// The loop bound comes from the array, so resizing buttons changes how many buttons
			// are polled.
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons [i] = JoystickTable.IsButtonPressed (Position, i) ? 1 : 0;
			}
		}

		/// <summary>
		/// Writes the joystick number where IndexedNode.Deserialize reads it.
		/// </summary>
		public override void Serialize (System.Xml.Linq.XElement element)
		{
			element.SetAttributeValue ("period", Position);
		}

		/// <summary>
		/// Both branches call port.ReadByte, so the key values do not change the result, which is
		/// the next byte from the port.
		/// </summary>
		internal static int ReadPortByte (System.IO.Ports.SerialPort port, int key1, int key2)
		{
			int result;
			if ((key2 ^ key1) == 6)
			{
				result = port.ReadByte ();
			}
			else
			{
				result = port.ReadByte ();
			}
			return result;
		}

		/// <summary>
		/// Both branches call key.CreateSubKey with name, which opens the subkey if it exists and
		/// creates it otherwise.
		/// </summary>
		internal static RegistryKey CreateRegistrySubKey (RegistryKey key, string name, int key1, int key2)
		{
			RegistryKey result;
			if ((key2 ^ key1) == 6)
			{
				result = key.CreateSubKey (name);
			}
			else
			{
				result = key.CreateSubKey (name);
			}
			return result;
		}

		private sealed partial class NameEnumerator : IEnumerable <string>, IEnumerable, IEnumerator <string>, IEnumerator, IDisposable
		{
			/// <summary>
			/// Holds the name produced by the last MoveNext.
			/// </summary>
			private string current;
			/// <summary>
			/// The value is -2 before GetEnumerator, 0 when ready to read, and -1 after the single
			/// read.
			/// </summary>
			private int state;
			/// <summary>
			/// Identifies the creating thread; GetEnumerator reuses this instance only when called
			/// from that thread.
			/// </summary>
			private int initialThreadId;
			public JoystickNode Owner;

			IEnumerator <string> IEnumerable <string>.GetEnumerator ()
			{
				JoystickNode.NameEnumerator result;
				// A second GetEnumerator call, or a call from another thread, gets a fresh
				// instance in state 0, so each loop over Description reads the name again.
				if (state == -2 && IntegralNode.GetThreadId (DualMotorDriver.GetCurrentThread (412, 453), 952, 949) == initialThreadId)
				{
					state = 0;
					result = this;
				}
				else
				{
					result = new JoystickNode.NameEnumerator (0);
					result.Owner = Owner;
				}
				return result;
			}

			IEnumerator IEnumerable.GetEnumerator ()
			{
				return ((IEnumerable <string>)this).GetEnumerator ();
			}

			string IEnumerator <string>.Current
			{
				get
				{
					return this.current;
				}
			}

			void IEnumerator.Reset ()
			{
				// Reset is not supported; enumerate Description again instead.
				throw new NotSupportedException ();
			}

			void IDisposable.Dispose ()
			{
			}

			object IEnumerator.Current
			{
				get
				{
					return this.current;
				}
			}

			/// <summary>
			/// Yields the name of the joystick at the owner's Position, when one is present.
			/// </summary>
			bool IEnumerator.MoveNext ()
			{
				// Only the first call reads; later calls return false, so the sequence has at most
				// one element.
				if (state != 0)
				{
					return false;
				}
				state = -1;
				this.current = JoystickTable.GetName (Owner.Position);
				// A null name from JoystickTable ends the sequence without yielding anything.
				return this.current != null;
			}

			public NameEnumerator (int initialState)
			{
				this.state = initialState;
				// Records the creating thread through DualMotorDriver.GetCurrentThread for the
				// check in GetEnumerator.
				this.initialThreadId = DualMotorDriver.GetCurrentThread (884, 813).ManagedThreadId;
			}
		}
	}
}
