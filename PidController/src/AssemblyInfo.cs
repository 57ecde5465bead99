using Mono.Addins;

[assembly: Addin ("PidController", "1.0")]
[assembly: AddinDependency ("Mellenia", "1.0")]
