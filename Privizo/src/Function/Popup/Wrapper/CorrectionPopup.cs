/*
 * Opening and closing of the correction editor popup is controlled here, and each call acts as a
 * toggle. If the popup is already open, Open only closes it. Otherwise it opens a new correction
 * view, but only for stack types listed in IsCorrectionTarget. For a construction package detail
 * node, the decision uses the type of the package's first child stack.
 */
using System.Linq;
using System.Windows.Controls.Primitives;
using Privizo.Core;
using Privizo.Function.Popup.Correction.View;
using Privizo.Function.Popup.Wrapper.Bases;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;

namespace Privizo.Function.Popup.Wrapper
{
    public class CorrectionPopup : BasePopup
    {
        public CorrectionPopup(System.Windows.Controls.Primitives.Popup popup) : base(popup)
        {
        }

        public override void Open(StackNodeViewModel node)
        {
            // A null node does nothing, and it does not close a popup that is already open.
            if (node == null) { return; }

            if (Popup.IsOpen)
            {
                ClosePopup();
                return;
            }

            if (!IsCorrectionTarget(node.RpStackType.Value)) { return; }

            var view = new CorrectionPopupView() { IsPopup = true };

            OpenPopup(view);
        }

        public override void Open(Pages.Stack.Common.ViewModels.ConstructionPackageDetailStackNodeViewModel node)
        {
            if (node == null) { return; }

            if (Popup.IsOpen)
            {
                ClosePopup();
                return;
            }

            // Only the first child stack is considered. For example, a package whose first child
            // is a Yardstick stack opens the editor, and a package with no children does nothing.
            var stack = CoreContext.Construction.StackNodes.GetChildStacks(node.StackId).FirstOrDefault();
            // The child must be a StackEntity with a correction target type, or the popup stays
            // closed.
            if (stack == null || !(stack is Core.Entities.Stack.StackEntity childStack) || !IsCorrectionTarget(childStack.StackType.Value)) { return; }

            var view = new CorrectionPopupView() { IsPopup = true };

            OpenPopup(view);
        }

        /// <summary>
        /// The listed types return true, and every other stack type returns false.
        /// </summary>
        private static bool IsCorrectionTarget(StackType stackType)
        {
            switch (stackType)
            {
                case StackType.Classification:
                case StackType.Yardstick:
                case StackType.SpecialYardstick:
                case StackType.OriginalYardstick:
                case StackType.MachineOperation:
                case StackType.SpecialMachineOperation:
                case StackType.OriginalMachineOperation:
                case StackType.ConstructionPackage:
                case StackType.SpecialConstructionPackage:
                case StackType.OriginalConstructionPackage:
                case StackType.BasicUnitPrice:
                case StackType.SpecialBasicUnitPrice:
                case StackType.OriginalBasicUnitPrice:
                case StackType.RegistrationBasicUnitPrice:
                case StackType.Unknown:
                    return true;
                default:
                    return false;
            }
        }

        public override void Close()
        {
            ClosePopup();
        }
    }
}
