/*
 * Holds the header of one yardstick unit-price table: its code, its name, its quantity survey
 * formula as text, and its unit.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class YardstickUnitPriceTableDBEntity : BaseDBEntity
    {
        public string YardstickCode { get; set; }

        public string UnitPriceTableName { get; set; }

        public string QuantitySurveyFormula { get; set; }

        public string Unit { get; set; }
    }
}
