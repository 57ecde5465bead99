/*
 * Adds a list of recent entries to a menu that rebuilds itself each time it opens, and wraps the
 * WinForms, drawing and string calls used by the menu and screen code. BuildSubmenu hooks the
 * parent item's DropDownOpening event. On each opening the handler removes the items it added last
 * time, which sit right after the target item. It then inserts a separator and one numbered item
 * per entry from the provider. Item text uses strings that StringLookup decodes on first use and
 * caches.
 */
namespace MenuScreens {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	internal sealed class StringLookup {
		internal static int CountItems(Nodes.RecentFileList entries, int unusedA, int unusedB) {
			return entries.Count;
		}

		/// <summary>
		/// XOR with a fixed constant maps the id to a cache slot, so ids 726643700 to 726643702
		/// land in slots 0 to 2; for example, 726643701 gives slot 1. A cached string is returned
		/// at once. Otherwise each stored char is XORed with the key char at (n + id) modulo the
		/// key length, and the result is cached.
		/// </summary>
		internal static string ResolveString(int id) {
			string s;
			int index = id ^ 726643700;
			if ((s = Cache[index]) != null) {
				return s;
			}

			s = index == 0 ? "" : index == 1 ? "㳍" : index == 2 ? "◔᫘" : null;

			var length = GeometryHelper.GetTextLength(s, 284, 282);
			var chars = new char[length];
			var key = Key;
			var keyLength = key.Length;
			for (var n = 0; n < length; n++) {
				chars[n] = (char) (MenuBuilder.GetCharAt(s, n, 728, 652) ^ key[(n + id) % keyLength]);
			}

			Cache[index] = s = new string(chars);
			return s;
		}

		internal static string FormatText(string format, object first, object second, int unusedA, int unusedB) {
			return string.Format(format, first, second);
		}

		internal static string ReplaceText(string text, string oldValue, string newValue, int unusedA, int unusedB) {
			return text.Replace(oldValue, newValue);
		}

		private static readonly char[] Key = {
			'ᇏ', 'ᤇ', '㒬', '\u242B', 'ਇ', '㳫', '◲', '\u1AFE',
		};

		/// <summary>
		/// A null slot means that string has not been decoded yet.
		/// </summary>
		private static readonly string[] Cache = new string[3];
	}

	public static class MenuBuilder {
		public static void BuildSubmenu(ToolStripMenuItem parentItem, ToolStripMenuItem targetItem, Func<Nodes.RecentFileList> itemsProvider, Action<string> selectCallback) {
			// Holds how many items the last opening inserted, separator included; the lambda keeps
			// it so the next opening knows how many to remove.
			var count = 0;
			ScreenLayout.AttachDropDownOpening(parentItem, (sender, e) => {
				var items = GetDropDownItems(parentItem, 840, 893);
				var start = IndexOfItem(items, targetItem, 788, 782) + 1;

				var position = start;
				// Removing at the same index works because each removal shifts the later items
				// down.
				while (count > 0) {
					UiHelper.RemoveItemAt(items, start, 506, 427);
					count--;
				}

				var entries = itemsProvider();
				// The separator is added only when there is an entry, so an empty list adds
				// nothing.
				if (StringLookup.CountItems(entries, 373, 354) > 0) {
					UiHelper.InsertItem(items, position++, new ToolStripSeparator(), 204, 224);
				}

				for (var index = 0; index < entries.Count; index++) {
					var name = GeometryHelper.ReadEntry(entries, index, 397, 404);
					// Entries are numbered from 1.
					var text = StringLookup.FormatText(StringLookup.ResolveString(726643700), index + 1, StringLookup.ReplaceText(ScreenLayout.AbbreviateName(name, 610, 638), StringLookup.ResolveString(726643701), StringLookup.ResolveString(726643702), 596, 538), 22, 12);
					// name is declared inside the loop, so each click handler passes its own
					// entry.
					items.Insert(position++, new ToolStripMenuItem(text, null, (menuItem, args) => selectCallback(name)));
				}

				// For example, 3 entries plus the separator give 4.
				count = position - start;
			}, 0, 40);
		}

		internal static ToolStripItemCollection GetDropDownItems(ToolStripDropDownItem item, int unusedA, int unusedB) {
			return item.DropDownItems;
		}

		internal static int IndexOfItem(ToolStripItemCollection items, ToolStripItem item, int unusedA, int unusedB) {
			return items.IndexOf(item);
		}

		internal static Screen[] GetScreens(int unusedA, int unusedB) {
			return Screen.AllScreens;
		}

		internal static bool IsRectangleEmpty(ref Rectangle rectangle, int unusedA, int unusedB) {
			return rectangle.IsEmpty;
		}

		internal static void SetCursorX(double value, int unusedA, int unusedB) {
			Nodes.MouseInputNode.CursorX = value;
		}

		internal static char GetCharAt(string text, int index, int unusedA, int unusedB) {
			return text[index];
		}
	}

	internal sealed class UiHelper {
		internal static Point GetCursorPosition(int unusedA, int unusedB) {
			return Cursor.Position;
		}

		internal static Rectangle GetScreenBounds(Screen screen, int unusedA, int unusedB) {
			return screen.Bounds;
		}

		internal static void RemoveItemAt(ToolStripItemCollection items, int index, int unusedA, int unusedB) {
			items.RemoveAt(index);
		}

		internal static void InsertItem(ToolStripItemCollection items, int index, ToolStripItem item, int unusedA, int unusedB) {
			items.Insert(index, item);
		}

		internal static bool RectangleContains(ref Rectangle rectangle, Point point, int unusedA, int unusedB) {
			return rectangle.Contains(point);
		}
	}

	internal sealed class GeometryHelper {
		internal static string ReadEntry(Nodes.RecentFileList entries, int index, int unusedA, int unusedB) {
			return entries[index];
		}

		internal static int GetPointX(ref Point point, int unusedA, int unusedB) {
			return point.X;
		}

		internal static int MeasureRectangle(ref Rectangle rectangle, int selectorA, int selectorB) {
			return (selectorA ^ selectorB) == 60 ? rectangle.Width : rectangle.Left;
		}

		internal static int GetTextLength(string text, int unusedA, int unusedB) {
			return text.Length;
		}
	}
}
