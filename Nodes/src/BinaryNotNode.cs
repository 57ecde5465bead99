/*
 * Maps each waveform sample value to one minus that value, so 0 becomes 1 and 0.25 becomes 0.75,
 * and yields a one-line description.
 */
using System.Collections.Generic;
using Mellenia.PluginApi;

namespace Nodes
{
	[TestNode ("BinaryNotOp")]
	[TestAddMenuItem ("Math\0Binary\0Not")]
	public class BinaryNotNode : WaveformNode
    {
        protected override double Transform(double value)
        {
            return 1 - value;
        }
        
        public override IEnumerable<string> Description
        {
            get { yield return PortUtilities.DecodeStringB (1081917169); }
        }
    }
}
