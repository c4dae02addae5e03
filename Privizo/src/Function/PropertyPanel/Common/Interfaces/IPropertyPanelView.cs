/*
 * A view shown in the property panel, whose tab control the panel keeps on the same tab.
 */
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Common.Interfaces
{
    public interface IPropertyPanelView
    {
        TabControl PropertyTabControl { get; }
    }
}
