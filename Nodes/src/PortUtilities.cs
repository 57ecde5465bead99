using System.Collections.Generic;

namespace Nodes
{
	public static class PortUtilities
	{
		public static int IndexOf<T>(this IEnumerable<T> items, T value)
		{
			int index = 0;
			foreach (T item in items)
			{
				if (EqualityComparer<T>.Default.Equals(item, value))
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		internal static string DecodeStringA(int id) => "s" + id;

		internal static string DecodeStringB(int id) => "s" + id;

		internal static bool IsDifferentHandle(System.IntPtr first, System.IntPtr second, int key1, int key2)
		{
			// The two integer arguments are ignored.
			return first != second;
		}

		internal static void SetRegistryValue(Microsoft.Win32.RegistryKey key, string name, object value, Microsoft.Win32.RegistryValueKind kind, int key1, int key2)
		{
			// The two integer arguments are ignored.
			key.SetValue(name, value, kind);
		}
	}
}
