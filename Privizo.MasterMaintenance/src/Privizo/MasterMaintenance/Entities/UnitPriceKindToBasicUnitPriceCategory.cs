/*
 * Immutable record linking a unit price entry, identified by district code, year, month and
 * revision, to a basic unit price category identified by its own year, month, revision and
 * category code. The constructor copies each argument into a get-only property, so values are
 * fixed once created. Nothing is validated, so null or empty strings pass straight through.
 */
namespace Privizo.MasterMaintenance.Entities
{
    /// <summary>
    /// 単価区分に登録された基礎単価分類
    /// </summary>
    public class UnitPriceKindToBasicUnitPriceCategory
    {
        public UnitPriceKindToBasicUnitPriceCategory(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision,
            string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            UnitPriceDistrictCode = unitPriceDistrictCode;
            UnitPriceYear = unitPriceYear;
            UnitPriceMonth = unitPriceMonth;
            UnitPriceRevision = unitPriceRevision;
            BasicUnitPriceYear = basicUnitPriceYear;
            BasicUnitPriceMonth = basicUnitPriceMonth;
            BasicUnitPriceRevision = basicUnitPriceRevision;
            BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;
        }

        public string UnitPriceDistrictCode { get; }
        public string UnitPriceYear { get; }
        public string UnitPriceMonth { get; }
        public short UnitPriceRevision { get; }
        public string BasicUnitPriceYear { get; }
        public string BasicUnitPriceMonth { get; }
        public short BasicUnitPriceRevision { get; }
        public string BasicUnitPriceCategoryCode { get; }
    }
}
