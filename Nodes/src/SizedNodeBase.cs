namespace Nodes
{
    /// <summary>
    /// Gives derived nodes a protected constructor and writes the size attributes SizedNode reads.
    /// </summary>
    public abstract class SizedNodeBase : SizedNode
    {
        protected SizedNodeBase()
        {
        }

        /// <summary>
        /// Writes the four attributes SizedNode.Deserialize requires, under the names it reads.
        /// </summary>
        public override void Serialize(System.Xml.Linq.XElement element)
        {
            base.Serialize(element);
            element.SetAttributeValue("polarityX", OffsetX);
            element.SetAttributeValue("polarityY", OffsetY);
            element.SetAttributeValue("sensitivity", Width);
            element.SetAttributeValue("deadZone", Height);
        }
    }
}
