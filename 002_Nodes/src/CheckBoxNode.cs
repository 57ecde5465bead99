namespace Nodes
{
    [Mellenia.PluginApi.TestNode("GuiCheckBox")]
    [Mellenia.PluginApi.TestAddMenuItem("GUI\0Check Box")]
    public class CheckBoxNode : BoolOptionNode
    {
        /// <summary>
        /// Sets the horizontal offset after the base constructor runs, so the base setup cannot
        /// overwrite it.
        /// </summary>
        public CheckBoxNode()
            : base()
        {
            this.OffsetX = IntegratorNode2.DecodeSixthTable(1796000963);
        }
    }
}
