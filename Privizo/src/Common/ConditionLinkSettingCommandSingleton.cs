/*
 * Opens the condition link window of a price table row: the estimate's tree, the link buttons of
 * ConditionLinkEditViewModel, and "適用", which applies the pending links.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Privizo.Core.Entities.Stack;
using Privizo.Function.ConditionLink.View;
using Privizo.Function.ConditionLink.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Common
{
    /// <summary>
    /// A process-wide singleton whose Execute builds and shows a modal condition link window for
    /// one row; it keeps no state between calls.
    /// </summary>
    public sealed class ConditionLinkSettingCommandSingleton
    {
        /// <summary>
        /// Lazy creates the single instance on the first read of Instance and is thread-safe by
        /// default.
        /// </summary>
        static readonly Lazy<ConditionLinkSettingCommandSingleton> _instance = new Lazy<ConditionLinkSettingCommandSingleton>(() => new ConditionLinkSettingCommandSingleton());
        public static ConditionLinkSettingCommandSingleton Instance => _instance.Value;

        /// <summary>
        /// Private, so Instance is the only way to get the object.
        /// </summary>
        ConditionLinkSettingCommandSingleton()
        {
        }

        public void Execute(StackNodeViewModel stackNode)
        {
            // A row whose stack is not a price table gets no window; the method just returns.
            if (stackNode.Stack is not PriceTableStackEntity priceTable)
                return;

            var viewModel = new ConditionLinkEditViewModel(priceTable);
            var window = new Window
            {
                Title = "条件リンク",
                DataContext = viewModel,
                Owner = App.PrivizoMainWindow,
                ShowInTaskbar = false,
                Width = 800,
                Height = 600,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };

            var linkButton = new Button { Command = viewModel.RcSetLink };
            linkButton.SetBinding(ContentControl.ContentProperty, new Binding("RpLinkButtonName.Value"));
            var applyButton = new Button { Content = "適用" };
            // The window itself is handed to ApplyConditionLink, as it is to the override link
            // command below.
            applyButton.Click += (_, _) => viewModel.ApplyConditionLink(window);
            // IsCancel makes a click or Esc close the dialog with DialogResult false, with no
            // handler needed.
            var closeButton = new Button { Content = "閉じる", IsCancel = true };

            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(new Button { Content = "代価表へ移動", Command = viewModel.RcMoveToSelectPriceTable });
            buttons.Children.Add(linkButton);
            buttons.Children.Add(new Button { Content = "上書きリンク", Command = viewModel.RcSetOverrideLink, CommandParameter = window });
            buttons.Children.Add(applyButton);
            buttons.Children.Add(closeButton);
            // The button row is added first so it docks at the bottom; the tree view, added last,
            // fills the rest because LastChildFill defaults to true.
            DockPanel.SetDock(buttons, Dock.Bottom);

            var panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(new ConditionLinkTreeView());
            window.Content = panel;
            // ShowDialog blocks, so Execute returns only after the window closes.
            window.ShowDialog();
        }
    }
}
