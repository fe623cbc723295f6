// Stand-in for the MaConfigLib COM interop assembly: version attributes only.
using System.Reflection;

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
