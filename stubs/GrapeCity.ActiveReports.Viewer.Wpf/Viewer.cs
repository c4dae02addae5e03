// Stand-in for GrapeCity ActiveReports' WPF viewer (the library is not served here). No page can be
// laid out without the report engine, so the viewer shows a notice saying so in place of the
// report; its view model reports no pages.
using System;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.ActiveReports.Document;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
    public class Viewer : ContentControl, IDisposable
    {
        public Viewer()
        {
            DataContext = new ViewerViewModel();
        }

        public int CurrentPage { get; set; }

        public void LoadDocument(PageDocument document)
        {
            CurrentPage = 0;
            Content = new TextBlock
            {
                Text = "This report can't be shown: GrapeCity ActiveReports is not available in this build (stand-in).",
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(8),
            };
        }

        public void Dispose()
        {
            Content = null;
        }
    }
}

namespace GrapeCity.ActiveReports.Viewer.Wpf.Controls
{
    // Imported by the project with nothing used from it; a namespace only exists once it holds a type.
    internal static class NamespaceMarker
    {
    }
}

namespace GrapeCity.Viewer.Common.ViewModel
{
    /// <summary>The viewer's DataContext: toolbar state and the loaded document's page count.</summary>
    public class ViewerViewModel
    {
        public ToolbarModel Toolbar { get; } = new ToolbarModel();

        public ViewerModel Model { get; } = new ViewerModel();
    }

    public class ToolbarModel
    {
        public bool IsContinuous { get; set; }
    }

    public class ViewerModel
    {
        public DocumentModel Document { get; set; } = new DocumentModel();
    }

    public class DocumentModel
    {
        /// <summary>Always 0 here: no page is laid out without the report engine.</summary>
        public int PageCount { get; }
    }
}
