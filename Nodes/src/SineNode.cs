/*
 * Produces a sine wave: Shape treats phase in cycles and scales it by 2π, so phase 0.25 gives 1.
 */
using System;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
namespace Nodes
{
	[TestAddMenuItem("Signals\0Sine")]
	[TestNode("Sine")]
	public class SineNode : WaveformBase
	{
		protected override double Shape(double ph)
		{
			return Math.Sin(ph * 6.283185307179586);
		}
		protected override string DisplayName
		{
			get
			{
				return "Sine";
			}
		}
	}    
}
