/*
 * Wraps the price table hierarchy rows; the list is null until it is assigned.
 */
using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.PriceTables
{
    public class PriceTableResultEntity
    {
        public IList<PriceTableHierarchyEntity> PriceTableHierarchies { get; set; }
    }
}
