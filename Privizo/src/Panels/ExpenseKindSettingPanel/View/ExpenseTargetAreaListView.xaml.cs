/*
 * Code-behind for the target-area list control, which does nothing beyond loading its XAML-defined
 * layout in its constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Privizo.Panels.ExpenseKindSettingPanel.ViewModel;

namespace Privizo.Panels.ExpenseKindSettingPanel.View
{
  /// <summary>
  /// ExpenseTargetAreaListView.xaml の相互作用ロジック
  /// </summary>
  public partial class ExpenseTargetAreaListView : UserControl
  {
    public ExpenseTargetAreaListView()
    {
      this.InitializeComponent();
    }
  }
}
