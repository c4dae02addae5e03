/*
 * Supplies the price-table source popup with its target stack and a way to pull a price table's
 * PDF source from a stack node. GetTargetStack resolves the stack selected in the construction.
 * GetPriceTablePDFSource is static, so a caller can get a node's source without creating the
 * popup. RpPDFSource holds a price-table PDF source value for the popup.
 */
using Prism.Interactivity.InteractionRequest;
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.Stack;
using Privizo.Function.Popup.Bases.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;

namespace Privizo.Function.Popup.PriceTableCondition.ViewModel
{
    internal class PriceTableConditionPopupViewModel : PopupViewModelBase
    {
        public ReactiveProperty<PriceTablePDFSourceEntity> RpPDFSource { get; } = new ReactiveProperty<PriceTablePDFSourceEntity>();

        public PriceTableConditionPopupViewModel() : base()
        {
        }

        /// <summary>
        /// Returns null when no stack is selected; otherwise it returns whatever GetStack yields
        /// for the selected id, with no check on the stack's type.
        /// </summary>
        public override BaseStackEntity GetTargetStack()
        {
            var targetStackId = Core.CoreContext.Construction.RpSelectedStackId.Value;
            if (targetStackId is null)
            {
                return null;
            }

            return Core.CoreContext.Construction.StackNodes.GetStack(targetStackId);
        }


        /// <summary>
        /// Only Yardstick, MachineOperation and ConstructionPackage nodes are inspected; every
        /// other stack type yields null.
        /// </summary>
        public static PriceTablePDFSourceEntity GetPriceTablePDFSource(StackNodeViewModel node)
        {
            switch (node.RpStackType.Value)
            {
                case Types.StackType.Yardstick:
                case Types.StackType.MachineOperation:
                case Types.StackType.ConstructionPackage:
                    // For these three types the node is read as a PriceTableStackNodeViewModel,
                    // and the "as" on PDFSource turns a source of any other type into null.
                    var source = (node as PriceTableStackNodeViewModel).PDFSource as PriceTablePDFSourceEntity;
                    if (source is not null)
                    {
                        return source;
                    }

                    break;
            }

            return null;
        }
    }
}
