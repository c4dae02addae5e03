/*
 * Writes the links between one unit price kind and price table standard versions, and removes
 * links to price tables. A unit price kind is keyed by district, year, month and revision. Each
 * method is a separate ModelHelper read or write, so callers that remove both link kinds make two
 * independent calls and choose their order.
 */
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 単価区分の標準歩掛（代価表基準）のモデル
    /// </summary>
    public class UnitPriceKindModel
    {
        /// <summary>
        /// Takes six keys: the four of the unit price kind plus the standard's year and month. The
        /// result is the highest standard revision that the DAO reports for that combination.
        /// </summary>
        public short GetUnitPriceKindsToPriceTableStandardsMaxRevision(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision, string priceTableStandardYear, string priceTableStandardMonth)
        {
            return ModelHelper.Read(connection => new UnitPriceKindToPriceTableStandardDao(connection)
                .SelectMaxRevision(unitPriceDistrictCode, unitPriceYear, unitPriceMonth, unitPriceRevision, priceTableStandardYear, priceTableStandardMonth));
        }

        /// <summary>
        /// Inserts the entity unchanged. Its keys, including the standard revision, have to be set
        /// by the caller.
        /// </summary>
        public void EntryUnitPriceKindsToPriceTableStandards(UnitPriceKindToPriceTableStandardDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) => new UnitPriceKindToPriceTableStandardDao(connection).Insert(entity));
        }

        /// <summary>
        /// The seventh key is the standard revision. This call deletes only the standard link. It
        /// does not delete the price table links, which RemoveUnitPriceKindsToPriceTables handles.
        /// </summary>
        public void RemoveUnitPriceKindsToPriceTableStandards(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision, string priceTableStandardYear, string priceTableStandardMonth, short priceTableStandardRevision)
        {
            ModelHelper.Write((connection, transaction) => new UnitPriceKindToPriceTableStandardDao(connection)
                .Delete(unitPriceDistrictCode, unitPriceYear, unitPriceMonth, unitPriceRevision, priceTableStandardYear, priceTableStandardMonth, priceTableStandardRevision));
        }

        /// <summary>
        /// Uses the same seven keys as the method above, but deletes from the
        /// unit-price-kind-to-price-table links.
        /// </summary>
        public void RemoveUnitPriceKindsToPriceTables(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision, string priceTableStandardYear, string priceTableStandardMonth, short priceTableStandardRevision)
        {
            ModelHelper.Write((connection, transaction) => new UnitPriceKindToPriceTableDao(connection)
                .Delete(unitPriceDistrictCode, unitPriceYear, unitPriceMonth, unitPriceRevision, priceTableStandardYear, priceTableStandardMonth, priceTableStandardRevision));
        }
    }
}
