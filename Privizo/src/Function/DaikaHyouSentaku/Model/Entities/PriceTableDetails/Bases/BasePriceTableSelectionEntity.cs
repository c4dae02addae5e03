/*
 * Base for every price-table selection row, kept on the stack as a BaseStackEntity. A new row gets
 * a fresh Guid stack id, a required manager and two error statuses, with HasError and
 * HasErrorOrWarning set. It therefore counts as in error until later code clears those. The copy
 * constructor gives the copy its own id and stack type, and rebuilds each status as a new entity,
 * so changing one row's statuses does not touch the other's.
 */
using System;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Inheritences;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Stack;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases
{
    public abstract class BasePriceTableSelectionEntity : BaseStackEntity, IDisposable
    {
        public HasErrorElement HasError { get; } = new HasErrorElement();
        public HasErrorElement HasErrorOrWarning { get; } = new HasErrorElement();
        public IsHiddenElement IsHidden { get; } = new IsHiddenElement();
        public PriceTableSelectionManager PriceTableSelectionManager { get; }

        /// <summary>
        /// Sealed, so subclasses set the protected stackType field rather than override the
        /// property; the field defaults to None.
        /// </summary>
        public sealed override StackTypeElement StackType
        {
            get { return this.stackType; }
        }
        protected StackTypeElement stackType = new StackTypeElement(Privizo.Types.StackType.None);

        protected BasePriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager)
        {
            this.StackId = new StackIdElement(Guid.NewGuid());

            // A null manager throws ArgumentNullException before any status is added.
            this.PriceTableSelectionManager = priceTableSelectionManager ?? throw new ArgumentNullException();
            this.IsHidden = new IsHiddenElement(false);
            // Cleared first so the row holds exactly these two error statuses, whatever the base
            // class put in.
            this.Status.Clear();
            this.Status.Add(new StatusEntity(new StatusTypeElement(StatusType.EnumStatusType.Error), new StatusCodeElement("SP03001")));
            this.Status.Add(new StatusEntity(new StatusTypeElement(StatusType.EnumStatusType.Error), new StatusCodeElement("C00021")));

            this.HasError = new HasErrorElement(true);
            this.HasErrorOrWarning = new HasErrorElement(true);

        }

        protected BasePriceTableSelectionEntity(BasePriceTableSelectionEntity source, RegistrationInheritence inheritItem)
        {
            this.StackId = new StackIdElement(Guid.NewGuid());
            this.stackType = new StackTypeElement(source.StackType.Value);
            this.PriceTableSelectionManager = source.PriceTableSelectionManager;

            this.Status.Clear();
            foreach (var item in source.Status)
                this.Status.Add(new StatusEntity(new StatusTypeElement(item.StatusType.Value), new StatusCodeElement(item.StatusCode.Value)));
        }

        public abstract IBaseStack ResolveAsDocument(RegistrationInheritence inheritItem);
        public abstract BaseStackEntity ResolveAsStackEntity(RegistrationInheritence inheritItem);


        /// <summary>
        /// Empty hook for subclasses to release resources; the public Dispose calls it with true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {

        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
