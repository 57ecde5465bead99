/*
 * Records an undoable action as a pair of redo and undo delegates.
 */
using System;
namespace Mellenia.PluginApi
{
	public interface IHistoryManager
	{
		void RecordAction(Action redo, Action undo);
	}
}
