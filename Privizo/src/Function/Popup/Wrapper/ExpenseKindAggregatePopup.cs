/*
 * The expense-kind summary popup is toggled here. A call while it is open only closes it, and
 * otherwise a new summary view opens for stacks that pass IsExpenseKindAggregateTarget.
 */
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Function.Popup.ExpenseKindAggregates.View;
using Privizo.Function.Popup.Wrapper.Bases;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;

namespace Privizo.Function.Popup.Wrapper
{
    public class ExpenseKindAggregatePopup : BasePopup
    {
        public ExpenseKindAggregatePopup(System.Windows.Controls.Primitives.Popup popup) : base(popup)
        {
        }

        public override void Open(StackNodeViewModel node)
        {
            // The open check comes before the null check, so even a null node closes an open
            // popup.
            if (Popup.IsOpen)
            {
                ClosePopup();
                return;
            }

            if (node == null) { return; }
            if (!IsExpenseKindAggregateTarget(node.StackId)) { return; }

            var view = new ExpenseKindAggregatePopupView() { IsPopup = true };

            OpenPopup(view);
        }

        public override void Open(Pages.Stack.Common.ViewModels.ConstructionPackageDetailStackNodeViewModel node)
        {
            if (Popup.IsOpen)
            {
                ClosePopup();
                return;
            }

            if (node == null) { return; }
            if (!IsExpenseKindAggregateTarget(node.StackId)) { return; }

            var view = new ExpenseKindAggregatePopupView() { IsPopup = true };

            OpenPopup(view);
        }

        public override void Close()
        {
            ClosePopup();
        }

        /// <summary>
        /// The stack is looked up by id. Basic unit price types and Classification are excluded,
        /// and every other type, including Yardstick, shows the summary.
        /// </summary>
        private bool IsExpenseKindAggregateTarget(StackIdElement stackId)
        {
            var s = CoreContext.Construction.StackNodes.GetStack(stackId);

            switch (s.StackType.Value)
            {
                case StackType.BasicUnitPrice:
                case StackType.SpecialBasicUnitPrice:
                case StackType.OriginalBasicUnitPrice:
                case StackType.RegistrationBasicUnitPrice:
                case StackType.Classification:
                    return false;
                default:
                    return true;
            }
        }
    }
}
