/*
 * A GUI button node whose Set output reads 1 while pressed and for a short hold after release,
 * then 0. Start and Stop mark press and release. Once the button is released, each Compute counts
 * the remaining hold down using the environment's DeltaT and clears the output when no time is
 * left. Reset clears all three fields. Description passes the base class's lines on unchanged
 * through a hand-written iterator.
 */
using Mellenia.PluginApi;
using System;
using System.Collections.Generic;

namespace Nodes {

	[TestNode("GuiButton")]
	[TestAddMenuItem("GUI\0Button")]
	public partial class ButtonTestNode : NumericTextNode {

		/// <summary>
		/// Set by Start and cleared by Stop; while it is true, Compute returns before touching the
		/// countdown.
		/// </summary>
		private bool pressed;

		/// <summary>
		/// The value behind the Set output; it stays true after Stop until the countdown runs out.
		/// </summary>
		private bool active;

		/// <summary>
		/// Hold time left after release, in the same units as Environment.DeltaT; Start sets it to
		/// 0.05.
		/// </summary>
		private double remaining;

		public ButtonTestNode() {
			Text = IntegratorNode2.DecodeSixthTable(1796001022);
			Height = 25d;
		}

		public void Start() {
			this.pressed = true;
			this.active = true;
			remaining = 0.05;
		}

		public void Stop() {
			this.pressed = false;
		}

		public override void Compute() {
			base.Compute();
			if (this.pressed) {
				return;
			}
			// active is cleared only on the first Compute that finds no time left, so after
			// release Set stays 1 for at least one more Compute.
			if (remaining <= 0d) {
				this.active = false;
				return;
			}
			remaining = SettingsStorage.Larger(0d, remaining - base.Environment.DeltaT, 356, 346);
		}

		public override void Reset() {
			base.Reset();
			this.pressed = this.active = false;
			remaining = 0d;
		}

		public override double QueryValue(TestEndPoint endPoint) {
			// Endpoints are matched by reference, so only the shared TestEndPoints.Set instance
			// reaches this branch; every other endpoint goes to the base.
			if (object.ReferenceEquals(endPoint, TestEndPoints.Set)) {
				return this.active ? 1d : 0d;
			}
			return base.QueryValue(endPoint);
		}

		public override IEnumerable<TestEndPoint> AvailableOutput {
			get {
				// Only Set is listed, though QueryValue still forwards other endpoints to the
				// base.
				yield return TestEndPoints.Set;
			}
		}

		public override IEnumerable<string> Description {
			get {
				// State -2 marks an iterator not yet handed out, so the first GetEnumerator on
				// this thread reuses this instance.
				ButtonTestNode.LabelIterator iterator = new ButtonTestNode.LabelIterator(-2);
				iterator.owner = this;
				return iterator;
			}
		}

		/// <summary>
		/// The base header lines, which LabelIterator passes on.
		/// </summary>
		private IEnumerable<string> BaseDescription() {
			// Base access is only legal inside this class, so the nested iterator reaches the base
			// property through this method.
			return base.Description;
		}

		/// <summary>
		/// Returns string.Equals under the given comparison, so two nulls match and a single null
		/// does not; key1 and key2 do not affect the result.
		/// </summary>
		internal static bool TextEquals(string left, string right, StringComparison comparison, int key1, int key2) {
			return string.Equals(left, right, comparison);
		}

		private sealed partial class LabelIterator : IEnumerable<string>, System.Collections.IEnumerable, IEnumerator<string>, System.Collections.IEnumerator, IDisposable {

			/// <summary>
			/// The iterator yields the owner's base Description lines one by one. Its states are -2
			/// for not yet handed out, 0 for ready to start, 2 for forwarding from inner, and -1
			/// for finished.
			/// </summary>
			private string current;

			private int state;

			private int initialThreadId;

			public ButtonTestNode owner;

			public string tag;

			public IEnumerator<string> inner;

			IEnumerator<string> System.Collections.Generic.IEnumerable<string>.GetEnumerator() {
				// Only the first call on the creating thread reuses this instance; any other call
				// gets a fresh iterator at state 0 with the same owner, so each enumeration starts
				// from the first base line.
				if (IntegralNode.GetThreadId(DualMotorDriver.GetCurrentThread(102, 63), 258, 271) == this.initialThreadId && state == -2) {
					state = 0;
					return this;
				}
				ButtonTestNode.LabelIterator iterator = new ButtonTestNode.LabelIterator(0);
				iterator.owner = owner;
				return iterator;
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
				return ((System.Collections.Generic.IEnumerable<string>)this).GetEnumerator();
			}

			string System.Collections.Generic.IEnumerator<string>.Current {
				get {
					return this.current;
				}
			}

			void System.Collections.IEnumerator.Reset() {
				// Restarting is not supported; call GetEnumerator again instead.
				throw new NotSupportedException();
			}

			void System.IDisposable.Dispose() {
				// Only states 2 and 3 may hold an open inner enumerator.
				switch (state) {
				case 2:
				case 3:
					this.DisposeInner();
					break;
				}
			}

			object System.Collections.IEnumerator.Current {
				get {
					return this.current;
				}
			}

			public LabelIterator(int initialState) {
				state = initialState;
				this.initialThreadId = DualMotorDriver.GetCurrentThread(502, 431).ManagedThreadId;
			}

			bool System.Collections.IEnumerator.MoveNext() {
				switch (state) {
				case 0:
					// State -1 is set before fetching, so if BaseDescription throws, the iterator
					// is left finished.
					state = -1;
					inner = owner.BaseDescription().GetEnumerator();
					state = 2;
					goto case 2;
				case 2:
					if (inner.MoveNext()) {
						tag = inner.Current;
						current = tag;
						return true;
					}
					// At the end inner is disposed and state becomes -1, so later MoveNext calls
					// return false.
					this.DisposeInner();
					return false;
				}
				return false;
			}

			private void DisposeInner() {
				state = -1;
				if (inner != null) {
					inner.Dispose();
				}
			}
		}
	}
}
