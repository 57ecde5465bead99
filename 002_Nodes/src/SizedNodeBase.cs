namespace Nodes
{
    /// <summary>
    /// Adds nothing to SizedNode. It only gives derived nodes a protected constructor.
    /// </summary>
    public abstract class SizedNodeBase : SizedNode
    {
        protected SizedNodeBase()
        {
        }
    }
}
