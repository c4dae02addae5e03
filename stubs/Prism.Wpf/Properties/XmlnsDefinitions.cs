// Stand-in for Prism.Wpf's XAML namespace (Prism is not served here): maps http://prismlibrary.com/
// to the namespaces whose attached properties XAML sets (ViewModelLocator, RegionManager, InteractionRequestTrigger).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Interactivity.InteractionRequest")]
