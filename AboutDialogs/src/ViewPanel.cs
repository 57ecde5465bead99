/*
 * A double-buffered user control with no child controls, alongside static helpers that each
 * forward to one Windows Forms or node member. Every helper except RedrawControl ignores its two
 * int arguments. RedrawControl uses them to pick between suspending layout and repainting.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AboutDialogs
{
    public class ViewPanel : UserControl
    {
        /// <summary>
        /// Dispose releases this container only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            // The base call runs whether or not disposing is true, so the base control always gets
            // its own cleanup.
            base.Dispose(disposing);
        }

        /// <summary>
        /// The layout is resumed with false, so no layout pass is forced after the scale, buffering
        /// and name settings are applied.
        /// </summary>
        private void InitializeComponent()
        {
            ItemPickerForm.SuspendControlLayout(this, 199, 145);
            MainForm.SetAutoScaleSize(this, new System.Drawing.SizeF(6F, 13F), 274, 344);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = ItemPickerForm.DecodeCachedStringU(1309960142);
            this.ResumeLayout(false);
        }

        public ViewPanel()
        {
            this.InitializeComponent();
        }

        internal static ToolStripItemCollection GetToolStripItems(ToolStrip toolStrip, int key1, int key2)
        {
            return toolStrip.Items;
        }

        internal static void RedrawControl(Control control, int key1, int key2)
        {
            // The XOR of the two keys picks the branch. For example, key1 = 100 and key2 = 30 give
            // 122, so layout is suspended, while any other pair only queues a repaint.
            if ((key2 ^ key1) == 122)
            {
                control.SuspendLayout();
            }
            else
            {
                control.Invalidate();
            }
        }

        internal static int AddColumnStyle(TableLayoutColumnStyleCollection styles, ColumnStyle style, int key1, int key2)
        {
            // The returned value is the index at which the style was added.
            return styles.Add(style);
        }

        internal static void SetItemVisible(ToolStripItem item, bool visible, int key1, int key2)
        {
            item.Visible = visible;
        }

        internal static Font GetControlFont(Control control, int key1, int key2)
        {
            return control.Font;
        }

        internal static string ConcatStrings(string first, string second, int key1, int key2)
        {
            return first + second;
        }

        internal static DialogResult ShowMessage(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, int key1, int key2)
        {
            // This blocks until the box is closed and returns the button the user chose.
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        internal static void SetDropDownStyle(ComboBox comboBox, ComboBoxStyle style, int key1, int key2)
        {
            comboBox.DropDownStyle = style;
        }

        internal static ListView.SelectedIndexCollection GetSelectedIndices(ListView listView, int key1, int key2)
        {
            return listView.SelectedIndices;
        }

        internal static object GetResourceObject(System.Resources.ResourceManager resources, string name, System.Globalization.CultureInfo culture, int key1, int key2)
        {
            return resources.GetObject(name, culture);
        }

        internal static int GetTextLength(TextBoxBase textBox, int key1, int key2)
        {
            return textBox.TextLength;
        }

        internal static bool IsControlDisposed(Control control, int key1, int key2)
        {
            return control.IsDisposed;
        }

        /// <summary>
        /// The two strings are passed to Touch unchanged and in the same order.
        /// </summary>
        internal static void TouchRecentFile(Nodes.RecentFileList target, string first, string second, int key1, int key2)
        {
            target.Touch(first, second);
        }

        internal static ToolStripItem AddToolStripItem(ToolStripItemCollection items, string text, int key1, int key2)
        {
            // The returned item is the new item created from the text.
            return items.Add(text);
        }

        internal static string GetName(Nodes.TextNodeBase group, int key1, int key2)
        {
            // The value comes from the node's DisplayText property.
            return group.DisplayText;
        }
    }
}
