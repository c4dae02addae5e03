/*
 * Builds the pending price-table entry from the estimate conditions and, when it is copied,
 * attaches candidate stacks found by display code. The constructor sets default names first, then
 * copies them into the editable values and loads the expense groupings from the stack manager.
 * ResolveAsDocument and ResolveAsStackEntity both clone the entry, wrap the clone in an
 * UnknownStackEntity, and pass the resolved code to GetCandidates. GetCandidates searches price
 * tables and basic unit prices separately, filtering each by kind and exact display code.
 */
using Privizo.Core.Entities.Stack;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Model.DocumentRegistration;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails
{
    /// <summary>
    /// 不明の見積取得金額情報
    /// </summary>
    public class UnknownPriceTableSelectionEntity : PriceTableSelectionEntity
    {
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="priceTableSelectionManager">見積取得金額選択マネージャー</param>
        /// <param name="unitPriceTableConstitutionEntity">積算条件</param>
        /// <param name="isExistsUpperConstructionPackageDetail">構成要素配下に施工パッケージ詳細が存在するか</param>
        public UnknownPriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, UnitPriceTableConstitutionEntity unitPriceTableConstitutionEntity,
            bool isExistsUpperConstructionPackageDetail)
            : base(priceTableSelectionManager, unitPriceTableConstitutionEntity)
        {
            // This guards the property reads below; the exception carries no parameter name.
            if (unitPriceTableConstitutionEntity == null)
                throw new ArgumentNullException();

            // 単価区分
            this.stackType = new Core.Elements.StackTypeElement(Privizo.Types.StackType.Unknown);

            // 積算条件が未入力の場合は、初期値の設定を行う
            if (unitPriceTableConstitutionEntity.ReferenceType == Privizo.Function.DaikaHyouSentaku.Model.Types.UnitPriceTableReferenceType.Unknown)
            {
                // The condition's own names are used only when its reference type is Unknown. A
                // null or empty Unit falls back to "式", so Unit "" becomes "式" while "m3" is kept.
                this.SetDefaultNames(unitPriceTableConstitutionEntity.ConstitutionName, unitPriceTableConstitutionEntity.ConstitutionStandardName,
                    string.IsNullOrEmpty(unitPriceTableConstitutionEntity.Unit) ? "式" : unitPriceTableConstitutionEntity.Unit);
            }
            else
            {
                // For any other reference type the parameterless overload is used, so the
                // condition's names are not passed.
                this.SetDefaultNames();
            }

            // The editable values start as copies of the defaults, so SetDefaultNames must run
            // before these assignments.
            this.Name.Value = this.DefaultName;
            this.StandardName.Value = this.DefaultStandardName;
            this.Unit.Value = this.DefaultUnit;
            this.Summary.Value = this.DefaultSummary;
            // The flag is passed through unchanged and decides which expense groupings are
            // offered.
            this.ExpenseKindAggregates = this.PriceTableSelectionManager.StackManager.GetAllExpenseKindAggregates(isExistsUpperConstructionPackageDetail);

            // 積算条件に単価が設定されている場合は、単価金額式を設定する
            if (unitPriceTableConstitutionEntity is OriginalUnitPriceTableConstitutionEntity)
            {
                // Only this condition subtype supplies a formula; for other types UnitPrice keeps
                // whatever the base constructor set.
                this.UnitPrice.Value = unitPriceTableConstitutionEntity.UnitPriceFormula;
            }
        }

        /// <summary>
        /// 初期化 (インスタンス複製用)
        /// </summary>
        /// <param name="source">複製元</param>
        /// <param name="inheritItem">継承アイテム</param>
        public UnknownPriceTableSelectionEntity(UnknownPriceTableSelectionEntity source, RegistrationInheritence inheritItem)
            : base(source, inheritItem)
        {
        }

        /// <summary>
        /// 複製して積算ドキュメントインターフェイスを返します
        /// </summary>
        /// <param name="inheritItem">複製アイテム</param>
        /// <returns>積算ドキュメントインターフェイスのインスタンス</returns>
        public override IBaseStack ResolveAsDocument(RegistrationInheritence inheritItem)
        {
            // Both resolution paths return the same kind of object, so a document copy also
            // receives candidates.
            return this.ResolveAsStackEntity(inheritItem);
        }

        /// <summary>
        /// 複製して積算スタックインターフェイスを返します
        /// </summary>
        /// <param name="inheritItem">複製アイテム</param>
        /// <returns>積算スタックインターフェイスのインスタンス</returns>
        public override BaseStackEntity ResolveAsStackEntity(RegistrationInheritence inheritItem)
        {
            // The copy constructor only forwards to the base, so this class adds no state of its
            // own to copy.
            var cloned = new UnknownPriceTableSelectionEntity(this, inheritItem);
            var result = new UnknownStackEntity(cloned);
            // DisplayCode is preferred, and NotationCode is used when DisplayCode is null or
            // empty. With DisplayCode "" and NotationCode "A-1", the search uses "A-1".
            var displayCode = string.IsNullOrEmpty(cloned.DisplayCode.Value) ? cloned.NotationCode.Value : cloned.DisplayCode.Value;

            // 複製元（不明）のキーワード補完伝票コード候補を複製先に設定
            if (!string.IsNullOrEmpty(displayCode))
                result.CandidateStacks = this.GetCandidates(displayCode);

            // If both codes are empty, CandidateStacks is left as UnknownStackEntity initialised
            // it.
            return result;
        }

        /// <summary>
        /// 指定されたキーワード補完伝票コードの伝票コード候補を返します
        /// </summary>
        /// <param name="displayCode">キーワード補完伝票コード</param>
        /// <returns>検索された伝票コード候補</returns>
        private IEnumerable<IStack> GetCandidates(string displayCode)
        {
            // This throws before any lookup if the manager or its StackManager is null.
            var stackManager = this.PriceTableSelectionManager?.StackManager ?? throw new Exception();
            var result = new List<IStack>();

            // 代価表を取得
            var priceTableKinds = new KeywordComplementItemKindType[]
            {
                KeywordComplementItemKindType.YARDSTICK,
                KeywordComplementItemKindType.MACHINE_OPERATION,
                KeywordComplementItemKindType.CONSTRUCTION_PACKAGE
            };
            // Price tables are filtered against the manager's current standard; the unit-price
            // lookup below takes no standard.
            var currentPriceTableStandardCore = this.PriceTableSelectionManager.PriceTableStandard.ToPriceTableStandardCore();
            // A match needs an allowed kind and an exactly equal display code. Each match becomes
            // a stack with SpecificStandard priority, tied to the currently selected stack id.
            var priceTables = stackManager.Construction.PriceTableAccessor.GetKeywordComplementPriceTables(currentPriceTableStandardCore)
                .Where(x => priceTableKinds.Contains(x.Kind) && x.DisplayCode == displayCode).
                Select(x => x.CreateStackByKeywordComplement(stackManager, PriceTableStandardPriorityType.SpecificStandard, stackManager.Construction.RpSelectedStackId.Value))
                .ToArray();
            // Price-table candidates come first in the result.
            result.AddRange(priceTables);

            // 単価を取得
            var basicUnitPriceKinds = new KeywordComplementItemKindType[]
            {
                KeywordComplementItemKindType.BASIC_UNIT_PRICE,
                KeywordComplementItemKindType.REGISTRATION_BASIC_UNIT_PRICE,
                KeywordComplementItemKindType.SYSTEM_UNIT_PRICE
            };
            // These are converted to stacks the same way as the price tables above.
            var basicUnitPrices = stackManager.Construction.BasicUnitPriceAccessor.GetKeywordComplementBasicUnitPrices()
                .Where(x => basicUnitPriceKinds.Contains(x.Kind) && x.DisplayCode == displayCode).
                Select(x => x.CreateStackByKeywordComplement(stackManager, PriceTableStandardPriorityType.SpecificStandard, stackManager.Construction.RpSelectedStackId.Value))
                .ToArray();
            result.AddRange(basicUnitPrices);

            // The result is an empty array when nothing matches, never null. Duplicates across the
            // two sources are kept.
            return result.ToArray();
        }
    }
}
