/*
 * Shared base for price-table rows. At construction it copies the conditions, dates, PDF source
 * and location breadcrumb from the row's price-table stack entity. It also binds the document and
 * condition-link fields as two-way synchronized properties, which are disposed with the row.
 * Command availability is layered. Reconfiguring needs a root price table, the unit-price
 * database, and conditions on this table or its descendants. Configuring also requires a temporary
 * table. Adding lower rows requires a non-temporary table, except for report construction
 * packages.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Model.DocumentRegistration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public abstract class PriceTableStackNodeViewModel : BranchStackNodeViewModel
    {
        public IPDFSource PDFSource { get; private set; }

        public IEnumerable<ConditionEntity> Conditions { get; }

        public DateTime UpdateDate { get; }

        public DateTime StatementYearMonth { get; }

        /// <summary>
        /// The cast throws InvalidCastException if the row's stack is not a PriceTableStackEntity.
        /// </summary>
        private PriceTableStackEntity PriceTable => (PriceTableStackEntity)this.Stack;

        public ReactivePropertySlim<string> RpDocument { get; }

        public ReactivePropertySlim<bool> RpIsConditionLinkSource { get; }

        public ReactivePropertySlim<Guid> RpConditionLinkStackGuid { get; }

        protected PriceTableStackNodeViewModel(IStackNode stackNode, bool isReport = false) : base(stackNode, isReport)
        {
            // A missing condition object yields an empty sequence, so Conditions is never null.
            this.Conditions = this.PriceTable.Condition?.Conditions.Clone() ?? Array.Empty<ConditionEntity>();
            this.UpdateDate = this.PriceTable.UpdateDate.Value;
            this.StatementYearMonth = this.PriceTable.StatementYearMonth.Value;
            // The two-way sync writes edits to RpDocument back to the entity's Document, and
            // entity changes flow back to RpDocument.
            this.RpDocument = this.PriceTable.Document.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            this.Location.CreateItems(this.PriceTable.Locations);
            this.PDFSource = this.PriceTable.PDFSource;

            this.RpIsConditionLinkSource = this.PriceTable.IsConditionLinkSource.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            this.RpConditionLinkStackGuid = this.PriceTable.ConditionLinkStackId.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
        }

        public override bool IsEnabledReconfigureCondition()
        {
            // All three conditions must hold. Conditions count when this table's condition list is
            // non-empty or the descendants flag is set.
            return this.PriceTable.IsRootPriceTable.Value
                && this.RpExistsUnitPriceKindDB.Value
                && ((this.PriceTable.Condition is not null && this.PriceTable.Condition.Conditions.Count() > 0) || this.PriceTable.IsDescendantsHasConditions.Value);
        }

        protected override bool IsEnabledConfigureCondition()
        {
            if (!this.IsEnabledReconfigureCondition())
                return false;

            // Configuring is a stricter form of reconfiguring: it is allowed only on temporary
            // tables.
            return this.PriceTable.IsTemporary.Value;
        }

        protected override bool IsEnabledLower()
        {
            // 帳票の建設パッケージは下位有りのため、下位に追加できないように。
            if (this.IsReport && this.PriceTable.StackType.Value == Types.StackType.ConstructionPackage)
                return false;

            // Temporary tables can never take lower rows. Non-temporary tables can, unless the
            // report construction-package case above applies.
            return !this.PriceTable.IsTemporary.Value;
        }

        public override bool IsEnableAddDatabase() => this.IsEnabledAddDatabaseCommon();

        /// <summary>
        /// An empty GUID means this table has no condition-link source.
        /// </summary>
        public bool HasLinkSource() => this.RpConditionLinkStackGuid.Value != Guid.Empty;

        public string GetDisplayStandardYear()
        {
            // Report rows resolve their standard against the report construction, and other rows
            // against the live construction.
            var construction = this.IsReport ? ReportCoreContext.Construction : CoreContext.Construction;
            var (priceTableStandard, _) = DocumentRegistrationUtility.GetStandardAndStandardCategory(construction, this.PriceTable);
            if (priceTableStandard != null)
                return Privizo.Common.Converter.FormatConverter.GetDisplayJapaneseCalendarYear(priceTableStandard.PriceTableStandardYear.Value, priceTableStandard.PriceTableStandardMonth.Value, priceTableStandard.PriceTableStandardRevision.Value);

            // With no standard found, the display year is empty.
            return string.Empty;
        }
    }
}
