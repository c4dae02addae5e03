/*
 * Wraps a sequence of basic unit price entities in the shared BaseSearcher so they can be
 * searched.
 */
using System.Collections.Generic;

namespace Privizo.Core.StackData
{
    public class BasicUnitPriceSearcher : BaseSearcher<BasicUnitPriceInformationEntity>
    {
        public BasicUnitPriceSearcher(IEnumerable<BasicUnitPriceInformationEntity> basicUnitPrices) : base(basicUnitPrices) { }
    }
}
