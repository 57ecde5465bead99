/*
 * Presents an options page with a check box and a calibration-curve editor, both bound to
 * parameter slots through the base class's binding methods. The editor pulls its data through
 * GetCurve. While the bound slot holds no table, GetCurve hands out a lazily built placeholder,
 * and OnCurveChanged moves that placeholder into the profile's values on the first edit. The
 * bindings are set each time OnBindingsRefreshed runs, after the base refresh. The remaining
 * static helpers each forward to a single framework or library member.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Mono.Addins;
using Mono.Addins.Description;
using Mellenia.Core;
using Nodes;

namespace AboutDialogs
{
	public class OptionsForm : BindableControl
	{
		private IContainer components;
		private TableLayoutPanel tableLayoutPanel;
		private CheckBox checkBox;
		private CurveEditorControl curveEditor;

		/// <summary>
		/// The curve shown while the document has none of its own; its first edit puts it into the
		/// document.
		/// </summary>
		private CalibrationTable defaultTable;

		/// <summary>
		/// Constructs a new OptionsForm
		/// </summary>
		public OptionsForm()
		{
			InitializeComponent();
			// The calibration curve fills the page's second row, under the check box.
			curveEditor = new CurveEditorControl();
			curveEditor.Dock = DockStyle.Fill;
			// The editor gets a delegate rather than a table, so each time it reads its data it
			// goes through GetCurve.
			curveEditor.DataSourceProvider = GetCurve;
			// Without this handler, edits made on the placeholder table would never reach the
			// stored values.
			curveEditor.SourceChanged += OnCurveChanged;
			tableLayoutPanel.Controls.Add(curveEditor, 0, 1);
			tableLayoutPanel.SetColumnSpan(curveEditor, 2);
		}

		/// <summary>
		/// Same catalog and index as the curve bindings in OnBindingsRefreshed, so reads, writes
		/// and bindings all use one slot.
		/// </summary>
		private static readonly Slot CurveKey = new Slot(ParameterCatalog.Unknown, 0);

		private CalibrationTable GetCurve()
		{
			CalibrationTable table = GetValue(CurveKey) as CalibrationTable;
			// The as-cast gives null both when nothing is stored and when the value is not a
			// CalibrationTable. The placeholder is offered only while the slot is bound; otherwise
			// the editor receives null.
			if (table == null && HasBinding(CurveKey))
			{
				if (defaultTable == null)
					defaultTable = new CalibrationTable();
				return defaultTable;
			}
			return table;
		}

		private void OnCurveChanged(object sender, EventArgs e)
		{
			// Checking the stored value keeps a table that arrived some other way from being
			// overwritten. Clearing the field afterwards means a later empty slot gets a fresh
			// placeholder instead of this one.
			if (defaultTable != null && GetValue(CurveKey) == null)
			{
				Profile.AppInfo.Values.Set(CurveKey, defaultTable);
				defaultTable = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			tableLayoutPanel = new TableLayoutPanel();
			checkBox = new CheckBox();
			tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			tableLayoutPanel.ColumnCount = 2;
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tableLayoutPanel.Controls.Add(checkBox, 0, 0);
			tableLayoutPanel.Dock = DockStyle.Fill;
			tableLayoutPanel.Location = new Point(0, 0);
			tableLayoutPanel.Name = ScaleSettingsPanel.DecodeSecondString(555609132);
			tableLayoutPanel.RowCount = 2;
			tableLayoutPanel.RowStyles.Add(new RowStyle());
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
			tableLayoutPanel.Size = new Size(150, 150);
			tableLayoutPanel.TabIndex = 2;
			// 
			// checkBox
			// 
			checkBox.AutoSize = true;
			tableLayoutPanel.SetColumnSpan(checkBox, 2);
			checkBox.Location = new Point(3, 3);
			checkBox.Name = ItemPickerForm.DecodeCachedStringJ(2075528012);
			checkBox.Size = new Size(144, 17);
			checkBox.TabIndex = 1;
			checkBox.Text = ItemPickerForm.DecodeCachedStringC(318208105);
			checkBox.UseVisualStyleBackColor = true;
			// 
			// OptionsForm
			// 
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(tableLayoutPanel);
			this.Name = ItemPickerForm.DecodeCachedStringU(1309960086);
			tableLayoutPanel.ResumeLayout(false);
			tableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Binds the check box after the bindings are refreshed
		/// </summary>
		protected override void OnBindingsRefreshed()
		{
			base.OnBindingsRefreshed();
			this.BindCheckBox(ParameterCatalog.Default, 0, checkBox);
			// The editor shows while the profile has a curve, and draws the current document's.
			this.BindControls(ParameterCatalog.Unknown, 0, curveEditor);
			// Hooks the editor's Invalidate to the same slot, so a change there repaints the
			// editor.
			this.Bind(ParameterCatalog.Unknown, 0, curveEditor.Invalidate);
		}

		public override string Title
		{
			get { return ItemPickerForm.DecodeCachedStringJ(2075528015); }
		}

		internal static bool IsChecked(CheckBox box, int unusedA, int unusedB)
		{
			return box.Checked;
		}

		internal static void Attach(NodeGraph graph, EndPointBinding sink, int unusedA, int unusedB)
		{
			graph.AddIfAbsent(sink);
		}

		/// <summary>
		/// If second is rooted, Path.Combine returns it alone and drops first; for example "a" and
		/// "C:\b" give "C:\b".
		/// </summary>
		internal static string CombinePath(string first, string second, int unusedA, int unusedB)
		{
			return Path.Combine(first, second);
		}

		internal static Type ResolveType(RuntimeTypeHandle handle, int unusedA, int unusedB)
		{
			return Type.GetTypeFromHandle(handle);
		}

		internal static void SetColumnCount(TableLayoutPanel panel, int count, int unusedA, int unusedB)
		{
			panel.ColumnCount = count;
		}

		internal static void SetName(Control control, string name, int unusedA, int unusedB)
		{
			control.Name = name;
		}

		internal static Brush GetBackgroundBrush(int unusedA, int unusedB)
		{
			return Brushes.White;
		}

		internal static float GetY(ref PointF point, int unusedA, int unusedB)
		{
			return point.Y;
		}

		internal static object Lookup(PropertyBag store, Slot key, int unusedA, int unusedB)
		{
			return store.Get(key);
		}

		internal static bool HasPrefix(string text, string prefix, int unusedA, int unusedB)
		{
			// StartsWith(string) compares using the current culture, so results can differ between
			// locales.
			return text.StartsWith(prefix);
		}

		internal static DialogResult ShowDialogFor(CommonDialog dialog, IWin32Window owner, int unusedA, int unusedB)
		{
			return dialog.ShowDialog(owner);
		}

		internal static string Slice(string text, int start, int length, int unusedA, int unusedB)
		{
			// Throws ArgumentOutOfRangeException when start plus length runs past the end of text.
			return text.Substring(start, length);
		}

		internal static int GetMouseY(MouseEventArgs e, int unusedA, int unusedB)
		{
			return e.Y;
		}

		internal static int GetCount(ByteBuffer packet, int unusedA, int unusedB)
		{
			return packet.Length;
		}

		internal static void FillBackground(Graphics graphics, Color color, int unusedA, int unusedB)
		{
			graphics.Clear(color);
		}

		internal static double NaturalLog(double value, int unusedA, int unusedB)
		{
			// Math.Log returns NaN for negative input and negative infinity for zero.
			return Math.Log(value);
		}

		internal static void DrawBorder(Graphics graphics, Pen pen, Rectangle bounds, int unusedA, int unusedB)
		{
			graphics.DrawRectangle(pen, bounds);
		}

		internal static Control GetParentControl(Control control, int unusedA, int unusedB)
		{
			// Returns null for a control that has no parent.
			return control.Parent;
		}

		internal static AddinDescription GetAddinDescription(Addin addin, int unusedA, int unusedB)
		{
			return addin.Description;
		}
	}
}
