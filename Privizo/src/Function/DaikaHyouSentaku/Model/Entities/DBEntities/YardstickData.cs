/*
 * Holds one yardstick price table record with its unit price table record and the rows loaded
 * alongside: remarks, expense-kind aggregate settings, correction links, condition extensions,
 * inherited and disable conditions, correction conditions, material selections and deployments. It
 * is built in one of two ways. The first takes a primary key entity plus ready yardstick records
 * and gives the Yardstick kind. The second converts an original price table entity into both
 * records and takes its key fields from the original yardstick constants. Each constructor rejects
 * a null argument with ArgumentNullException; empty sequences are accepted.
 */
using Privizo.Core.StackData;
using Privizo.SQLite.DBEntities;
using System;
using System.Collections.Generic;
using Privizo.Types;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities
{
    /// <summary>
    /// Key fields are filled by the base constructor first; the bodies below only add the kind and
    /// the record references, none of which can be reassigned later.
    /// </summary>
    public class YardstickData : PriceTableData
    {
        /// <summary>
        /// Paired with YardstickUnitPriceTableDBEntity; both are required, so neither is ever null
        /// on a built instance.
        /// </summary>
        public YardstickDBEntity YardstickDBEntity { get; }

        public YardstickUnitPriceTableDBEntity YardstickUnitPriceTableDBEntity { get; }

        public IEnumerable<YardstickRemarksDBEntity> RemarksDBEntities { get; }

        public IEnumerable<ExpenseKindAggregateSettingDBEntity> AggregateDBEntities { get; }

        public IEnumerable<YardstickToCorrectionDBEntity> CorrectionDBEntities { get; }

        public IEnumerable<YardstickConditionExtensionDBEntity> ConditionDBEntities { get; }

        public IEnumerable<YardstickConditionInheritedConditionDBEntity> InheritedConditionDBEntities { get; }

        public IEnumerable<YardstickConditionDisableConditionDBEntity> DisableConditionDBEntities { get; }

        public IEnumerable<YardstickCorrectionConditionDBEntity> CorrectionConditionDBEntities { get; }

        public IEnumerable<YardstickConditionMaterialSelectionDBEntity> MaterialSelectionDBEntities { get; }

        public IEnumerable<YardstickConditionDeploymentDBEntity> DeploymentDBEntities { get; }

        /// <summary>
        /// Read by PriceTableData.IsEqualType; fixed to Yardstick in the first constructor and to
        /// OriginalYardstick or SpecialYardstick in the second.
        /// </summary>
        public override PriceTableElementType PriceTableType { get; }

        /// <summary>
        /// A null priceTablePrimaryKey is rejected by the base constructor before the yardstick and
        /// unit price table records are checked.
        /// </summary>
        public YardstickData(
            PriceTablePrimaryKeyEntity priceTablePrimaryKey,
            YardstickDBEntity yardstick,
            YardstickUnitPriceTableDBEntity unitPriceTable,
            IEnumerable<YardstickRemarksDBEntity> remarks,
            IEnumerable<ExpenseKindAggregateSettingDBEntity> aggregates,
            IEnumerable<YardstickToCorrectionDBEntity> corrections,
            IEnumerable<YardstickConditionExtensionDBEntity> conditions,
            IEnumerable<YardstickConditionInheritedConditionDBEntity> inheritations,
            IEnumerable<YardstickConditionDisableConditionDBEntity> disables,
            IEnumerable<YardstickCorrectionConditionDBEntity> correctionConditions,
            IEnumerable<YardstickConditionMaterialSelectionDBEntity> materials,
            IEnumerable<YardstickConditionDeploymentDBEntity> deployments)
            : base(priceTablePrimaryKey)
        {
            PriceTableType = PriceTableElementType.Yardstick;

            //--------------------------------------
            // 引数チェック

            YardstickDBEntity = yardstick ?? throw new ArgumentNullException();
            YardstickUnitPriceTableDBEntity = unitPriceTable ?? throw new ArgumentNullException();
            // The sequences keep the caller's references without enumeration, so their contents
            // are whatever the source yields when a consumer enumerates them.
            RemarksDBEntities = remarks ?? throw new ArgumentNullException();
            AggregateDBEntities = aggregates ?? throw new ArgumentNullException();
            CorrectionDBEntities = corrections ?? throw new ArgumentNullException();
            ConditionDBEntities = conditions ?? throw new ArgumentNullException();
            InheritedConditionDBEntities = inheritations ?? throw new ArgumentNullException();
            DisableConditionDBEntities = disables ?? throw new ArgumentNullException();
            CorrectionConditionDBEntities = correctionConditions ?? throw new ArgumentNullException();
            MaterialSelectionDBEntities = materials ?? throw new ArgumentNullException();
            DeploymentDBEntities = deployments ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// The base always gets StackType.OriginalYardstick, so the original and the special kind
        /// both use the original yardstick constants for Year, Month, Revision and the category
        /// codes.
        /// </summary>
        public YardstickData(
            StackType stackType,
            string priceTableCode,
            OriginalPriceTableDBEntity originalPriceTableDBEntity,
            IEnumerable<YardstickRemarksDBEntity> remarks,
            IEnumerable<ExpenseKindAggregateSettingDBEntity> aggregates,
            IEnumerable<YardstickToCorrectionDBEntity> corrections,
            IEnumerable<YardstickConditionExtensionDBEntity> conditions,
            IEnumerable<YardstickConditionInheritedConditionDBEntity> inheritations,
            IEnumerable<YardstickConditionDisableConditionDBEntity> disables,
            IEnumerable<YardstickCorrectionConditionDBEntity> correctionConditions,
            IEnumerable<YardstickConditionMaterialSelectionDBEntity> materials,
            IEnumerable<YardstickConditionDeploymentDBEntity> deployments)
            : base(priceTableCode, StackType.OriginalYardstick)
        {
            // Only OriginalYardstick gives OriginalYardstick; every other stackType value is
            // treated as SpecialYardstick.
            PriceTableType = stackType == StackType.OriginalYardstick
                ? PriceTableElementType.OriginalYardstick
                : PriceTableElementType.SpecialYardstick;

            //--------------------------------------
            // 引数チェック

            YardstickDBEntity = originalPriceTableDBEntity?.ToYardstick() ?? throw new ArgumentNullException();
            // The same original entity is converted twice: once into the yardstick record on the
            // previous line and here into its unit price table record. A null source has already
            // thrown above, and a null conversion result throws here.
            YardstickUnitPriceTableDBEntity = originalPriceTableDBEntity?.ToYardstickPriceTable() ?? throw new ArgumentNullException();
            RemarksDBEntities = remarks ?? throw new ArgumentNullException();
            AggregateDBEntities = aggregates ?? throw new ArgumentNullException();
            CorrectionDBEntities = corrections ?? throw new ArgumentNullException();
            ConditionDBEntities = conditions ?? throw new ArgumentNullException();
            InheritedConditionDBEntities = inheritations ?? throw new ArgumentNullException();
            DisableConditionDBEntities = disables ?? throw new ArgumentNullException();
            CorrectionConditionDBEntities = correctionConditions ?? throw new ArgumentNullException();
            MaterialSelectionDBEntities = materials ?? throw new ArgumentNullException();
            DeploymentDBEntities = deployments ?? throw new ArgumentNullException();
        }
    }
}
