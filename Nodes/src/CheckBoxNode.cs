namespace Nodes
{
    [Mellenia.PluginApi.TestNode("GuiCheckBox")]
    [Mellenia.PluginApi.TestAddMenuItem("GUI\0Check Box")]
    public class CheckBoxNode : BoolOptionNode
    {
        /// <summary>
        /// Sets the caption after the base constructor runs, so the base setup cannot overwrite
        /// it.
        /// </summary>
        public CheckBoxNode()
        {
            Text = IntegratorNode2.DecodeSixthTable(1796000963);
        }

        internal static double RoundDown(double value, int key1, int key2)
        {
            // The two integer arguments are ignored.
            return System.Math.Floor(value);
        }
    }
}
