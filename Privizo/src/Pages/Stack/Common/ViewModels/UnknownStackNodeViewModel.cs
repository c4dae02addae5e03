/*
 * Screen model for a row that is not yet resolved: the row is read-only and shows the unknown
 * icon. Its unit price stays editable, and it reports whether candidate stacks are available.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Reactive.Bindings;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public class UnknownStackNodeViewModel : StackNodeViewModel
    {
        /// <summary>
        /// Casts without checking; the factory builds this class only for StackType.Unknown.
        /// </summary>
        private IUnknownStack Unknown => (IUnknownStack)Stack;
        public IPDFSource PDFSource => Unknown.PDFSource;

        #region ReadOnlyReactiveProperties

        /// <summary>
        /// Built from a single false value, so the unit price is never read-only for this row.
        /// </summary>
        public override ReadOnlyReactivePropertySlim<bool> RpUnitPriceIsReadOnly { get; } = new ReadOnlyReactivePropertySlim<bool>(Observable.Return(false), false);
        #endregion

        public UnknownStackNodeViewModel(IStackNode stackNode, bool isReport = false)
            : base(stackNode, isReport)
        {
            RpStackIconType.Value = StackIconType.UnKnown;
            RpIsReadOnly.Value = true;
            // The flag is true only when a unit price database exists and the candidate list is
            // non-null and non-empty. It is worked out once in the constructor.
            RpHasUnknownCandidate.Value = RpExistsUnitPriceKindDB.Value
                && Unknown.CandidateStacks != null
                && Unknown.CandidateStacks.Any();
        }
    }
}
