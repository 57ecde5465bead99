using System;
using Mono.Addins;

namespace Mellenia.PluginApi
{
    /// <summary>
    /// An attribute that indicates that a test node implements from
    /// <see cref="ITestNode"/>, as well as <see cref="TestNode"/>.
    /// </summary>
    public class TestPluginAttribute : CustomExtensionAttribute
    {
    }
}
