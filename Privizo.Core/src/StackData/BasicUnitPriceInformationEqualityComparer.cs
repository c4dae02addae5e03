/*
 * Treats two basic unit price entities as equal when their BasicUnitPriceCode strings match, and
 * hashes by that code so that hashed collections key on it.
 */
using System.Collections.Generic;


namespace Privizo.Core.StackData
{
    public class BasicUnitPriceInformationEqualityComparer : IEqualityComparer<BasicUnitPriceInformationEntity>
    {
        #region implements IEqualityComparer

        public bool Equals(BasicUnitPriceInformationEntity x, BasicUnitPriceInformationEntity y)
        {
            return x.BasicUnitPriceCode == y.BasicUnitPriceCode;
        }

        public int GetHashCode(BasicUnitPriceInformationEntity obj)
        {
            return obj.BasicUnitPriceCode.GetHashCode();
        }

        #endregion
    }
}
