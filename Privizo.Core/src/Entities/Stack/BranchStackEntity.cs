/*
 * A row that holds lower rows: besides its own values it carries the survey quantity, the survey
 * unit price that its total gives per survey quantity, and the total.
 */
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Core.Entities.Stack
{
    /// <summary>
    /// Adds survey and total amounts to StackEntity. The survey and total elements start empty, the
    /// three deduction-included prices start at 0, and the survey unit price formula starts at
    /// "{0}".
    /// </summary>
    public abstract class BranchStackEntity : StackEntity, IBranchStack
    {
        public QuantityElement SurveyQuantity { get; } = new QuantityElement(string.Empty);
        public UnitPriceElement SourceSurveyUnitPrice { get; } = new UnitPriceElement(string.Empty);
        public UnitPriceElement SurveyUnitPrice { get; } = new UnitPriceElement(string.Empty);
        public Element<string> SurveyUnitPriceRoundFormula { get; } = new Element<string>("{0}");
        public PriceElement TotalPrice { get; } = new PriceElement(string.Empty);
        public PriceElement DeductionIncludedPrice { get; } = new PriceElement(0);
        public PriceElement DeductionIncludedSurveyUnitPrice { get; } = new PriceElement(0);
        public PriceElement DeductionIncludedTotalPrice { get; } = new PriceElement(0);

        protected BranchStackEntity()
        {
        }

        /// <summary>
        /// StackEntity copies the common part. These values are copied only when the source is also
        /// a branch; otherwise they keep their starting values. Each element is this row's own
        /// get-only object and only its value is copied, so later edits to one row do not show in
        /// the other.
        /// </summary>
        protected BranchStackEntity(IStack stack) : base(stack)
        {
            if (stack is IBranchStack branch)
            {
                SurveyQuantity.Value = branch.SurveyQuantity.Value;
                SourceSurveyUnitPrice.Value = branch.SourceSurveyUnitPrice.Value;
                SurveyUnitPrice.Value = branch.SurveyUnitPrice.Value;
                SurveyUnitPriceRoundFormula.Value = branch.SurveyUnitPriceRoundFormula.Value;
                TotalPrice.Value = branch.TotalPrice.Value;
                DeductionIncludedPrice.Value = branch.DeductionIncludedPrice.Value;
                DeductionIncludedSurveyUnitPrice.Value = branch.DeductionIncludedSurveyUnitPrice.Value;
                DeductionIncludedTotalPrice.Value = branch.DeductionIncludedTotalPrice.Value;
            }
        }
    }
}
