/*
 * Implements a latching on/off graph node. ProvideValue stores the Become0 and Become1 inputs,
 * Compute compares them with OffThreshold and OnThreshold to set one stored state, and QueryValue
 * reports that state on Output as 0 or 1. When neither input reaches its threshold, the state
 * keeps its previous value. Both thresholds are saved as XML attributes and edited through the
 * options dialog.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
using Mellenia.PluginApi.SerialPorts;

namespace Nodes
{
    [TestNode("OnOff")]
    [TestAddMenuItem("Control\0On/Off")]
    public class OnOffNode : TestNode
    {
        double become0Input, become1Input;
        /// <summary>
        /// Latched output state, where false reports 0 and true reports 1.
        /// </summary>
        bool last;

        public OnOffNode()
        {
            // Both thresholds stay at 0.5 until Deserialize or ShowOptions replaces them.
            OnThreshold = 0.5;
            OffThreshold = 0.5;
        }

        public override void Reset()
        {
            base.Reset();
            // The stored inputs are cleared as well as the state, so with positive thresholds a
            // Compute before any new ProvideValue leaves the output at 0.
            become0Input = become1Input = 0;
            last = false;
        }

        public override void Compute()
        {
            base.Compute();

            // Reaching OffThreshold on the Become0 input drives the output to 0.
            if (become0Input >= OffThreshold)
                last = false;
            // This is checked after the off test, so the on input wins when both reach their
            // thresholds: with both thresholds at 0.5, inputs of 0.7 and 0.6 set false and then
            // true, giving 1.
            if (become1Input >= OnThreshold)
                last = true;
        }

        public override double QueryValue(TestEndPoint device)
        {
            if (device == TestEndPoints.Output)
            {
                if (last == false)
                    return 0;
                else
                    return 1;
            }
            // Any other end point is answered by the base class.
            return base.QueryValue(device);
        }

        public override void ProvideValue(TestEndPoint device, double val)
        {
            // The base class sees every value before the two known inputs are stored, and values
            // for other end points are only passed to it.
            base.ProvideValue(device, val);
            if (device == TestEndPoints.Become0)
                become0Input = val;
            else if (device == TestEndPoints.Become1)
                become1Input = val;
        }

        public override void Deserialize(XElement element)
        {
            // The explicit XAttribute-to-double cast throws when the attribute is missing or is
            // not a number, so both attributes must be present.
            OnThreshold = (double)element.Attribute("OnThreshold");
            OffThreshold = (double)element.Attribute("OffThreshold");
        }

        public override void Serialize(XElement element)
        {
            element.SetAttributeValue("OnThreshold", OnThreshold);
            element.SetAttributeValue("OffThreshold", OffThreshold);
        }

        public override void ShowOptions(IConfigGui gui)
        {
            object[] res = gui.ShowOptions(new OptionsQuery("Edit On/Off Properties",
                new IField[] { ToggleButtonNode.MakeNumericField(new TextBoxField("Output: 0 -> 1 Threshold", OnThreshold), 361, 361), ToggleButtonNode.MakeNumericField(new TextBoxField("Output: 1 -> 0 Threshold", OffThreshold), 187, 187) }));
            // A null result leaves both thresholds unchanged.
            if (res == null) return;

            // res[0] and res[1] follow the order of the fields above, and each new value goes
            // through gui.History.RecordSet with a getter and setter instead of being assigned
            // directly.
            gui.History.RecordSet<OnOffNode, double>(this, (double)res[0], m => m.OnThreshold, (m, n) => m.OnThreshold = n);
            gui.History.RecordSet<OnOffNode, double>(this, (double)res[1], m => m.OffThreshold, (m, n) => m.OffThreshold = n);
        }

        public override IEnumerable<TestEndPoint> AvailableInput
        {
            get
            {
                yield return TestEndPoints.Become0;
                yield return TestEndPoints.Become1;
            }
        }

        public override IEnumerable<TestEndPoint> AvailableOutput
        {
            get
            {
                yield return TestEndPoints.Output;
            }
        }

        public override IEnumerable<string> Description
        {
            get
            {
                yield return "On/Off";
                yield return "Output 0 -> 1 At: " + OnThreshold.ToString();
                yield return "Output 1 -> 0 At: " + OffThreshold.ToString();
            }
        }

        public double OnThreshold
        {
            get;
            set;
        }

        public double OffThreshold
        {
            get;
            set;
        }
    }
}
