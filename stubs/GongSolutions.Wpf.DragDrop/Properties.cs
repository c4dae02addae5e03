// Stand-in for GongSolutions.Wpf.DragDrop's XAML namespace (the library is not served here).
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]
