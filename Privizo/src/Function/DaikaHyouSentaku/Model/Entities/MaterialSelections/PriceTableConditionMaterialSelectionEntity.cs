/*
 * Maps one stored material-selection condition row from any of three table kinds (yardstick,
 * machine operation or construction package) into a single shape. Each kind's own table code goes
 * into PriceTableCode, and the condition, item, basic unit price, formula, remarks and order
 * fields are copied unchanged. Every instance starts with Recommend set to false, and the private
 * setters keep the properties from being reassigned outside the class.
 */
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.SQLite;
using Privizo.SQLite.DBEntities;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections
{
    public class PriceTableConditionMaterialSelectionEntity
    {
        public string PriceTableCode { get; private set; }

        public string ConditionCode { get; private set; }

        public string ConditionItemCode { get; private set; }

        public string BasicUnitPriceCode { get; private set; }

        public string RecommendFormula { get; private set; }

        public string Remarks { get; private set; }

        public long DisplayOrder { get; private set; }

        public RecommendElement Recommend { get; private set; }


        /// <summary>
        /// Only this constructor checks for null, throwing ArgumentNullException. The other two
        /// dereference their source directly, so a null source fails there with
        /// NullReferenceException.
        /// </summary>
        public PriceTableConditionMaterialSelectionEntity(YardstickConditionMaterialSelectionDBEntity source)
        {
            if (source is null) throw new ArgumentNullException();

            PriceTableCode = source.YardstickCode;
            ConditionCode = source.ConditionCode;
            ConditionItemCode = source.ConditionItemCode;
            BasicUnitPriceCode = source.BasicUnitPriceCode;
            RecommendFormula = source.RecommendFormula;
            Remarks = source.Remarks;
            DisplayOrder = source.DisplayOrder;
            // Recommend starts as false in all three constructors; nothing here derives it from
            // RecommendFormula.
            Recommend = new RecommendElement(false);
        }

        public PriceTableConditionMaterialSelectionEntity(MachineOperationConditionMaterialSelectionDBEntity source)
        {
            // The machine-operation code takes the place that the yardstick code fills in the
            // other constructor.
            PriceTableCode = source.MachineOperationCode;
            ConditionCode = source.ConditionCode;
            ConditionItemCode = source.ConditionItemCode;
            BasicUnitPriceCode = source.BasicUnitPriceCode;
            RecommendFormula = source.RecommendFormula;
            Remarks = source.Remarks;
            DisplayOrder = source.DisplayOrder;
            Recommend = new RecommendElement(false);
        }

        public PriceTableConditionMaterialSelectionEntity(ConstructionPackageConditionMaterialSelectionDBEntity source)
        {
            // The construction-package code becomes PriceTableCode in the same way.
            PriceTableCode = source.ConstructionPackageCode;
            ConditionCode = source.ConditionCode;
            ConditionItemCode = source.ConditionItemCode;
            BasicUnitPriceCode = source.BasicUnitPriceCode;
            RecommendFormula = source.RecommendFormula;
            Remarks = source.Remarks;
            DisplayOrder = source.DisplayOrder;
            Recommend = new RecommendElement(false);
        }
    }
}
