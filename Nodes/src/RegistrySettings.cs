/*
 * Persists settings as values under a Registry.CurrentUser subkey. RegistryStore wraps typed
 * reads, which return the default on failure, and typed writes, which ignore failure. AppSettings
 * builds on it as one shared instance: it reads its recent-file list and enabled flag once in its
 * constructor and writes each back whenever it changes.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Win32;

namespace Nodes
{
	public class RegistryStore
	{
		/// <summary>
		/// Any exception from opening the key is swallowed, which leaves key null. Later reads then
		/// return their defaults wherever the read call fails.
		/// </summary>
		public RegistryStore(String path)
		{
			try
			{
				this.key = JoystickNode.CreateRegistrySubKey(Registry.CurrentUser, path, 89, 95);
			}
			catch { }
		}
		
		protected Boolean GetBool(String name, Boolean defaultValue)
		{
			// SetBool stores the flag as DWORD 0 or 1. On reading, any nonzero integer counts as
			// true, so a stored 2 reads as true.
			return GetInt(name, defaultValue ? 1 : 0) != 0;
		}
		protected Int32 GetInt(String name, Int32 defaultValue)
		{
			return GetValue(name, defaultValue);
		}
		protected String[] GetStringArray(String name, String[] defaultValue)
		{
			return (String[])GetValue(name, defaultValue);
		}
		protected String GetString(String name, String defaultValue)
		{
			return (String)GetValue(name, defaultValue);
		}
		private T GetValue<T>(String name, T defaultValue)
		{
			Object value;
			
			try
			{
				value = IntegratorNode2.ReadRegistryValue(key, name, defaultValue, 394, 508);
			}
			catch
			{
				value = null;
			}
			
			// Both failure paths return defaultValue. An exception in the read leaves value null,
			// and a stored value of another type fails the is T test, so GetInt on a name holding
			// a string gets the default.
			return value is T ? (T)value : defaultValue;
		}
		
		protected void SetBool(String name, Boolean value)
		{
			SetInt(name, value ? 1 : 0);
		}
		protected void SetInt(String name, Int32 value)
		{
			SetValue(name, value, RegistryValueKind.DWord);
		}
		protected void SetStringArray(String name, String[] value)
		{
			SetValue(name, value, RegistryValueKind.MultiString);
		}
		protected void SetString(String name, String value)
		{
			SetValue(name, value, RegistryValueKind.String);
		}
		private void SetValue(String name, Object value, RegistryValueKind kind)
		{
			// Write failures are swallowed, so setters never throw. The cached fields in
			// AppSettings still change even when the write fails.
			try
			{
				PortUtilities.SetRegistryValue(key, name, value, kind, 862, 825);
			}
			catch { }
		}
		
		RegistryKey key;
	}
	
	public sealed class AppSettings : RegistryStore
	{
		public AppSettings()
			: base(IntegratorNode2.DecodeFifthTable(1024955047))
		{
			// The stored array is copied into a StringCollection that the RecentFileList receives.
			// Every Changed event writes that collection's current contents back as a MultiString
			// under the name it was read from.
			var values = new StringCollection();
			IndexedNode.CopyStrings(values, GetStringArray(IntegratorNode2.DecodeFirstTable(711273384), new String[0]), 753, 696);
			
			recentFiles = new RecentFileList(values);
			recentFiles.Changed += (_, __) => this.SetStringArray(IntegratorNode2.DecodeFirstTable(711273384), System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OfType<String>(values)));
			enabled = this.GetBool(PortUtilities.DecodeStringA(109460595), false);
		}
		
		/// <summary>
		/// The instance is created before the first use of Instance, so the constructor's registry
		/// reads run once per process for this instance.
		/// </summary>
		public static readonly AppSettings Instance = new AppSettings();
		
		public RecentFileList RecentFiles
		{
			get { return recentFiles; }
		}
		
		/// <summary>
		/// The getter returns the value cached at construction, so later outside changes to the
		/// registry are not seen. The setter updates the cache and writes through immediately.
		/// </summary>
		public Boolean Enabled
		{
			get
			{
				return enabled;
			}
		
			set
			{
				enabled = value;
				this.SetBool(PortUtilities.DecodeStringA(109460595), value);
			}
		}
		
		RecentFileList recentFiles;
		Boolean enabled;
	}
}
