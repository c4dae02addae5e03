/*
 * Abstract base for system-unit-price selection entries that adds no members of its own; both
 * protected constructors pass their arguments unchanged to PriceTableSelectionEntity, so all state
 * and behaviour come from that base.
 */
using Privizo.Core.Inheritences;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases
{
    /// <summary>
    /// [単価表] システム単価 Price
    /// </summary>
    public abstract class SystemUnitPricePriceTableSelectionEntity
        : PriceTableSelectionEntity
    {


        /// <summary>
        /// Creates a new entry from a table constitution and its selection manager.
        /// </summary>
        protected SystemUnitPricePriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, UnitPriceTableConstitutionEntity unitPriceTableConstitutionEntity)
            : base(priceTableSelectionManager, unitPriceTableConstitutionEntity)
        {
        }

        /// <summary>
        /// Copy constructor; the parameter type means only another system-unit-price entry can be
        /// copied, and inheritItem goes to the base copy along with it.
        /// </summary>
        protected SystemUnitPricePriceTableSelectionEntity(SystemUnitPricePriceTableSelectionEntity source, RegistrationInheritence inheritItem)
            : base(source, inheritItem)
        {
        }
    }
}
