/*
 * Shows the candidate list of the selected item in a modal window ("別の候補に更新"); the row the
 * user picks replaces the item, as the unknown-item list does.
 */
using System;
using System.Windows;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.Popup.UnknownList.View;
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Common
{
    public sealed class UpdateAnotherCandidateCommandSingleton
    {
        static readonly Lazy<UpdateAnotherCandidateCommandSingleton> _instance = new Lazy<UpdateAnotherCandidateCommandSingleton>(() => new UpdateAnotherCandidateCommandSingleton());
        public static UpdateAnotherCandidateCommandSingleton Instance => _instance.Value;

        UpdateAnotherCandidateCommandSingleton()
        {
        }

        public void Execute(StackNodeEntity stackNode)
        {
            using BaseStackNodeViewModel row = stackNode.Stack is IConstructionPackageDetailStack
                ? new ConstructionPackageDetailStackNodeViewModel(stackNode)
                : StackNodeViewModelFactory.Create(stackNode, false);

            // The list takes the selected item as the one to replace.
            var view = new UnknownListView { MeisaiData = row };
            var window = new Window
            {
                Title = "別の候補に更新",
                Content = view,
                Owner = App.PrivizoMainWindow,
                ShowInTaskbar = false,
                Width = 1000,
                Height = 700,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            view.ViewModelObj.RpIsExecuteStackReplace.Subscribe(execute =>
            {
                if (!execute)
                    return;
                view.ViewModelObj.SetSelectionToReplaceSource();
                view.ViewModelObj.ReplaceForWindow(view);
                window.Close();
            });
            window.ShowDialog();
        }
    }
}
