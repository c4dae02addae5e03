/*
 * One condition item of a machine operation under its version, category, operation and condition
 * codes. Each item is placed by an Int64 Node and ParentNode and ordered by DisplayOrder. It
 * carries a display code, item code, title and alias, an input type, conversion data, a recommend
 * formula and an annotation, all as strings.
 */
using System;

namespace Privizo.WebAPI.Entities.MachineOperations
{
    public class MachineOperationConditionEntity : CommonColumnEntity
    {
        public string MachineOperationYear { get; set; }

        public string MachineOperationMonth { get; set; }

        public Int16 MachineOperationRevision { get; set; }

        public string MachineOperationOrdererCategoryCode { get; set; }

        public string MachineOperationStandardCategoryCode { get; set; }

        public string MachineOperationCode { get; set; }

        public string ConditionCode { get; set; }

        public Int64 Node { get; set; }

        public Int64 ParentNode { get; set; }

        public string ConditionItemDisplayCode { get; set; }

        public string ConditionItemCode { get; set; }

        public string ConditionTitle { get; set; }

        public string ConditionTitleAlias { get; set; }

        public string InputType { get; set; }

        public string ConditionConvertData { get; set; }

        public string RecommendFormula { get; set; }

        /// <summary>
        /// False when it is not set.
        /// </summary>
        public Boolean CanNotPDFMatching { get; set; }

        public string Annotation { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
