/*
 * Supplies lazily created access to embedded resources through a cached ResourceManager, thin
 * helpers that set or read Windows Forms and serial-port properties, and an undo/redo history.
 * HistoryManager stores each recorded change as a pair of multicast delegates and groups nested
 * recordings into one batch. A finished batch drops every entry past the current position before
 * it is appended. Undo and Redo move that position and invoke the stored delegates, and each state
 * change raises Changed.
 */
using System;
namespace AboutDialogs { using System.Reflection;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
internal sealed class StringResources {
	
	private static global::System.Resources.ResourceManager resourceMan;
	
	private static global::System.Globalization.CultureInfo resourceCulture;
	
	internal StringResources() {
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
	internal static global::System.Resources.ResourceManager ResourceManager {
		get {
			// The manager is built on first read and reused afterwards, and its base name must
			// match the embedded resource name.
			if ((object.ReferenceEquals(resourceMan, null) == false)) {
			}
			else {
				resourceMan = new global::System.Resources.ResourceManager("AboutDialogs.StringResources", typeof(StringResources).Assembly);
			}
			return resourceMan;
		}
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
	internal static global::System.Globalization.CultureInfo Culture {
		get {
			return resourceCulture;
		}
		set {
			resourceCulture = value;
		}
	}
	
	internal static void SetTabIndex(global::System.Windows.Forms.Control control, int index, int key1, int key2) {
		control.TabIndex = index;
	}
	
	internal static double Maximum(double first, double second, int key1, int key2) {
		return global::System.Math.Max(first, second);
	}
	
	internal static global::System.Drawing.Image GetUndoImage() {
		// GetObject returns null for a missing name, so this yields null, while an object of
		// another type makes the cast throw.
		return ((global::System.Drawing.Image)(ResourceManager.GetObject("Undo", resourceCulture)));
	}
	
	internal static global::System.Drawing.Image GetRedoImage() {
		return ((global::System.Drawing.Image)(ResourceManager.GetObject("Redo", resourceCulture)));
	}
	
	/// <summary>
	/// The picture the RC page shows beside its note.
	/// </summary>
	internal static object GetNoteImage() {
		return ViewPanel.GetResourceObject(ResourceManager, "Yv", resourceCulture, 0, 0);
	}
	
	internal static void SetHeaderText(global::System.Windows.Forms.ColumnHeader header, string text, int key1, int key2) {
		header.Text = text;
	}
	
	internal static bool HasPacketSerial(global::Mellenia.PluginApi.SerialPorts.SerialPortInfo info, int key1, int key2) {
		return info.PacketSerial;
	}
	
	internal static void SetOverwritePrompt(global::System.Windows.Forms.SaveFileDialog dialog, bool value, int key1, int key2) {
		dialog.OverwritePrompt = value;
	}
	
	internal static void SetTabStop(global::System.Windows.Forms.Control control, bool value, int key1, int key2) {
		control.TabStop = value;
	}
	
	internal static global::System.Windows.Forms.Appearance GetAppearance(global::System.Windows.Forms.CheckBox box, int key1, int key2) {
		return box.Appearance;
	}
}

public class HistoryManager  :  global::Mellenia.PluginApi.IHistoryManager {

	private global::System.EventHandler changed;

	/// <summary>
	/// Collects the delegates of the batch that is open while batchDepth is above zero.
	/// </summary>
	private global::AboutDialogs.HistoryManager.ActionPair currentBatch;

	private int batchDepth;

	private global::System.Collections.Generic.List<global::AboutDialogs.HistoryManager.ActionPair> history;

	/// <summary>
	/// Counts the history entries currently applied; entries at index position and above can be
	/// redone.
	/// </summary>
	private int position;

	private bool enabled = true;

	private static global::AboutDialogs.HistoryManager instance;

	static HistoryManager() {
		instance = new global::AboutDialogs.HistoryManager();
	}

	public HistoryManager() {
		Reset();
	}

	public event global::System.EventHandler Changed {

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add {
			changed = ((global::System.EventHandler)(global::System.Delegate.Combine(changed, value)));
		}

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove {
			changed = ((global::System.EventHandler)(global::System.Delegate.Remove(changed, value)));
		}
	}

	public void SetEnabled(bool value) {
		enabled = value;
		OnChanged();
	}

	public void BeginBatch() {
		// Only the outermost BeginBatch clears the pair, so nested recordings add to the same
		// batch.
		if (batchDepth++ == 0) {
			currentBatch = default(global::AboutDialogs.HistoryManager.ActionPair);
		}
	}

	public void EndBatch() {
		if (--batchDepth != 0) {
			return;
		}
		// An empty batch leaves history untouched and raises no Changed.
		if (currentBatch.Undo == null && currentBatch.Redo == null) {
			return;
		}
		// Example: with 5 entries and position 3, entries 3 and 4 are discarded, the batch becomes
		// entry 3, and position turns 4.
		history.RemoveRange(position, (history.Count - position));
		history.Add(currentBatch);
		position++;
		OnChanged();
	}

	public void RecordAction(global::System.Action execute, global::System.Action undo) {
		BeginBatch();
		// Redo delegates are appended and undo delegates prepended, so after recording A then B,
		// redo runs A then B while undo runs undo-B then undo-A.
		currentBatch.Redo = ((global::System.Action)(global::System.Delegate.Combine(currentBatch.Redo, execute)));
		currentBatch.Undo = ((global::System.Action)(global::System.Delegate.Combine(undo, currentBatch.Undo)));
		// The action runs at once, inside the batch, so any actions it records itself join this
		// entry.
		execute.Invoke();
		EndBatch();
	}

	public void Reset() {
		history = new global::System.Collections.Generic.List<global::AboutDialogs.HistoryManager.ActionPair>();
		position = 0;
		OnChanged();
	}

	public void Undo() {
		// Stepping back first makes history[position] the last applied entry; position 2 undoes
		// entry 1.
		--position;
		global::System.Action action = history[position].Undo;
		if (action != null) {
			action.Invoke();
		}
		OnChanged();
	}

	public void Redo() {
		// Replays the entry at the current position and then advances past it.
		int index = position;
		position++;
		global::System.Action action = history[index].Redo;
		if (action != null) {
			action.Invoke();
		}
		OnChanged();
	}

	private void OnChanged() {
		global::System.EventHandler handler;
		// The handler is copied to a local before the null check, so the invocation uses a single
		// snapshot of the delegate.
		handler = changed;
		if (handler != null) {
			handler(this, global::System.EventArgs.Empty);
		}
	}

	public bool CanUndo {
		get {
			if (position > 0) {
				// When history is disabled, both CanUndo and CanRedo report false, and SetEnabled
				// raises Changed so listeners can refresh.
				return enabled;
			}
			return false;
		}
	}

	public bool CanRedo {
		get {
			if (position >= history.Count) {
				return false;
			}
			return enabled;
		}
	}

	public static global::AboutDialogs.HistoryManager Instance {
		get {
			return instance;
		}
		private set {
			instance = value;
		}
	}

	/// <summary>
	/// Because currentBatch is a struct field, RecordAction's member assignments update it in
	/// place, and default clears both delegates.
	/// </summary>
	private struct ActionPair {

		public global::System.Action Undo;

		public global::System.Action Redo;
	}
}
}
