/*
 * Holds the price input type, formula and rounding formula, all as text, for the constitution row
 * that shares its YardstickCode and ConstitutionSequence.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class YardstickUnitPriceTableConstitutionPriceDBEntity : BaseDBEntity
    {
        public string YardstickCode { get; set; }

        public short ConstitutionSequence { get; set; }

        public string InputType { get; set; }

        public string Formula { get; set; }

        public string RoundFormula { get; set; }
    }
}
