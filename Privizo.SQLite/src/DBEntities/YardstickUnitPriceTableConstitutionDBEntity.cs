/*
 * Holds one constitution row of a yardstick unit-price table. The row is identified by the
 * YardstickCode and ConstitutionSequence pair that the quantity, unit-price, price and rate
 * entities also carry. Quantity and every formula column are kept as text.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class YardstickUnitPriceTableConstitutionDBEntity : BaseDBEntity
    {
        public string YardstickCode { get; set; }

        public short ConstitutionSequence { get; set; }

        public string ConstitutionName { get; set; }

        public string ConstitutionStandardName { get; set; }

        public string Unit { get; set; }

        public string Quantity { get; set; }

        public string Summary { get; set; }

        public string ReferenceType { get; set; }

        public string ReferenceCodeFormula { get; set; }

        public string ConstitutionNameFormula { get; set; }

        public string ConstitutionStandardNameFormula { get; set; }

        public string UnitFormula { get; set; }

        public string HiddenFormula { get; set; }

        public long DisplayOrder { get; set; }
    }
}
