using System.Text;

namespace Nodes
{
	/// <summary>
	/// Texts of the nodes that have no decoder id; each is its own key name.
	/// </summary>
	internal static class Strings
	{
		internal static string UserGroup { get { return "UserGroup"; } }
	}

	/// <summary>
	/// How much a device node asks its device to report.
	/// </summary>
	public enum TestLog
	{
		None,
		Info
	}

	internal static class TextSplitter
	{
		internal static string[] SplitText(string text, char[] separators, int count, int key1, int key2)
		{
			// The two integer arguments are ignored.
			return text.Split(separators, count);
		}
	}

	internal static class EncodingAndLockHelper
	{
		internal static Encoding GetEncoding(int key1, int key2)
		{
			// The two integer arguments are ignored.
			return Encoding.UTF8;
		}

		internal static void Lock(object obj, int key1, int key2)
		{
			// The two integer arguments are ignored.
			System.Threading.Monitor.Enter(obj);
		}
	}

	internal static class MelleniaNative
	{
		internal static string LookupText(int id) => "s" + id;
	}
}
