/*
 * A user control that lays out a check box, a labelled drop-down, a red text label and a status
 * label in a three-column table. It fills the drop-down with the values of
 * PacketIo.BaudRateCycleValues. On each bindings refresh it binds the check box to
 * ParameterCatalog.Minimum, and the label, drop-down and red label to ParameterCatalog.Step. The
 * red label's text comes from GetRangeText, which checks the bound value against the limits of the
 * key's IDataSource. The static helpers each wrap one framework call.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Nodes;
using Mellenia.Core;

namespace AboutDialogs
{
    public class ComboSelection : BindableControl
    {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox autoDetectCheckBox;
		private System.Windows.Forms.Label rangeLabel;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.Label portLabel;
		private System.Windows.Forms.ComboBox portComboBox;
		private System.Windows.Forms.TableLayoutPanel mainPanel;

		/// <summary>
		/// The designer container is disposed only when disposing is true, while the base call runs
		/// in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				var container = this.components;
				if (container != null)
				{
					container.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Row 0 holds the check box across all three columns. Row 1 holds the label, the 80-pixel
		/// drop-down and the red label, which takes the remaining width. Row 2 takes the leftover
		/// height and centres the status label, which starts as "-". Layout stays suspended until
		/// every child is placed.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainPanel = new System.Windows.Forms.TableLayoutPanel();
			this.rangeLabel = new System.Windows.Forms.Label();
			this.portLabel = new System.Windows.Forms.Label();
			this.portComboBox = new System.Windows.Forms.ComboBox();
			this.autoDetectCheckBox = new System.Windows.Forms.CheckBox();
			this.statusLabel = new System.Windows.Forms.Label();
			this.mainPanel.SuspendLayout();
			this.SuspendLayout();
			this.mainPanel.ColumnCount = 3;
			this.mainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.mainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80f));
			this.mainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.mainPanel.Controls.Add(this.rangeLabel, 2, 1);
			this.mainPanel.Controls.Add(this.portLabel, 0, 1);
			this.mainPanel.Controls.Add(this.portComboBox, 1, 1);
			this.mainPanel.Controls.Add(this.autoDetectCheckBox, 0, 0);
			this.mainPanel.Controls.Add(this.statusLabel, 0, 2);
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.Location = new System.Drawing.Point(0, 0);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.RowCount = 3;
			this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.mainPanel.Size = new System.Drawing.Size(150, 150);
			this.mainPanel.TabIndex = 1;
			this.rangeLabel.AutoSize = true;
			this.rangeLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rangeLabel.ForeColor = System.Drawing.Color.Red;
			this.rangeLabel.Location = new System.Drawing.Point(150, 23);
			this.rangeLabel.Name = "partialLbl";
			this.rangeLabel.Size = new System.Drawing.Size(1, 27);
			this.rangeLabel.TabIndex = 4;
			this.rangeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.portLabel.AutoSize = true;
			this.portLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.portLabel.Location = new System.Drawing.Point(3, 23);
			this.portLabel.Name = "lbl4";
			this.portLabel.Size = new System.Drawing.Size(61, 27);
			this.portLabel.TabIndex = 0;
			this.portLabel.Text = ScaleSettingsPanel.DecodeSecondString(555609212);
			this.portLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.portComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.portComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.portComboBox.FormattingEnabled = true;
			this.portComboBox.Location = new System.Drawing.Point(70, 26);
			this.portComboBox.Name = "com4cb";
			this.portComboBox.Size = new System.Drawing.Size(74, 21);
			this.portComboBox.TabIndex = 2;
			this.autoDetectCheckBox.AutoSize = true;
			this.mainPanel.SetColumnSpan(this.autoDetectCheckBox, 3);
			this.autoDetectCheckBox.Location = new System.Drawing.Point(3, 3);
			this.autoDetectCheckBox.Name = "autoDetect";
			this.autoDetectCheckBox.Size = new System.Drawing.Size(144, 17);
			this.autoDetectCheckBox.TabIndex = 1;
			this.autoDetectCheckBox.Text = ItemPickerForm.DecodeCachedStringJ(2075527984);
			this.autoDetectCheckBox.UseVisualStyleBackColor = true;
			this.statusLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.statusLabel.AutoSize = true;
			this.mainPanel.SetColumnSpan(this.statusLabel, 3);
			this.statusLabel.Location = new System.Drawing.Point(70, 93);
			this.statusLabel.Name = "port2lbl";
			this.statusLabel.Size = new System.Drawing.Size(10, 13);
			this.statusLabel.TabIndex = 3;
			this.statusLabel.Text = "-";
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.mainPanel);
			base.Name = "commDevice";
			this.mainPanel.ResumeLayout(false);
			this.mainPanel.PerformLayout();
			this.ResumeLayout(false);
		}

        public ComboSelection()
        {
            // This call must come first, because it creates portComboBox, which the loop below
            // fills.
            this.InitializeComponent();
            // Items are added as strings, so the binding compares and stores text rather than
            // ints.
            foreach (int rate in PacketIo.BaudRateCycleValues)
            {
                this.portComboBox.Items.Add(rate.ToString());
            }
        }

        protected override void OnBindingsRefreshed()
        {
            base.OnBindingsRefreshed();
            // Bindings are re-applied on every refresh, after the base refresh has run.
            this.BindCheckBox(ParameterCatalog.Minimum, 0, this.autoDetectCheckBox);
            // The label, the drop-down and the red label all use ParameterCatalog.Step at index 0,
            // so they follow the same slot.
            this.BindControls(ParameterCatalog.Step, 0, new Control[]
			{
				this.portLabel
			});
            this.BindComboBox(ParameterCatalog.Step, 0, this.portComboBox);
            this.BindLabel(ParameterCatalog.Step, 0, this.rangeLabel, new Func<Slot, string>(this.GetRangeText));
        }

        public override string Title
        {
            get
            {
                return ItemPickerForm.DecodeCachedStringC(318208048);
            }
        }

        // The two integer arguments are ignored.
        internal static double ComputeBound(double first, double second, int key1, int key2)
        {
            // Returns the smaller argument, so 3.5 and 2 give 2; if either argument is NaN,
            // Math.Min returns NaN.
            return Math.Min(first, second);
        }

        // The two integer arguments are ignored.
        internal static TableLayoutControlCollection GetLayoutControls(TableLayoutPanel panel, int key1, int key2)
        {
            return panel.Controls;
        }

        // The two integer arguments are ignored.
        internal static void SetDock(Control control, DockStyle dock, int key1, int key2)
        {
            control.Dock = dock;
        }

        // The two integer arguments are ignored.
        internal static int GetTimerInterval(Timer timer, int key1, int key2)
        {
            return timer.Interval;
        }

        // The two integer arguments are ignored.
        internal static void ShowDropDown(ContextMenuStrip menu, Control control, int x, int y, int key1, int key2)
        {
            menu.Show(control, x, y);
        }

        // The two integer arguments are ignored.
        internal static float GetHeight(ref SizeF size, int key1, int key2)
        {
            return size.Height;
        }

        // The two integer arguments are ignored.
        internal static int GetSizeHeight(ref Size size, int key1, int key2)
        {
            return size.Height;
        }

        // The two integer arguments are ignored.
        internal static Point GetControlLocation(Control control, int key1, int key2)
        {
            return control.Location;
        }

        /// <summary>
        /// With Minimum 0 and Maximum 100, a value of 100 passes both checks and gets the closing
        /// text, while 101 or -1 gets the warning text.
        /// </summary>
        private string GetRangeText(Slot key)
        {
            double value;
            IDataSource range;
            
            // With no PortRange for this key, or no limits on it, no check is made and the
            // in-range text is returned.
            if ((range = (this.GetProperty(key) as IDataSource)) != null)
            {
                if (range.Source != null)
                {
                    // The stored value is converted to double so it compares against the range
                    // limits whatever numeric type it holds.
                    value = Convert.ToDouble(this.GetValue(key));

                    // Both bounds are exclusive: a value equal to the lower or upper limit counts
                    // as in range. Either side out of range yields the same warning text.
                    if (value < range.Source.Minimum)
                        return ScaleSettingsPanel.DecodeString(1087777818);
                    else if (value > range.Source.Maximum)
                        return ScaleSettingsPanel.DecodeString(1087777818);
                }
            }

            // Reached when the property is not an IDataSource, when its Source is null, or when
            // the value lies within the limits.
            return ScaleSettingsPanel.DecodeSecondString(555609134);
        }
    }
}
