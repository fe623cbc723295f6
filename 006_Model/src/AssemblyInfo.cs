using System.Reflection;

[assembly: AssemblyVersion("19.0.3117.5999")]
[assembly: AssemblyTitle("Valraria.Model")]
