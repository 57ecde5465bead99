/*
 * Maps a position within one period to a triangle value from -1 to 1, which WaveformBase scales by
 * amplitude; the quarter-period shift makes position 0 give 0, rising to the peak at 0.25.
 */
using Mono.Addins;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
using System;

namespace Nodes
{
    /// <summary>
    /// A signal provider.
    /// </summary>
    [TestAddMenuItem("Signals\0Triangle")]
    [TestNode("Triangle")]
    public class TriangleWaveform : WaveformBase
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        protected override double Shape(double x)
        {
            x = x + 0.25;
            x = x - Math.Floor(x);

            if (x >= 0.5)
            {
                // Folds the second half back (0.75 becomes 0.25), so the output falls after the
                // peak at 0.5.
                x = 1.0 - x;
            }

            return x * 4 - 1;
        }

        protected override string DisplayName { get { return "triangle.svg"; } }

        internal static int ParseInt(string text, int key1, int key2)
        {
            return int.Parse(text);
        }
    }
}
