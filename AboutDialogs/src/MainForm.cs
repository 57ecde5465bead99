/*
 * A settings panel built on BindableControl that arranges labels, text boxes, a slider, an image
 * and a check box in a four-column grid. The constructor runs InitializeComponent once to create
 * and place the controls. Each time bindings refresh, OnBindingsRefreshed ties every control to a
 * ParameterCatalog entry and an index: 0 for the first text-box column and 1 for the second. The
 * static helpers at the end each wrap a single WinForms, Mono.Addins or GuiSlider call.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mellenia.PluginApi;
using Mellenia.Core;
using Nodes;

namespace AboutDialogs
{
    public class MainForm : BindableControl
    {
        /// <summary>
        /// Releases the component container only on an explicit dispose, when disposing is true,
        /// and then always defers to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components is never assigned in InitializeComponent, so this check keeps Dispose
                // from throwing.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while properties are set and resumed at the end, so the grid lays
        /// out once. Column 0 sizes to its content, columns 1 and 2 split the remaining width
        /// 50/50, and column 3 is fixed at 60 px. Row 0 holds the headers, rows 1 to 3 the inputs,
        /// row 4 the slider, row 6 the note, row 7 the image (111 px) and row 8 the check box.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel = new TableLayoutPanel();
            sliderValueLabel = new Label();
            slider = new TrackBar();
            sliderLabel = new Label();
            row3UnitLabel = new Label();
            row2UnitLabel = new Label();
            row1UnitLabel = new Label();
            secondColumnHeaderLabel = new Label();
            firstColumnHeaderLabel = new Label();
            row3SecondTextBox = new TextBox();
            row2SecondTextBox = new TextBox();
            row1SecondTextBox = new TextBox();
            row1Label = new Label();
            row2Label = new Label();
            row3Label = new Label();
            row1FirstTextBox = new TextBox();
            row2FirstTextBox = new TextBox();
            row3FirstTextBox = new TextBox();
            pictureBox = new PictureBox();
            noteLabel = new Label();
            modeCheckBox = new CheckBox();
            tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (slider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (pictureBox)).BeginInit();
            SuspendLayout();

            // tableLayoutPanel
            // 
            tableLayoutPanel.ColumnCount = 4;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            tableLayoutPanel.Controls.Add(sliderValueLabel, 3, 4);
            tableLayoutPanel.Controls.Add(slider, 1, 4);
            tableLayoutPanel.Controls.Add(sliderLabel, 0, 4);
            tableLayoutPanel.Controls.Add(row3UnitLabel, 3, 3);
            tableLayoutPanel.Controls.Add(row2UnitLabel, 3, 2);
            tableLayoutPanel.Controls.Add(row1UnitLabel, 3, 1);
            tableLayoutPanel.Controls.Add(secondColumnHeaderLabel, 2, 0);
            tableLayoutPanel.Controls.Add(firstColumnHeaderLabel, 1, 0);
            tableLayoutPanel.Controls.Add(row3SecondTextBox, 2, 3);
            tableLayoutPanel.Controls.Add(row2SecondTextBox, 2, 2);
            tableLayoutPanel.Controls.Add(row1SecondTextBox, 2, 1);
            tableLayoutPanel.Controls.Add(row1Label, 0, 1);
            tableLayoutPanel.Controls.Add(row2Label, 0, 2);
            tableLayoutPanel.Controls.Add(row3Label, 0, 3);
            tableLayoutPanel.Controls.Add(row1FirstTextBox, 1, 1);
            tableLayoutPanel.Controls.Add(row2FirstTextBox, 1, 2);
            tableLayoutPanel.Controls.Add(row3FirstTextBox, 1, 3);
            tableLayoutPanel.Controls.Add(pictureBox, 0, 7);
            tableLayoutPanel.Controls.Add(noteLabel, 0, 6);
            tableLayoutPanel.Controls.Add(modeCheckBox, 0, 8);
            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.Location = new Point(0, 0);
            tableLayoutPanel.Name = ItemPickerForm.DecodeCachedStringC(318208062);
            tableLayoutPanel.RowCount = 10;
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 111F));
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel.Size = new Size(632, 300);
            tableLayoutPanel.TabIndex = 0;

            // sliderValueLabel
            // 
            sliderValueLabel.AutoSize = true;
            sliderValueLabel.Dock = DockStyle.Fill;
            sliderValueLabel.Location = new Point(575, 91);
            sliderValueLabel.Name = ItemPickerForm.DecodeCachedStringC(318208056);
            sliderValueLabel.Size = new Size(54, 31);
            sliderValueLabel.TabIndex = 20;
            sliderValueLabel.Text = ItemPickerForm.DecodeCachedStringJ(2075527962);
            sliderValueLabel.TextAlign = ContentAlignment.MiddleLeft;

            // slider
            // 
            slider.Dock = DockStyle.Fill;
            slider.AutoSize = false;
            tableLayoutPanel.SetColumnSpan(slider, 2);
            slider.Location = new Point(81, 94);
            slider.Name = ItemPickerForm.DecodeCachedStringC(318208039);
            slider.Size = new Size(488, 25);
            slider.TabIndex = 7;
            slider.TickStyle = TickStyle.None;

            // sliderLabel
            // 
            sliderLabel.AutoSize = true;
            sliderLabel.Dock = DockStyle.Fill;
            sliderLabel.Location = new Point(3, 91);
            sliderLabel.Name = ScaleSettingsPanel.DecodeString(1087777825);
            sliderLabel.Size = new Size(72, 31);
            sliderLabel.TabIndex = 18;
            sliderLabel.Text = ItemPickerForm.DecodeCachedStringC(318208038);
            sliderLabel.TextAlign = ContentAlignment.MiddleLeft;

            // row3UnitLabel
            // 
            row3UnitLabel.AutoSize = true;
            row3UnitLabel.Dock = DockStyle.Fill;
            row3UnitLabel.Location = new Point(575, 65);
            row3UnitLabel.Name = ScaleSettingsPanel.DecodeString(1087777826);
            row3UnitLabel.Size = new Size(54, 26);
            row3UnitLabel.TabIndex = 14;
            row3UnitLabel.Text = ItemPickerForm.DecodeCachedStringC(318208037);
            row3UnitLabel.TextAlign = ContentAlignment.MiddleLeft;

            // row2UnitLabel
            // 
            row2UnitLabel.AutoSize = true;
            row2UnitLabel.Dock = DockStyle.Fill;
            row2UnitLabel.Location = new Point(575, 39);
            row2UnitLabel.Name = ScaleSettingsPanel.DecodeString(1087777827);
            row2UnitLabel.Size = new Size(54, 26);
            row2UnitLabel.TabIndex = 13;
            row2UnitLabel.Text = ItemPickerForm.DecodeCachedStringC(318208037);
            row2UnitLabel.TextAlign = ContentAlignment.MiddleLeft;

            // row1UnitLabel
            // 
            row1UnitLabel.AutoSize = true;
            row1UnitLabel.Dock = DockStyle.Fill;
            row1UnitLabel.Location = new Point(575, 13);
            row1UnitLabel.Name = ScaleSettingsPanel.DecodeString(1087777828);
            row1UnitLabel.Size = new Size(54, 26);
            row1UnitLabel.TabIndex = 12;
            row1UnitLabel.Text = ItemPickerForm.DecodeCachedStringC(318208037);
            row1UnitLabel.TextAlign = ContentAlignment.MiddleLeft;

            // secondColumnHeaderLabel
            // 
            secondColumnHeaderLabel.AutoSize = true;
            secondColumnHeaderLabel.Dock = DockStyle.Fill;
            secondColumnHeaderLabel.Location = new Point(328, 0);
            secondColumnHeaderLabel.Name = ItemPickerForm.DecodeCachedStringC(318208036);
            secondColumnHeaderLabel.Size = new Size(241, 13);
            secondColumnHeaderLabel.TabIndex = 11;
            secondColumnHeaderLabel.Text = ScaleSettingsPanel.DecodeSecondString(555609189);
            secondColumnHeaderLabel.TextAlign = ContentAlignment.MiddleCenter;

            // firstColumnHeaderLabel
            // 
            firstColumnHeaderLabel.AutoSize = true;
            firstColumnHeaderLabel.Dock = DockStyle.Fill;
            firstColumnHeaderLabel.Location = new Point(81, 0);
            firstColumnHeaderLabel.Name = ItemPickerForm.DecodeCachedStringJ(2075527965);
            firstColumnHeaderLabel.Size = new Size(241, 13);
            firstColumnHeaderLabel.TabIndex = 10;
            firstColumnHeaderLabel.Text = ScaleSettingsPanel.DecodeString(1087777829);
            firstColumnHeaderLabel.TextAlign = ContentAlignment.MiddleCenter;

            // row3SecondTextBox
            // 
            row3SecondTextBox.Dock = DockStyle.Fill;
            row3SecondTextBox.Location = new Point(328, 68);
            row3SecondTextBox.Name = ItemPickerForm.DecodeCachedStringC(318208035);
            row3SecondTextBox.Size = new Size(241, 20);
            row3SecondTextBox.TabIndex = 6;
            row3SecondTextBox.TextAlign = HorizontalAlignment.Right;

            // row2SecondTextBox
            // 
            row2SecondTextBox.Dock = DockStyle.Fill;
            row2SecondTextBox.Location = new Point(328, 42);
            row2SecondTextBox.Name = ItemPickerForm.DecodeCachedStringU(1309960071);
            row2SecondTextBox.Size = new Size(241, 20);
            row2SecondTextBox.TabIndex = 4;
            row2SecondTextBox.TextAlign = HorizontalAlignment.Right;

            // row1SecondTextBox
            // 
            row1SecondTextBox.Dock = DockStyle.Fill;
            row1SecondTextBox.Location = new Point(328, 16);
            row1SecondTextBox.Name = ScaleSettingsPanel.DecodeString(1087777830);
            row1SecondTextBox.Size = new Size(241, 20);
            row1SecondTextBox.TabIndex = 2;
            row1SecondTextBox.TextAlign = HorizontalAlignment.Right;

            // row1Label
            // 
            row1Label.AutoSize = true;
            row1Label.Dock = DockStyle.Fill;
            row1Label.Location = new Point(3, 13);
            row1Label.Name = ScaleSettingsPanel.DecodeSecondString(555609186);
            row1Label.Size = new Size(72, 26);
            row1Label.TabIndex = 0;
            row1Label.Text = ItemPickerForm.DecodeCachedStringC(318208034);
            row1Label.TextAlign = ContentAlignment.MiddleLeft;

            // row2Label
            // 
            row2Label.AutoSize = true;
            row2Label.Dock = DockStyle.Fill;
            row2Label.Location = new Point(3, 39);
            row2Label.Name = ScaleSettingsPanel.DecodeSecondString(555609187);
            row2Label.Size = new Size(72, 26);
            row2Label.TabIndex = 1;
            row2Label.Text = ItemPickerForm.DecodeCachedStringC(318208033);
            row2Label.TextAlign = ContentAlignment.MiddleLeft;

            // row3Label
            // 
            row3Label.AutoSize = true;
            row3Label.Dock = DockStyle.Fill;
            row3Label.Location = new Point(3, 65);
            row3Label.Name = ScaleSettingsPanel.DecodeSecondString(555609184);
            row3Label.Size = new Size(72, 26);
            row3Label.TabIndex = 2;
            row3Label.Text = ItemPickerForm.DecodeCachedStringC(318208032);
            row3Label.TextAlign = ContentAlignment.MiddleLeft;

            // row1FirstTextBox
            // 
            row1FirstTextBox.Dock = DockStyle.Fill;
            row1FirstTextBox.Location = new Point(81, 16);
            row1FirstTextBox.Name = ScaleSettingsPanel.DecodeString(1087777831);
            row1FirstTextBox.Size = new Size(241, 20);
            row1FirstTextBox.TabIndex = 1;
            row1FirstTextBox.TextAlign = HorizontalAlignment.Right;

            // row2FirstTextBox
            // 
            row2FirstTextBox.Dock = DockStyle.Fill;
            row2FirstTextBox.Location = new Point(81, 42);
            row2FirstTextBox.Name = ScaleSettingsPanel.DecodeString(1087777832);
            row2FirstTextBox.Size = new Size(241, 20);
            row2FirstTextBox.TabIndex = 3;
            row2FirstTextBox.TextAlign = HorizontalAlignment.Right;

            // row3FirstTextBox
            // 
            row3FirstTextBox.Dock = DockStyle.Fill;
            row3FirstTextBox.Location = new Point(81, 68);
            row3FirstTextBox.Name = ScaleSettingsPanel.DecodeString(1087777833);
            row3FirstTextBox.Size = new Size(241, 20);
            row3FirstTextBox.TabIndex = 5;
            row3FirstTextBox.TextAlign = HorizontalAlignment.Right;

            // pictureBox
            // 
            pictureBox.Anchor = AnchorStyles.Top;
            pictureBox.BorderStyle = BorderStyle.FixedSingle;
            tableLayoutPanel.SetColumnSpan(pictureBox, 4);
            pictureBox.Image = ((Image) StringResources.GetNoteImage());
            pictureBox.Location = new Point(213, 153);
            pictureBox.Name = ItemPickerForm.DecodeCachedStringU(1309960133);
            pictureBox.Size = new Size(205, 105);
            pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            pictureBox.TabIndex = 15;
            pictureBox.TabStop = false;

            // noteLabel
            // 
            noteLabel.AutoSize = true;
            tableLayoutPanel.SetColumnSpan(noteLabel, 4);
            noteLabel.Dock = DockStyle.Fill;
            noteLabel.Location = new Point(3, 137);
            noteLabel.Name = ItemPickerForm.DecodeCachedStringU(1309960154);
            noteLabel.Size = new Size(626, 13);
            noteLabel.TabIndex = 16;
            noteLabel.Text = ItemPickerForm.DecodeCachedStringC(318208047);
            noteLabel.TextAlign = ContentAlignment.MiddleCenter;

            // modeCheckBox
            // 
            modeCheckBox.Anchor = AnchorStyles.Top;
            modeCheckBox.AutoSize = true;
            tableLayoutPanel.SetColumnSpan(modeCheckBox, 4);
            modeCheckBox.Location = new Point(146, 264);
            modeCheckBox.Name = ScaleSettingsPanel.DecodeSecondString(555609185);
            modeCheckBox.Size = new Size(340, 17);
            modeCheckBox.TabIndex = 8;
            modeCheckBox.Text = ItemPickerForm.DecodeCachedStringU(1309960155);
            modeCheckBox.UseVisualStyleBackColor = true;

            // MainForm
            // 

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel);
            Name = ScaleSettingsPanel.DecodeString(1087777834);
            Size = new Size(632, 300);
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (slider)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (pictureBox)).EndInit();
            ResumeLayout(false);
        }

        public MainForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The base refresh runs first, and then every control is bound again.
        /// </summary>
        protected override void OnBindingsRefreshed()
        {
            base.OnBindingsRefreshed();
            // Grid column 2, the second text-box column, is bound to the second Ratio entry with a
            // 50% Percent style.
            BindColumnStyle(ParameterCatalog.Ratio, 1, tableLayoutPanel, 2, new ColumnStyle(SizeType.Percent, 50f));
            BindControls(ParameterCatalog.Threshold, 0, firstColumnHeaderLabel);
            BindControls(ParameterCatalog.Threshold, 1, secondColumnHeaderLabel);
            BindControls(ParameterCatalog.Ratio, 0, row1Label, row1UnitLabel);
            BindTextBox(ParameterCatalog.Ratio, 0, row1FirstTextBox);
            BindTextBox(ParameterCatalog.Ratio, 1, row1SecondTextBox);
            BindControls(ParameterCatalog.Threshold, 0, row2Label, row2UnitLabel);
            BindTextBox(ParameterCatalog.Threshold, 0, row2FirstTextBox);
            BindTextBox(ParameterCatalog.Threshold, 1, row2SecondTextBox);
            BindControls(ParameterCatalog.Timeout, 0, row3Label, row3UnitLabel);
            BindTextBox(ParameterCatalog.Timeout, 0, row3FirstTextBox);
            BindTextBox(ParameterCatalog.Timeout, 1, row3SecondTextBox);
            // Speed drives both this check box and, below, the note label and the image.
            BindCheckBox(ParameterCatalog.Speed, 0, modeCheckBox);
            BindControls(ParameterCatalog.Reference, 0, sliderLabel);
            // FormatSliderValue supplies the text shown in sliderValueLabel for the slider's
            // value.
            BindTrackBar(ParameterCatalog.Reference, 0, slider, sliderValueLabel, FormatSliderValue);
            BindControls(ParameterCatalog.Speed, 0, noteLabel, pictureBox);
        }
        public override string Title => ItemPickerForm.DecodeCachedStringJ(2075527964);

        /// <summary>
        /// Exactly 0.0 returns a fixed text. Any other value, including a negative one, is passed
        /// to the format string; for example, 2.5 is formatted and 0.0 is not.
        /// </summary>
        private static string FormatSliderValue(double value)
        {
            if (value != 0.0)
            {
                return string.Format(ScaleSettingsPanel.DecodeSecondString(555609198), value);
            }
            return ItemPickerForm.DecodeCachedStringJ(2075527967);
        }
        internal static void SetTimerInterval(Timer timer, int interval, int key1, int key2)
        {
            timer.Interval = interval;
        }

        /// <summary>
        /// Math.Round rounds halves to even by default, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        internal static double RoundValue(double value, int key1, int key2)
        {
            return System.Math.Round(value);
        }

        internal static void SetAutoScaleSize(ContainerControl control, SizeF size, int key1, int key2)
        {
            control.AutoScaleDimensions = size;
        }

        internal static ListView.ColumnHeaderCollection GetColumnHeaders(ListView listView, int key1, int key2)
        {
            return listView.Columns;
        }

        internal static bool IsAddinEnabled(Mono.Addins.Addin addin, int key1, int key2)
        {
            return addin.Enabled;
        }

        internal static Cursor GetDefaultCursor(int key1, int key2)
        {
            return Cursors.Default;
        }

        /// <summary>
        /// The static object.Equals returns true when both arguments are null and false when only
        /// one is; otherwise it calls first.Equals(second).
        /// </summary>
        internal static bool AreObjectsEqual(object first, object second, int key1, int key2)
        {
            return Equals(first, second);
        }

        internal static void SetRadioAppearance(RadioButton button, Appearance appearance, int key1, int key2)
        {
            button.Appearance = appearance;
        }

        internal static int GetSizeWidth(ref Size size, int key1, int key2)
        {
            return size.Width;
        }

        /// <summary>
        /// Rectangles compare equal only when X, Y, Width and Height all match.
        /// </summary>
        internal static bool AreRectanglesEqual(Rectangle first, Rectangle second, int key1, int key2)
        {
            return first == second;
        }

        /// <summary>
        /// The arguments are passed on to GuiSlider.Clamp in the same order.
        /// </summary>
        internal static double ClampValue(double limit1, double limit2, double value, int key1, int key2)
        {
            return GuiSlider.Clamp(limit1, limit2, value);
        }

        internal static void DisposeImage(Image image, int key1, int key2)
        {
            // The image cannot be used after this call.
            image.Dispose();
        }

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private Label row1Label;
        private Label row2Label;
        private Label row3Label;
        private TextBox row1FirstTextBox;
        private TextBox row2FirstTextBox;
        private TextBox row3FirstTextBox;
        private TextBox row3SecondTextBox;
        private TextBox row2SecondTextBox;
        private TextBox row1SecondTextBox;
        private Label secondColumnHeaderLabel;
        private Label firstColumnHeaderLabel;
        private Label row2UnitLabel;
        private Label row1UnitLabel;
        private Label row3UnitLabel;
        private PictureBox pictureBox;
        private Label sliderLabel;
        private TrackBar slider;
        private Label sliderValueLabel;
        private Label noteLabel;
        private CheckBox modeCheckBox;
    }
}
