// Stands in for the WinUI XAML compiler (Microsoft.UI.Xaml.Markup.Compiler), which cannot run on Linux: its
// executable needs Windows' CLR metadata COM API and its in-process task does not load in this MSBuild.
// For each .xaml given as AdditionalFiles with an x:Class it emits what the compiler's .g.i.cs would hold for C#:
// the partial class (base type from the root element), a field per x:Name, InitializeComponent() that loads the
// XAML through Application.LoadComponent and looks the named elements up, and for an Application root the
// Program.Main the compiler emits. No x:Bind, no XamlTypeInfo: they matter only when WinUI runs. For XAML with
// {x:Bind} only the compiler's Bindings member is declared (left null, no binding code), so that code-behind
// calling Bindings.Update() compiles.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace WinUIXamlGenerator
{
    [Generator(LanguageNames.CSharp)]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        private const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string PresentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        // Namespaces the WinUI default XAML namespace maps to, in lookup order.
        private static readonly string[] DefaultNamespaces =
        {
            "Microsoft.UI.Xaml.Controls", "Microsoft.UI.Xaml.Controls.Primitives", "Microsoft.UI.Xaml",
            "Microsoft.UI.Xaml.Shapes", "Microsoft.UI.Xaml.Documents", "Microsoft.UI.Xaml.Media",
            "Microsoft.UI.Xaml.Media.Animation", "Microsoft.UI.Xaml.Media.Imaging", "Microsoft.UI.Xaml.Media.Media3D",
            "Microsoft.UI.Xaml.Input", "Microsoft.UI.Xaml.Navigation", "Microsoft.UI.Xaml.Automation",
        };

        private static readonly DiagnosticDescriptor InvalidXaml = new DiagnosticDescriptor(
            "WUIXG001", "XAML could not be read", "{0}: {1}", "WinUIXamlGenerator", DiagnosticSeverity.Warning, true);

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider
                .Where(f => f.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Combine(context.AnalyzerConfigOptionsProvider)
                .Select((pair, ct) => Parse(pair.Left, pair.Right, ct));

            var input = files.Collect()
                .Combine(context.CompilationProvider)
                .Combine(context.AnalyzerConfigOptionsProvider.Select((o, _) =>
                    o.GlobalOptions.TryGetValue("build_property.OutputType", out var t) ? t : ""));

            context.RegisterSourceOutput(input, (spc, data) =>
            {
                var compilation = data.Left.Right;
                var isLibrary = string.Equals(data.Right, "Library", StringComparison.OrdinalIgnoreCase);
                var hintNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (var xaml in data.Left.Left)
                {
                    if (xaml.Error != null)
                    {
                        spc.ReportDiagnostic(Diagnostic.Create(InvalidXaml, Location.None, xaml.Path, xaml.Error));
                        continue;
                    }

                    if (xaml.ClassName == null) continue;

                    // A class that writes its own InitializeComponent does not want the compiler's.
                    var existing = compilation.GetTypeByMetadataName(xaml.ClassName);
                    if (existing != null && existing.GetMembers("InitializeComponent").Any()) continue;

                    var uri = "ms-appx:///" + (isLibrary ? compilation.AssemblyName + "/" : "") + xaml.RelativePath;
                    var source = Emit(xaml, uri, compilation);
                    var hint = xaml.ClassName;
                    for (var i = 2; !hintNames.Add(hint); i++) hint = xaml.ClassName + i;
                    spc.AddSource(hint + ".g.cs", SourceText.From(source, Encoding.UTF8));
                }
            });
        }

        private sealed class XamlFile
        {
            public string Path = "";
            public string RelativePath = "";
            public string? Error;
            public string? ClassName;
            public string? ClassModifier;
            public TypeRef Root;
            public string? RootName;
            public bool UsesXBind;
            public List<(string Name, TypeRef Type, string Modifier)> Names = new List<(string, TypeRef, string)>();
        }

        private struct TypeRef
        {
            public string XmlNamespace;
            public string LocalName;
        }

        private static XamlFile Parse(AdditionalText file, Microsoft.CodeAnalysis.Diagnostics.AnalyzerConfigOptionsProvider options,
            System.Threading.CancellationToken ct)
        {
            var result = new XamlFile { Path = file.Path };
            var fileOptions = options.GetOptions(file);
            string relative;
            if (!fileOptions.TryGetValue("build_metadata.AdditionalFiles.Link", out relative) || string.IsNullOrEmpty(relative))
            {
                options.GlobalOptions.TryGetValue("build_property.ProjectDir", out var projectDir);
                relative = MakeRelative(file.Path, projectDir);
            }

            result.RelativePath = relative.Replace('\\', '/');

            var text = file.GetText(ct)?.ToString();
            if (text == null) return result;

            XDocument document;
            try
            {
                document = XDocument.Parse(text);
            }
            catch (Exception e)
            {
                result.Error = e.Message;
                return result;
            }

            var root = document.Root!;
            result.ClassName = (string?)root.Attribute(XName.Get("Class", XamlNs));
            if (result.ClassName == null) return result;

            result.ClassModifier = (string?)root.Attribute(XName.Get("ClassModifier", XamlNs));
            result.RootName = (string?)root.Attribute(XName.Get("Name", XamlNs)) ?? (string?)root.Attribute("Name");
            result.UsesXBind = text.Contains("{x:Bind");
            result.Root = new TypeRef { XmlNamespace = root.Name.NamespaceName, LocalName = root.Name.LocalName };

            foreach (var element in root.DescendantsAndSelf())
            {
                if (element.Name.LocalName.Contains(".") || InsideTemplate(element)) continue;

                var name = (string?)element.Attribute(XName.Get("Name", XamlNs))
                           ?? (element.Name.NamespaceName == PresentationNs ? (string?)element.Attribute("Name") : null);
                if (string.IsNullOrEmpty(name) || result.Names.Any(n => n.Name == name)) continue;

                var modifier = (string?)element.Attribute(XName.Get("FieldModifier", XamlNs)) ?? "private";
                result.Names.Add((name!, new TypeRef { XmlNamespace = element.Name.NamespaceName, LocalName = element.Name.LocalName },
                    modifier.ToLowerInvariant()));
            }

            return result;
        }

        // Names inside a DataTemplate, ControlTemplate, ItemsPanelTemplate... belong to each instance of the
        // template, not to the page: the compiler makes no field for them.
        private static bool InsideTemplate(XElement element)
        {
            for (var parent = element.Parent; parent != null; parent = parent.Parent)
            {
                var local = parent.Name.LocalName;
                if (!local.Contains(".") && local.EndsWith("Template", StringComparison.Ordinal)) return true;
            }

            return false;
        }

        private static string MakeRelative(string path, string? directory)
        {
            if (string.IsNullOrEmpty(directory)) return System.IO.Path.GetFileName(path);
            var full = System.IO.Path.GetFullPath(path);
            var dir = System.IO.Path.GetFullPath(directory!).TrimEnd('/', '\\') + System.IO.Path.DirectorySeparatorChar;
            return full.StartsWith(dir, StringComparison.OrdinalIgnoreCase)
                ? full.Substring(dir.Length)
                : System.IO.Path.GetFileName(path);
        }

        private static string ResolveType(TypeRef type, Compilation compilation)
        {
            var ns = type.XmlNamespace;
            if (ns.StartsWith("using:", StringComparison.Ordinal)) return "global::" + ns.Substring(6) + "." + type.LocalName;

            if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                return "global::" + ns.Substring(14).Split(';')[0] + "." + type.LocalName;
            }

            if (ns == PresentationNs)
            {
                foreach (var candidate in DefaultNamespaces)
                {
                    if (compilation.GetTypeByMetadataName(candidate + "." + type.LocalName) != null)
                    {
                        return "global::" + candidate + "." + type.LocalName;
                    }
                }

                return "global::Microsoft.UI.Xaml.Controls." + type.LocalName;
            }

            // x:String, x:Double... and unknown namespaces.
            return type.LocalName switch
            {
                "String" => "string",
                "Double" => "double",
                "Int32" => "int",
                "Boolean" => "bool",
                _ => "object",
            };
        }

        private static string Emit(XamlFile xaml, string uri, Compilation compilation)
        {
            var dot = xaml.ClassName!.LastIndexOf('.');
            var ns = dot < 0 ? null : xaml.ClassName.Substring(0, dot);
            var name = dot < 0 ? xaml.ClassName : xaml.ClassName.Substring(dot + 1);
            var baseType = ResolveType(xaml.Root, compilation);
            var isApplication = baseType == "global::Microsoft.UI.Xaml.Application";
            var modifier = string.IsNullOrEmpty(xaml.ClassModifier) ? "" : xaml.ClassModifier!.ToLowerInvariant() + " ";

            var sb = new StringBuilder();
            sb.AppendLine("// <auto-generated> by WinUIXamlGenerator (stand-in for the WinUI XAML compiler) from " + xaml.RelativePath + " </auto-generated>");
            sb.AppendLine("#nullable disable");
            sb.AppendLine("#pragma warning disable CS0169, CS0649 // Bindings: no x:Bind code is generated");
            if (ns != null) sb.Append("namespace ").Append(ns).AppendLine(" {");
            sb.Append("    ").Append(modifier).Append("partial class ").Append(name).Append(" : ").AppendLine(baseType);
            sb.AppendLine("    {");
            foreach (var field in xaml.Names)
            {
                sb.Append("        ").Append(field.Modifier).Append(' ').Append(ResolveType(field.Type, compilation))
                    .Append(' ').Append(field.Name).AppendLine(";");
            }

            sb.AppendLine("        private bool _contentLoaded;");
            if (xaml.UsesXBind)
            {
                sb.Append("        private I").Append(name).AppendLine("_Bindings Bindings;");
                sb.Append("        private interface I").Append(name).AppendLine("_Bindings");
                sb.AppendLine("        {");
                sb.AppendLine("            void Initialize();");
                sb.AppendLine("            void Update();");
                sb.AppendLine("            void StopTracking();");
                sb.AppendLine("        }");
            }
            sb.AppendLine();
            sb.AppendLine("        [global::System.CodeDom.Compiler.GeneratedCode(\"WinUIXamlGenerator\", \"1.0\")]");
            sb.AppendLine("        public void InitializeComponent()");
            sb.AppendLine("        {");
            sb.AppendLine("            if (_contentLoaded) return;");
            sb.AppendLine("            _contentLoaded = true;");
            sb.Append("            global::Microsoft.UI.Xaml.Application.LoadComponent(this, new global::System.Uri(\"").Append(uri).AppendLine("\"));");
            if (xaml.Names.Count > 0)
            {
                sb.AppendLine("            var __root = (object)this as global::Microsoft.UI.Xaml.FrameworkElement");
                sb.AppendLine("                ?? ((object)this as global::Microsoft.UI.Xaml.Window)?.Content as global::Microsoft.UI.Xaml.FrameworkElement;");
                foreach (var field in xaml.Names)
                {
                    sb.Append("            ").Append(field.Name).Append(" = (").Append(ResolveType(field.Type, compilation)).Append(')')
                        .Append(field.Name == xaml.RootName ? "(object)this;" : "__root?.FindName(\"" + field.Name + "\");")
                        .AppendLine();
                }
            }

            sb.AppendLine("        }");
            sb.AppendLine("    }");

            if (isApplication)
            {
                sb.AppendLine();
                sb.AppendLine("#if !DISABLE_XAML_GENERATED_MAIN");
                sb.AppendLine("    public static class Program");
                sb.AppendLine("    {");
                sb.AppendLine("        [global::System.Runtime.InteropServices.DllImport(\"Microsoft.ui.xaml.dll\")]");
                sb.AppendLine("        private static extern void XamlCheckProcessRequirements();");
                sb.AppendLine();
                sb.AppendLine("        [global::System.STAThread]");
                sb.AppendLine("        static void Main(string[] args)");
                sb.AppendLine("        {");
                sb.AppendLine("            XamlCheckProcessRequirements();");
                sb.AppendLine("            global::WinRT.ComWrappersSupport.InitializeComWrappers();");
                sb.AppendLine("            global::Microsoft.UI.Xaml.Application.Start((p) =>");
                sb.AppendLine("            {");
                sb.AppendLine("                var context = new global::Microsoft.UI.Dispatching.DispatcherQueueSynchronizationContext(");
                sb.AppendLine("                    global::Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread());");
                sb.AppendLine("                global::System.Threading.SynchronizationContext.SetSynchronizationContext(context);");
                sb.Append("                new ").Append(name).AppendLine("();");
                sb.AppendLine("            });");
                sb.AppendLine("        }");
                sb.AppendLine("    }");
                sb.AppendLine("#endif");
            }

            if (ns != null) sb.AppendLine("}");
            return sb.ToString();
        }
    }
}
