using System;
using System.IO;
using System.Reflection;
using Nodes;

namespace Mellenia.Core
{
	/// <summary>
	/// The settings document the main window edits: a device profile, its values, and the file
	/// it was read from or last written to (null until then).
	/// </summary>
	public sealed class AppInfo
	{
		public AppInfo(SettingsProfile profile, PropertyBag values, string path)
		{
			Profile = profile;
			Values = values;
			Path = path;
		}

		public SettingsProfile Profile { get; private set; }

		public PropertyBag Values { get; private set; }

		public string Path { get; private set; }

		/// <summary>
		/// The program's version, shown by the About box.
		/// </summary>
		public static Version GetVersion()
		{
			return Assembly.GetExecutingAssembly().GetName().Version;
		}

		/// <summary>
		/// The name the title bar shows: the file's name, empty before the first save.
		/// </summary>
		public string GetTitle()
		{
			return Path == null ? string.Empty : System.IO.Path.GetFileName(Path);
		}

		/// <summary>
		/// A copy with its own value table; the values themselves are shared.
		/// </summary>
		public AppInfo Clone()
		{
			return new AppInfo(Profile, Values.Clone(), Path);
		}
	}
}
