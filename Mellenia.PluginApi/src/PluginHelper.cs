using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mellenia.PluginApi.SerialPorts;

namespace Mellenia.PluginApi
{
	/// <summary>
	/// Contains some helper methods for plugin developers.
	/// </summary>
	public static class PluginHelper
	{
		/// <summary>
		/// Throws a <see cref="System.ArgumentNullException"/> if the specified value is null. <b>Example:</b> <c>PluginHelper.CheckForNull(myNode.ID); /* is equivalent to... */ if (myNode.ID == null) { throw new ArgumentNullException(); }</c>
		/// </summary>
		/// <typeparam name="T">The type of value to null check.</typeparam>
		/// <param name="value">The value to null check.</param>
		public static void CheckForNull<T> (T value)
		{
			// For value types this check is always false, so only references and nullable values
			// can throw.
			if (value == null) {
				throw new ArgumentNullException ();
			}
		}

		/// <summary>
		/// Returns an <see cref="System.Collections.Generic.IEnumerable{Mellenia.PluginApi.TestEndPoint}"/> for endpoints defined as static fields or properties within the provided type.
		/// </summary>
		/// <returns>The endpoints from the given type.</returns>
		/// <param name="type">The <see cref="System.Type"/> to search for endpoints in.</param>
		public static IEnumerable<TestEndPoint> EndPointsFromType (Type type)
		{
			// Only public static fields are searched, not properties; fields whose value is null
			// or not a TestEndPoint are filtered out by OfType.
			return (
				from field in (type.GetFields (BindingFlags.Static | BindingFlags.Public))
				select field. GetValue (null))
				.OfType<TestEndPoint> ();
		}

		/// <summary>
		/// Returns whether or not the current test is actually collecting data.
		/// </summary>
		/// <returns><c>true</c>, if testing, <c>false</c> otherwise.</returns>
		public static bool IsTesting (this ITestEnvironment self)
		{
			return self.Mode == TestMode.Testing;
		}
		/// <summary>
		/// Returns whether or not the current node is maked as a 'truth' node (i.e. shows true/false only when a specific condition has been met) and if the value is above the <see cref="TestNodeAttribute.TruthThreshold"/>.
		/// </summary>
		/// <returns><c>true</c>, if <paramref name="value"/> is above the <see cref="TestNodeAttribute.TruthThreshold"/>, <c>false</c> otherwise.</returns>
		/// <param name="self">The <see cref="Mellenia.PluginApi.ITestGraph"/>.</param>
		/// <param name="value">The value to test if it is above the <see cref="TestNodeAttribute.TruthThreshold"/>.</param>
		public static bool IsValueTrue (this ITestGraph self, double value)
		{
			// The comparison is inclusive, so a value equal to the threshold counts as true.
			return value >= self.TruthThreshold;
		}
	}
}
