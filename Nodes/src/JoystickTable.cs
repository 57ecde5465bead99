/*
 * Keeps a static table of joysticks opened through SdlNative, each slot caching its handle, name
 * and axis, button and hat counts, and answers input queries by index. Reload closes and rebuilds
 * the table from the current device count, while Refresh pumps device state and loads only slots
 * that have no handle yet. Every query checks the index and handle through IsHandleValid, directly
 * or through a count, and returns 0, false or null when that fails.
 */
using Nodes;
using System;

namespace Nodes
{
	public static class JoystickTable
	{
		/// <summary>
		/// The table starts empty, so Count and the queries work even when SDL is not initialized.
		/// initialized is read only once, and while it is false every Reload and Refresh returns at
		/// once and the table stays empty. Otherwise the table is rebuilt three times, each after a
		/// DualMotorDriver.Delay call.
		/// </summary>
		static JoystickTable()
		{
			entries = new JoystickEntry[0];
			initialized = SdlNative.IsInitialized;
			for (int i = 0; i < 3; i++)
			{
				DualMotorDriver.Delay(25, 866, 827);
				Reload();
			}
		}

		/// <summary>
		/// Scales the raw axis value to the range -1..1, using a different divisor for each sign.
		/// For example, -32768 gives -1.0, 32767 gives 1.0 and 16384 gives about 0.5. An element
		/// past the axis count, or an invalid index (count 0), gives 0.
		/// </summary>
		public static double ReadAxis(Int32 index, Int32 element)
		{
			const double positiveDivisor = 32767d;
			const double negativeDivisor = 32768d;
			if (element < GetAxisCount(index))
			{
				var d = SdlNative.JoystickGetAxis(entries[index].Handle, element);
				return d / (d >= 0 ? positiveDivisor : negativeDivisor);
			}
			return 0;
		}
		public static Int32 GetAxisCount(Int32 index)
		{
			return IsHandleValid(index) ? entries[index].AxisCount : 0;
		}
		public static Boolean IsButtonPressed(Int32 index, Int32 element)
		{
			return element >= GetButtonCount(index) ? false : SdlNative.JoystickGetButton(entries[index].Handle, element) != 0;
		}
		public static Int32 GetButtonCount(Int32 index)
		{
			return IsHandleValid(index) ? entries[index].ButtonCount : 0;
		}
		public static double GetHatX(Int32 index, Int32 element)
		{
			if (element >= GetHatCount(index))
				return 0;
			byte bits = SdlNative.JoystickGetHat(entries[index].Handle, element);
			// The hat value is a bit set. Bit 8 gives -1 and is checked ahead of bit 2, which
			// gives 1. So bits 10 (8|2) give -1 and bits 3 give 1.
			if ((bits & 8) != 0)
				return -1;
			return (bits & 2) != 0 ? 1 : 0;
		}
		public static double GetHatY(Int32 index, Int32 element)
		{
			if (element >= GetHatCount(index))
				return 0;
			byte bits = SdlNative.JoystickGetHat(entries[index].Handle, element);
			// This uses the same pattern on the other two bits: bit 4 gives -1 ahead of bit 1,
			// which gives 1. So bits 9 (8|1) give 1 here and -1 from GetHatX.
			if ((bits & 4) != 0)
				return -1;
			return (bits & 1) != 0 ? 1 : 0;
		}
		public static Int32 GetHatCount(Int32 index)
		{
			return IsHandleValid(index) ? entries[index].HatCount : 0;
		}
		public static String GetName(Int32 index)
		{
			return IsHandleValid(index) ? entries[index].Name : null;
		}
		/// <summary>
		/// A slot is valid only when the index is inside the table and its open call returned a
		/// nonzero handle. A device that failed to open still takes a slot and counts toward Count.
		/// </summary>
		public static Boolean IsHandleValid(Int32 index)
		{
			if (index < 0)
				return false;
			if (index >= Count)
				return false;
			return PortUtilities.IsDifferentHandle(entries[index].Handle, IntPtr.Zero, 702, 655);
		}
		static void LoadEntries()
		{
			for (Int32 i = 0; i < entries.Length; i++)
			{
				// Indexing the array element runs Load on the stored struct itself. Calling Load
				// on a copy would lose the handle and counts it fills in.
				entries[i].Load(i);
			}
		}
		public static void Reload()
		{
			if (!initialized)
			{
				return;
			}
			var current = entries;
			for (var i = 0; i < current.Length; i++)
			{
				// Close runs on a local copy of each struct, so the old array keeps its field
				// values. The native handles are still closed, and the array is replaced right
				// after.
				JoystickEntry entry = current[i];
				entry.Close();
			}
			// Device state is pumped before the count is read, so the new table matches the
			// devices present now. Each new slot starts zeroed, so Load opens every one.
			SdlNative.JoystickUpdate();
			entries = new JoystickEntry[SdlNative.NumJoysticks()];
			LoadEntries();
		}
		public static void Refresh()
		{
			if (!initialized)
			{
				return;
			}
			SdlNative.JoystickUpdate();
			// An empty table is rebuilt when devices are present. Otherwise the existing slots
			// stay, and LoadEntries only retries slots whose handle is still zero, so a device
			// added to a non-empty table is not picked up here.
			if (Count == 0 && SdlNative.NumJoysticks() > 0)
			{
				Reload();
			}
			LoadEntries();
		}

		public static Int32 Count
		{
			get
			{
				return entries.Length;
			}
		}

		static Boolean initialized;

		static JoystickEntry[] entries;
		struct JoystickEntry
		{
			public void Load(Int32 index)
			{
				// Load returns at once for a slot that already holds a handle, which keeps its
				// cached counts. If the open returns zero, the counts stay as they were.
				if (PortUtilities.IsDifferentHandle(Handle, IntPtr.Zero, 481, 464))
					return;
				Handle = SdlNative.JoystickOpen(index);
				if (SettingsStorage.HandlesEqual(Handle, IntPtr.Zero, 853, 849))
					return;
				AxisCount = SdlNative.JoystickNumAxes(Handle);
				ButtonCount = SdlNative.JoystickNumButtons(Handle);
				HatCount = SdlNative.JoystickNumHats(Handle);
				var namePtr = SdlNative.JoystickName(index);
				// A nonzero name pointer is read as an ANSI string. Otherwise a fallback name from
				// IntegratorNode2's tables is used, and a second fallback replaces a result that
				// is null or empty.
				Name = PortUtilities.IsDifferentHandle(namePtr, IntPtr.Zero, 862, 879) ? ByteBuffer.ReadAnsiString(namePtr, 391, 489) : IntegratorNode2.DecodeFirstTable(711273383);
				if (String.IsNullOrEmpty(Name))
					Name = IntegratorNode2.DecodeSeventhTable(1833298812);
			}
			public void Close()
			{
				// Only a nonzero handle is closed and then zeroed. On a slot that was never opened
				// or is already closed, Close just clears the name and the axis and button counts.
				if (PortUtilities.IsDifferentHandle(Handle, IntPtr.Zero, 995, 978))
				{
					SdlNative.JoystickClose(Handle);
					Handle = IntPtr.Zero;
				}
				Name = null;
				// HatCount is not reset here; it gets overwritten only on the next successful load.
				AxisCount = ButtonCount = 0;
			}
			public IntPtr Handle;
			public String Name;
			public Int32 AxisCount;
			public Int32 ButtonCount;
			public Int32 HatCount;
		}
	}
}
