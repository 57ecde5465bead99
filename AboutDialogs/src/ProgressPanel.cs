/*
 * Shows a status strip that polls a diagnostics state on a timer and grows or shrinks to show it.
 * Each timer tick reads the current state, and only a change of state calls ApplyState. ApplyState
 * sets the buttons, the texts and a target height. UpdateHeight then moves the real height toward
 * that target a little on every tick. Button clicks change the same target and the button
 * visibility. Below the control sit static helpers that each wrap one call or property access
 * behind a pair of keys.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Mellenia.PluginApi;
using Mellenia.Core;
using Nodes;

namespace AboutDialogs
{
	public class ProgressPanel : UserControl
	{

		/// <summary>
		/// Owns the refresh timer, so Dispose stops and releases it together with the control.
		/// </summary>
		private IContainer components;

		private Timer refreshTimer;

		private TableLayoutPanel layoutPanel;

		private TextBox detailsTextBox;

		private TableLayoutPanel headerPanel;

		private Label statusLabel;

		private Button actionButton;

		private Button closeButton;

		/// <summary>
		/// The animated height is kept as a double so that steps smaller than a pixel add up across
		/// ticks before rounding.
		/// </summary>
		private double currentHeight;

		private double targetHeight;

		/// <summary>
		/// Becomes true once a Closed, Error or Notice state has been seen; after that an Unknown
		/// state shows its status even when ProgressPanelOptions.ShowStatusAtStart is off.
		/// </summary>
		private bool hasStarted;

		/// <summary>
		/// The last state applied, compared against each poll so ApplyState runs once per change
		/// and not on every tick.
		/// </summary>
		private ProgressForm.DiagnosticsState state;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds a one-column layout: a 3-pixel spacer row, an auto-sized header row with the
		/// status label, action button and close button, and a details box that fills the rest.
		/// Both buttons start hidden and disabled, and the control starts 36 pixels high.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.refreshTimer = new System.Windows.Forms.Timer(this.components);
			this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.headerPanel = new System.Windows.Forms.TableLayoutPanel();
			this.closeButton = new System.Windows.Forms.Button();
			this.statusLabel = new System.Windows.Forms.Label();
			this.actionButton = new System.Windows.Forms.Button();
			this.detailsTextBox = new System.Windows.Forms.TextBox();
			ViewPanel.RedrawControl(this.layoutPanel, 285, 359);
			ViewPanel.RedrawControl(this.headerPanel, 83, 41);
			ItemPickerForm.SuspendControlLayout(this, 594, 516);
			AddinManagerForm.SetTimerEnabled(this.refreshTimer, true, 960, 966);
			MainForm.SetTimerInterval(this.refreshTimer, 125, 567, 557);
			EntryDialog.AddTickHandler(this.refreshTimer, new System.EventHandler(this.OnTimerTick), 375, 274);
			OptionsForm.SetColumnCount(this.layoutPanel, 1, 962, 935);
			ViewPanel.AddColumnStyle(BusyConfigGui.GetColumnStyles(this.layoutPanel, 236, 178), new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f), 696, 655);
			SettingsForm.AddControlAt(ComboSelection.GetLayoutControls(this.layoutPanel, 411, 455), this.headerPanel, 0, 1, 133, 181);
			SettingsForm.AddControlAt(ComboSelection.GetLayoutControls(this.layoutPanel, 473, 389), this.detailsTextBox, 0, 2, 206, 254);
			ComboSelection.SetDock(this.layoutPanel, System.Windows.Forms.DockStyle.Fill, 632, 575);
			OptionsForm2.SetLocation(this.layoutPanel, new System.Drawing.Point(0, 0), 940, 1017);
			OptionsForm.SetName(this.layoutPanel, ItemPickerForm.DecodeCachedStringC(318208062), 127, 29);
			ControlHelpers.SetRowCount(this.layoutPanel, 3, 251, 179);
			RowStyleHelper.AddRowStyle(ItemPickerForm2.GetRowStyles(this.layoutPanel, 732, 711), new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute,
				3f), 43, 84);
			RowStyleHelper.AddRowStyle(ItemPickerForm2.GetRowStyles(this.layoutPanel, 962, 985), new System.Windows.Forms.RowStyle(), 863, 800);
			RowStyleHelper.AddRowStyle(ItemPickerForm2.GetRowStyles(this.layoutPanel, 117, 110), new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent
				, 100f), 256, 383);
			RowStyleHelper.SetSize(this.layoutPanel, new System.Drawing.Size(360
				, 36), 178, 251);
			StringResources.SetTabIndex(this.layoutPanel, 0, 737, 660);
			AboutForm.SetAutoSize(this.headerPanel, true, 247, 239);
			AboutForm.SetBackColor(this.headerPanel, BusyConfigGui.PickBackColor(336, 326), 698, 746);
			OptionsForm.SetColumnCount(this.headerPanel, 3, 427, 462);
			ViewPanel.AddColumnStyle(BusyConfigGui.GetColumnStyles(this.headerPanel, 916, 970), new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f), 570, 525);
			ViewPanel.AddColumnStyle(BusyConfigGui.GetColumnStyles(this.headerPanel, 174, 240), new System.Windows.Forms.ColumnStyle(), 175, 152);
			ViewPanel.AddColumnStyle(BusyConfigGui.GetColumnStyles(this.headerPanel, 462, 400), new System.Windows.Forms.ColumnStyle(), 404, 419);
			SettingsForm.AddControlAt(ComboSelection.GetLayoutControls(this.headerPanel, 963, 927), this.closeButton, 2, 0, 317, 269);
			SettingsForm.AddControlAt(ComboSelection.GetLayoutControls(this.headerPanel, 343, 267), this.statusLabel, 0, 0, 109, 93);
			SettingsForm.AddControlAt(ComboSelection.GetLayoutControls(this.headerPanel, 541, 577), this.actionButton, 1, 0, 79, 127);
			ComboSelection.SetDock(this.headerPanel, System.Windows.Forms.DockStyle.Fill, 474, 413);
			OptionsForm2.SetLocation(this.headerPanel, new System.Drawing.Point(0, 3), 678, 755);
			ProgressForm.SetMargin(this.headerPanel, new System.Windows.Forms.Padding(0, 0, 3, 3), 619, 537);
			OptionsForm.SetName(this.headerPanel, ItemPickerForm.DecodeCachedStringC(318208061), 453, 423);
			ControlHelpers.SetRowCount(this.headerPanel, 1, 345, 273);
			RowStyleHelper.AddRowStyle(ItemPickerForm2.GetRowStyles(this.headerPanel, 917, 910), new System.Windows.Forms.RowStyle(), 237, 146);
			RowStyleHelper.SetSize(this.headerPanel, new System.Drawing.Size(357, 29), 735, 662);
			StringResources.SetTabIndex(this.headerPanel, 0, 95, 42);
			SettingsForm.SetControlEnabled(this.closeButton, false, 311, 365);
			OptionsForm2.SetLocation(this.closeButton, new System.Drawing.Point(293, 0), 99, 54);
			ProgressForm.SetMargin(this.closeButton, new System.Windows.Forms.Padding(3, 0, 0, 0), 433, 451);
			OptionsForm.SetName(this.closeButton, ItemPickerForm.DecodeCachedStringJ(2075527959), 561, 595);
			RowStyleHelper.SetSize(this.closeButton, new System.Drawing.Size(64, 29), 540, 597);
			StringResources.SetTabIndex(this.closeButton, 2, 69, 48);
			AddinManagerForm.SetControlText(this.closeButton, ScaleSettingsPanel.DecodeSecondString(555609113), 59, 62);
			SettingsForm.SetUseVisualStyleBackColor(this.closeButton, true, 359, 286);
			ScaleSettingsPanel.SetVisible(this.closeButton, false, 123, 73);
			this.closeButton.Click += new System.EventHandler(this.OnCloseButtonClick);
			this.statusLabel.BackColor = System.Drawing.Color.Transparent;
			this.statusLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.statusLabel.Location = new System.Drawing.Point(3, 0);
			this.statusLabel.Name = ScaleSettingsPanel.DecodeString(1087777902);
			this.statusLabel.Size = new System.Drawing.Size(220, 29);
			this.statusLabel.TabIndex = 0;
			this.statusLabel.Text = ScaleSettingsPanel.DecodeSecondString(555609190);
			this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.actionButton.Enabled = false;
			this.actionButton.Location = new System.Drawing.Point(226, 0);
			this.actionButton.Margin = new System.Windows.Forms.Padding(0);
			this.actionButton.Name = ScaleSettingsPanel.DecodeSecondString(555609191);
			this.actionButton.Size = new System.Drawing.Size(64, 29);
			this.actionButton.TabIndex = 1;
			this.actionButton.Text = ItemPickerForm.DecodeCachedStringC(318208060);
			this.actionButton.UseVisualStyleBackColor = true;
			this.actionButton.Visible = false;
			this.actionButton.Click += new System.EventHandler(this.OnActionButtonClick);
			this.detailsTextBox.BackColor = System.Drawing.Color.PaleGoldenrod;
			this.detailsTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.detailsTextBox.Location = new System.Drawing.Point(3, 38);
			this.detailsTextBox.Multiline = true;
			this.detailsTextBox.Name = ScaleSettingsPanel.DecodeSecondString(555609188);
			this.detailsTextBox.ReadOnly = true;
			this.detailsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.detailsTextBox.Size = new System.Drawing.Size(354, 1);
			this.detailsTextBox.TabIndex = 3;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.LightGoldenrodYellow;
			this.Controls.Add(this.layoutPanel);
			this.DoubleBuffered = true;
			this.Name = ItemPickerForm.DecodeCachedStringJ(2075527958);
			this.Size = new System.Drawing.Size(360
				, 36);
			this.layoutPanel.ResumeLayout(false);
			this.layoutPanel.PerformLayout();
			this.headerPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		public ProgressPanel()
		{
			this.InitializeComponent();
		}

		private void UpdateHeight(double elapsedSeconds)
		{
			// The height moves 125 pixels per second of timer interval; with a 125 ms interval,
			// elapsed is 0.125 and each tick moves 15.625 pixels.
			double step = elapsedSeconds * 125.0;
			if (this.currentHeight < this.targetHeight)
			{
				this.currentHeight = ComboSelection.ComputeBound(this.targetHeight, this.currentHeight + step, 827, 894);
			}
			else if (this.currentHeight > this.targetHeight)
			{
				this.currentHeight = StringResources.Maximum(this.targetHeight, this.currentHeight - step, 857, 824);
			}
			int height = (int)MainForm.RoundValue(this.currentHeight, 531, 556);
			// Height is set only when the rounded value differs, so a panel already at its target
			// triggers no further resizing.
			if (this.Height != height)
			{
				this.Height = height;
			}
		}

		private void HideButton(Button button)
		{
			ScaleSettingsPanel.SetVisible(button, false, 204, 254);
			button.Enabled = false;
		}

		private void ShowButton(Button button, string text)
		{
			AddinManagerForm.SetControlText(button, text, 24, 29);
			ScaleSettingsPanel.SetVisible(button, true, 581, 631);
			button.Enabled = true;
		}

		private void ApplyState(ProgressForm.DiagnosticsState newState)
		{
			switch (newState)
			{
			case ProgressForm.DiagnosticsState.Unknown:
				// Before anything has started, and without the option, an Unknown state changes
				// nothing and the panel keeps its current target.
				if (this.hasStarted || ProgressPanelOptions.ShowStatusAtStart)
				{
					this.HideButton(this.actionButton);
					this.ShowButton(this.closeButton, ItemPickerForm.DecodeCachedStringC(318208058));
					this.statusLabel.Text = ScaleSettingsPanel.DecodeString(1087777824) + ProgressForm.Diagnostics.GetStatus();
					this.targetHeight = 33d;
				}
				break;
			// Only the target changes here, so the panel collapses gradually over the next ticks,
			// unlike Closed.
			case ProgressForm.DiagnosticsState.Hidden:
				this.targetHeight = 0d;
				break;
			case ProgressForm.DiagnosticsState.Closed:
				this.hasStarted = true;
				// Stopping the timer ends both polling and the height animation, so the panel
				// collapses at once, on this tick, and nothing after it changes the panel.
				AddinManagerForm.SetTimerEnabled(this.refreshTimer, false, 77, 75);
				this.currentHeight = this.targetHeight = 0d;
				break;
			case ProgressForm.DiagnosticsState.Error:
				this.hasStarted = true;
				this.ShowButton(this.actionButton, ScaleSettingsPanel.DecodeString(1087777855));
				this.ShowButton(this.closeButton, ItemPickerForm.DecodeCachedStringU(1309960132));
				AddinManagerForm.SetControlText(this.statusLabel, ItemPickerForm.DecodeCachedStringJ(2075527961), 557, 552);
				SettingsForm.SetControlEnabled(this.detailsTextBox, true, 605, 519);
				AddinManagerForm.SetControlText(this.detailsTextBox, BusyConfigGui.GetDiagnosticsDetails(936, 974), 69, 64);
				EntryDialog.SetSelectionStart(this.detailsTextBox, 0, 214, 249);
				BusyConfigGui.SetSelectionLength(this.detailsTextBox, 0, 437, 461);
				// 120 pixels leaves room below the 33-pixel header row for the details box.
				this.targetHeight = 120d;
				break;
			case ProgressForm.DiagnosticsState.Notice:
				this.hasStarted = true;
				// Unlike the other states, Notice also calls ControlHelpers.SetDiagnosticsEnabled
				// with true before showing its status.
				ControlHelpers.SetDiagnosticsEnabled(true, 604, 629);
				this.HideButton(this.actionButton);
				this.ShowButton(this.closeButton, ItemPickerForm.DecodeCachedStringJ(2075527960));
				AddinManagerForm.SetControlText(this.statusLabel, ItemPickerForm.DecodeCachedStringC(318208059), 470, 467);
				this.targetHeight = 33d;
				break;
			}
		}

		private void OnTimerTick(object sender, EventArgs e)
		{
			if (this.DesignMode)
			{
				return;
			}
			// While this flag is set, neither state polling nor the height animation advances.
			if (WaitCursorScope.IsFlagSet(AppSettings.Instance, 764, 706))
			{
				return;
			}
			// Elapsed time is taken as the nominal timer interval, not as measured time, so a late
			// tick moves the panel no further.
			double elapsed = ComboSelection.GetTimerInterval(this.refreshTimer, 903, 942) / 1000.0;
			ProgressForm.DiagnosticsState current = ItemPickerForm2.GetDiagnosticsState(707, 741);
			if (current != this.state)
			{
				this.state = current;
				this.ApplyState(this.state);
			}
			this.UpdateHeight(elapsed);
		}

		private void OnActionButtonClick(object sender, EventArgs e)
		{
			// The action button is only meant to be shown in the Error state; a click in any other
			// state does nothing.
			if (this.state != ProgressForm.DiagnosticsState.Error)
			{
				return;
			}
			this.HideButton(this.actionButton);
			this.HideButton(this.closeButton);
			AddinManagerForm.SetControlText(this.statusLabel, ItemPickerForm.DecodeCachedStringC(318208057), 571, 574);
			SettingsForm.SetControlEnabled(this.detailsTextBox, false, 269, 343);
			// The panel shrinks from 120 back to the header height while the retry runs; the state
			// field stays Error until a poll reports something else.
			this.targetHeight = 33d;
			ProgressForm.Diagnostics.Retry();
		}

		private void OnCloseButtonClick(object sender, EventArgs e)
		{
			// Each handled state hides its buttons and collapses the panel to 0; a click in any
			// other state is ignored.
			switch (this.state)
			{
			case ProgressForm.DiagnosticsState.Unknown:
				this.HideButton(this.closeButton);
				this.targetHeight = 0d;
				break;
			case ProgressForm.DiagnosticsState.Error:
				this.HideButton(this.actionButton);
				this.HideButton(this.closeButton);
				this.targetHeight = 0d;
				break;
			case ProgressForm.DiagnosticsState.Notice:
				this.HideButton(this.closeButton);
				this.targetHeight = 0d;
				break;
			}
		}

		/// <summary>
		/// Like most helpers below, this returns only once key1 XOR key2 equals the constant in its
		/// loop, and then reads node.Size.
		/// </summary>
		internal static Nodes.Vector2 GetNodeSize(SizedNode node, int key1, int key2)
		{
			while ((key2 ^ key1) != 105)
			{
			}
			return node.Size;
		}

		internal static void DrawSegment(Graphics graphics, Pen pen, System.Drawing.PointF start, System.Drawing.PointF end, int key1, int key2)
		{
			while ((key2 ^ key1) != 43)
			{
			}
			graphics.DrawLine(pen, start, end);
		}

		internal static ITestNode GetTestNode(EndPointBinding sink, int key1, int key2)
		{
			while ((key2 ^ key1) != 107)
			{
			}
			return sink.First;
		}

		internal static float ReadPointX(ref System.Drawing.PointF point, int key1, int key2)
		{
			while ((key2 ^ key1) != 9)
			{
			}
			return point.X;
		}

		/// <summary>
		/// The value of key1 XOR key2 picks the property: 39 sets ValidateNames and 38 sets
		/// AddExtension; any other value keeps looping.
		/// </summary>
		internal static void ConfigureDialog(FileDialog dialog, bool value, int key1, int key2)
		{
			while (true)
			{
				switch (key2 ^ key1)
				{
				case 39:
					dialog.ValidateNames = value;
					return;
				case 38:
					dialog.AddExtension = value;
					return;
				}
			}
		}

		internal static void AddLinkClickedHandler(LinkLabel label, LinkLabelLinkClickedEventHandler handler, int key1, int key2)
		{
			while ((key2 ^ key1) != 118)
			{
			}
			label.LinkClicked += handler;
		}

		internal static void SetFont(Control control, Font font, int key1, int key2)
		{
			while ((key2 ^ key1) != 86)
			{
			}
			control.Font = font;
		}

		internal static bool IsChecked(ToolStripMenuItem item, int key1, int key2)
		{
			while ((key2 ^ key1) != 103)
			{
			}
			return item.Checked;
		}

		internal static void AddKeyDownHandler(Control control, KeyEventHandler handler, int key1, int key2)
		{
			while ((key2 ^ key1) != 3)
			{
			}
			control.KeyDown += handler;
		}

		/// <summary>
		/// Returns the smaller float through Math.Min, which gives NaN if either argument is NaN.
		/// </summary>
		internal static float MinOf(float first, float second, int key1, int key2)
		{
			while ((key2 ^ key1) != 40)
			{
			}
			return System.Math.Min(first, second);
		}

		internal static void SelectText(TextBoxBase textBox, int start, int length, int key1, int key2)
		{
			while ((key2 ^ key1) != 20)
			{
			}
			textBox.Select(start, length);
		}

		/// <summary>
		/// Environment.TickCount counts milliseconds since system start and wraps to negative
		/// values after about 24.9 days.
		/// </summary>
		internal static int GetTickCount(int key1, int key2)
		{
			while ((key2 ^ key1) != 94)
			{
			}
			return Environment.TickCount;
		}

		internal static int GetStyleCount(TableLayoutStyleCollection styles, int key1, int key2)
		{
			while ((key2 ^ key1) != 123)
			{
			}
			return styles.Count;
		}

		internal static void SetColumnSpan(TableLayoutPanel panel, Control control, int span, int key1, int key2)
		{
			while ((key2 ^ key1) != 30)
			{
			}
			panel.SetColumnSpan(control, span);
		}

		/// <summary>
		/// Uses the same constant 30 as SetColumnSpan, so one key pair unlocks both helpers.
		/// </summary>
		internal static void AddPaintHandler(Control control, PaintEventHandler handler, int key1, int key2)
		{
			while ((key2 ^ key1) != 30)
			{
			}
			control.Paint += handler;
		}

		/// <summary>
		/// Sets the alignment of the text inside the button's own bounds.
		/// </summary>
		internal static void SetTextAlign(ButtonBase button, System.Drawing.ContentAlignment alignment, int key1, int key2)
		{
			while ((key2 ^ key1) != 96)
			{
			}
			button.TextAlign = alignment;
		}
	}
}
