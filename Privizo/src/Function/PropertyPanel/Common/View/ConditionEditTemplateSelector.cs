/*
 * Chooses the property panel's condition-reconfigure template based on whether the item's stack
 * node allows reconfiguring its conditions.
 */
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Common.View
{
    /// <summary>
    /// 条件再設定ボタンの表示状態を各DataTemplateに当てはめるセレクタ
    /// </summary>
    public class ConditionEditTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ConditionEditEnabledTemplate { get; set; }
        public DataTemplate ConditionEditDisabledDueToNoConditionsTemplate { get; set; }
        public DataTemplate ConditionEditDisabledDueToChildTemplate { get; set; }

        /// <summary>
        /// DataTemplate選定
        /// </summary>
        /// <param name="item">StackNodeViewModelを継承するViewModel</param>
        /// <param name="container">コントロール</param>
        /// <returns>各プロパティ画面に適用させるDataTemplate（StaticResource）</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The result is null when the item is not a BaseCommonViewModel or has no stack node
            // view model.
            StackNodeViewModel stackNodeViewModel = (item as BaseCommonViewModel)?.StackNodeVM;

            // Only a non-null node whose IsEnabledReconfigureCondition returns true gets the
            // enabled template. Every other case, including null, gets the child-disabled
            // template.
            return stackNodeViewModel != null && stackNodeViewModel.IsEnabledReconfigureCondition() ?
                ConditionEditEnabledTemplate : ConditionEditDisabledDueToChildTemplate;
        }
    }
}
