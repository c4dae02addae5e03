/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ExpenseKindConditionDBEntity : BaseDBEntity
    {
        public string ExpenseKindCode { get; set; }
        public string ConditionCode { get; set; }
        public long Node { get; set; }
        public long ParentNode { get; set; }
        public string ConditionItemCode { get; set; }
        public string ConditionTitle { get; set; }
        public string ConditionTitleAlias { get; set; }
        public string ConditionTitleRegex { get; set; }
        public string InputType { get; set; }
        public string RecommendFormula { get; set; }
        public bool CanNotPDFMatching { get; set; }
        public string Annotation { get; set; }
        public long DisplayOrder { get; set; }
    }
}
