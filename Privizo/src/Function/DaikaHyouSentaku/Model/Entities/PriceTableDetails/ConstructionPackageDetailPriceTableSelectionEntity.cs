/*
 * Common base for construction package detail selection entities; it records the detail type,
 * which each constructor sets once, either from the given value or from the source being copied.
 * The PDF source is excluded from Entity Framework mapping and is not carried into copies.
 */
using Privizo.Core.Inheritences;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Types;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails
{

    public abstract class ConstructionPackageDetailPriceTableSelectionEntity
        : BasePriceTableSelectionEntity, Core.Interfaces.Stack.IConstructionPackageDetailStack
    {
        /// <summary>
        /// 詳細区分
        /// </summary>
        public ConstructionPackageDetailTypeElement ConstructionPackageDetailType { get; } = new ConstructionPackageDetailTypeElement();

        [NotMapped]
        public IPDFSource PDFSource { get; set; }

        protected ConstructionPackageDetailPriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, ConstructionPackageDetailType detailType)
            : base(priceTableSelectionManager)
        {
            ConstructionPackageDetailType.Value = detailType;
        }

        /// <summary>
        /// Used by the derived snapshot copies; only the detail type is copied here, and the rest
        /// is left to the base copy constructor.
        /// </summary>
        protected ConstructionPackageDetailPriceTableSelectionEntity(ConstructionPackageDetailPriceTableSelectionEntity source, RegistrationInheritence inheritItem)
            : base(source, inheritItem)
        {
            ConstructionPackageDetailType.Value = source.ConstructionPackageDetailType.Value;
        }
    }
}
