/*
 * Row view model for a special construction-package stack: it shows the package icon, exposes the
 * PDF source from the entity, and keeps the unit price editable.
 */
using System.Reactive.Linq;
using Reactive.Bindings;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public class SpecialConstructionPackageStackNodeViewModel : BranchStackNodeViewModel, IConstructionPackageViewModel
    {
        public IPDFSource PDFSource { get; private set; }
        public SpecialConstructionPackageStackEntity SpecialConstructionPackage => (SpecialConstructionPackageStackEntity)Stack;

        #region RpUnitPriceIsReadOnly

        /// <summary>
        /// Observable.Return(false) emits a single value, so the unit price is never read-only for
        /// this row.
        /// </summary>
        public override ReadOnlyReactivePropertySlim<bool> RpUnitPriceIsReadOnly { get; }
            = new ReadOnlyReactivePropertySlim<bool>(Observable.Return(false));

        #endregion

        public SpecialConstructionPackageStackNodeViewModel(IStackNode stackNode, bool isReport = false) : base(stackNode, isReport)
        {
            RpStackIconType.Value = StackIconType.SpecialConstructionPackage;
            // Read once, when the row is built.
            PDFSource = SpecialConstructionPackage.PDFSource;
        }

        /// <summary>
        /// Only the common checks apply, with no field requirements as in the unit-price row.
        /// </summary>
        public override bool IsEnableAddDatabase()
        {
            return IsEnabledAddDatabaseCommon();
        }
    }
}
