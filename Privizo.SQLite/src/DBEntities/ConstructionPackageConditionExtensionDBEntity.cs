/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    /// <summary>
    /// Puts the columns of ConstructionPackageConditionDBEntity in one row with SelectionValue from
    /// ConstructionPackageConditionSelectionValueDBEntity and the three formulas from
    /// ConstructionPackageConditionInputValueDBEntity. All three entities share
    /// ConstructionPackageCode, ConditionCode and Node.
    /// </summary>
    public sealed class ConstructionPackageConditionExtensionDBEntity : BaseDBEntity
    {
        public string ConstructionPackageCode { get; set; }
        public string ConditionCode { get; set; }
        public long Node { get; set; }
        public long ParentNode { get; set; }
        public string ConditionItemDisplayCode { get; set; }
        public string ConditionItemCode { get; set; }
        public string ConditionTitle { get; set; }
        public string ConditionTitleAlias { get; set; }
        public string InputType { get; set; }
        public string ConditionConvertData { get; set; }
        public string RecommendFormula { get; set; }
        public bool CanNotPDFMatching { get; set; }
        public string Annotation { get; set; }
        public long DisplayOrder { get; set; }
        /// <summary>
        /// The columns beyond those of ConstructionPackageConditionDBEntity are all strings, so a
        /// row with no selection value or input value data can hold null in each.
        /// </summary>
        public string SelectionValue { get; set; }
        public string DefaultInputValueFormula { get; set; }
        public string PlaceHolderValueFormula { get; set; }
        public string InputCheckFormula { get; set; }
    }
}
