using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("Security")]
[assembly: AssemblyProduct("Security")]
[assembly: AssemblyVersion("1.1.0.0")]
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
[assembly: InternalsVisibleTo("Security.Tests")]
