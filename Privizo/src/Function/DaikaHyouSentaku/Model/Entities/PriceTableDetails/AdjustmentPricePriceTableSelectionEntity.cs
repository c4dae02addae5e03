/*
 * Builds a fixed adjustment-amount detail row and turns it into a stored record. The first
 * constructor fills every display field itself, and the second copies an existing row through the
 * base class. Resolving as a document simply reuses the stack-entity conversion, so both outputs
 * are the same AdjustmentPriceStackEntity, which carries only the price.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.SQLite.DBEntities;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails
{
    /// <summary>
    /// 調整金額明細
    /// </summary>
    public class AdjustmentPricePriceTableSelectionEntity
        : PriceTableSelectionEntity
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="priceTableSelectionManager">明細管理者</param>
        /// <param name="constitutionSequence">構成Seq</param>
        public AdjustmentPricePriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, string unitPrice, short constitutionSequence)
            : base(priceTableSelectionManager, null)
        {
            // The base constructor received null as its second argument, so the row's stack type
            // is set here.
            this.stackType = new StackTypeElement(Privizo.Types.StackType.AdjustmentPrice);
            // The default names must be registered before the lines below copy DefaultName,
            // DefaultStandardName, DefaultUnit and DefaultSummary into the editable fields.
            SetDefaultNames("調整金額", string.Empty, "式", null);
            DisplayCode.Value = string.Empty;
            Name.Value = DefaultName;
            StandardName.Value = DefaultStandardName;
            Unit.Value = DefaultUnit;
            Summary.Value = DefaultSummary;
            // Quantity is fixed at "1", so the price equals the unit price. For example, a
            // unitPrice of "5000" gives a Price of "5000". Both are copied as strings and not
            // computed.
            Quantity.Value = "1";
            UnitPrice.Value = unitPrice;
            Price.Value = unitPrice;
            ConstitutionSequence.Value = constitutionSequence;
            // Status is cleared and both error flags are set to false, so a new adjustment row
            // starts with no errors or warnings.
            Status.Clear();
            HasError.Value = false;
            HasErrorOrWarning.Value = false;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">source</param>
        /// <param name="inheritItem">明細に受け渡す情報</param>
        public AdjustmentPricePriceTableSelectionEntity(AdjustmentPricePriceTableSelectionEntity source, RegistrationInheritence inheritItem)
            : base(source, inheritItem)
        { }

        /// <summary>
        /// ドキュメントとして解決
        /// </summary>
        /// <param name="inheritItem"></param>
        /// <returns></returns>
        public override IBaseStack ResolveAsDocument(RegistrationInheritence inheritItem)
        {
            // The document form is the same entity that ResolveAsStackEntity returns.
            return this.ResolveAsStackEntity(inheritItem);
        }

        /// <summary>
        /// Stackエンティティとして解決
        /// </summary>
        /// <param name="inheritItem"></param>
        /// <returns></returns>
        public override BaseStackEntity ResolveAsStackEntity(RegistrationInheritence inheritItem)
        {
            // Only Price is copied. Name, unit, quantity and constitution sequence are not carried
            // into the stack entity.
            return new AdjustmentPriceStackEntity()
            {
                Price = { Value = this.Price.Value },
            };
        }
    }
}
