using System;
namespace Mellenia.PluginApi
{
    /// <summary>
    /// An attribute that indicates that a test node can be added from the
    /// context menu shown by right-clicking on the graph window. Note that
    /// <see cref="TestPluginAttribute"/> must also be applied to your class.
    /// The menu item's text is taken from the <see cref="ITestNode.Description"/>
    /// property, and can have its parts broken out as described in the
    /// property's documentation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1019:DefineAccessorsForAttributeArguments")]
    public class TestAddMenuItemAttribute : Attribute
    {
        private string _description;
        /// <summary>
        /// Gets or sets the description of this test node type.
        /// </summary>
        public string Description
        {
            // Falls back to a library-supplied default text whenever no description was given, so
            // GetDescriptionParts never splits a null string.
            get { return _description ?? SerialPorts.PacketSerialHelper.m(505479873); }
            set { _description = value; }
        }

        /// <summary>
        /// Gets the result of parsing <see cref="Description"/>.
        /// </summary>
        /// <returns>The parsed result.</returns>
        public string[] GetDescriptionParts()
        {
            // Splits on the null character, because a new char array of length one holds a single
            // '\0'. A description with no '\0' therefore gives a one-element array holding the
            // whole text.
            return Description.Split(new char[1]);
        }

        private object[] _constructorParams;
        /// <summary>
        /// Gets or sets the parameters to pass to the constructor of the <see
        /// cref="ITestNode"/>-implementing class. <see langword="null"/> 
        /// will result in a parameterless constructor call.
        /// </summary>
        public object[] ConstructorParams
        {
            // Never returns null. An unset or null value yields the shared empty array, which
            // callers read as a request for the parameterless constructor.
            get { return _constructorParams ?? AnEmptyObjectArray; }
            set { _constructorParams = value; }
        }

        // An empty object array.
        private static readonly object[] AnEmptyObjectArray = new object[0];
        /// <summary>
        /// Instantiate.
        /// </summary>
        public TestAddMenuItemAttribute()
        {
        }

        /// <summary>
        /// Instantiate, specifying the menu item text.
        /// </summary>
        /// <param name="description">The menu item's text.</param>
        public TestAddMenuItemAttribute(string description)
        {
            // Goes through the property, so passing null here still gives the default text on
            // read.
            Description = description;
        }
    }
}
