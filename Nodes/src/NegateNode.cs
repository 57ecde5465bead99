/*
 * Node whose Transform returns the negation of each value, so 0.5 becomes -0.5, registered through
 * the Math menu attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Mellenia.PluginApi;

namespace Nodes {
 [TestAddMenuItem("Math\0"+"Negate")]
 [TestNode("NegateOp")]
 public class NegateNode : WaveformNode {
  protected override double Transform(double value)
  {return -value;}
  public override IEnumerable<string> Description {get {
   yield return PortUtilities.DecodeStringB(1081917145);
  }}
  internal static string ReadValue(XAttribute attribute, int key1, int key2)
  {return (string)attribute;}
 }
}
