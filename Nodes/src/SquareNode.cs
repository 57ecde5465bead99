/*
 * Produces a square waveform by mapping each value from the base class to +1 or -1 against a duty
 * cycle given in percent. A duty cycle arriving on the wired input overrides the stored DutyCycle
 * property until Reset. The options dialog edits amplitude, frequency, phase and duty cycle,
 * recording each change through the history. Serialization adds the duty cycle to what the base
 * class stores.
 */
using System;
using System.Collections.Generic;
using Mellenia.PluginApi;
using System.Xml.Linq;
using Mellenia.PluginApi.Options;

namespace Nodes
{
    [TestNode("Square")]
	[TestAddMenuItem("Signals\0Square")]
	public class SquareNode : WaveformBase
    {
        /// <summary>
        /// This stays null until a value arrives on the duty-cycle input, and while it is null the
        /// DutyCycle property applies.
        /// </summary>
        double? _receivedDutyCycle = null;

        double _dutyCycle = 50;
        /// <summary>
        /// The duty cycle in percent, defaulting to 50.
        /// </summary>
        public double DutyCycle
        {
            get { return _dutyCycle; }
            set { _dutyCycle = value; }
        }

	    public override void Reset()
	    {
	        base.Reset();
	        // After a reset the stored property applies again until a new input value arrives.
	        _receivedDutyCycle = null;
	    }

	    protected override string DisplayName
        {
            get { return "A*sign(sin(A*A*pi + P*A))"; }
        }

	    double GetDutyCycleInEffect()
	    {
	        if (_receivedDutyCycle != null)
	            return _receivedDutyCycle.Value;
	        return DutyCycle;
	    }

	    public override void ProvideValue(TestEndPoint outputName, double Value)
	    {
	        // The base class sees every value first, and only duty-cycle values are kept here.
	        base.ProvideValue(outputName, Value);
	        if (outputName == TestEndPoints.DutyCycle)
	            _receivedDutyCycle = Value;
	    }

        protected override double Shape(double value)
	    {
            // For example, with a duty cycle of 50, a value of 0.3 gives 30 < 50 and so +1, while
            // 0.6 gives 60 and so -1.
            return ((value * 100 < GetDutyCycleInEffect()) ? 1 : -1);
		}

		public override IEnumerable<string> Description
        {
            get
            {
                foreach (var label in base.Description)
                    yield return label;
                // The stored duty cycle is listed only while the input is unwired, because a wired
                // input overrides it.
                if (!HasInputWired(TestEndPoints.DutyCycle))
                    yield return "Duty cycle: " + DutyCycle.ToString("0.##") + " %";
            }
        }

        public override IEnumerable<TestEndPoint> AvailableInput
        {
            get
            {
                yield return TestEndPoints.Amplitude;
                yield return TestEndPoints.Frequency;
                yield return TestEndPoints.Phase;
                yield return TestEndPoints.DutyCycle;
                yield return TestEndPoints.Enable;
                yield return TestEndPoints.Reset;
            }
        }

        public override void ShowOptions(IConfigGui config)
        {
            object[] res =
                config.ShowOptions(
                    new OptionsQuery("Enter oscillator parameters",
                        ToggleButtonNode.MakeNumericField(new TextBoxField("Amplitude", Amplitude), 144, 144),
                        ToggleButtonNode.MakeNumericField(new TextBoxField("Frequency", Frequency), 383, 383),
                        ToggleButtonNode.MakeNumericField(new TextBoxField("Phase", Phase), 697, 697),
                        ToggleButtonNode.MakeNumericField(new TextBoxField("DutyCycle", DutyCycle), 82, 82)
                               )
                );
            // A null result leaves every parameter and the history unchanged.
            if (res == null)
                return;
            // The result indices follow the order of the fields in the query. Each value is
            // recorded separately with a getter and a setter.
            config
                .History
                .RecordSet(this, (double)res[0], it => it.Amplitude, (it, v) => it.Amplitude = v);
            config
                .History
                .RecordSet(this, (double)res[1], it => it.Frequency, (it, v) => it.Frequency = v);
            config
                .History
                .RecordSet(this, (double)res[2], it => it.Phase, (it, v) => it.Phase = v);
            config
                .History
                .RecordSet(this, (double)res[3], it => it.DutyCycle, (it, v) => it.DutyCycle = v);
        }

	    public override void Serialize(XElement element)
        {
            base.Serialize(element);
            element.SetAttributeValue("m", DutyCycle);
        }

        public override void Deserialize(XElement element)
        {
            base.Deserialize(element);
            // If the "m" attribute is missing, the duty cycle falls back to 50, the same as the
            // field default.
            DutyCycle = (double?)element.Attribute("m") ?? 50.0;
        }
    }
}
