using System.Reflection;

[assembly: AssemblyCompany(ThisAssembly.AssemblyCompany)]
[assembly: AssemblyProduct(ThisAssembly.AssemblyProduct)]
[assembly: AssemblyCopyright(ThisAssembly.AssemblyCopyright)]
[assembly: AssemblyConfiguration(ThisAssembly.AssemblyConfiguration)]
[assembly: AssemblyVersion(ThisAssembly.AssemblyVersion)]
[assembly: AssemblyFileVersion(ThisAssembly.AssemblyFileVersion)]
[assembly: AssemblyInformationalVersion(ThisAssembly.AssemblyInformationalVersion)]
