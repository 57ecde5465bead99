/*
 * A timer node that adds the frame time on each Compute and fires when the total reaches a
 * duration. The duration comes from the Period input if one has been provided, and from the saved
 * Duration setting otherwise. Edge is a one-tick pulse and Level is a latch. Enable, Reset and
 * Period arrive through ProvideValue, and the counters are read back through QueryValue.
 */
using System;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes {
  [TestAddMenuItem("Control\0Timer")]
  [TestNode("Timer")]
  public class TimerNode: TestNode {
    bool edge, level, resetRequested;
    private bool enabled = true;
    double accum = 0;
    /// <summary>
    /// Stays null until a Period value arrives and is cleared again by Reset, so until then the
    /// serialized duration is used.
    /// </summary>
    double? period = null;
    double duration = 0.0;

    public TimerNode() { duration = 1.0; }
    
    private double EffectiveDuration { 
      get {
        return period == null ? duration : (double) period;
      }
    }

    public double Duration {
      get { return duration; }
      set { duration = value; }
    }
    
    public override void Reset () {
      base.Reset ();
      resetRequested = level = edge = false;
      accum = 0;
      enabled = true;
      period = null;
    }

    public override void Compute() {
      base.Compute();
      double dt = (double) Environment.DeltaT;
      // While Reset is held true, this clears the latch and the count on every tick, but counting
      // still resumes in the same tick.
      if (resetRequested) {
        level = false;
        accum = 0;
      }
      // Cleared before the enable check, so Edge is high only on the tick the threshold is
      // crossed, even if the timer is then disabled.
      edge = false;
      if (! enabled)
        return;
        
      accum += dt;
      // With a duration of 1 and dt 0.3, the count goes 0.3, 0.6, 0.9, 1.2 and fires on the fourth
      // tick. Any overshoot past the threshold is discarded.
      if (accum >= EffectiveDuration)
      {
        accum = 0; 
        edge = level = true;
      }
    }

	public override void ProvideValue (TestEndPoint ep, double value) {
      base.ProvideValue (ep, value);
      if (ep == TestEndPoints.Enable)
          enabled = Graph.IsValueTrue(value);
      else if (ep == TestEndPoints.Reset) 
          resetRequested = Graph.IsValueTrue(value); 
      else if (ep == TestEndPoints.Period) 
          period = value;
	}
	
    public override double QueryValue (TestEndPoint ep)
    {
      if (ep == TestEndPoints.CountUp)
        return accum;
      if (ep == TestEndPoints.CountDown)
        return Math.Max(0.0, EffectiveDuration - accum);
      if (ep == TestEndPoints.Level)
        return level ? 1 : 0;
      if (ep == TestEndPoints.Edge)
        return edge ? 1 : 0;
      return base.QueryValue (ep); 
    }

    public override void Deserialize (XElement elem)
    {
      duration = (double) elem.Attribute(Properties.Resources.Timer_CompileSettings_duration);
    }

    public override void Serialize (XElement elem)
    {
      elem.SetAttributeValue(Properties.Resources.Timer_CompileSettings_duration, duration);
    }

    public override void ShowOptions(IConfigGui gui)
    {
      var values = gui.ShowOptions(new OptionsQuery(Properties.Resources.Timer_Settings, new IField[] { ToggleButtonNode.MakeNumericField(new TextBoxField(Properties.Resources.Scale, duration), 666, 666) }));
      // The new value is applied only when the dialog returns values, and it goes through the
      // history recorder, not a direct field write.
      if (values != null)
        gui.History.RecordSet(this, (double) values[0], _ => _.duration, (t,v) => t.duration = v);
    }
    public override System.Collections.Generic.IEnumerable<TestEndPoint> AvailableOutput { 
      get { 
        yield return TestEndPoints.Edge;
        yield return TestEndPoints.Level;
        yield return TestEndPoints.CountUp;
        yield return TestEndPoints.CountDown;
      } 
    }

    public override System.Collections.Generic.IEnumerable<TestEndPoint> AvailableInput { get {
            yield return TestEndPoints.Enable;
            yield return TestEndPoints.Reset;
            yield return TestEndPoints.Period;
      }
    }
    
    public override System.Collections.Generic.IEnumerable<string> Description {
      get {
        yield return Properties.Resources.Generator_Status_Description;
        // The period line is shown only when Period is not wired, because a wired Period would
        // override the stored duration.
        if (!HasInputWired(TestEndPoints.Period))
            yield return string.Format(Properties.Resources.Generator_Status_Description_Period, duration);      
      }
    }
  }
}
