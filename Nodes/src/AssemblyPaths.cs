using System.Reflection;

namespace Nodes
{
	/// <summary>
	/// Host of the assembly-path proxy RegistryHelper calls.
	/// </summary>
	static class AssemblyPaths
	{
		internal static string GetLocation(Assembly assembly, int key1, int key2)
		{
			// The two integer arguments are ignored.
			return assembly.Location;
		}
	}
}
