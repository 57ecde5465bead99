/*
 * Converts the cursor position into coordinates from -1 to 1 on the screen that contains it and
 * stores them on MouseInputNode.
 */
namespace MenuScreens {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public static class ScreenLayout {
		public static void SweepScreens() {
			Point cursor = UiHelper.GetCursorPosition(415, 386);
			Screen[] screens = MenuBuilder.GetScreens(760, 764);
			int index = 0;
			while (index < screens.Length) {
				Screen screen = screens[index];
				Rectangle bounds = UiHelper.GetScreenBounds(screen, 2, 110);
				if (!MenuBuilder.IsRectangleEmpty(ref bounds, 380, 257) && UiHelper.RectangleContains(ref bounds, cursor, 4, 112)) {
					// With these selectors MeasureRectangle returns Left, then Width; at Left 0
					// and Width 1920, x 0 gives -1 and x 1919 gives 1.
					MenuBuilder.SetCursorX((double) (GeometryHelper.GetPointX(ref cursor, 817, 783) - GeometryHelper.MeasureRectangle(ref bounds, 698, 641)) / (GeometryHelper.MeasureRectangle(ref bounds, 799, 803) - 1) * 2 - 1, 212, 168);
					// Y is inverted, so the top row gives 1 and the bottom row gives -1.
					Nodes.MouseInputNode.CursorY = 1 - (double) (cursor.Y - bounds.Top) / (bounds.Height - 1) * 2;
				}

			    index++;
			}
		}

		internal static string AbbreviateName(string name, int unusedA, int unusedB) {
			return Nodes.RecentFileList.Abbreviate(name);
		}

		internal static void AttachDropDownOpening(ToolStripDropDownItem item, EventHandler handler, int unusedA, int unusedB) {
			item.DropDownOpening += handler;
		}
	}
}
