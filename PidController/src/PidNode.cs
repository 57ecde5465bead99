/*
 * Implements a PID controller node. ProvideValue stores the latest setpoint and measurement,
 * Compute turns them into a command using the environment's time step, and QueryValue returns that
 * command. Reset clears the running state between runs. The gains and integral limits are saved as
 * XML attributes and edited through an options dialog that records each change in the GUI's
 * history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace PidController
{
    [TestNode("PIDSample")]
    [TestAddMenuItem("Control\0PID")]
    public class PidNode : TestNode
    {
        public PidNode()
        {
            Kp = 1.0;
            IntegralMinimum = -10.0;
            IntegralMaximum = 10.0;
        }

        public override void Compute()
        {
            base.Compute();

            double dt = Environment.DeltaT;

            // Positive when the measurement is below the setpoint.
            double e = _setpoint - _feedback;

            double p = Kp * e;

            // The integral stores the Ki-weighted sum, so a change to Ki only affects later
            // increments. For example, with integral 9.8, Ki 2, e 1 and dt 0.5, the sum is 10.8,
            // which the clamp cuts to 10 under the default limits.
            _integral = Math.Max(IntegralMinimum, Math.Min(IntegralMaximum,
                _integral + Ki * e * dt));

            // The derivative uses the change in error. It is zero on the first step after
            // construction or Reset, because there is no previous error yet. For example, with e
            // going from 2 to 3, Kd 0.5 and dt 0.1, d is 0.5 × 1 / 0.1 = 5.
            double d = _previousError.HasValue ? Kd * (e - _previousError.Value) / dt : 0.0;

            // Only the integral is clamped; the summed command is not limited.
            _result = p + _integral + d;

            _previousError = e;
        }

        public override void ProvideValue(TestEndPoint endPoint, double value)
        {
            base.ProvideValue(endPoint, value);
            // Endpoints other than these two only reach the base class.
            if (endPoint == PidEndPoints.Setpoint)
                _setpoint = value;
            else if (endPoint == PidEndPoints.Measurement)
                _feedback = value;
        }

        public override double QueryValue(TestEndPoint endPoint)
        {
            // Any endpoint other than Command is answered by the base class.
            return endPoint == PidEndPoints.Command 
                ? _result
                : base.QueryValue(endPoint);
        }

        public override void Reset()
        {
            base.Reset();
            // Clearing the previous error suppresses the derivative term on the next Compute.
            _previousError = null;
            _setpoint = _feedback = _integral = _result = 0.0;
        }

        public override void Deserialize(XElement root)
        {
            // All five attributes must be present and parse as doubles, or the explicit XAttribute
            // cast throws.
            Kp = (double)root.Attribute("Kp");
            Ki = (double)root.Attribute("Ki");
            Kd = (double)root.Attribute("Kd");
            IntegralMinimum = (double)root.Attribute("IntegralMinimum");
            IntegralMaximum = (double)root.Attribute("IntegralMaximum");
        }

        public override void Serialize(XElement root)
        {
            root.SetAttributeValue("Kp", Kp);
            root.SetAttributeValue("Ki", Ki);
            root.SetAttributeValue("Kd", Kd);
            root.SetAttributeValue("IntegralMinimum", IntegralMinimum);
            root.SetAttributeValue("IntegralMaximum", IntegralMaximum);
        }

        public override void ShowOptions(IConfigGui gui)
        {
            var fields = new IField[]
            {
                new TextBoxField("Kp (proportional):", Kp).MakeNumeric(),
                new TextBoxField("Ki (integral):", Ki).MakeNumeric(),
                new TextBoxField("Kd (derivative):", Kd).MakeNumeric(),
                new TextBoxField("Integral minimum:", IntegralMinimum).MakeNumeric(),
                new TextBoxField("Integral maximum:", IntegralMaximum).MakeNumeric()
            };

            var query = new OptionsQuery("Set PID Parameters", fields);
            var option = gui.ShowOptions(query);
            // A null result means the dialog was dismissed, so nothing is changed.
            if (option == null)
                return;

            // The option indexes follow the order of the fields array above.
            gui.History.RecordSet(this, (double)option[0], s => s.Kp, (s, v) => s.Kp = v);
            gui.History.RecordSet(this, (double)option[1], s => s.Ki, (s, v) => s.Ki = v);
            gui.History.RecordSet(this, (double)option[2], s => s.Kd, (s, v) => s.Kd = v);
            gui.History.RecordSet(this, (double)option[3], s => s.IntegralMinimum, (s, v) => s.IntegralMinimum = v);
            gui.History.RecordSet(this, (double)option[4], s => s.IntegralMaximum, (s, v) => s.IntegralMaximum = v);
        }

        public override IEnumerable<TestEndPoint> AvailableInput
        {
            get
            {
                yield return PidEndPoints.Setpoint;
                yield return PidEndPoints.Measurement;
            }
        }

        public override IEnumerable<TestEndPoint> AvailableOutput
        {
            get
            {
                yield return PidEndPoints.Command;
            }
        }

        public override IEnumerable<string> Description
        {
            get
            {
                yield return "PID Controller";
                yield return string.Format("Kp {0:0.####}, Ki {1:0.####}, Kd {2:0.####}",
                    Kp, Ki, Kd);
                // Unlike the gains, the limits are formatted without a pattern.
                yield return string.Format("Integral Limits: [{0}, {1}]",
                    IntegralMinimum, IntegralMaximum);
            }
        }

        public double Kp { get; set; }

        public double Ki { get; set; }

        public double Kd { get; set; }

        public double IntegralMinimum { get; set; }

        public double IntegralMaximum { get; set; }

        
        /// <summary>
        /// Null means no error has been computed since construction or Reset.
        /// </summary>
        private double? _previousError;

        private double _setpoint;

        private double _feedback;

        /// <summary>
        /// Clamped to [IntegralMinimum, IntegralMaximum] on each Compute.
        /// </summary>
        private double _integral;

        private double _result;
    }
}
