/*
 * Edits a curve over columns 0..255 that is split into segments, each shaped by one, two or four
 * control points and drawn in the value range -1..1. The curve lives in a CalibrationTable that
 * DataSourceProvider returns, and the table is fetched again on every paint, mouse event and edit.
 * Mouse handlers on the view panel track the hovered column, segment and point, select a segment,
 * and drag points in place on the live table; the drag, the mode combo, the option boxes, a loaded
 * file and a preset each become one step through ApplyEdit, which records it with HistoryManager
 * and raises SourceChanged. Each paint draws axes, guides, highlights, the curve and point
 * markers, then syncs the side controls to the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mellenia.Core;
using Nodes;

namespace AboutDialogs
{
	public partial class CurveEditorControl : UserControl
	{
		/// <summary>
		/// The mode combo's items are the point counts of a segment: constant, linear and cubic.
		/// modeByPointCount maps a point count back to its item.
		/// </summary>
		private static readonly int[] modePointCounts = { 1, 2, 4 };

		/// <summary>
		/// Indexed by a segment's point count: one point gives item 0, two give 1 and four give 2.
		/// Counts 0 and 3 give -1, which leaves the combo with no selection.
		/// </summary>
		private static readonly int[] modeByPointCount = { -1, 0, 1, -1, 2 };

		/// <summary>
		/// The control point whose marker is under the mouse, or null; set by UpdateHover and
		/// cleared when the mouse leaves the view.
		/// </summary>
		private PointRef? hoveredPoint;

		/// <summary>
		/// Set by a press over a point and cleared on release; while it is set, mouse moves change
		/// that point's value.
		/// </summary>
		private PointRef? draggedPoint;

		/// <summary>
		/// Becomes true only on a mouse move during a drag, so pressing and releasing a point
		/// without moving selects its segment but records no undo step.
		/// </summary>
		private bool dragActive;

		/// <summary>
		/// Curve column under the mouse, 0..255, from ToColumn; it drives segment hover and the
		/// value read-out.
		/// </summary>
		private int hoverColumn;

		/// <summary>
		/// The dragged point's value at the press; each move recomputes from it and the total mouse
		/// offset, so rounding does not build up across moves.
		/// </summary>
		private double dragValue;

		/// <summary>
		/// Mouse Y in view pixels at the press, paired with dragValue.
		/// </summary>
		private int dragOrigin;

		/// <summary>
		/// Index of the selected segment, or -1; each read that indexes the segments checks it
		/// against the current count first.
		/// </summary>
		private int selectedSegment = -1;

		private IContainer components;

		private TableLayoutPanel mainLayout;

		private TableLayoutPanel chartLayout;

		private PictureBox verticalLabelBox;

		private PictureBox horizontalLabelBox;

		private ViewPanel viewPanel;

		private TableLayoutPanel bottomLayout;

		private FlowLayoutPanel optionsPanel;

		private RadioButton firstModeButton;

		private RadioButton secondModeButton;

		private RadioButton thirdModeButton;

		private FlowLayoutPanel buttonPanel;

		private Button loadButton;

		private Button saveButton;

		private Button presetsButton;

		private ComboBox modeComboBox;

		private CheckBox firstOptionCheckBox;

		private CheckBox secondOptionCheckBox;

		/// <summary>
		/// A null provider, or a provider returning null, makes painting draw only the axes and
		/// makes the mouse and edit paths do nothing.
		/// </summary>
		private Func<CalibrationTable> dataSourceProvider;

		private string horizontalLabel = ScaleSettingsPanel.DecodeString(1087777918);

		private string verticalLabel = ScaleSettingsPanel.DecodeSecondString(555609134);

		/// <summary>
		/// Segment whose column range holds hoverColumn, or -1.
		/// </summary>
		private int hoveredSegment = -1;

		/// <summary>
		/// Last mouse position in view-panel pixels, tested against point markers by
		/// FindHoveredPoint.
		/// </summary>
		private Point mouseLocation;

		/// <summary>
		/// The segments as they were when a drag started, for its undo step.
		/// </summary>
		private IList<CurveSegment> dragStartSegments;

		/// <summary>
		/// Raised after an edit has changed the source's segments.
		/// </summary>
		public event EventHandler SourceChanged;

		public CurveEditorControl()
		{
			this.InitializeComponent();
			// Three items are added in the order of modePointCounts, so an item's index is the
			// slot of the point count it stands for.
			ComboBoxHelper.GetItems(this.modeComboBox, 458, 428).Add(ItemPickerForm.DecodeCachedStringJ(2075528004));
			ComboBoxHelper.GetItems(this.modeComboBox, 915, 1013).Add(ScaleSettingsPanel.DecodeString(1087777919));
			this.modeComboBox.Items.Add(ItemPickerForm.DecodeCachedStringU(1309960090));
		}

		public Func<CalibrationTable> DataSourceProvider
		{
			get
			{
				return this.dataSourceProvider;
			}
			set
			{
				this.dataSourceProvider = value;
			}
		}

		public string HorizontalLabel
		{
			get
			{
				return this.horizontalLabel;
			}
			set
			{
				this.horizontalLabel = value;
				// The label is drawn from this field by the box's Paint handler, so a new text
				// needs the box passed on for redrawing.
				ViewPanel.RedrawControl(this.horizontalLabelBox, 827, 834);
			}
		}

		public string VerticalLabel
		{
			get
			{
				return this.verticalLabel;
			}
			set
			{
				this.verticalLabel = value;
				ViewPanel.RedrawControl(this.verticalLabelBox, 854, 815);
			}
		}

		private int ViewWidth
		{
			get
			{
				// At least 2, so ViewWidth - 1, the divisor in ToViewPoint and ToColumn, never
				// drops below 1.
				return Math.Max(2, ItemPickerForm2.GetControlWidth(this.viewPanel, 539, 595));
			}
		}

		private int ViewHeight
		{
			get
			{
				// At least 2, so ViewHeight - 1, the divisor in ToViewPoint and in the drag, never
				// drops below 1.
				return Math.Max(2, EntryDialog.GetControlHeight(this.viewPanel, 269, 297));
			}
		}

		private void RedrawView()
		{
			ViewPanel.RedrawControl(this.viewPanel, 445, 452);
		}

		protected override void OnInvalidated(InvalidateEventArgs e)
		{
			base.OnInvalidated(e);
			// Forwarding each invalidation to the view panel keeps the chart in step with anything
			// that invalidates the control as a whole.
			this.RedrawView();
		}

		private void DrawLabel(Graphics graphics, string text, float length, float angle)
		{
			EntryDialog.ResetGraphicsTransform(graphics, 506, 436);
			OptionsForm2.RotateGraphics(graphics, angle, 197, 134);
			SizeF size = BusyConfigGui.MeasureText(graphics, text, ViewPanel.GetControlFont(this, 647, 694), 247, 130);
			// Centres the text along a run of the given length by moving it half of the room the
			// measured width leaves over.
			graphics.TranslateTransform((length - AboutForm.GetWidth(ref size, 978, 1006)) / 2f, 0f);
			graphics.DrawString(text, this.Font, Brushes.Black, 0f, 0f);
		}

		/// <summary>
		/// Maps column 0..255 to 0..ViewWidth-1, and value 1..-1 to 0..ViewHeight-1, so larger
		/// values sit higher. In a view 101 pixels high, y = 0 lands at 50 and y = 1 at 0.
		/// </summary>
		private PointF ToViewPoint(double x, double y)
		{
			return new PointF((float)x / 255f * (this.ViewWidth - 1), (1f - (float)y) / 2f * (this.ViewHeight - 1));
		}

		private PointF GetPointPosition(CalibrationTable source, int segment, int index)
		{
			CurveSegment current = source.Segments[segment];
			int start = EntryDialog.GetSegmentStart(source, segment, 445, 410);
			// GetSegmentEnd gives an exclusive end; subtracting one makes it the last included column.
			int end = BindableControl.GetSegmentEnd(source, segment, 718, 693) - 1;
			// A point's input position is interpolated between the segment's first and last column
			// by a scalar for that index. The end column is one less than what GetSegmentEnd returns,
			// so the last point sits on the last column the segment covers, not one past it.
			return new PointF(start + (end - start) * (float)BusyConfigGui.ReadScalar(current, index, 771, 867), (float)current.ControlPoints[index]);
		}

		/// <summary>
		/// The position from GetPointPosition, in view pixels.
		/// </summary>
		private PointF GetViewPoint(CalibrationTable source, int segment, int index)
		{
			PointF point = this.GetPointPosition(source, segment, index);
			return this.ToViewPoint(ProgressPanel.ReadPointX(ref point, 323, 330), OptionsForm.GetY(ref point, 558, 630));
		}

		/// <summary>
		/// Returns the first segment whose half-open column range [start, end) holds hoverColumn;
		/// -1 when there is no source or no segment covers that column.
		/// </summary>
		private int FindHoveredSegment()
		{
			CalibrationTable source = this.GetDataSource();
			if (source == null)
			{
				return -1;
			}
			for (int i = 0; i < source.Segments.Count; i++)
			{
				int start = EntryDialog.GetSegmentStart(source, i, 849, 886);
				int end = BindableControl.GetSegmentEnd(source, i, 311, 332);
				if (this.hoverColumn >= start && this.hoverColumn < end)
				{
					return i;
				}
			}
			return -1;
		}

		private void DrawCurve(Graphics graphics, CalibrationTable source)
		{
			double[] values = ControlPanel.GetValues(source, 667, 755);
			for (int i = 0; i < source.Segments.Count; i++)
			{
				int start = EntryDialog.GetSegmentStart(source, i, 709, 738);
				int end = BindableControl.GetSegmentEnd(source, i, 822, 845);
				// Lines join neighbouring columns inside one segment only: for a segment from 0 to
				// 64 the loop draws 63 lines, 0-1 through 62-63, and none crosses into the next
				// segment.
				for (int x = start; x < end - 1; x++)
				{
					double from = values[x];
					double to = values[x + 1];
					ProgressPanel.DrawSegment(graphics, ComboBoxHelper.GetCurvePen(342, 286), this.ToViewPoint(x, from), this.ToViewPoint(x + 1, to), 1021, 982);
				}
			}
		}

		private void FillSegment(Graphics graphics, CalibrationTable source, int segment, Brush brush)
		{
			int start = EntryDialog.GetSegmentStart(source, segment, 172, 139);
			// The fill spans from the segment's first to its last column and across the whole
			// value range, 1 at the top to -1 at the bottom.
			int end = BindableControl.GetSegmentEnd(source, segment, 170, 209) - 1;
			PointF topLeft = this.ToViewPoint(start, 1d);
			PointF bottomRight = this.ToViewPoint(end, -1d);
			graphics.FillRectangle(brush, ProgressPanel.ReadPointX(ref topLeft, 649, 640), OptionsForm.GetY(ref topLeft, 722, 650), bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
		}

		private void DrawSegmentHighlights(Graphics graphics, CalibrationTable source)
		{
			// The hovered tint goes first, so when both name the same segment the selected tint is
			// laid over it.
			if (this.hoveredSegment >= 0 && this.hoveredSegment < source.Segments.Count)
			{
				using (SolidBrush brush = new SolidBrush(ScaleSettingsPanel.MakeColor(16, SettingsForm.GetRedColor(966, 959), 90, 48)))
				{
					this.FillSegment(graphics, source, this.hoveredSegment, brush);
				}
			}
			if (this.selectedSegment >= 0 && this.selectedSegment < source.Segments.Count)
			{
				using (SolidBrush brush = new SolidBrush(ScaleSettingsPanel.MakeColor(32, SettingsForm.GetRedColor(1003, 914), 51, 89)))
				{
					this.FillSegment(graphics, source, this.selectedSegment, brush);
				}
			}
		}

		private void DrawPointLabel(Graphics graphics, PointF point, float alignX, float alignY)
		{
			// Turns a column into -1..1 around the centre column 127.5, so 191.25 gives 0.5; this
			// and the value are shown as whole percentages, 0.5 reading as 50.
			float x = (ProgressPanel.ReadPointX(ref point, 864, 873) - 127.5f) / 127.5f;
			float y = OptionsForm.GetY(ref point, 452, 412);
			string text = ControlPanel.FormatText(ScaleSettingsPanel.DecodeString(1087777888), (int)MainForm.RoundValue(x * 100f, 94, 97), (int)MainForm.RoundValue(y * 100f, 369, 334), 128, 186);
			SizeF size = BusyConfigGui.MeasureText(graphics, text, ViewPanel.GetControlFont(this, 287, 302), 959, 970);
			PointF location = this.ToViewPoint(ProgressPanel.ReadPointX(ref point, 104, 97), OptionsForm.GetY(ref point, 31, 71));
			// alignX of -1 puts the label's left edge on the point, 1 its right edge and 0 centres
			// it; alignY works the same way vertically, -1 placing the label below the point and 1
			// above it.
			location.X = ProgressPanel.ReadPointX(ref location, 696, 689) - size.Width * (alignX + 1f) / 2f;
			location.Y -= size.Height * (alignY + 1f) / 2f;
			graphics.DrawString(text, this.Font, Brushes.Black, location);
		}

		private void DrawSegmentPoints(Graphics graphics, CalibrationTable source, int segment)
		{
			// Also takes the -1 that OnViewPaint can pass for no hovered or selected segment.
			if (segment < 0 || segment >= source.Segments.Count)
			{
				return;
			}
			int start = EntryDialog.GetSegmentStart(source, segment, 449, 486);
			// The exclusive end, as the curve itself is evaluated with, so the read-out matches the
			// drawn curve up to the segment's last column.
			int end = BindableControl.GetSegmentEnd(source, segment, 19, 104);
			CurveSegment current = source.Segments[segment];
			for (int index = 0; index < current.ControlPoints.Length; index++)
			{
				if (!this.hoveredPoint.HasValue && this.hoverColumn >= start && this.hoverColumn < end)
				{
					this.DrawPointLabel(graphics, new PointF((float)this.hoverColumn, (float)BusyConfigGui.ComputeScale(current, this.hoverColumn, end, 385, 473)), -1f, -1f);
				}
				// A segment's last point goes unlabelled when the next segment has more than one
				// point, has Reversed set and starts at the same value, so a shared point shows
				// one label, the one from the next segment's first point.
				bool showLabel = segment + 1 >= source.Segments.Count || index != current.ControlPoints.Length - 1 || current.ControlPoints.Length <= 1;
				if (!showLabel)
				{
					CurveSegment next = source.Segments[segment + 1];
					showLabel = next.ControlPoints.Length == 1 || !next.Reversed || !(next.ControlPoints[0] == current.ControlPoints[current.ControlPoints.Length - 1]);
				}
				PointF point = this.GetViewPoint(source, segment, index);
				// Each point gets an 11-pixel background disc centred on it; the hovered point is
				// then filled if it is also the dragged point, or outlined otherwise.
				ProgressForm.FillCircle(graphics, OptionsForm.GetBackgroundBrush(679, 644), ProgressPanel.ReadPointX(ref point, 685, 676) - 5f, OptionsForm.GetY(ref point, 386, 474) - 5f, 11f, 11f, 582, 587);
				if (this.hoveredPoint.HasValue && this.hoveredPoint.Value.Segment == segment && this.hoveredPoint.Value.Index == index)
				{
					if (MainForm.AreObjectsEqual(this.draggedPoint, this.hoveredPoint, 587, 580))
					{
						ProgressForm.FillCircle(graphics, BusyConfigGui.PickBrush(43, 34), ProgressPanel.ReadPointX(ref point, 361, 352) - 5f, OptionsForm.GetY(ref point, 676, 764) - 5f, 11f, 11f, 892, 881);
					}
					else
					{
						AboutForm.DrawEllipseShape(graphics, ComboBoxHelper.GetCurvePen(977, 921), ProgressPanel.ReadPointX(ref point, 579, 586) - 5f, OptionsForm.GetY(ref point, 993, 953) - 5f, 11f, 11f, 502, 436);
					}
				}
				if (showLabel)
				{
					PointF position = this.GetPointPosition(source, segment, index);
					// alignX runs from -1 at a segment's first point to 1 at its last, giving -1,
					// -1/3, 1/3 and 1 for four points, so end labels stay inside the segment;
					// labels of negative values go above their point and others below, toward the
					// middle of the chart.
					this.DrawPointLabel(graphics, position, current.ControlPoints.Length == 1 ? 0f : (float)index / (float)(current.ControlPoints.Length - 1) * 2f - 1f, (float)(position.Y < 0f ? 1 : -1));
				}
			}
		}

		private void UpdateHover()
		{
			int segment = this.FindHoveredSegment();
			if (this.hoveredSegment != segment)
			{
				this.hoveredSegment = segment;
			}
			PointRef? point = this.FindHoveredPoint();
			if (!MainForm.AreObjectsEqual(this.hoveredPoint, point, 697, 694))
			{
				this.hoveredPoint = point;
			}
			// Redraws on every call, even when neither hover target changed, so the column
			// read-out follows the mouse.
			this.RedrawView();
		}

		private void OnViewMouseLeave(object sender, EventArgs e)
		{
			// Only hover is cleared; a drag in progress keeps its state.
			this.hoveredSegment = -1;
			this.hoveredPoint = null;
			this.RedrawView();
		}

		private void OnVerticalLabelPaint(object sender, PaintEventArgs e)
		{
			// The box height is passed negated to go with the 270 degree turn, under which the
			// text's run points away from the box's top edge.
			this.DrawLabel(ItemPickerForm.GetPaintGraphics(e, 428, 466), this.verticalLabel, (float)(-EntryDialog.GetControlHeight(this.verticalLabelBox, 139, 175)), 270f);
		}

		private void OnHorizontalLabelPaint(object sender, PaintEventArgs e)
		{
			this.DrawLabel(ItemPickerForm.GetPaintGraphics(e, 307, 333), this.horizontalLabel, (float)ItemPickerForm2.GetControlWidth(this.horizontalLabelBox, 879, 807), 0f);
		}

		private void OnViewPaint(object sender, PaintEventArgs e)
		{
			Graphics graphics = ItemPickerForm.GetPaintGraphics(e, 164, 218);
			AboutForm.SetSmoothingMode(graphics, SmoothingMode.HighQuality, 974, 947);
			OptionsForm.FillBackground(graphics, BusyConfigGui.PickBackColor(318, 297), 782, 853);
			using (Pen pen = new Pen(ScaleSettingsPanel.MakeColor(32, BindableControl.PickColor(636, 597), 633, 531)))
			{
				// Axes at value 0 and at the centre column 127.5.
				ProgressPanel.DrawSegment(graphics, pen, this.ToViewPoint(0d, 0d), this.ToViewPoint(255d, 0d), 649, 674);
				ProgressPanel.DrawSegment(graphics, pen, this.ToViewPoint(127.5, -1d), this.ToViewPoint(127.5, 1d), 105, 66);
			}
			CalibrationTable source = this.GetDataSource();
			if (source != null)
			{
				this.DrawGuides(graphics, source);
				this.DrawSegmentHighlights(graphics, source);
				this.DrawCurve(graphics, source);
				// Drawing order decides overlap: other segments first, then the hovered one, then
				// the selected one, so the selected segment's markers and labels end up on top.
				for (int i = 0; i < source.Segments.Count; i++)
				{
					if (i != this.hoveredSegment && i != this.selectedSegment)
					{
						this.DrawSegmentPoints(graphics, source, i);
					}
				}
				// Skipped when hovered and selected are the same segment, which is then drawn once
				// by the next call.
				if (this.hoveredSegment != this.selectedSegment)
				{
					this.DrawSegmentPoints(graphics, source, this.hoveredSegment);
				}
				this.DrawSegmentPoints(graphics, source, this.selectedSegment);
			}
			// Runs after every paint. Setting the combo and check boxes raises their change
			// handlers, and their checks for an unchanged value keep this sync from recording an
			// edit.
			this.UpdateControlStates();
		}

		private void OnSaveClick(object sender, EventArgs e)
		{
			if (this.GetDataSource() == null)
			{
				return;
			}
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				ProgressPanel.ConfigureDialog(dialog, true, 777, 815);
				ProgressForm.SetAutoUpgrade(dialog, true, 821, 863);
				ItemPickerForm2.SetCheckPathExists(dialog, true, 963, 931);
				ItemPickerForm2.SetDefaultExtension(dialog, ItemPickerForm.DecodeCachedStringJ(2075528008), 325, 347);
				ProgressForm.StateChecker.SetFilter(dialog, ItemPickerForm.DecodeCachedStringC(318208103), 650, 731);
				StringResources.SetOverwritePrompt(dialog, true, 824, 848);
				ProgressPanel.ConfigureDialog(dialog, true, 568, 543);
				if (DialogResult.OK == OptionsForm.ShowDialogFor(dialog, this, 228, 235))
				{
					// Writes what GetValues returns for the table, one value per line in the
					// invariant culture, the same format OnLoadClick parses.
					double[] values = ControlPanel.GetValues(this.GetDataSource(), 1022, 918);
					string[] lines = values.Select(value => value.ToString(ProgressForm.GetInvariantCulture(1008, 896))).ToArray();
					try
					{
						File.WriteAllLines(dialog.FileName, lines);
					}
					catch
					{
						// Any write failure ends in a warning box; the table itself is not touched
						// by saving.
						MessageBox.Show(this, ItemPickerForm.DecodeCachedStringU(1309960091), ItemPickerForm.DecodeCachedStringU(1309960088), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				}
			}
		}

		private void OnPresetsClick(object sender, EventArgs e)
		{
			PresetMenuBuilder builder = new PresetMenuBuilder();
			builder.Owner = this;
			builder.Menu = new ContextMenuStrip();
			// Each item carries a transform of the segment list: RebalanceSegments and
			// ExpandSegments are each offered with false and with true.
			Action<string, Func<IList<CurveSegment>, IList<CurveSegment>>> addItem = builder.AddItem;
			addItem(ScaleSettingsPanel.DecodeString(1087777890), segments => CalibrationTable.RebalanceSegments(segments, false));
			addItem(ScaleSettingsPanel.DecodeString(1087777891), segments => CalibrationTable.RebalanceSegments(segments, true));
			addItem(ScaleSettingsPanel.DecodeString(1087777892), segments => CalibrationTable.ExpandSegments(segments, false));
			addItem(ScaleSettingsPanel.DecodeString(1087777893), segments => CalibrationTable.ExpandSegments(segments, true));
			ComboSelection.ShowDropDown(builder.Menu, this.presetsButton, 0, 0, 457, 398);
		}

		private CalibrationTable GetDataSource()
		{
			// Calls the provider afresh each time, so callers see the table it returns now and
			// must handle null.
			return this.dataSourceProvider?.Invoke();
		}

		/// <summary>
		/// The point whose marker lies under the mouse, within the marker's radius.
		/// </summary>
		private PointRef? FindHoveredPoint()
		{
			CalibrationTable source = this.GetDataSource();
			if (source == null)
			{
				return null;
			}
			for (int segment = 0; segment < source.Segments.Count; segment++)
			{
				for (int index = 0; index < source.Segments[segment].ControlPoints.Length; index++)
				{
					PointF point = this.GetViewPoint(source, segment, index);
					// A square test of 5.5 pixels each way, matching the 11-pixel marker. Segments
					// are scanned in order, so where two markers overlap, as a linked end and
					// start can, the earlier segment's point wins.
					if (Math.Abs(point.X - this.mouseLocation.X) <= 5.5f && Math.Abs(point.Y - this.mouseLocation.Y) <= 5.5f)
					{
						return new PointRef { Segment = segment, Index = index };
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A faint line at each segment boundary.
		/// </summary>
		private void DrawGuides(Graphics graphics, CalibrationTable source)
		{
			using (Pen pen = new Pen(ScaleSettingsPanel.MakeColor(32, BindableControl.PickColor(636, 597), 633, 531)))
			{
				// Starts at 1, as the first segment's start needs no guide.
				for (int i = 1; i < source.Segments.Count; i++)
				{
					int start = EntryDialog.GetSegmentStart(source, i, 449, 486);
					ProgressPanel.DrawSegment(graphics, pen, this.ToViewPoint(start, -1d), this.ToViewPoint(start, 1d), 649, 674);
				}
			}
		}

		/// <summary>
		/// The mode combo and the option boxes act on the selected segment: enabled, and showing
		/// its point count and its two flags, only while one is selected.
		/// </summary>
		private void UpdateControlStates()
		{
			CalibrationTable source = this.GetDataSource();
			bool selected = source != null && this.selectedSegment >= 0 && this.selectedSegment < source.Segments.Count;
			// When nothing is selected the controls are only disabled; they keep showing the last
			// values they were given.
			this.modeComboBox.Enabled = this.firstOptionCheckBox.Enabled = this.secondOptionCheckBox.Enabled = selected;
			if (selected)
			{
				CurveSegment segment = source.Segments[this.selectedSegment];
				this.modeComboBox.SelectedIndex = modeByPointCount[segment.ControlPoints.Length];
				this.firstOptionCheckBox.Checked = segment.Reversed;
				this.secondOptionCheckBox.Checked = segment.Mirrored;
			}
		}

		private int ToColumn(int x)
		{
			// Inverse of ToViewPoint's horizontal mapping, rounded and clamped to 0..255; in a
			// view 511 pixels wide, x = 10 gives round(10 * 255 / 510) = 5.
			return Math.Max(0, Math.Min(255, (int)Math.Round(x * 255d / (this.ViewWidth - 1))));
		}

		private void OnViewMouseMove(object sender, MouseEventArgs e)
		{
			this.mouseLocation = e.Location;
			this.hoverColumn = this.ToColumn(e.X);
			CalibrationTable source = this.GetDataSource();
			if (this.draggedPoint.HasValue && source != null)
			{
				// The point follows the mouse vertically, held to -1..1; a linked neighbour that
				// starts or ends at the same place follows with it.
				this.dragActive = true;
				PointRef dragged = this.draggedPoint.Value;
				// Upward motion raises the value: in a view 101 pixels high, a drag 25 pixels up
				// from 0.2 gives 0.2 + 25 * 2 / 100 = 0.7, and the clamp keeps the result within
				// -1..1.
				double value = Math.Max(-1d, Math.Min(1d, this.dragValue - (e.Y - this.dragOrigin) * 2d / (this.ViewHeight - 1)));
				CurveSegment segment = source.Segments[dragged.Segment];
				// The link is the Reversed flag of the later segment: a last point drives the next
				// segment's first point when that segment has it set, and a first point drives the
				// previous segment's last point when its own segment has it set.
				if (dragged.Index == segment.ControlPoints.Length - 1 && dragged.Segment + 1 < source.Segments.Count && source.Segments[dragged.Segment + 1].Reversed)
				{
					source.Segments[dragged.Segment + 1].ControlPoints[0] = value;
				}
				if (dragged.Index == 0 && segment.Reversed && dragged.Segment > 0)
				{
					CurveSegment previous = source.Segments[dragged.Segment - 1];
					previous.ControlPoints[previous.ControlPoints.Length - 1] = value;
				}
				// Points change in place on the live table while dragging; the undo step is
				// recorded only at mouse up.
				segment.ControlPoints[dragged.Index] = value;
			}
			this.UpdateHover();
		}

		/// <summary>
		/// A press on a point starts dragging it; a press elsewhere selects the segment under the
		/// mouse.
		/// </summary>
		private void OnViewMouseDown(object sender, MouseEventArgs e)
		{
			this.mouseLocation = e.Location;
			this.hoverColumn = this.ToColumn(e.X);
			CalibrationTable source = this.GetDataSource();
			if (source == null)
			{
				return;
			}
			// A point under the mouse takes precedence over the segment under it.
			PointRef? point = this.FindHoveredPoint();
			if (point.HasValue)
			{
				this.draggedPoint = point;
				this.dragActive = false;
				this.dragOrigin = e.Y;
				this.dragValue = source.Segments[point.Value.Segment].ControlPoints[point.Value.Index];
				// Copied before any move changes the live points, this is the undo step's before
				// state.
				this.dragStartSegments = CopySegments(source.Segments);
				this.selectedSegment = point.Value.Segment;
			}
			else
			{
				// A press outside every segment's range gives -1 and clears the selection.
				this.selectedSegment = this.FindHoveredSegment();
			}
			this.UpdateHover();
		}

		private void OnViewMouseUp(object sender, MouseEventArgs e)
		{
			CalibrationTable source = this.GetDataSource();
			if (this.dragActive && source != null)
			{
				IList<CurveSegment> before = this.dragStartSegments;
				// Only a drag that moved records an edit; the after state is copied from the live
				// table, which already holds it.
				this.ApplyEdit(source, before, CopySegments(source.Segments));
			}
			// Drag state is cleared whether or not an edit was recorded.
			this.draggedPoint = null;
			this.dragActive = false;
			this.dragStartSegments = null;
			this.UpdateHover();
		}

		private static IList<CurveSegment> CopySegments(IList<CurveSegment> segments)
		{
			// Builds a new list of new CurveSegment objects from Start, the ControlPoints array as
			// handed to the constructor, and both flags.
			return segments.Select(segment => new CurveSegment(segment.Start, segment.ControlPoints) { Reversed = segment.Reversed, Mirrored = segment.Mirrored }).ToList();
		}

		private static void SetSegments(CalibrationTable source, IList<CurveSegment> segments)
		{
			// The table keeps its own list object; only its contents are replaced, by fresh
			// copies, so the lists held by undo steps are never put into the table themselves.
			source.Segments.Clear();
			foreach (CurveSegment segment in CopySegments(segments))
			{
				source.Segments.Add(segment);
			}
		}

		/// <summary>
		/// Puts the segments into the source as one undoable step.
		/// </summary>
		private void ApplyEdit(CalibrationTable source, IList<CurveSegment> before, IList<CurveSegment> after)
		{
			// The first action applies, the second restores. The drag path has already changed the
			// table, while the other callers pass lists the table does not yet hold, which reach
			// it only through the first action.
			HistoryManager.Instance.RecordAction(
				() => { SetSegments(source, after); this.RedrawView(); },
				() => { SetSegments(source, before); this.RedrawView(); });
			// Raised only here, once per recorded edit; the history running either action later
			// does not raise it.
			this.SourceChanged?.Invoke(this, EventArgs.Empty);
		}

		private void ApplyEdit(Func<CalibrationTable, IList<CurveSegment>> edit)
		{
			CalibrationTable source = this.GetDataSource();
			if (source == null)
			{
				return;
			}
			// Arguments are evaluated left to right, so the before copy is taken before edit sees
			// the table; a transform that adds, removes or replaces segments in the live list
			// still leaves a usable before state.
			this.ApplyEdit(source, CopySegments(source.Segments), edit(source));
		}

		/// <summary>
		/// Fits a curve to 256 values read from a text file, one per line in the invariant
		/// culture, at the threshold the user gives.
		/// </summary>
		private void OnLoadClick(object sender, EventArgs e)
		{
			string path;
			double threshold;
			if (this.GetDataSource() == null || !MainForm2.ShowOpenFileDialog(this, ItemPickerForm.DecodeCachedStringJ(2075528008), ItemPickerForm.DecodeCachedStringC(318208103), out path))
			{
				return;
			}
			double[] values;
			try
			{
				// Blank lines are skipped; any other line that does not parse as a number aborts
				// the load and shows the exception's message.
				values = File.ReadAllLines(path).Where(line => line.Trim().Length > 0).Select(line => double.Parse(line, ProgressForm.GetInvariantCulture(1008, 896))).ToArray();
			}
			catch (Exception exception)
			{
				MessageBox.Show(this, exception.Message, ItemPickerForm.DecodeCachedStringU(1309960088), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			// A count other than CalibrationTable.TableSize, or TryGetNumericOption returning
			// false, ends the load without a message and leaves the table unchanged.
			if (values.Length != CalibrationTable.TableSize || !MainForm2.TryGetNumericOption(this, out threshold))
			{
				return;
			}
			// Cleared before the edit because the fitted curve can have a different number of
			// segments than the old index assumed.
			this.selectedSegment = -1;
			this.ApplyEdit(source => CalibrationTable.BuildCurve(values, threshold));
		}

		private void OnModeSelectedIndexChanged(object sender, EventArgs e)
		{
			CalibrationTable source = this.GetDataSource();
			int segment = this.selectedSegment;
			// Returns when the segment already has the chosen count, as it does when
			// UpdateControlStates sets the combo during paint.
			if (source == null || segment < 0 || segment >= source.Segments.Count || this.modeComboBox.SelectedIndex < 0 || source.Segments[segment].ControlPoints.Length == modePointCounts[this.modeComboBox.SelectedIndex])
			{
				return;
			}
			int count = modePointCounts[this.modeComboBox.SelectedIndex];
			this.ApplyEdit(table =>
			{
				IList<CurveSegment> segments = CopySegments(table.Segments);
				// Only the selected segment is replaced, by the table's resampling of it to the
				// new count; the others are copies.
				segments[segment] = table.Resample(segment, count);
				return segments;
			});
		}

		private void OnFirstOptionCheckedChanged(object sender, EventArgs e)
		{
			this.SetSelectedFlag(this.firstOptionCheckBox.Checked, false);
		}

		private void OnSecondOptionCheckedChanged(object sender, EventArgs e)
		{
			this.SetSelectedFlag(this.secondOptionCheckBox.Checked, true);
		}

		/// <summary>
		/// The first box is the segment's link to the one before it, the second its mirror flag.
		/// </summary>
		private void SetSelectedFlag(bool value, bool mirrored)
		{
			CalibrationTable source = this.GetDataSource();
			int segment = this.selectedSegment;
			// Returns when the flag already has the requested value, so syncing the check boxes
			// from the segment records no edit.
			if (source == null || segment < 0 || segment >= source.Segments.Count || (mirrored ? source.Segments[segment].Mirrored : source.Segments[segment].Reversed) == value)
			{
				return;
			}
			this.ApplyEdit(table =>
			{
				IList<CurveSegment> segments = CopySegments(table.Segments);
				if (mirrored)
				{
					segments[segment].Mirrored = value;
				}
				else
				{
					segments[segment].Reversed = value;
				}
				return segments;
			});
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the chart on top: a 20-pixel column for the vertical label, the view panel
		/// beside it, and a 20-pixel row beneath for the horizontal label. The bottom row holds the
		/// option controls and the load, save and presets buttons; the mode combo and both option
		/// boxes start disabled until a segment is selected. The view panel's paint and mouse
		/// handlers are wired here.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainLayout = new TableLayoutPanel();
			this.chartLayout = new TableLayoutPanel();
			this.verticalLabelBox = new PictureBox();
			this.horizontalLabelBox = new PictureBox();
			this.viewPanel = new ViewPanel();
			this.bottomLayout = new TableLayoutPanel();
			this.optionsPanel = new FlowLayoutPanel();
			this.firstModeButton = new RadioButton();
			this.secondModeButton = new RadioButton();
			this.thirdModeButton = new RadioButton();
			this.modeComboBox = new ComboBox();
			this.firstOptionCheckBox = new CheckBox();
			this.secondOptionCheckBox = new CheckBox();
			this.buttonPanel = new FlowLayoutPanel();
			this.loadButton = new Button();
			this.saveButton = new Button();
			this.presetsButton = new Button();
			ViewPanel.RedrawControl(this.mainLayout, 761, 643);
			ViewPanel.RedrawControl(this.chartLayout, 381, 263);
			((ISupportInitialize)this.verticalLabelBox).BeginInit();
			((ISupportInitialize)this.horizontalLabelBox).BeginInit();
			ViewPanel.RedrawControl(this.bottomLayout, 433, 459);
			ViewPanel.RedrawControl(this.optionsPanel, 150, 236);
			ViewPanel.RedrawControl(this.buttonPanel, 871, 797);
			ItemPickerForm.SuspendControlLayout(this, 995, 949);

			OptionsForm.SetColumnCount(this.mainLayout, 1, 211, 182);
			ViewPanel.AddColumnStyle(BusyConfigGui.GetColumnStyles(this.mainLayout, 631, 553), new ColumnStyle(SizeType.Percent, 100f), 763, 716);
			SettingsForm.AddControlAt(ComboSelection.GetLayoutControls(this.mainLayout, 192, 156), this.chartLayout, 0, 0, 827, 779);
			SettingsForm.AddControlAt(ComboSelection.GetLayoutControls(this.mainLayout, 2, 94), this.bottomLayout, 0, 1, 513, 561);
			ComboSelection.SetDock(this.mainLayout, DockStyle.Fill, 629, 562);
			OptionsForm2.SetLocation(this.mainLayout, new Point(0, 0), 510, 427);
			OptionsForm.SetName(this.mainLayout, ScaleSettingsPanel.DecodeSecondString(555609132), 825, 859);
			ControlHelpers.SetRowCount(this.mainLayout, 2, 76, 4);
			RowStyleHelper.AddRowStyle(ItemPickerForm2.GetRowStyles(this.mainLayout, 741, 766), new RowStyle(SizeType.Percent, 100f), 329, 310);
			RowStyleHelper.AddRowStyle(ItemPickerForm2.GetRowStyles(this.mainLayout, 442, 417), new RowStyle(), 48, 79);
			RowStyleHelper.SetSize(this.mainLayout, new Size(729, 233), 769, 840);
			StringResources.SetTabIndex(this.mainLayout, 0, 953, 972);

			OptionsForm.SetColumnCount(this.chartLayout, 2, 526, 619);
			ViewPanel.AddColumnStyle(BusyConfigGui.GetColumnStyles(this.chartLayout, 825, 871), new ColumnStyle(SizeType.Absolute, 20f), 706, 757);
			ViewPanel.AddColumnStyle(BusyConfigGui.GetColumnStyles(this.chartLayout, 845, 787), new ColumnStyle(SizeType.Percent, 100f), 874, 861);
			SettingsForm.AddControlAt(ComboSelection.GetLayoutControls(this.chartLayout, 736, 700), this.verticalLabelBox, 0, 0, 931, 915);
			SettingsForm.AddControlAt(ComboSelection.GetLayoutControls(this.chartLayout, 409, 453), this.horizontalLabelBox, 1, 1, 962, 1010);
			SettingsForm.AddControlAt(ComboSelection.GetLayoutControls(this.chartLayout, 973, 913), this.viewPanel, 1, 0, 679, 663);
			ComboSelection.SetDock(this.chartLayout, DockStyle.Fill, 282, 349);
			OptionsForm2.SetLocation(this.chartLayout, new Point(3, 3), 237, 184);
			OptionsForm.SetName(this.chartLayout, ItemPickerForm.DecodeCachedStringU(1309960089), 592, 562);
			ControlHelpers.SetRowCount(this.chartLayout, 2, 627, 571);
			RowStyleHelper.AddRowStyle(ItemPickerForm2.GetRowStyles(this.chartLayout, 974, 981), new RowStyle(SizeType.Percent, 100f), 991, 928);
			RowStyleHelper.AddRowStyle(ItemPickerForm2.GetRowStyles(this.chartLayout, 113, 106), new RowStyle(SizeType.Absolute, 20f), 19, 108);
			RowStyleHelper.SetSize(this.chartLayout, new Size(723, 192), 61, 116);
			StringResources.SetTabIndex(this.chartLayout, 0, 375, 258);

			ComboSelection.SetDock(this.verticalLabelBox, DockStyle.Fill, 424, 495);
			OptionsForm2.SetLocation(this.verticalLabelBox, new Point(0, 0), 1020, 937);
			ProgressForm.SetMargin(this.verticalLabelBox, new Padding(0), 968, 954);
			OptionsForm.SetName(this.verticalLabelBox, ScaleSettingsPanel.DecodeSecondString(555609133), 919, 1013);
			RowStyleHelper.SetSize(this.verticalLabelBox, new Size(20, 172), 884, 829);
			EntryDialog.SetTabOrder(this.verticalLabelBox, 0, 98, 79);
			StringResources.SetTabStop(this.verticalLabelBox, false, 1006, 952);
			ProgressPanel.AddPaintHandler(this.verticalLabelBox, new PaintEventHandler(this.OnVerticalLabelPaint), 416, 446);

			ComboSelection.SetDock(this.horizontalLabelBox, DockStyle.Fill, 1015, 944);
			OptionsForm2.SetLocation(this.horizontalLabelBox, new Point(20, 172), 452, 401);
			ProgressForm.SetMargin(this.horizontalLabelBox, new Padding(0), 931, 977);
			OptionsForm.SetName(this.horizontalLabelBox, ItemPickerForm.DecodeCachedStringC(318208102), 348, 318);
			RowStyleHelper.SetSize(this.horizontalLabelBox, new Size(703, 20), 164, 237);
			EntryDialog.SetTabOrder(this.horizontalLabelBox, 1, 149, 184);
			StringResources.SetTabStop(this.horizontalLabelBox, false, 361, 319);
			ProgressPanel.AddPaintHandler(this.horizontalLabelBox, new PaintEventHandler(this.OnHorizontalLabelPaint), 918, 904);

			ComboSelection.SetDock(this.viewPanel, DockStyle.Fill, 855, 784);
			OptionsForm2.SetLocation(this.viewPanel, new Point(20, 0), 807, 882);
			ProgressForm.SetMargin(this.viewPanel, new Padding(0), 889, 779);
			OptionsForm.SetName(this.viewPanel, ItemPickerForm.DecodeCachedStringJ(2075528011), 52, 86);
			RowStyleHelper.SetSize(this.viewPanel, new Size(703, 172), 858, 787);
			StringResources.SetTabIndex(this.viewPanel, 1, 346, 303);
			BusyConfigGui.AddMouseLeaveHandler(this.viewPanel, new EventHandler(this.OnViewMouseLeave), 232, 177);
			ProgressPanel.AddPaintHandler(this.viewPanel, new PaintEventHandler(this.OnViewPaint), 473, 455);
			SettingsForm.AddMouseMove(this.viewPanel, new MouseEventHandler(this.OnViewMouseMove), 29, 52);
			ScaleSettingsPanel.BindMouse(this.viewPanel, new MouseEventHandler(this.OnViewMouseDown), 707, 670);
			ScaleSettingsPanel.BindMouse(this.viewPanel, new MouseEventHandler(this.OnViewMouseUp), 102, 56);

			OptionsForm.SetColumnCount(this.bottomLayout, 2, 829, 856);
			ViewPanel.AddColumnStyle(BusyConfigGui.GetColumnStyles(this.bottomLayout, 761, 679), new ColumnStyle(SizeType.Percent, 100f), 949, 898);
			ViewPanel.AddColumnStyle(BusyConfigGui.GetColumnStyles(this.bottomLayout, 1013, 939), new ColumnStyle(), 637, 586);
			SettingsForm.AddControlAt(ComboSelection.GetLayoutControls(this.bottomLayout, 948, 1000), this.optionsPanel, 0, 0, 970, 1018);
			SettingsForm.AddControlAt(ComboSelection.GetLayoutControls(this.bottomLayout, 472, 388), this.buttonPanel, 1, 0, 731, 747);
			ComboSelection.SetDock(this.bottomLayout, DockStyle.Fill, 262, 321);
			OptionsForm2.SetLocation(this.bottomLayout, new Point(0, 198), 291, 374);
			ProgressForm.SetMargin(this.bottomLayout, new Padding(0), 809, 859);
			OptionsForm.SetName(this.bottomLayout, ItemPickerForm.DecodeCachedStringJ(2075528010), 685, 719);
			ControlHelpers.SetRowCount(this.bottomLayout, 1, 279, 351);
			RowStyleHelper.AddRowStyle(ItemPickerForm2.GetRowStyles(this.bottomLayout, 809, 818), new RowStyle(SizeType.Percent, 100f), 841, 822);
			RowStyleHelper.SetSize(this.bottomLayout, new Size(729, 35), 776, 833);
			StringResources.SetTabIndex(this.bottomLayout, 1, 124, 9);

			ProgressForm.StateChecker.GetControls(this.optionsPanel, 230, 191).Add(this.firstModeButton);
			ProgressForm.StateChecker.GetControls(this.optionsPanel, 592, 521).Add(this.secondModeButton);
			ProgressForm.StateChecker.GetControls(this.optionsPanel, 559, 630).Add(this.thirdModeButton);
			ProgressForm.StateChecker.GetControls(this.optionsPanel, 967, 926).Add(this.modeComboBox);
			ProgressForm.StateChecker.GetControls(this.optionsPanel, 110, 55).Add(this.firstOptionCheckBox);
			ProgressForm.StateChecker.GetControls(this.optionsPanel, 573, 612).Add(this.secondOptionCheckBox);
			ComboSelection.SetDock(this.optionsPanel, DockStyle.Fill, 611, 548);
			OptionsForm2.SetLocation(this.optionsPanel, new Point(3, 3), 890, 815);
			OptionsForm.SetName(this.optionsPanel, ScaleSettingsPanel.DecodeSecondString(555609130), 533, 631);
			RowStyleHelper.SetSize(this.optionsPanel, new Size(403, 29), 695, 766);
			StringResources.SetTabIndex(this.optionsPanel, 4, 128, 245);
			SettingsForm.SetWrapContents(this.optionsPanel, false, 899, 933);

			MainForm.SetRadioAppearance(this.firstModeButton, Appearance.Button, 224, 213);
			ComboBoxHelper.SetCheckAlign(this.firstModeButton, ContentAlignment.MiddleCenter, 860, 808);
			ItemPickerForm2.SetChecked(this.firstModeButton, true, 417, 485);
			OptionsForm2.SetLocation(this.firstModeButton, new Point(3, 3), 345, 268);
			OptionsForm.SetName(this.firstModeButton, ItemPickerForm.DecodeCachedStringC(318208101), 595, 561);
			RowStyleHelper.SetSize(this.firstModeButton, new Size(81, 23), 54, 127);
			StringResources.SetTabIndex(this.firstModeButton, 2, 487, 402);
			ScaleSettingsPanel.SetTabStop(this.firstModeButton, true, 571, 519);
			AddinManagerForm.SetControlText(this.firstModeButton, ItemPickerForm.DecodeCachedStringC(318208100), 193, 196);
			ProgressPanel.SetTextAlign(this.firstModeButton, ContentAlignment.MiddleCenter, 1005, 909);
			SettingsForm.SetUseVisualStyleBackColor(this.firstModeButton, true, 543, 614);

			MainForm.SetRadioAppearance(this.secondModeButton, Appearance.Button, 576, 629);
			ComboBoxHelper.SetCheckAlign(this.secondModeButton, ContentAlignment.MiddleCenter, 929, 981);
			OptionsForm2.SetLocation(this.secondModeButton, new Point(90, 3), 477, 392);
			OptionsForm.SetName(this.secondModeButton, ItemPickerForm.DecodeCachedStringC(318208099), 1009, 915);
			RowStyleHelper.SetSize(this.secondModeButton, new Size(37, 23), 567, 638);
			StringResources.SetTabIndex(this.secondModeButton, 3, 886, 771);
			ScaleSettingsPanel.SetTabStop(this.secondModeButton, true, 651, 695);
			AddinManagerForm.SetControlText(this.secondModeButton, ItemPickerForm.DecodeCachedStringC(318208098), 376, 381);
			ProgressPanel.SetTextAlign(this.secondModeButton, ContentAlignment.MiddleCenter, 402, 498);
			SettingsForm.SetUseVisualStyleBackColor(this.secondModeButton, true, 771, 890);

			MainForm.SetRadioAppearance(this.thirdModeButton, Appearance.Button, 415, 426);
			OptionsForm2.SetLocation(this.thirdModeButton, new Point(133, 3), 274, 327);
			this.thirdModeButton.Name = ItemPickerForm.DecodeCachedStringC(318208097);
			this.thirdModeButton.Size = new Size(48, 23);
			this.thirdModeButton.TabIndex = 4;
			this.thirdModeButton.TabStop = true;
			this.thirdModeButton.Text = ItemPickerForm.DecodeCachedStringC(318208096);
			this.thirdModeButton.TextAlign = ContentAlignment.MiddleCenter;
			this.thirdModeButton.UseVisualStyleBackColor = true;

			this.modeComboBox.Dock = DockStyle.Left;
			this.modeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.modeComboBox.Enabled = false;
			this.modeComboBox.FormattingEnabled = true;
			this.modeComboBox.Location = new Point(187, 3);
			this.modeComboBox.Name = ScaleSettingsPanel.DecodeString(1087777894);
			this.modeComboBox.Size = new Size(85, 21);
			this.modeComboBox.TabIndex = 5;
			this.modeComboBox.SelectedIndexChanged += new EventHandler(this.OnModeSelectedIndexChanged);

			this.firstOptionCheckBox.Dock = DockStyle.Left;
			this.firstOptionCheckBox.Enabled = false;
			this.firstOptionCheckBox.Location = new Point(278, 3);
			this.firstOptionCheckBox.Name = ItemPickerForm.DecodeCachedStringU(1309960094);
			this.firstOptionCheckBox.Size = new Size(56, 23);
			this.firstOptionCheckBox.TabIndex = 6;
			this.firstOptionCheckBox.Text = ScaleSettingsPanel.DecodeString(1087777895);
			this.firstOptionCheckBox.UseVisualStyleBackColor = true;
			this.firstOptionCheckBox.CheckedChanged += new EventHandler(this.OnFirstOptionCheckedChanged);

			this.secondOptionCheckBox.Dock = DockStyle.Left;
			this.secondOptionCheckBox.Enabled = false;
			this.secondOptionCheckBox.Location = new Point(340, 3);
			this.secondOptionCheckBox.Name = ItemPickerForm.DecodeCachedStringU(1309960095);
			this.secondOptionCheckBox.Size = new Size(56, 23);
			this.secondOptionCheckBox.TabIndex = 7;
			this.secondOptionCheckBox.Text = ScaleSettingsPanel.DecodeString(1087777896);
			this.secondOptionCheckBox.UseVisualStyleBackColor = true;
			this.secondOptionCheckBox.CheckedChanged += new EventHandler(this.OnSecondOptionCheckedChanged);

			this.buttonPanel.Controls.Add(this.loadButton);
			this.buttonPanel.Controls.Add(this.saveButton);
			this.buttonPanel.Controls.Add(this.presetsButton);
			this.buttonPanel.Dock = DockStyle.Fill;
			this.buttonPanel.Location = new Point(412, 3);
			this.buttonPanel.Name = ScaleSettingsPanel.DecodeSecondString(555609131);
			this.buttonPanel.Size = new Size(314, 29);
			this.buttonPanel.TabIndex = 5;
			this.buttonPanel.WrapContents = false;

			this.loadButton.Location = new Point(3, 3);
			this.loadButton.Name = ItemPickerForm.DecodeCachedStringU(1309960092);
			this.loadButton.Size = new Size(98, 23);
			this.loadButton.TabIndex = 8;
			this.loadButton.Text = ScaleSettingsPanel.DecodeString(1087777897);
			this.loadButton.UseVisualStyleBackColor = true;
			this.loadButton.Click += new EventHandler(this.OnLoadClick);

			this.saveButton.Location = new Point(107, 3);
			this.saveButton.Name = ScaleSettingsPanel.DecodeString(1087777898);
			this.saveButton.Size = new Size(99, 23);
			this.saveButton.TabIndex = 9;
			this.saveButton.Text = ItemPickerForm.DecodeCachedStringC(318208111);
			this.saveButton.UseVisualStyleBackColor = true;
			this.saveButton.Click += new EventHandler(this.OnSaveClick);

			this.presetsButton.Location = new Point(212, 3);
			this.presetsButton.Name = ItemPickerForm.DecodeCachedStringU(1309960093);
			this.presetsButton.Size = new Size(99, 23);
			this.presetsButton.TabIndex = 10;
			this.presetsButton.Text = ScaleSettingsPanel.DecodeSecondString(555609128);
			this.presetsButton.UseVisualStyleBackColor = true;
			this.presetsButton.Click += new EventHandler(this.OnPresetsClick);

			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.mainLayout);
			this.DoubleBuffered = true;
			this.Name = ItemPickerForm.DecodeCachedStringC(318208110);
			this.Size = new Size(729, 233);
			this.mainLayout.ResumeLayout(false);
			this.chartLayout.ResumeLayout(false);
			((ISupportInitialize)this.verticalLabelBox).EndInit();
			((ISupportInitialize)this.horizontalLabelBox).EndInit();
			this.bottomLayout.ResumeLayout(false);
			this.optionsPanel.ResumeLayout(false);
			this.buttonPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private sealed partial class PresetMenuBuilder
		{
			public ContextMenuStrip Menu;

			public CurveEditorControl Owner;

			public void AddItem(string text, Func<IList<CurveSegment>, IList<CurveSegment>> transform)
			{
				// Each menu item gets its own handler carrying its transform, so a click applies
				// the transform that item was added with.
				PresetMenuItemHandler handler = new PresetMenuItemHandler();
				handler.Builder = this;
				handler.Transform = transform;
				ViewPanel.GetToolStripItems(this.Menu, 426, 467).Add(text, null, new EventHandler(handler.OnClick));
			}

			private sealed partial class PresetMenuItemHandler
			{
				public PresetMenuBuilder Builder;

				public Func<IList<CurveSegment>, IList<CurveSegment>> Transform;

				/// <summary>
				/// Applies the preset to the current segments as one undoable step.
				/// </summary>
				public void OnClick(object sender, EventArgs e)
				{
					// The selection is dropped first, as the transform can change how many
					// segments there are.
					this.Builder.Owner.selectedSegment = -1;
					// The transform receives the table's live segment list, and its result becomes
					// the edit's after state.
					this.Builder.Owner.ApplyEdit(table => this.Transform(table.Segments));
				}
			}
		}

		/// <summary>
		/// Names a control point by its segment's index and its index within that segment's
		/// ControlPoints.
		/// </summary>
		private struct PointRef
		{
			public int Segment;

			public int Index;
		}
	}
}
