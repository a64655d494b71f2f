using System.Reflection;
#pragma warning disable 1591
[assembly: AssemblyTitle("AvailUI")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Avail")]
[assembly: AssemblyProduct("AvailUI")]
[assembly: AssemblyCopyright("Avail")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: Avail.UI.Config.ConfigurationAssembly]


#pragma warning restore 1591
