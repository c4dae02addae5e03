/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    /// <summary>
    /// Carries the columns of BasicUnitPriceDBEntity, BasicUnitPriceDetailDBEntity and
    /// BasicUnitPriceRoundSettingDBEntity, plus Rate, so one query result can fill all of them in a
    /// single row. Each column name must match a property name here for Dapper to fill it.
    /// </summary>
    public sealed class BasicUnitPriceExtensionDBEntity : BaseDBEntity
    {
        public string BasicUnitPriceCode { get; set; }
        public string BasicUnitPriceDisplayCode { get; set; }
        public string BasicUnitPriceName { get; set; }
        public string BasicUnitPriceNameKana { get; set; }
        public string BasicUnitPriceNameAlias { get; set; }
        public string BasicUnitPriceStandardName { get; set; }
        public string BasicUnitPriceAggregateCategoryCode { get; set; }
        public long DisplayOrder { get; set; }
        public short BasicUnitPriceSequence { get; set; }
        public short BasicUnitPriceType { get; set; }
        public string Unit { get; set; }
        public decimal UnitPrice { get; set; }
        public short UnitPriceType { get; set; }
        public bool IsNotSiteClosingCorrectionTarget { get; set; }
        public string Document { get; set; }
        public string SelectionUnitPrice { get; set; }
        /// <summary>
        /// This is a string here, though BasicUnitPriceDetailDBEntity maps the same name to
        /// DateTime, so code that reads it gets the column's text, not a date.
        /// </summary>
        public string UpdateDate { get; set; }
        public string Remarks { get; set; }
        public decimal Rate { get; set; }
        /// <summary>
        /// The round-setting columns are int? here, while BasicUnitPriceRoundSettingDBEntity uses
        /// int. A NULL in the result therefore stays null and can be told apart from a setting of
        /// 0.
        /// </summary>
        public int? IsYenStop { get; set; }
        public int? YenStopLength { get; set; }
        public int? YenStopMethod { get; set; }
        public int? IsSignificantDigits { get; set; }
        public int? SignificantDigitsLength { get; set; }
        public int? SignificantDigitsMethod { get; set; }
        public int? RoundLength { get; set; }
        public int? RoundMethod { get; set; }
        public int MachineryOperationUnitPriceTableCategoryCode { get; set; }
    }
}
