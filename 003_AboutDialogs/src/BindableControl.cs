using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AboutDialogs
{
    public partial class BindableControl : UserControl
    {
        /// <summary>
        /// One slot per property and tag pair; the slot holds every handler bound to that pair.
        /// </summary>
        private Dictionary<BindingKey, ActionSlot> bindings =
            new Dictionary<BindingKey, ActionSlot>();
        protected internal virtual void RefreshBindings()
        {
            OnBindingsRefreshed();
        }

        protected virtual void OnBindingsRefreshed()
        {

        }

        internal virtual void OnUnbind()
        {

        }

        /// <summary>
        /// A value counts as absent when GetProperty returns null for the key.
        /// </summary>
        protected bool HasBinding(BindingKey key)
        {
            return GetProperty(key) != null;
        }
        /// <summary>
        /// Several handlers may share one key; they are combined into one delegate and run in
        /// registration order.
        /// </summary>
        protected void Bind(Named property, int tagId, Action action)
        {
            var key = new BindingKey(property, tagId);

            ActionSlot slot;
            bindings.TryGetValue(key, out slot);

            // ActionSlot is a struct, so TryGetValue yields a default copy with a null Callback
            // for a new key; += on null creates the delegate, and the copy must be stored back or
            // the handler is lost.
            slot.Callback += action;


            bindings[key] = slot;

        }
        protected void BindCheckBox(Named property, int tagId, CheckBox checkBox)
        {
            var key = new BindingKey(property, tagId);
            Action handler = delegate
            {
                if (!HasBinding(key))
                {
                    checkBox.Visible = false;
                    checkBox.Enabled = false;
                    return;
                }
                checkBox.Visible = true;
                checkBox.Enabled = true;
                // Any nonzero value shows as checked; writing back always stores exactly 1 or 0.
                checkBox.Checked = ((double)GetValue(key) != 0);
            };

            Bind(property, tagId, handler);
            // Click is used rather than CheckedChanged, so setting Checked from the binding
            // handler does not write the value back.
            checkBox.Click += ((s, e) => { SetValue(key, checkBox.Checked ? 1.0 : 0.0); });
        }
        protected void BindComboBox(Named property, int tagId, ComboBox comboBox)
        {
            var key = new BindingKey(property, tagId);
            bool updatingFromProperty = false;
            // The stored double is truncated to an index, so 2.9 selects item 2.
            Func<int> getValue = () => (int)(double)GetValue(key);
            Action<int> setValue = delegate(int value)
            {
                if (comboBox.SelectedIndex == value)
                    return;

                comboBox.SelectedIndex = value;
            };
            Action handler = delegate
            {
                if (!HasBinding(key))
                {
                    comboBox.Visible = false;
                    comboBox.Enabled = false;
                    return;
                }
                comboBox.Visible = true;
                comboBox.Enabled = true;
                // Setting SelectedIndex raises SelectedIndexChanged; the flag keeps that echo from
                // being written back as a user edit.
                updatingFromProperty = true;
                setValue(getValue());
                updatingFromProperty = false;
            };
            Bind(property, tagId, handler);
            comboBox.SelectedIndexChanged += ((s, e) =>
            {
                var newValue = comboBox.SelectedIndex;

                // Equals compares the boxed values, so an unchanged index causes no write.
                if (Equals(GetValue(key), (double)newValue))
                    return;

                if (updatingFromProperty == true)
                    return;

                SetValue(key, (double)newValue);
            });
        }
        protected void BindControlGroup(Named property, int tagId, Func<BindingKey, bool> action, params Control[] controls)
        {
            var key = new BindingKey(property, tagId);
            Action handler = delegate
            {
                for (int index = 0; index < controls.Length; index++)
                {
                    // This group toggles Enabled, whereas BindControlsWhen toggles Visible.
                    controls[index].Enabled = action(key);
                }
            };

            Bind(property, tagId, handler);
        }
        protected void BindColumnStyle(Named property, int tagId, TableLayoutPanel panel, int column, ColumnStyle style)
        {
            Func<BindingKey, ColumnStyle> action = delegate(BindingKey key)
            {
                if (!HasBinding(key))
                {
                    // A zero percent width collapses the column while the value is absent.
                    return new ColumnStyle(SizeType.Percent, 0);
                }
                return style;
            };

            BindColumnStyleProvider(property, tagId, panel, column, action);
        }
        protected void BindColumnStyleProvider(Named property, int tagId, TableLayoutPanel panel, int column, Func<BindingKey, ColumnStyle> style)
        {
            var key = new BindingKey(property, tagId);
            Action handler = delegate
            {
                ColumnStyle toApply = style(key);
                // The existing ColumnStyle in the panel is updated in place; the style object
                // passed in is only read, never inserted.
                panel.ColumnStyles[column].SizeType = toApply.SizeType;
                panel.ColumnStyles[column].Width = toApply.Width;
            };

            Bind(property, tagId, handler);
        }
        protected void BindLabel(Named property, int tagId, Label label, Func<BindingKey, string> action)
        {
            var key = new BindingKey(property, tagId);
            Action handler = delegate
            {
                label.Text = action(key);
            };

            Bind(property, tagId, handler);
        }
        protected void BindControls(Named property, int tagId, params Control[] controls)
        {
            BindControlsWhen(property, tagId, key => HasBinding(key), controls);
        }
        protected void BindControlsWhen(Named property, int tagId, Func<BindingKey, bool> action, params Control[] controls)
        {
            var key = new BindingKey(property, tagId);

            Action handler = delegate
            {
                for (int index = 0; index < controls.Length; index++)
                {
                    controls[index].Visible = action(key);
                }
            };

            Bind(property, tagId, handler);
        }
        protected void BindTrackBar(Named property, int tagId, TrackBar trackBar, Label valueLabel, Func<double, string> valueFormatter)
        {
            BindTrackBarScaled(property, tagId, trackBar, valueLabel, valueFormatter, d => d, f => f);
        }

        protected void BindTrackBarScaled(Named property, int tagId, TrackBar trackBar, Label valueLabel, Func<double, string> valueFormatter, Func<double, double> valueToSlider, Func<double, double> sliderToValue)
        {
            var key = new BindingKey(property, tagId);
            bool updatingSlider = false;

            // The slider always works on a fixed 0 to 10000 scale; the value's own range is mapped
            // onto it, so a change of range needs no new slider limits.
            trackBar.Minimum = 0;
            trackBar.Maximum = 10000;
            trackBar.LargeChange = 5000;
            trackBar.SmallChange = 100;
            trackBar.TickFrequency = 2000;

            Action<double> apply = delegate(double value)
            {
                var metadataProperty = GetProperty(key) as PortRange;
                if (metadataProperty == null)
                {
                    return;
                }

                var metadata = metadataProperty.GetRange();
                if (metadata == null)
                {
                    return;
                }

                // Setting Value raises ValueChanged; the flag stops that from writing the value
                // back.
                updatingSlider = true;
                // Maps the value to a 0..1 fraction, through valueToSlider, then to 0..10000. With
                // range 0 to 50 and value 12.5 the fraction is 0.25 and the slider sits at 2500.
                trackBar.Value = Math.Max(0, Math.Min(10000, (int)Math.Round(10000d * valueToSlider((value - metadata.GetMinimum()) / (metadata.GetMaximum() - metadata.GetMinimum())))));
                updatingSlider = false;

                // The label shows the clamped and step-rounded value, while the slider position
                // uses the raw value.
                value = metadata.RoundToStep(metadata.ClampToRange(value));
                if (valueLabel != null)
                {
                    valueLabel.Text = valueFormatter(value);
                }
            };

            Action handler = delegate
            {
                var metadataProperty = GetProperty(key) as PortRange;
                if (metadataProperty == null || metadataProperty.GetRange() == null)
                {
                    trackBar.Visible = false;
                    trackBar.Enabled = false;
                    return;
                }

                trackBar.Visible = true;
                trackBar.Enabled = true;
                apply((double)GetValue(key));
            };

            Bind(property, tagId, handler);
            // These handlers are shown nowhere in this class and are expected to be supplied
            // elsewhere in the type.
            trackBar.MouseDown += OnSliderMouseDown;
            trackBar.MouseUp += OnSliderMouseUp;

            trackBar.ValueChanged += ((s, e) =>
            {
                var metadataProperty = GetProperty(key) as PortRange;
                if (metadataProperty == null)
                {
                    return;
                }

                var metadata = metadataProperty.GetRange();
                if (metadata == null)
                {
                    return;
                }

                // Inverse of the mapping in apply: slider 2500 gives 0.25 through sliderToValue,
                // which is 12.5 for a range of 0 to 50.
                var position = sliderToValue(trackBar.Value / 10000d);
                var requestedValue = metadata.GetMinimum() + position * (metadata.GetMaximum() - metadata.GetMinimum());

                // Clamping keeps any sliderToValue result inside the allowed range.
                requestedValue = Math.Max(metadata.GetMinimum(), Math.Min(metadata.GetMaximum(), requestedValue));

                if (Equals(GetValue(key), requestedValue))
                    return;

                if (updatingSlider == true)
                    return;

                SetValue(key, requestedValue);
            });
        }
        protected void BindTextBox(Named property, int tagId, TextBox textBox)
        {
            var key = new BindingKey(property, tagId);
            // dirty records that the user typed; text set by the binding handler does not count.
            bool dirty = false;
            bool updatingTextBox = false;

            Func<string> formatter = delegate
            {
                // A null value is shown as zero.
                double workingVariable = (double)(GetValue(key) ?? 0d);
                return workingVariable.ToString(ItemPickerForm.DecodeCachedStringJ(2075527963));
            };

            Action<string> set = delegate(string value)
            {
                if (textBox.Text == value)
                    return;

                textBox.Text = value;
            };

            Action handler = delegate
            {
                if (!HasBinding(key))
                {
                    textBox.Visible = false;
                    textBox.Enabled = false;

                    return;
                }

                textBox.Visible = true;
                textBox.Enabled = true;

                updatingTextBox = true;
                set(formatter());
                updatingTextBox = false;
            };

            Bind(property, tagId, handler);

            textBox.TextChanged += ((sender, e) =>
            {
                if (!updatingTextBox)
                    dirty = true;
            });

            textBox.Validating += ((sender, e) =>
            {
                double value;
                if (double.TryParse(textBox.Text, out value) == false)
                {
                    // Unparseable text is discarded and the current value is shown again.
                    handler();
                    return;
                }
                var metadataProperty = GetProperty(key) as PortRange;
                if (metadataProperty != null && metadataProperty.GetRange() != null)
                {
                    var metadata = metadataProperty.GetRange();
                    // Out of range input is clamped, so with a range of 0 to 100 the entry 150 is
                    // stored as 100.
                    value = Math.Min(Math.Max(value, metadata.GetMinimum()), metadata.GetMaximum());
                }

                if (!Equals(GetValue(key), value) && !updatingTextBox && dirty)
                {
                    SetValue(key, value);
                }

                // Reformats the box so it shows the stored value after clamping.
                handler();
            });
        }
        /// <summary>
        /// Runs every handler registered through Bind, which shows current values and hides
        /// controls whose value is absent.
        /// </summary>
        protected internal virtual void InvokeAllBindings()
        {
            foreach (var item in bindings)
            {
                item.Value.Callback();
            }
        }

        public MainForm2 Profile { get; internal set; }

        public virtual string Title
        {
            get
            {
                return ItemPickerForm.DecodeCachedStringU(1309960152);
            }
        }




        private struct ActionSlot
        {
            public Action Callback;
        }
    }
}
