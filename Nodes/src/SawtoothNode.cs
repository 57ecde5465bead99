/*
 * Gives the waveform base a sawtooth shape that ramps linearly from -1 to 1 over each unit of t.
 */
using System;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes {
  [TestAddMenuItem("Signals\0Sawtooth")]
  [TestNode("Sawtooth")]
  public class SawtoothNode : WaveformBase {

    protected override double Shape(double t) { 
      // The half-unit shift makes t=0 give 0 and t=0.5 give -1.
      double u = t - 0.5;
      u -= Math.Floor(u);
      return u * 2.0 - 1.0;
    }

    protected override string DisplayName {
      get { return Properties.Resources.SawtoothPulseGenerator_Fname; }
    }
  }
}
