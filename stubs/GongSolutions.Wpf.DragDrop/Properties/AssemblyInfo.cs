// Stand-in for gong-wpf-dragdrop (the package is not served here): maps its XAML namespace onto the
// stand-in's CLR namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]
[assembly: XmlnsPrefix("urn:gong-wpf-dragdrop", "dd")]
