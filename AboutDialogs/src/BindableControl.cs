/*
 * Connects WinForms controls to numeric values stored in the profile's AppInfo. Each Bind helper
 * builds a Slot key from a property and tag id and stores a refresh callback in the bindings
 * dictionary. Each helper also hooks control events so that user edits go through SetValue.
 * SetValue records a do/undo pair with HistoryManager, and both halves call InvokeAllBindings.
 * That re-runs every callback, so each control shows or hides itself and reloads its value.
 * Reentry flags stop a refresh that moves a control from being written back as a new edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Nodes;

namespace AboutDialogs
{
    public partial class BindableControl : UserControl
    {
        /// <summary>
        /// One entry per Slot; keys that compare equal share a single slot whose delegate runs
        /// every action bound to them.
        /// </summary>
        private Dictionary<Slot, ActionSlot> bindings =
            new Dictionary<Slot, ActionSlot>();
        /// <summary>
        /// Only raises the OnBindingsRefreshed hook; it does not run any binding callbacks itself.
        /// </summary>
        protected internal virtual void RefreshBindings()
        {
            OnBindingsRefreshed();
        }

        /// <summary>
        /// Empty hook for derived pages to react after RefreshBindings.
        /// </summary>
        protected virtual void OnBindingsRefreshed()
        {

        }

        /// <summary>
        /// Empty hook that derived pages can override.
        /// </summary>
        internal virtual void OnUnbind()
        {

        }

        /// <summary>
        /// A slot counts as bound whenever the profile returns a non-null binding for it, so every
        /// helper below treats "no binding" as "hide or disable".
        /// </summary>
        protected bool HasBinding(Slot key)
        {
            return GetProperty(key) != null;
        }
        /// <summary>
        /// Appends the action to the slot's delegate rather than replacing it, so binding the same
        /// property and tag twice runs both actions on refresh.
        /// </summary>
        protected void Bind(TypedValue property, int tagId, Action action)
        {
            var key = new Slot(property, tagId);

            ActionSlot slot;
            // When the key is new, TryGetValue leaves slot as the default struct with a null
            // Callback, and += then starts a fresh delegate.
            bindings.TryGetValue(key, out slot);

            slot.Callback += action;


            // ActionSlot is a struct, so slot is a copy; without writing it back the added action
            // would be lost.
            bindings[key] = slot;

        }
        /// <summary>
        /// Stores the check state as a double: 1.0 when checked and 0.0 when cleared.
        /// </summary>
        protected void BindCheckBox(TypedValue property, int tagId, CheckBox checkBox)
        {
            var key = new Slot(property, tagId);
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
                // Any non-zero stored value shows as checked, so 0.5 shows checked, while -0.0
                // compares equal to 0 and shows cleared.
                checkBox.Checked = ((double)GetValue(key) != 0);
            };

            Bind(property, tagId, handler);
            // Click fires after the box has toggled itself, so Checked already holds the new
            // state.
            checkBox.Click += ((s, e) => { SetValue(key, checkBox.Checked ? 1.0 : 0.0); });
        }
        /// <summary>
        /// Uses the stored double as a list index; for example, choosing the third item stores 2.0.
        /// </summary>
        protected void BindComboBox(TypedValue property, int tagId, ComboBox comboBox)
        {
            var key = new Slot(property, tagId);
            // Set while the handler pushes the stored value into the box, so the resulting
            // SelectedIndexChanged is not written back.
            bool updatingFromProperty = false;
            Func<int> getValue = () => (int)(double)GetValue(key);
            Action<int> setValue = delegate(int value)
            {
                // Skips the assignment when the index already matches, avoiding a needless
                // SelectedIndexChanged.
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
                updatingFromProperty = true;
                setValue(getValue());
                updatingFromProperty = false;
            };
            Bind(property, tagId, handler);
            comboBox.SelectedIndexChanged += ((s, e) =>
            {
                var newValue = comboBox.SelectedIndex;

                // Equals compares the boxed stored value with a boxed double; a null stored value
                // never matches.
                if (Equals(GetValue(key), (double)newValue))
                    return;

                if (updatingFromProperty == true)
                    return;

                SetValue(key, (double)newValue);
            });
        }
        /// <summary>
        /// Toggles Enabled on every control from the predicate, whereas BindControlsWhen toggles
        /// Visible.
        /// </summary>
        protected void BindControlGroup(TypedValue property, int tagId, Func<Slot, bool> action, params Control[] controls)
        {
            var key = new Slot(property, tagId);
            Action handler = delegate
            {
                for (int index = 0; index < controls.Length; index++)
                {
                    controls[index].Enabled = action(key);
                }
            };

            Bind(property, tagId, handler);
        }
        /// <summary>
        /// With no binding the column collapses to 0 percent width; otherwise it gets the given
        /// style.
        /// </summary>
        protected void BindColumnStyle(TypedValue property, int tagId, TableLayoutPanel panel, int column, ColumnStyle style)
        {
            Func<Slot, ColumnStyle> action = delegate(Slot key)
            {
                if (!HasBinding(key))
                {
                    // A fresh style each time, so the caller's style object is never changed.
                    return new ColumnStyle(SizeType.Percent, 0);
                }
                return style;
            };

            BindColumnStyleProvider(property, tagId, panel, column, action);
        }
        /// <summary>
        /// Copies SizeType and Width onto the panel's existing column style instead of replacing
        /// the object in ColumnStyles.
        /// </summary>
        protected void BindColumnStyleProvider(TypedValue property, int tagId, TableLayoutPanel panel, int column, Func<Slot, ColumnStyle> style)
        {
            var key = new Slot(property, tagId);
            Action handler = delegate
            {
                ColumnStyle toApply = style(key);
                panel.ColumnStyles[column].SizeType = toApply.SizeType;
                panel.ColumnStyles[column].Width = toApply.Width;
            };

            Bind(property, tagId, handler);
        }
        /// <summary>
        /// The label text is recomputed from the Slot on every refresh.
        /// </summary>
        protected void BindLabel(TypedValue property, int tagId, Label label, Func<Slot, string> action)
        {
            var key = new Slot(property, tagId);
            Action handler = delegate
            {
                label.Text = action(key);
            };

            Bind(property, tagId, handler);
        }
        /// <summary>
        /// Shows the controls only while the slot has a binding.
        /// </summary>
        protected void BindControls(TypedValue property, int tagId, params Control[] controls)
        {
            BindControlsWhen(property, tagId, key => HasBinding(key), controls);
        }
        protected void BindControlsWhen(TypedValue property, int tagId, Func<Slot, bool> action, params Control[] controls)
        {
            var key = new Slot(property, tagId);

            Action handler = delegate
            {
                for (int index = 0; index < controls.Length; index++)
                {
                    controls[index].Visible = action(key);
                }
            };

            Bind(property, tagId, handler);
        }
        /// <summary>
        /// Identity scaling: the slider position is linear in the value's range.
        /// </summary>
        protected void BindTrackBar(TypedValue property, int tagId, TrackBar trackBar, Label valueLabel, Func<double, string> valueFormatter)
        {
            BindTrackBarScaled(property, tagId, trackBar, valueLabel, valueFormatter, d => d, f => f);
        }

        /// <summary>
        /// The slider always spans 0 to 10000 and maps onto [Minimum, Maximum] of the IDataSource's
        /// Source. The two scaling functions let positions follow a non-linear curve.
        /// </summary>
        protected void BindTrackBarScaled(TypedValue property, int tagId, TrackBar trackBar, Label valueLabel, Func<double, string> valueFormatter, Func<double, double> valueToSlider, Func<double, double> sliderToValue)
        {
            var key = new Slot(property, tagId);
            bool updatingSlider = false;

            // Fixed resolution that the ValueChanged handler and apply both assume.
            trackBar.Minimum = 0;
            trackBar.Maximum = 10000;
            trackBar.LargeChange = 5000;
            trackBar.SmallChange = 100;
            trackBar.TickFrequency = 2000;

            Action<double> apply = delegate(double value)
            {
                // Without a ranged binding there is nothing to map, so the slider is left as is.
                var metadataProperty = GetProperty(key) as IDataSource;
                if (metadataProperty == null)
                {
                    return;
                }

                var metadata = metadataProperty.Source;
                if (metadata == null)
                {
                    return;
                }

                updatingSlider = true;
                // Example: Minimum 0, Maximum 200, value 50 gives 0.25, then 2500 with identity
                // scaling. Out-of-range values are clamped to 0 or 10000.
                trackBar.Value = Math.Max(0, Math.Min(10000, (int)Math.Round(10000d * valueToSlider((value - metadata.Minimum) / (metadata.Maximum - metadata.Minimum)))));
                updatingSlider = false;

                // The label shows the value clamped to the range and rounded to a whole device
                // step, while the slider position uses the raw value.
                value = metadata.Forward(Math.Round(metadata.Inverse(Math.Min(Math.Max(value, metadata.Minimum), metadata.Maximum))));
                if (valueLabel != null)
                {
                    valueLabel.Text = valueFormatter(value);
                }
            };

            // Hides and disables the slider when the binding has no range; the value label is left
            // untouched.
            Action handler = delegate
            {
                var metadataProperty = GetProperty(key) as IDataSource;
                if (metadataProperty == null || metadataProperty.Source == null)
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
            // A drag records its values as one undo step.
            trackBar.MouseDown += OnSliderMouseDown;
            trackBar.MouseUp += OnSliderMouseUp;

            // Reverse of apply: with Minimum 0 and Maximum 200, position 2500 gives 0.25 and then
            // 50, clamped to the range.
            trackBar.ValueChanged += ((s, e) =>
            {
                var metadataProperty = GetProperty(key) as IDataSource;
                if (metadataProperty == null)
                {
                    return;
                }

                var metadata = metadataProperty.Source;
                if (metadata == null)
                {
                    return;
                }

                var position = sliderToValue(trackBar.Value / 10000d);
                var requestedValue = metadata.Minimum + position * (metadata.Maximum - metadata.Minimum);

                requestedValue = Math.Max(metadata.Minimum, Math.Min(metadata.Maximum, requestedValue));

                // No write when the slider already matches the stored value, so a refresh does not
                // create undo steps.
                if (Equals(GetValue(key), requestedValue))
                    return;

                if (updatingSlider == true)
                    return;

                SetValue(key, requestedValue);
            });
        }
        /// <summary>
        /// Commits on Validating rather than on every keystroke, so a value is stored only once the
        /// user leaves the box.
        /// </summary>
        protected void BindTextBox(TypedValue property, int tagId, TextBox textBox)
        {
            var key = new Slot(property, tagId);
            // True only after the user has typed; text set by the binding's refresh does not
            // count.
            bool dirty = false;
            bool updatingTextBox = false;

            Func<string> formatter = delegate
            {
                // A missing value is shown as 0, formatted with a format string returned by
                // ItemPickerForm.DecodeCachedStringJ.
                double value = (double)(GetValue(key) ?? 0d);
                return value.ToString(ItemPickerForm.DecodeCachedStringJ(2075527963));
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
                // Cleared after each refresh, so a later Validating without typing stores nothing.
                dirty = false;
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
                    // Text that cannot be parsed is discarded by redisplaying the stored value.
                    handler();
                    return;
                }
                var metadataProperty = GetProperty(key) as IDataSource;
                if (metadataProperty != null && metadataProperty.Source != null)
                {
                    var metadata = metadataProperty.Source;
                    // Example: with range 0 to 100, typing 150 stores 100.
                    value = Math.Min(Math.Max(value, metadata.Minimum), metadata.Maximum);
                }

                if (!Equals(GetValue(key), value) && !updatingTextBox && dirty)
                {
                    SetValue(key, value);
                }

                // Always refreshes, so the box shows the stored value (clamped or unchanged) after
                // validation.
                handler();
            });
        }
        /// <summary>
        /// Runs every stored callback, so a single change refreshes every bound control on the
        /// page.
        /// </summary>
        protected internal virtual void InvokeAllBindings()
        {
            foreach (var item in bindings)
            {
                item.Value.Callback();
            }
        }

        /// <summary>
        /// While this or its AppInfo is null, GetProperty and GetValue return null, so every bound
        /// control hides.
        /// </summary>
        public MainForm2 Profile { get; internal set; }

        /// <summary>
        /// The binding of the value in the document's profile: null when the profile has no such
        /// value, an IDataSource when the value has a range.
        /// </summary>
        protected object GetProperty(Slot key)
        {
            if (Profile == null || Profile.AppInfo == null)
                return null;
            return Profile.AppInfo.Profile.GetBinding(key);
        }

        /// <summary>
        /// Returns the raw stored object; the helpers cast it to double.
        /// </summary>
        protected object GetValue(Slot key)
        {
            if (Profile == null || Profile.AppInfo == null)
                return null;
            return Profile.AppInfo.Values.Get(key);
        }

        /// <summary>
        /// Stores the value in the document as one undoable step; doing and undoing it show the
        /// value again on this page.
        /// </summary>
        protected void SetValue(Slot key, double value)
        {
            // The old value is captured now so the undo action restores it, even if it was null.
            PropertyBag values = Profile.AppInfo.Values;
            object oldValue = values.Get(key);
            HistoryManager.Instance.RecordAction(
                () => { values.Set(key, value); InvokeAllBindings(); },
                () => { values.Set(key, oldValue); InvokeAllBindings(); });
        }

        /// <summary>
        /// Starts a history batch when a drag begins; the matching EndBatch is in OnSliderMouseUp.
        /// </summary>
        private void OnSliderMouseDown(object sender, MouseEventArgs e)
        {
            HistoryManager.Instance.BeginBatch();
        }

        private void OnSliderMouseUp(object sender, MouseEventArgs e)
        {
            HistoryManager.Instance.EndBatch();
        }

        internal static CheckState GetNewCheckState(ItemCheckEventArgs args, int key1, int key2)
        {
            return args.NewValue;
        }

        internal static int GetSegmentEnd(CalibrationTable table, int segment, int key1, int key2)
        {
            return table.GetSegmentEndAt(segment);
        }

        internal static Color PickColor(int key1, int key2)
        {
            return Color.Black;
        }

        internal static Keys GetKeyCode(PreviewKeyDownEventArgs e, int key1, int key2)
        {
            return e.KeyCode;
        }

        internal static Size GetSize(Control control, int key1, int key2)
        {
            return control.Size;
        }

        internal static double GetMinWidth(SizedNode node, int key1, int key2)
        {
            return node.MinWidth;
        }

        /// <summary>
        /// The base page returns the string produced by ItemPickerForm.DecodeCachedStringU; derived
        /// pages can override it.
        /// </summary>
        public virtual string Title
        {
            get
            {
                return ItemPickerForm.DecodeCachedStringU(1309960152);
            }
        }




        /// <summary>
        /// Wraps the combined delegate for one Slot; because it is a value type, Bind must store it
        /// back after each change.
        /// </summary>
        private struct ActionSlot
        {
            public Action Callback;
        }
    }
}
