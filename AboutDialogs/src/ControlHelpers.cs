/*
 * Static pass-through helpers, each forwarding one call or property access to Windows Forms,
 * Mono.Addins setup, or the application's node and info types, and returning that result
 * unchanged. No state is shared between them, and they can be called in any order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Mono.Addins;
using Mono.Addins.Setup;
using Mellenia.Core;
using Nodes;
namespace AboutDialogs
{
	internal sealed class ControlHelpers
	{
		internal static void SetRowCount(TableLayoutPanel panel, int rowCount, int key1, int key2)
		{
			panel.RowCount = rowCount;
		}

		internal static double GetX(SizedNode source, int key1, int key2)
		{
			return source.X;
		}

		internal static AppInfo CloneAppInfo(AppInfo info, int key1, int key2)
		{
			return info.Clone();
		}

		/// <summary>
		/// MessageBox.Show blocks until the user closes the box and returns the pressed button, for
		/// example DialogResult.No when MessageBoxButtons.YesNo is passed.
		/// </summary>
		internal static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, int key1, int key2)
		{
			return MessageBox.Show(text, caption, buttons, icon);
		}

		internal static Color GetDefaultColor(int key1, int key2)
		{
			return Color.White;
		}

		/// <summary>
		/// The success flag comes straight from SetupService.Install, and any progress or errors
		/// during installation are reported through the given status object.
		/// </summary>
		internal static bool InstallAddins(SetupService service, IProgressStatus status, AddinRepositoryEntry[] entries, int key1, int key2)
		{
			return service.Install(status, entries);
		}

		internal static RepositoryRegistry GetRepositoryRegistry(SetupService service, int key1, int key2)
		{
			return service.Repositories;
		}

		/// <summary>
		/// Calling Invoke on a null delegate throws NullReferenceException, so callers must pass a
		/// handler that has subscribers.
		/// </summary>
		internal static void RaiseHandler(EventHandler handler, object sender, EventArgs args, int key1, int key2)
		{
			handler.Invoke(sender, args);
		}

		internal static void SetMaximumSize(Control control, Size size, int key1, int key2)
		{
			control.MaximumSize = size;
		}

		internal static void SetDiagnosticsEnabled(bool value, int key1, int key2)
		{
			ProgressForm.Diagnostics.SetEnabled(value);
		}

		internal static void SetForeColor(Control control, Color color, int key1, int key2)
		{
			control.ForeColor = color;
		}

		internal static void SetHeight(Control control, int height, int key1, int key2)
		{
			control.Height = height;
		}

		/// <summary>
		/// The check box glyph is drawn at its natural size, with its top-left corner at the given
		/// location.
		/// </summary>
		internal static void DrawCheckBoxState(Graphics graphics, Point location, CheckBoxState state, int key1, int key2)
		{
			CheckBoxRenderer.DrawCheckBox(graphics, location, state);
		}

		internal static void DrawStyleBackground(VisualStyleRenderer renderer, IDeviceContext deviceContext, Rectangle bounds, int key1, int key2)
		{
			renderer.DrawBackground(deviceContext, bounds);
		}

		internal static void SetShortcutKeys(ToolStripMenuItem item, Keys keys, int key1, int key2)
		{
			item.ShortcutKeys = keys;
		}

		/// <summary>
		/// The image is drawn at its own size with its top-left corner at the given point, not
		/// stretched to fit a target rectangle.
		/// </summary>
		internal static void DrawImageAt(Graphics graphics, Image image, Point location, int key1, int key2)
		{
			graphics.DrawImageUnscaled(image, location);
		}

		internal static void SetUseMnemonic(ButtonBase button, bool useMnemonic, int key1, int key2)
		{
			button.UseMnemonic = useMnemonic;
		}

		internal static bool EvaluateCondition(BoolOptionNode node, int key1, int key2)
		{
			return node.State;
		}

		/// <summary>
		/// Without buttons or an icon, the box shows only an OK button, and passing an owner makes
		/// it modal to that window.
		/// </summary>
		internal static DialogResult ShowOwnedMessage(IWin32Window owner, string text, string caption, int key1, int key2)
		{
			return MessageBox.Show(owner, text, caption);
		}

		/// <summary>
		/// The returned collection is live, so it follows later selection changes rather than
		/// holding a snapshot.
		/// </summary>
		internal static ListView.SelectedListViewItemCollection GetSelectedItems(ListView listView, int key1, int key2)
		{
			return listView.SelectedItems;
		}
	}
}
