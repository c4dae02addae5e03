/*
 * Backs a modal dialog for editing the notation code of the currently selected item. The
 * constructor fills read-only display values and the editable code from the selected item, or from
 * the first child of an area unit-price package. The OK and Cancel commands report the outcome
 * through CloseAction. CreateOpenCommand shows the dialog, starting from the code it is given if any,
 * and, only on OK, copies the edited code back to the item it was given.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.PropertyPanel.Common.View;
using Privizo.Model.Corrections;
using Privizo.Types;
using System.Linq;

namespace Privizo.Function.PropertyPanel.Common.ViewModel
{
    public class HyoukiyouCodeViewModel : BindableBase
    {
        public ReactiveCommand RcOKButton { get; } = new();
        public ReactiveCommand RcCancelButton { get; } = new();
        /// <summary>
        /// Set by the view; the OK and Cancel handlers call it without a null check, so it must be
        /// assigned before either button is used.
        /// </summary>
        public System.Action<bool> CloseAction { get; set; }

        public string Code { get; set; }
        public ReactivePropertySlim<string> RpHyoukiyouCode { get; } = new();
        public string Name { get; set; }
        public string Kikaku { get; set; }

        public HyoukiyouCodeViewModel()
        {
            RcOKButton.Subscribe(ClickOKButton);
            RcCancelButton.Subscribe(ClickCancelButton);

            var cm = App.RpConstructionManager.Value;
            var detailEstimate = cm.StackManager.Construction.StackNodes.GetStack(cm.StackManager.Construction.RpSelectedStackId.Value);
            if (detailEstimate is StackEntity stackEntity)
            {
                SetParam(stackEntity);
            }
            else if (detailEstimate is IConstructionPackageDetailEstimateAreaUnitPriceStack)
            {
                // If the package has no child, or its first child is not a StackEntity, every
                // field stays at its default.
                if (cm.StackManager.Construction.StackNodes.GetChildStacks(detailEstimate.StackId).FirstOrDefault() is StackEntity s)
                {
                    SetParam(s);
                }
            }
            else
            {
                // Any other type of selected item stops construction with this exception.
                throw new System.InvalidCastException("積上にキャスト不可");
            }
        }

        private void SetParam(StackEntity paramStack)
        {
            Code = paramStack.DisplayCode.Value;
            RpHyoukiyouCode.Value = paramStack.NotationCode.Value;
            Name = paramStack.Name.Value;
            // Sundry-expense items show the display name of their process type in place of a
            // standard name.
            if (paramStack is SundryExpenseStackEntity c)
            {
                Kikaku = c.SundryExpenseProcessType.Value.GetDisplayName();
            }
            else
            {
                Kikaku = paramStack.StandardName.Value;
            }
        }

        public void ClickOKButton()
        {
            CloseAction(true);
        }

        public void ClickCancelButton()
        {
            CloseAction(false);
        }

        public static ReactiveCommand CreateOpenCommand(IStack stack, string initializeHyoukiyouCode = null)
        {
            var command = new ReactiveCommand();
            command.Subscribe(() =>
            {
                HyoukiyouCode dialog = new(initializeHyoukiyouCode);
                dialog.ShowInTaskbar = false;
                dialog.Owner = App.PrivizoMainWindow;
                dialog.ShowDialog();

                // DialogResult is null when the window closes without setting a result; in that
                // case, and on false, the stack stays unchanged.
                if (dialog.DialogResult is { } result)
                {
                    if (result)
                    {
                        // Reads the edited value from the view model that the dialog uses as its
                        // DataContext.
                        var viewModel = dialog.DataContext as HyoukiyouCodeViewModel;
                        stack.NotationCode.Value = viewModel.RpHyoukiyouCode.Value;
                    }
                }
            });

            return command;
        }
    }
}
