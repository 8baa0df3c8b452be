using System.Reflection;

[assembly: AssemblyTitle("Alnotor.Updating")]
[assembly: AssemblyVersion("1.0.0.0")]
