/*
 * Represents the standard-area (survey) unit price of a composite package as a selection entity.
 * It is built either from a stored basic-unit-price row or from a plain decimal, and both paths
 * store the price as text. It cannot be resolved into a document or stack entity: both resolve
 * methods throw NotSupportedException, so callers must not ask it to resolve.
 */
using System;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Inheritences;
using Privizo.SQLite.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.ConstructionPackageItems
{
    /// <summary>
    /// 複合単価表の標準地単価(調査単価)
    /// </summary>
    public class ConstructionPackageStandardAreaPriceTableSelectionDetailEntity : BasePriceTableSelectionEntity
    {
        public string ReferenceStandardUnitPrice { get; }
        /// <summary>
        /// Starts empty and is not filled by either constructor.
        /// </summary>
        public UnitPriceElement StandardUnitPrice { get; } = new UnitPriceElement(string.Empty);

        public ConstructionPackageStandardAreaPriceTableSelectionDetailEntity(PriceTableSelectionManager priceTableSelectionManager, ConstructionPackageTokyoAreaBasicUnitPriceDBEntity standardArea)
            : base(priceTableSelectionManager)
        {
            if (null == standardArea)
                throw new ArgumentNullException();
            this.ReferenceStandardUnitPrice = standardArea.TokyoAreaBasicUnitPrice.ToString();
        }

        /// <summary>
        /// Needs no null check, since a decimal cannot be null; decimal ToString follows the
        /// current culture, so 1500.5m gives "1500.5" under a culture that uses a dot.
        /// </summary>
        public ConstructionPackageStandardAreaPriceTableSelectionDetailEntity(PriceTableSelectionManager priceTableSelectionManager, decimal standardAreaUnitPrice)
            : base(priceTableSelectionManager)
        {
            this.ReferenceStandardUnitPrice = standardAreaUnitPrice.ToString();
        }


        public override IBaseStack ResolveAsDocument(RegistrationInheritence inheritItem)
        {
            throw new NotSupportedException();
        }
        public override Privizo.Core.Entities.Stack.BaseStackEntity ResolveAsStackEntity(RegistrationInheritence inheritItem)
        {
            throw new NotSupportedException();
        }

    }
}
