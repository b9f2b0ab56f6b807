using System;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

[assembly: ComVisibleAttribute(false)]
[assembly: AssemblyTitle("SelraTix.Updater.UI")]
[assembly: AssemblyProduct("SelraTix.Updater.UI")]
[assembly: NeutralResourcesLanguage("en")]
[assembly: AssemblyVersion("26.4.9803.0")]
[assembly: AssemblyFileVersion("26.4.9803.0")]
[assembly: AssemblyInformationalVersion("26.4.9803.0")]
