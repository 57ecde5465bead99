using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle ("Mellenia")]
[assembly: AssemblyVersion ("1.0.0.0")]
[assembly: InternalsVisibleTo ("Mellenia.Tests")]
