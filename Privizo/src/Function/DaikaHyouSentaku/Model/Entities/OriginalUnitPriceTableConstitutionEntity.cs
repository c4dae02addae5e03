/*
 * Extends a unit-price table line with in-house fields: display code, notation code, price formula
 * text, and the year, month, revision, orderer, basic-unit-price and scale category codes of the
 * table it belongs to. Each constructor first passes its inputs to the base class and then copies
 * the extra fields. The first two constructors need a year record and fill all year and category
 * fields from it. The third takes a rate item alone, leaves the year fields empty and Revision at
 * zero, and accepts only special price table reference types.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.SQLite.CodeFirst.DBEntities;
using System;
namespace Privizo.Function.DaikaHyouSentaku.Model.Entities
{
    /// <summary>
    /// original_unit_price_table_constitutionのDBデータ用Entity
    /// </summary>
    public class OriginalUnitPriceTableConstitutionEntity : UnitPriceTableConstitutionEntity
    {
        public short Revision { get; private set; }

        // ※自社工事
        public string ConstitutionDisplayCode { get; } = string.Empty;

        // ※自社工事単価表示出力値
        public string OriginalUnitPriceFormula { get; } = string.Empty;

        // ※自社工事単価表明細番号
        public string ConstitutionNotationCode { get; } = string.Empty;

        // ※自社工事単価表年
        public string Year { get; private set; } = string.Empty;

        //※自社工事単価表月
        public string Month { get; private set; } = string.Empty;

        // ※自社工事単価表　発注者区分
        public string OrdererCategoryCode { get; private set; } = string.Empty;

        // ※自社工事単価表　基本単価表区分
        public string BasicUnitPriceCategoryCode { get; private set; } = string.Empty;

        // ※自社工事単価表　規模区分
        public string StandardCategoryCode { get; private set; } = string.Empty;

        // ※自社工事単価表：CollectUnitPrice#途中実行用
        public OriginalUnitPriceTableConstitutionEntity(
            OriginalUnitPriceTableConstitutionDBEntity constitution,
            OriginalUnitPriceTableConstitutionQuantityDBEntity quantity,
            OriginalUnitPriceTableConstitutionUnitPriceDBEntity unitPrice,
            OriginalUnitPriceTableConstitutionPriceDBEntity price,
            OriginalUnitPriceTableConstitutionRateDBEntity rate,
            OriginalUnitPriceTableConstitutionYearDBEntity year) : base(constitution, quantity, unitPrice, price, rate)
        {
            // These checks run only after the base constructor has already received the same
            // arguments. They throw ArgumentNullException without a parameter name.
            if (constitution is null)  { throw new ArgumentNullException(); }

            if (year is null)  { throw new ArgumentNullException(); }

            // 幹データ
            ConstitutionDisplayCode = constitution.ConstitutionDisplayCode;
            // The formula text is taken from the constitution row's UnitPrice column.
            OriginalUnitPriceFormula = constitution.UnitPrice;
            ConstitutionNotationCode = constitution.ConstitutionNotationCode;

            // 年月
            Year = year.Year;
            Month = year.Month;
            // Year, Month and Revision stay together as one set. Code that matches a line to a
            // standard compares all three.
            Revision = year.Revision;
            BasicUnitPriceCategoryCode = year.BasicUnitPriceCategoryCode;
            OrdererCategoryCode = year.OrderCategoryCode;
            StandardCategoryCode = year.StandardCategoryCode;

        }

        // ※自社工事単価表：補正（参照価格）#途中実行用
        public OriginalUnitPriceTableConstitutionEntity(
            OriginalConstructionPackageContitutionRateItemDBEntity rateItem,
            OriginalUnitPriceTableConstitutionDBEntity constitution,
            OriginalUnitPriceTableConstitutionYearDBEntity year) : base(rateItem, constitution)
        {
            // In this path the display and notation codes come from the rate item, not from the
            // constitution row.
            if (rateItem is null)  { throw new ArgumentNullException(); }

            if (year is null)  { throw new ArgumentNullException(); }

            ConstitutionDisplayCode = rateItem.ConstitutionDisplayCode;
            // A rate-item line has no formula of its own, so the formula is reset to empty and not
            // left at the constitution's value.
            OriginalUnitPriceFormula = string.Empty;
            ConstitutionNotationCode = rateItem.ConstitutionNotationCode;

            // 年月
            Year = year.Year;
            Month = year.Month;
            Revision = year.Revision;
            BasicUnitPriceCategoryCode = year.BasicUnitPriceCategoryCode;
            OrdererCategoryCode = year.OrderCategoryCode;
            StandardCategoryCode = year.StandardCategoryCode;
        }

        // ※自社工事単価表：参照価格
        public OriginalUnitPriceTableConstitutionEntity(PriceTableDetails.ConstructionPackageItems.ConstructionPackageContitutionRateItemEntity rateItem) : base(rateItem)
        {
            // 特別代価表のみ
            if (UnitPriceTableReferenceTypeExtensiton.IsSpecialPriceTable(rateItem.ReferenceType) is false)
            {
                // Any reference type that IsSpecialPriceTable rejects ends here before a field is
                // set, so a rate item of another type never becomes an entity.
                throw new ArgumentException("対象は特別代価表のみ");
            }

            // Only the two codes are set. Year, Month, the category codes and
            // OriginalUnitPriceFormula keep their empty-string defaults, and Revision stays 0.
            ConstitutionDisplayCode = rateItem.ConstitutionDisplayCode;
            ConstitutionNotationCode = rateItem.ConstitutionNotationCode;
        }
    }
}
