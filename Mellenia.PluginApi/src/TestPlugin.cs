using Mono.Addins;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Mellenia.PluginApi
{
    /// <summary>
    /// The base class to instantiate when implementing a test plugin.
    /// </summary>
    public class TestPlugin : ITestPlugin
    {
        /// <summary>
        /// Never null after construction, because the setter substitutes an empty sequence.
        /// </summary>
        private IEnumerable<TestEndPoint> _allEndPoints;
        /// <summary>
        /// Gets all available input and output end points for test nodes in this
        /// plugin.
        /// </summary>
        public virtual IEnumerable<TestEndPoint> AllEndPoints
        {
            get { return _allEndPoints; }
            // A null value is turned into an empty sequence, so readers of AllEndPoints never need
            // a null check.
            protected set { _allEndPoints = value ?? Enumerable.Empty<TestEndPoint>(); }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TestPlugin()
        {
            // Uses the null-to-empty rule in the setter to start with no end points.
            AllEndPoints = null;
        }

        /// <summary>
        /// Loads <see cref="AllEndPoints"/> from members of the specified type.
        /// </summary>
        /// <param name="endPointsType">The type with end point members. If
        /// <see langword="null"/>, the type of this plugin is used.</param>
        protected void LoadEndPointsFromType(Type endPointsType)
        {
            // Wraps the result read-only, so the list cannot be changed through AllEndPoints after
            // loading. A null type falls back to the runtime type of the plugin, which means a
            // subclass and not TestPlugin itself.
            AllEndPoints = new ReadOnlyCollection<TestEndPoint>(
                PluginHelper.EndPointsFromType(endPointsType ?? GetType()).ToList());
        }
    }
}
