/*
 * Code-behind for a user control that has an empty grid and only loads its XAML; FilterSelectView
 * places it above its buttons.
 */
using System.Windows;
using Privizo.Function.Common.ViewModel;

namespace Privizo.Function.Common.View
{
    /// <summary>
    /// FilterSelectControl.xaml の相互作用ロジック
    /// </summary>
    public partial class FilterSelectControl
    {
        public FilterSelectControl()
        {
            InitializeComponent();
        }
    }
}
