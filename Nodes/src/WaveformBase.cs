using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Nodes
{
    /// <summary>
    /// Provides an ideal signal generator.
    /// </summary>
    public abstract class WaveformBase : IntegratorNode2
    {
        /// <summary>
        /// The input amplitude value
        /// </summary>
        private double? inputAmplitude;
        /// <summary>
        /// The input frequency value
        /// </summary>
        private double? inputFrequency;
        /// <summary>
        /// The input phase value
        /// </summary>
        private double? inputPhase;

        /// <summary>
        /// The amplitude
        /// </summary>
        private double amplitude;
        /// <summary>
        /// The frequency
        /// </summary>
        private double frequency;
        /// <summary>
        /// The phase shift
        /// </summary>
        private double phase;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformBase" /> class.
        /// </summary>
        public WaveformBase()
        {
            Amplitude = 1.0;
            Frequency = 1.0;
            Phase = 0.0;
        }

        /// <summary>
        /// Gets the amplitude.
        /// </summary>
        private double GetAmplitude()
        {
            // A value received on the Amplitude input overrides the configured amplitude until
            // Reset clears it.
            if (inputAmplitude == null)
            {
                return Amplitude;
            }

            return inputAmplitude.GetValueOrDefault();
        }

        /// <summary>
        /// Gets the frequency.
        /// </summary>
        /// <returns></returns>
        protected override double Rate()
        {
            // A value received on the Frequency input overrides the configured frequency until
            // Reset.
            if (inputFrequency == null)
            {
                return Frequency;
            }

            return inputFrequency.GetValueOrDefault();
        }

        /// <summary>
        /// Gets the phase.
        /// </summary>
        /// <returns></returns>
        private double GetPhase()
        {
            // A value received on the Phase input (in degrees) overrides the configured phase
            // until Reset.
            if (inputPhase == null)
            {
                return Phase;
            }

            return inputPhase.GetValueOrDefault();
        }

        /// <summary>
        /// Gets the step.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        protected override double ApplyStep(double value)
        {
            // Non-finite positions collapse to 0 so the waveform always gets an input in [0, 1).
            if (double.IsInfinity(value) || double.IsNaN(value))
            {
                return 0;
            }

            // Fractional part, also for negatives. For example, 2.3 gives 0.3 and -0.2 gives 0.8.
            return value - Math.Floor(value);
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public override void Reset()
        {
            // Dropping the overrides makes the configured amplitude, frequency and phase apply
            // again.
            base.Reset();

            inputAmplitude = null;
            inputFrequency = null;
            inputPhase = null;
        }

        /// <summary>
        /// Provides the value.
        /// </summary>
        /// <param name="endPoint">The end point.</param>
        /// <param name="value">The value.</param>
        public override void ProvideValue(TestEndPoint endPoint, double value)
        {
            // The base class sees every input first; only the three waveform inputs are captured
            // here.
            base.ProvideValue(endPoint, value);

            if (endPoint == TestEndPoints.Amplitude)
            {
                inputAmplitude = value;
            }
            else if (endPoint == TestEndPoints.Frequency)
            {
                inputFrequency = value;
            }
            else if (endPoint == TestEndPoints.Phase)
            {
                inputPhase = value;
            }
        }

        /// <summary>
        /// Queries the value.
        /// </summary>
        /// <param name="endPoint">The end point.</param>
        /// <returns></returns>
        public override double QueryValue(TestEndPoint endPoint)
        {
            double position = 0.0;

            if (endPoint == TestEndPoints.Value)
            {
                // Phase is in degrees, so 90 adds a quarter cycle: base 1.1 with phase 90 gives
                // position 0.35.
                position = this.ApplyStep(base.Integral + (this.GetPhase() / 360));
            }
            else
            {
                return base.QueryValue(endPoint);
            }

            // Amplitude scales the [-1, 1] waveform. A negative amplitude inverts it.
            return GetAmplitude() * Shape(position);
        }

        /// <summary>
        /// Deserializes the element.
        /// </summary>
        /// <param name="element">The element.</param>
        public override void Deserialize(XElement element)
        {
            // An explicit cast of a missing attribute throws, so all three attributes must be
            // present. The names must match Serialize.
            this.Amplitude = (double)element.Attribute("Amplitude");

            Frequency = (double)element.Attribute("Frequency");
            Phase = (double)element.Attribute("Phase");
        }

        /// <summary>
        /// Serializes the element.
        /// </summary>
        /// <param name="element">The element.</param>
        public override void Serialize(XElement element)
        {
            element.SetAttributeValue("Amplitude", this.Amplitude);

            element.SetAttributeValue("Frequency", Frequency);
            element.SetAttributeValue("Phase", Phase);
        }

        /// <summary>
        /// Shows the options.
        /// </summary>
        /// <returns></returns>
        public override void ShowOptions(IConfigGui gui)
        {
            // The field order here fixes the indexes read back below: amplitude, frequency, phase.
            var values = gui.ShowOptions(new OptionsQuery("Set " + DisplayName + " source level",
                                                   new IField[]
                                                    {
                                                        ToggleButtonNode.MakeNumericField(new TextBoxField("Amplitude", this.Amplitude), 227, 227),
                                                        ToggleButtonNode.MakeNumericField(new TextBoxField("Frequency", Frequency), 790, 790),
                                                        ToggleButtonNode.MakeNumericField(new TextBoxField("Phase", Phase), 266, 266),
                                                    }));

            // A null result means the dialog was dismissed, so nothing is recorded.
            if (values == null)
            {
                return;
            }

            //Amplitude
            gui.History.RecordSet(this, (double)((object[])values)[0], (WaveformBase node) => node.Amplitude, (WaveformBase node, double value) => node.Amplitude = value);
            //Frequency
            gui.History.RecordSet(this, (double)((object[])values)[1], (WaveformBase node) => node.Frequency, (WaveformBase node, double value) => node.Frequency = value);
            //Phase
            gui.History.RecordSet(this, (double)((object[])values)[2], (WaveformBase node) => node.Phase, (WaveformBase node, double value) => node.Phase = value);
        }

        /// <summary>
        /// Gets the end points.
        /// </summary>
        /// <value>
        /// The end points.
        /// </value>
        public override IEnumerable<TestEndPoint> AvailableInput
        {
            // These are the endpoints this node accepts values on. Amplitude, Frequency and Phase
            // feed the overrides in ProvideValue.
            get
            {
                yield return TestEndPoints.Amplitude;
                yield return TestEndPoints.Frequency;
                yield return TestEndPoints.Phase;
                yield return TestEndPoints.Enable;
                yield return TestEndPoints.Reset;
            }
        }

        /// <summary>
        /// Gets the end points.
        /// </summary>
        /// <value>
        /// The end points.
        /// </value>
        public override IEnumerable<TestEndPoint> AvailableOutput
        {
            get
            {
                yield return TestEndPoints.Value;
            }
        }

        /// <summary>
        /// Gets the summary of the source unit.
        /// </summary>
        /// <value>
        /// The summary of the source unit.
        /// </value>
        public override IEnumerable<string> Description
        {
            get
            {
                yield return DisplayName;

                // Wired settings are hidden because a live input replaces them at query time.
                if (!this.HasInputWired(TestEndPoints.Amplitude))
                {
                    yield return "Amplitude: " + this.Amplitude.ToString("f2");
                }

                if (!this.HasInputWired(TestEndPoints.Frequency))
                {
                    // Frequency is shown with three decimals and amplitude with two. Phase is
                    // shown to whole degrees.
                    yield return "Frequency: " + this.Frequency.ToString("f3") + " kHz";
                }

                if (!this.HasInputWired(TestEndPoints.Phase))
                {
                    yield return "Phase: " + this.Phase.ToString("f0") + "°";
                }
            }
        }

        /// <summary>
        /// Gets the amplitude.
        /// </summary>
        /// <value>
        /// The amplitude.
        /// </value>
        public double Amplitude
        {
            get { return amplitude; }
            set { amplitude = value; }
        }

        /// <summary>
        /// Gets the frequency.
        /// </summary>
        /// <value>
        /// The frequency.
        /// </value>
        public double Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }

        /// <summary>
        /// Gets the phase.
        /// </summary>
        /// <value>
        /// The phase.
        /// </value>
        public double Phase
        {
            get { return phase; }
            set { phase = value; }
        }

        /// <summary>
        /// The wave shape in [-1, 1] at a position in [0, 1) of one period.
        /// </summary>
        protected abstract double Shape(double position);

        /// <summary>
        /// The generator's name, shown in the header and the options title.
        /// </summary>
        protected abstract string DisplayName { get; }

        internal static void SetWriteTimeout(System.IO.Ports.SerialPort port, int milliseconds, int key1, int key2)
        {
            // The two integer arguments are ignored.
            port.WriteTimeout = milliseconds;
        }
    }
}
