namespace Mellenia.PluginApi
{
    /// <summary>
    /// A data structure representing a simulation math end point. These are
    /// used to reference input and output ports on your test nodes.
    /// </summary>
    public sealed class TestEndPoint
    {
        /// <summary>
        /// The private constructor forces creation through New, which rejects null values.
        /// </summary>
        private TestEndPoint()
        {
        }

        /// <summary>
        /// Creates a new <see cref="TestEndPoint"/>.
        /// </summary>
        /// <param name="name">The end point's name.</param>
        /// <param name="description">The end point's description.</param>
        /// <returns>The end point.</returns>
        public static TestEndPoint New(string name, string description)
        {
            // Both fields are checked before the object exists, so a TestEndPoint never holds a
            // null name or description.
            PluginHelper.CheckForNull(name);
            PluginHelper.CheckForNull(description);
            var result = new TestEndPoint();
            result.Name = name;
            result.Description = description;
            return result;
        }

        private string _description;
        /// <summary>
        /// Gets a description of the end point.
        /// </summary>
        public string Description
        {
            get { return _description; }
            // The setter is private, so an end point cannot change after New. This makes it
            // suitable as a shared, fixed reference.
            private set { _description = value; }
        }

        private string _name;
        /// <summary>
        /// Gets the name of the end point.
        /// </summary>
        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }
    }
}
