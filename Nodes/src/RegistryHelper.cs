/*
 * Writes string values into the Windows registry under key paths built from a fixed prefix plus a
 * caller-supplied key name. SaveAssemblyCommand resolves an assembly's location and passes it to
 * SaveCommandEntry. SaveCommandEntry quotes that path, formats it into a command string and hands
 * it to SaveRegistryEntry. SaveRegistryEntry writes the value as one key's default value and
 * writes the command, as an expandable string, under a second key path ending in a suffix.
 */
using System;
using System.Reflection;
using Microsoft.Win32;

namespace Nodes
{
	public static class RegistryHelper
	{
		static void ThrowIfNull<T>(string name, T value) 
		{
			if (value == null)
				throw new ArgumentNullException (IntegratorNode2.DecodeSecondTable (1991270631));
		}
		
		public static void SaveStringValue (string parentKey, string value)
		{
			ThrowIfNull (IntegratorNode2.DecodeFifthTable (1024955035), parentKey);
			ThrowIfNull (IntegratorNode2.DecodeFirstTable (711273357), value);
			// Passing null as the value name makes Registry.SetValue write the key's default
			// value.
			Registry.SetValue (PortUtilities.DecodeStringB (1081917155) + parentKey, null, value, RegistryValueKind.String);
		}
		
		public static void SaveRegistryEntry (string parentKey, string value, string command)
		{
			ThrowIfNull (IntegratorNode2.DecodeFirstTable (711273357), parentKey);
			ThrowIfNull (PortUtilities.DecodeStringB (1081917154), value);
			ThrowIfNull (IntegratorNode2.DecodeSeventhTable (1833298769), command);
			Registry.SetValue (PortUtilities.DecodeStringA (109460580) + parentKey, null, value, RegistryValueKind.String);
			// ExpandString lets readers expand environment-variable references such as
			// %SystemRoot% inside the command.
			Registry.SetValue (IntegratorNode2.DecodeSeventhTable (1833298770) + parentKey + IntegratorNode2.DecodeThirdTable (2091148268), null, command, RegistryValueKind.ExpandString);
		}
		
		public static void SaveAssemblyCommand (string parentKey, string value, Assembly assembly)
		{
			ThrowIfNull (PortUtilities.DecodeStringB (1081917153), assembly);
			SaveCommandEntry (parentKey, value, AssemblyPaths.GetLocation (assembly, 338, 346));
		}
		
		public static void SaveCommandEntry (string parentKey, string value, string path)
		{
			ThrowIfNull (IntegratorNode2.DecodeSeventhTable (1833298771), parentKey);
			ThrowIfNull (PortUtilities.DecodeStringA (109460581), value);
			ThrowIfNull (MelleniaNative.LookupText (1613392229), path);
			SaveRegistryEntry (parentKey, value, String.Format (IntegratorNode2.DecodeFourthTable (1205728963), QuotePath (path)));
		}
		
		internal static void OpenPort (System.IO.Ports.SerialPort port, int key1, int key2)
		{
			port.Open ();
		}

		public static string QuotePath (string path)
		{
			ThrowIfNull (PortUtilities.DecodeStringA (109460582), path);
			// The path goes through two character replacements in order, so text produced by the
			// first is also subject to the second, and is then wrapped in delimiters.
			return MelleniaNative.LookupText (1613392228)
				+ path.Replace (IntegratorNode2.DecodeFirstTable (711273358), IntegratorNode2.DecodeSixthTable (1796000968))
					.Replace (IntegratorNode2.DecodeSixthTable (1796000975), IntegratorNode2.DecodeFirstTable (711273359))
				+ IntegratorNode2.DecodeFirstTable (711273358);
		}
	}
}
