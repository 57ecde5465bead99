using System.Drawing;
using System.Windows.Forms;

namespace Mellenia.Core
{
	/// <summary>
	/// Thin static wrappers the curve editor calls; each ignores its two trailing integers.
	/// </summary>
	internal sealed class ComboBoxHelper
	{
		// The two integer arguments are ignored.
		internal static Pen GetCurvePen(int key1, int key2)
		{
			return Pens.Blue;
		}

		// The two integer arguments are ignored.
		internal static ComboBox.ObjectCollection GetItems(ComboBox comboBox, int key1, int key2)
		{
			return comboBox.Items;
		}

		// The two integer arguments are ignored.
		internal static void SetCheckAlign(RadioButton button, ContentAlignment alignment, int key1, int key2)
		{
			button.CheckAlign = alignment;
		}
	}
}
