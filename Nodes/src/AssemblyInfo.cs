using System.Runtime.CompilerServices;
using Mono.Addins;

[assembly: Addin ("Nodes", "1.0")]
[assembly: AddinDependency ("Mellenia", "1.0")]
[assembly: InternalsVisibleTo ("Mellenia.Tests")]
