/*
 * Describes one condition of a machine operation. It holds a tree position, codes, titles, an
 * input type, conversion data, a recommendation formula, a note and a display order. The key runs
 * from year, month and revision through orderer and standard categories to operation and condition
 * codes.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 条件一覧<para />
    /// 2019/12/26時点<para />
    /// </summary>
    public class MachineOperationConditionDBEntity : CommonColumnDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }
        public String MachineOperationOrdererCategoryCode { get; set; }
        public String MachineOperationStandardCategoryCode { get; set; }
        public String MachineOperationCode { get; set; }
        public String ConditionCode { get; set; }
        /// <summary>
        /// Node and ParentNode are 64-bit, so a row can point to another row by node number and
        /// rows can form a tree.
        /// </summary>
        public Int64 Node { get; set; }
        public Int64 ParentNode { get; set; }
        public String ConditionItemDisplayCode { get; set; }
        public String ConditionItemCode { get; set; }
        public String ConditionTitle { get; set; }
        public String ConditionTitleAlias { get; set; }
        public String InputType { get; set; }
        public String ConditionConvertData { get; set; }
        /// <summary>
        /// Held as plain text; nothing in this class parses or checks the formula.
        /// </summary>
        public String RecommendFormula { get; set; }
        /// <summary>
        /// An unassigned Boolean is false, so a row marks a PDF mismatch only when this is set to
        /// true.
        /// </summary>
        public Boolean CanNotPDFMatching { get; set; }
        public String Annotation { get; set; }
        public Int64 DisplayOrder { get; set; }

        public MachineOperationConditionDBEntity() : base() { }
    }
}
