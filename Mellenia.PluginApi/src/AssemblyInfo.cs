using System.Runtime.CompilerServices;
using Mono.Addins;

[assembly: AddinRoot ("Mellenia", "1.0")]
[assembly: InternalsVisibleTo ("Mellenia")]
[assembly: InternalsVisibleTo ("Mellenia.Tests")]
