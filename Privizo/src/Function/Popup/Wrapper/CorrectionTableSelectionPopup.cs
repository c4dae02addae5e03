/*
 * The correction table picker popup opens only through the overload that takes a cell table. The
 * overloads that take a node do nothing. A call while the popup is open closes it instead of
 * opening it.
 */
using System.Windows.Controls.Primitives;
using Privizo.Function.Popup.Correction.Model;
using Privizo.Function.Popup.Correction.View;
using Privizo.Function.Popup.Correction.View.Items.Tables;
using Privizo.Function.Popup.Wrapper.Bases;
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Function.Popup.Wrapper
{
    public class CorrectionTableSelectionPopup : BasePopup
    {
        public CorrectionTableSelectionPopup(System.Windows.Controls.Primitives.Popup popup) : base(popup)
        {
        }

        public override void Open(StackNodeViewModel node)
        {
        }

        public override void Open(Pages.Stack.Common.ViewModels.ConstructionPackageDetailStackNodeViewModel node)
        {
        }

        public override void Close()
        {
            ClosePopup();
        }

        public void Open(CorrectionCellValue[,] cellTable)
        {
            if (cellTable == null) return;

            if (Popup.IsOpen)
            {
                ClosePopup();
                return;
            }

            // The parent popup is recorded before opening, and focus is set when the view loads.
            ParentPopup = GetParentPopup();

            var view = new CorrectionTableView() { CellTable = cellTable };

            IsSetFocusOnLoad = true;

            OpenPopup(view);
        }
    }
}
