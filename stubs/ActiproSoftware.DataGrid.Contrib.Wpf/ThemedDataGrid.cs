// Stand-in for ActiproSoftware's ThemedDataGrid (not served here): WPF's DataGrid under Actipro's
// name and XAML namespace, with the two calls the project makes on it that WPF's DataGrid lacks.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/datagrid", "ActiproSoftware.Windows.Controls.DataGrid")]

namespace ActiproSoftware.Windows.Controls.DataGrid
{
    public class ThemedDataGrid : System.Windows.Controls.DataGrid
    {
    }

    public static class ThemedDataGridExtensions
    {
        /// <summary>The row of the item at the index, or null while that row is not generated (virtualized).</summary>
        public static DataGridRow GetRow(this System.Windows.Controls.DataGrid dataGrid, int index)
        {
            return (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
        }

        /// <summary>Scrolls the item into view once the grid's layout is up to date.</summary>
        public static void ScrollIntoViewEx(this System.Windows.Controls.DataGrid dataGrid, object item)
        {
            dataGrid.UpdateLayout();
            dataGrid.ScrollIntoView(item);
        }
    }
}

namespace ActiproSoftware.Windows.Controls.DataGrid.Cells
{
    // Imported by the project with nothing used from it; a namespace only exists once it holds a type.
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Windows.Controls.DataGrid.Columns
{
    // Imported by the project with nothing used from it.
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Windows.Controls.DataGrid.Models.Scrolling
{
    // Imported by the project with nothing used from it.
    internal static class NamespaceMarker
    {
    }
}
