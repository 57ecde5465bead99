using System;
using System.Linq.Expressions;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
namespace Mellenia.PluginApi
{
	/// <summary>
	/// Records property changes made from an options dialog as undoable actions.
	/// </summary>
	public static class HistoryHelper
	{
		/// <summary>
		/// Applies <paramref name="value"/> to <paramref name="target"/> and records the undo/redo pair.
		/// </summary>
		public static void RecordSet<T, TValue> (this IHistoryManager history, T target, TValue value, Func<T, TValue> get, Action<T, TValue> set)
		{
			TValue old = get (target);
			set (target, value);
			history.RecordAction (() => set (target, value), () => set (target, old));
		}
	}
}
