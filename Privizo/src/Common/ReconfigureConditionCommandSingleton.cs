/*
 * Opens the condition reselection window ("条件再設定") for a price table row; the window replaces
 * the price table itself when the user confirms.
 */
using System;
using Privizo.Core;
using Privizo.Function.PropertyPanel.Common.View;
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Common
{
    public sealed class ReconfigureConditionCommandSingleton
    {
        static readonly Lazy<ReconfigureConditionCommandSingleton> _instance = new Lazy<ReconfigureConditionCommandSingleton>(() => new ReconfigureConditionCommandSingleton());
        public static ReconfigureConditionCommandSingleton Instance => _instance.Value;

        ReconfigureConditionCommandSingleton()
        {
        }

        public void Execute(StackNodeViewModel stackNode)
        {
            using var dialog = new JyoukenSaisentaku(stackNode.StackId, CoreContext.Construction.StackNodes.GetStackNode(stackNode.StackId))
            {
                Owner = App.PrivizoMainWindow,
                ShowInTaskbar = false,
            };
            dialog.ShowDialog();
        }
    }
}
