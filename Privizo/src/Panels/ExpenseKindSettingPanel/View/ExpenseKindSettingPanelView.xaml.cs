/*
 * Code-behind of the expense kind settings host panel; its constructor only loads the layout
 * defined in XAML.
 */
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Panels.ExpenseKindSettingPanel.View
{
  /// <summary>
  /// ExpenseKindSettingPanelView.xaml の相互作用ロジック
  /// </summary>
  public partial class ExpenseKindSettingPanelView : UserControl
  {
    public ExpenseKindSettingPanelView()
    {
      this.InitializeComponent();
    }
  }
}
