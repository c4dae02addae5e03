// Stand-in for Prism's namespaces that the project imports without using anything from them
// (Prism is not served here). A namespace only exists for the importing files once it holds a
// type, so each gets one internal marker.
namespace Prism { internal static class NamespaceMarker { } }
namespace Prism.Events { internal static class NamespaceMarker { } }
namespace Prism.Ioc { internal static class NamespaceMarker { } }
namespace Prism.Modularity { internal static class NamespaceMarker { } }
namespace Prism.Navigation { internal static class NamespaceMarker { } }
namespace Prism.Services.Dialogs { internal static class NamespaceMarker { } }
