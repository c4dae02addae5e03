/*
 * Puts the constitution columns and the InputType, Formula and RoundFormula trio of each of the
 * four detail entities into one flat object, with each trio's property names prefixed by the
 * detail it belongs to.
 */
namespace Privizo.SQLite.DBEntities
{
    /// <summary>
    /// Unlike the other entities it does not derive from BaseDBEntity, and it adds
    /// ReferenceDisplayCode, which the plain constitution entity lacks.
    /// </summary>
    public sealed class YardstickUnitPriceTableConstitutionExtensionDBEntity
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

        public string ReferenceDisplayCode { get; set; }

        public string ConstitutionNameFormula { get; set; }

        public string ConstitutionStandardNameFormula { get; set; }

        public string UnitFormula { get; set; }

        public string HiddenFormula { get; set; }

        public long DisplayOrder { get; set; }

        /// <summary>
        /// This trio matches InputType, Formula and RoundFormula of the quantity entity for the
        /// same YardstickCode and ConstitutionSequence. The unit-price, price and rate trios below
        /// follow the same pattern.
        /// </summary>
        public string QuantityInputType { get; set; }

        public string QuantityFormula { get; set; }

        public string QuantityRoundFormula { get; set; }

        public string UnitPriceInputType { get; set; }

        public string UnitPriceFormula { get; set; }

        public string UnitPriceRoundFormula { get; set; }

        public string PriceInputType { get; set; }

        public string PriceFormula { get; set; }

        public string PriceRoundFormula { get; set; }

        public string RateInputType { get; set; }

        public string RateFormula { get; set; }

        public string RateRoundFormula { get; set; }
    }
}
