/*
 * Base for price-table rows that are branches of the stack and carry survey pricing: source and
 * working survey unit prices, a round formula, quantity, total and deduction-included amounts. The
 * copy constructor hands off to the base copy first. It then copies the survey values into this
 * instance's own elements, so edits to the copy do not reach the source.
 */
using Privizo.Core.Elements;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases
{
    /// <summary>
    /// 単価表項目基本エンティティ
    /// </summary>
    public abstract class BranchPriceTableSelectionEntity : PriceTableSelectionEntity, IBranchStack
    {
        /// <summary>
        /// 控除計上単価
        /// </summary>
        public PriceElement DeductionIncludedPrice { get; private set; } = new PriceElement(0);
        /// <summary>
        /// 調査単価.
        /// </summary>
        public UnitPriceElement SourceSurveyUnitPrice { get; } = new UnitPriceElement(string.Empty);
        /// <summary>
        /// 調査単価
        /// </summary>
        public UnitPriceElement SurveyUnitPrice { get; } = new UnitPriceElement(string.Empty);
        /// <summary>
        /// 調査単価端数処理計算式.
        /// </summary>
        public Element<string> SurveyUnitPriceRoundFormula { get; } = new Element<string>("{0}");
        /// <summary>
        /// 控除計上調査単価
        /// </summary>
        public PriceElement DeductionIncludedSurveyUnitPrice { get; private set; } = new PriceElement(0);
        /// <summary>
        /// 調査数量
        /// </summary>
        public QuantityElement SurveyQuantity { get; } = new QuantityElement(string.Empty);
        /// <summary>
        /// 控除計上金合計
        /// </summary>
        public PriceElement DeductionIncludedTotalPrice { get; private set; } = new PriceElement(0);
        /// <summary>
        ///金合計
        /// </summary>
        public PriceElement TotalPrice { get; } = new PriceElement(string.Empty);
        /// <summary>
        /// Plain string counterpart of SurveyUnitPriceRoundFormula, also defaulting to the bare
        /// placeholder "{0}"; subclasses can set it.
        /// </summary>
        public string SourceSurveyUnitPriceRoundFormula { get; protected set; } = "{0}";

        /// <summary>
        /// Hands the manager and constitution entity to PriceTableSelectionEntity; all survey
        /// fields start from their initializers.
        /// </summary>
        protected BranchPriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, UnitPriceTableConstitutionEntity unitPriceTableConstitutionEntity)
            :base(priceTableSelectionManager, unitPriceTableConstitutionEntity)
        {

        }

        /// <summary>
        /// An empty source quantity is copied as "1", so a copied row always has a quantity: ""
        /// becomes "1" while "3" stays "3". The deduction-included amounts are not copied, so a
        /// copy starts with them at 0 from their initializers.
        /// </summary>
        protected BranchPriceTableSelectionEntity(BranchPriceTableSelectionEntity source, RegistrationInheritence inheritItem)
            :base(source, inheritItem)
        {
            //単価
            this.SourceSurveyUnitPrice.Value = source.SourceSurveyUnitPrice.Value;
            //単価
            this.SurveyUnitPrice.Value = source.SurveyUnitPrice.Value;
            //単価計算式
            this.SurveyUnitPriceRoundFormula.Value = source.SurveyUnitPriceRoundFormula.Value;
            //数量
            this.SurveyQuantity.Value = string.IsNullOrEmpty(source.SurveyQuantity.Value) ? "1" : source.SurveyQuantity.Value;
            //金額
            this.TotalPrice.Value = source.TotalPrice.Value;

            // Copied as a string reference; strings are immutable, so the copy stays independent.
            this.SourceSurveyUnitPriceRoundFormula = source.SourceSurveyUnitPriceRoundFormula;
        }
    }

}
