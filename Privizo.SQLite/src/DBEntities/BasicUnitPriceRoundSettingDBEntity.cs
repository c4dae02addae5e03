/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class BasicUnitPriceRoundSettingDBEntity : BaseDBEntity
    {
        public string BasicUnitPriceCode { get; set; }
        public int IsYenStop { get; set; }
        public int YenStopLength { get; set; }
        public int YenStopMethod { get; set; }
        public int IsSignificantDigits { get; set; }
        public int SignificantDigitsLength { get; set; }
        public int SignificantDigitsMethod { get; set; }
        public int RoundLength { get; set; }
        public int RoundMethod { get; set; }
    }
}
