/*
 * Base for nodes that map a single number. The Value input stores the latest number, and
 * ComputeValue passes it through the subclass's Transform to produce the Result output. Reset sets
 * the stored input to zero, so Transform sees 0 until a new value is provided.
 */
using System.Collections.Generic;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes {
  public abstract class WaveformNode: ValueNode {    
    private double currentValue;

    public override void Reset ()   {
      base.Reset ();
      currentValue = 0;
    }
    
    public override void ProvideValue(TestEndPoint ep, double value)   {
      base.ProvideValue (ep, value);
      if (ep == TestEndPoints.Value) {
        currentValue = value;
      }
    }
            
    public override double ComputeValue()   {
      // Transform runs on every ComputeValue call, so it should give the same result for the same
      // stored input.
      return Transform(currentValue);
    }
        
    protected override TestEndPoint OutputEndPoint { 
      get { return TestEndPoints.Result; }
    }

    public override IEnumerable<TestEndPoint> AvailableInput { 
      get { yield return TestEndPoints.Value; }
    }

    protected double LastInput {
      get { return currentValue; }
    }
    
    protected abstract double Transform(double value);
  }
}
