/*
 * Describes a condition of an expense kind, placed by Node and ParentNode, with a condition and
 * item code, title, alias and pattern, input type, recommend formula, annotation and display
 * order.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindConditionDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindYear { get; set; }

        public string ExpenseKindMonth { get; set; }

        public short ExpenseKindRevision { get; set; }

        public string ExpenseKindCategoryCode { get; set; }

        public string ExpenseKindCode { get; set; }

        public string ConditionCode { get; set; }
        public long Node { get; set; }
        public long ParentNode { get; set; }

        public string ConditionItemCode { get; set; }

        public string ConditionTitle { get; set; }

        public string ConditionTitleAlias { get; set; }

        public string ConditionTitleRegex { get; set; }

        public string InputType { get; set; }
        public bool CanNotPDFMatching { get; set; }

        /// <summary>
        /// A formula kept as a string; this class does not evaluate it.
        /// </summary>
        public string RecommendFormula { get; set; }

        public string Annotation { get; set; }
        public long DisplayOrder { get; set; }
    }
}
