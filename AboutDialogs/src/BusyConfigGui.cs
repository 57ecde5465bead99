/*
 * Implements the program's configuration GUI interface: message boxes, option, file and
 * serial-port dialogs are all parented to the window on top of an owner stack. A busy flag puts
 * the wait cursor on every stacked owner. Callers push an owner before opening a nested window and
 * pop it afterwards, in matching order; the constructor pushes the first. A set of static helpers
 * follows; most return a property of their argument and ignore their two trailing integers, while
 * a few choose a value from those integers' XOR.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mellenia.Core;
using Mono.Addins.Description;

using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
using Mellenia.PluginApi.SerialPorts;

namespace AboutDialogs
{
	internal sealed class BusyConfigGui : IConfigGui
	{
		/// <summary>
		/// Shared busy state; it is applied to every owner when changed and to each owner as it is
		/// pushed.
		/// </summary>
		private bool busy;
		/// <summary>
		/// Used as a stack whose last element is the current owner, so CurrentOwner and PopOwner
		/// need at least one entry.
		/// </summary>
		private List<IWin32Window> owners;

		internal BusyConfigGui (IWin32Window owner)
		{
			this.owners = new List<IWin32Window>();
			this.PushOwner(owner);
		}

		/// <summary>
		/// Only owners that are Controls get a cursor; any other IWin32Window is left untouched.
		/// </summary>
		private static void ApplyBusyCursor (IWin32Window window, bool busy)
		{
			Control control = window as Control;
			if (control != null)
			{
				control.Cursor = busy ? Cursors.WaitCursor : MainForm.GetDefaultCursor(889, 850);
			}
		}

		internal void PushOwner (IWin32Window owner)
		{
			this.owners.Add(owner);
			// Applying the current flag means a window pushed while busy shows the wait cursor at
			// once.
			ApplyBusyCursor(owner, this.busy);
		}

		internal void PopOwner ()
		{
			// The cursor is reset before removal, so a popped window leaves the busy look even
			// while the flag stays set.
			ApplyBusyCursor(this.owners[this.owners.Count - 1], false);
			this.owners.RemoveAt(this.owners.Count - 1);
		}

		internal IWin32Window CurrentOwner ()
		{
			return this.owners[this.owners.Count - 1];
		}

		public void Info (string message, string title)
		{
			// A null message or title falls back to a stored default text, as in Warning and
			// Error.
			ViewPanel.ShowMessage(this.CurrentOwner(), message ?? ItemPickerForm.DecodeCachedStringC(318208022), title ?? ItemPickerForm.DecodeCachedStringC(318208022), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, 173, 142);
		}

		public void Warning (string message, string title)
		{
			ViewPanel.ShowMessage(this.CurrentOwner(), message ?? ScaleSettingsPanel.DecodeString(1087777918), title ?? ScaleSettingsPanel.DecodeString(1087777918), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, 766, 733);
		}

		public void Error (string message, string title)
		{
			ViewPanel.ShowMessage(this.CurrentOwner(), message ?? ScaleSettingsPanel.DecodeSecondString(555609134), title ?? ScaleSettingsPanel.DecodeSecondString(555609134), MessageBoxButtons.OK, MessageBoxIcon.Hand, 62, 29);
		}

		public void NoOptions ()
		{
			this.Info(ItemPickerForm.DecodeCachedStringU(1309960149), ItemPickerForm.DecodeCachedStringU(1309960170));
		}

		public object[] ShowOptions (OptionsQuery query)
		{
			// Returns null both for a null query and when the options dialog reports it was not
			// accepted.
			if (query == null)
			{
				return null;
			}

			object[] result;
			if (OptionsForm2.ShowOptions(this, query, out result))
			{
				return result;
			}
			return null;
		}

		public string ShowFileDialog (string title, string filter, bool save)
		{
			string fileName;
			bool accepted;
			// The save flag chooses between the save and open dialogs; both share the same
			// fallbacks and return null on cancel.
			if (save)
			{
				accepted = MainForm2.ShowSaveFileDialog(this.CurrentOwner(), title ?? ItemPickerForm.DecodeCachedStringU(1309960123), filter ?? ItemPickerForm.DecodeCachedStringU(1309960123), out fileName);
			}
			else
			{
				accepted = MainForm2.ShowOpenFileDialog(this.CurrentOwner(), title ?? ItemPickerForm.DecodeCachedStringU(1309960123), filter ?? ItemPickerForm.DecodeCachedStringU(1309960123), out fileName);
			}

			if (accepted)
			{
				return fileName;
			}
			return null;
		}

		public IHistoryManager History
		{
			get
			{
				return HistoryManager.Instance;
			}
		}

		/// <summary>
		/// On cancel the port the caller passed comes back unchanged, because the caller stores the
		/// result as its field's new value.
		/// </summary>
		public SerialPortInfo ShowSerialPortDialog (SerialPortInfo portInfo, SerialPortDialogOptions options)
		{
			PortSelectionForm dialog;
			// Each option flag is tested on its own bit; for example, PacketSerial combined with
			// EmergencyStop passes false, true and true for the three flags.
			if (PortSelectionForm.ShowPortDialog(this, portInfo, false, (options & SerialPortDialogOptions.SimplifiedSerial) != 0, (options & SerialPortDialogOptions.PacketSerial) != 0, (options & SerialPortDialogOptions.EmergencyStop) != 0, PortSelectionForm.ValidateSelection, out dialog))
			{
				return dialog.PortInfo;
			}
			return portInfo;
		}

		public bool Busy
		{
			get
			{
				return this.busy;
			}
			set
			{
				// Setting the same value does nothing; otherwise the new state is pushed to every
				// owner in the stack.
				if (this.busy == value)
				{
					return;
				}

				this.busy = value;
				for (int i = 0; i < this.owners.Count; i++)
				{
					ApplyBusyCursor(this.owners[i], this.busy);
				}
			}
		}

		/// <summary>
		/// Like the helpers below it, this returns the argument's property and ignores the two
		/// integers.
		/// </summary>
		internal static SizeF GetAutoScaleSize (ContainerControl control, int key1, int key2)
		{
			return control.CurrentAutoScaleDimensions;
		}

		internal static float GetFontSize (Font font, int key1, int key2)
		{
			return font.Size;
		}

		internal static bool IsHiddenAddin (AddinDescription description, int key1, int key2)
		{
			return description.IsHidden;
		}

		internal static TableLayoutColumnStyleCollection GetColumnStyles (TableLayoutPanel panel, int key1, int key2)
		{
			return panel.ColumnStyles;
		}

		// key1 ^ key2 selects the colour: 23 is the curve editor's chart.
		internal static Color PickBackColor (int key1, int key2)
		{
			// Example: key1 = 20 and key2 = 3 give 20 ^ 3 = 23, so White; any other result gives
			// Transparent.
			return (key1 ^ key2) == 23 ? Color.White : Color.Transparent;
		}

		/// <summary>
		/// The details of the diagnostics error, shown by the status panel. The two integer
		/// arguments are ignored.
		/// </summary>
		internal static string GetDiagnosticsDetails (int key1, int key2)
		{
			return ProgressForm.Diagnostics.Details;
		}

		internal static void SetSelectionLength (TextBoxBase textBox, int length, int key1, int key2)
		{
			textBox.SelectionLength = length;
		}

		// The two integer arguments select the edge: 91 the left, 92 the right.
		internal static int GetRectangleEdge (ref Rectangle rectangle, int key1, int key2)
		{
			// Any XOR other than 91 yields the right edge, e.g. 90 ^ 1 = 91 gives Left.
			return (key1 ^ key2) == 91 ? rectangle.Left : rectangle.Right;
		}

		internal static SizeF MeasureText (Graphics graphics, string text, Font font, int key1, int key2)
		{
			return graphics.MeasureString(text, font);
		}

		// The two integer arguments select the cursor: 38 the move cursor, 39 the NW-SE and 40 the
		// NE-SW resize cursor.
		internal static Cursor PickResizeCursor (int key1, int key2)
		{
			// Every XOR other than 38 or 39 yields the NE-SW cursor, not only 40.
			switch (key1 ^ key2)
			{
				case 38:
					return Cursors.SizeAll;
				case 39:
					return Cursors.SizeNWSE;
				default:
					return Cursors.SizeNESW;
			}
		}

		/// <summary>
		/// Passes straight through to the segment; the integers are not used.
		/// </summary>
		internal static double ReadScalar (Nodes.CurveSegment segment, int index, int key1, int key2)
		{
			return segment.ParameterAt(index);
		}

		internal static double ComputeScale (Nodes.CurveSegment segment, int column, int end, int key1, int key2)
		{
			return segment.EvaluateNormalized(column, end);
		}

		internal static Brush PickBrush (int key1, int key2)
		{
			// Returns Black whatever the arguments are.
			return Brushes.Black;
		}

		internal static void AddMouseLeaveHandler (Control control, System.EventHandler handler, int key1, int key2)
		{
			// Each call adds another subscription, so calling twice with one handler runs it twice
			// per MouseLeave.
			control.MouseLeave += handler;
		}
	}
}
