/*
 * Holds one machine-operation price table record together with the rows loaded with it: remarks,
 * expense-kind aggregate settings, correction links, condition extensions, inherited and disable
 * conditions, correction conditions, material selections and deployments. One constructor takes a
 * primary key entity and a ready machine-operation record, so the kind is always MachineOperation.
 * The other builds the record by converting an original price table entity and takes its key
 * fields from fixed constants. Both constructors reject a null argument with ArgumentNullException
 * but accept empty sequences, and once built the record and sequence references cannot be
 * replaced.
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
    /// The base constructor fills the key fields before either constructor body runs, so this class
    /// only sets PriceTableType and the record references.
    /// </summary>
    public class MachineOperationData : PriceTableData
    {
        public MachineOperationDBEntity MachineOperationDBEntity { get; }

        public IEnumerable<MachineOperationRemarksDBEntity> RemarksDBEntities { get; }

        public IEnumerable<ExpenseKindAggregateSettingDBEntity> AggregateDBEntities { get; }

        public IEnumerable<MachineOperationToCorrectionDBEntity> CorrectionDBEntities { get; }

        public IEnumerable<MachineOperationConditionExtensionDBEntity> ConditionDBEntities { get; }

        public IEnumerable<MachineOperationConditionInheritedConditionDBEntity> InheritedConditionDBEntities { get; }

        public IEnumerable<MachineOperationConditionDisableConditionDBEntity> DisableConditionDBEntities { get; }

        public IEnumerable<MachineOperationCorrectionConditionDBEntity> CorrectionConditionDBEntities { get; }

        public IEnumerable<MachineOperationConditionMaterialSelectionDBEntity> MaterialSelectionDBEntities { get; }

        public IEnumerable<MachineOperationConditionDeploymentDBEntity> DeploymentDBEntities { get; }
         
        /// <summary>
        /// Set once in a constructor; PriceTableData.IsEqualType switches on it to match a unit
        /// price table reference type.
        /// </summary>
        public override PriceTableElementType PriceTableType { get; }

        /// <summary>
        /// A null priceTablePrimaryKey throws in the base constructor before any of the checks
        /// below.
        /// </summary>
        public MachineOperationData(
            PriceTablePrimaryKeyEntity priceTablePrimaryKey,
            MachineOperationDBEntity machineOperation,
            IEnumerable<MachineOperationRemarksDBEntity> remarks,
            IEnumerable<ExpenseKindAggregateSettingDBEntity> aggregates,
            IEnumerable<MachineOperationToCorrectionDBEntity> corrections,
            IEnumerable<MachineOperationConditionExtensionDBEntity> conditions,
            IEnumerable<MachineOperationConditionInheritedConditionDBEntity> inheritations,
            IEnumerable<MachineOperationConditionDisableConditionDBEntity> disables,
            IEnumerable<MachineOperationCorrectionConditionDBEntity> correctionConditions,
            IEnumerable<MachineOperationConditionMaterialSelectionDBEntity> materials,
            IEnumerable<MachineOperationConditionDeploymentDBEntity> deployments)
            : base(priceTablePrimaryKey)
        {
            PriceTableType = PriceTableElementType.MachineOperation;

            //--------------------------------------
            // 引数チェック

            MachineOperationDBEntity = machineOperation ?? throw new ArgumentNullException();
            // Sequences are stored as passed and are never enumerated or copied here, so a
            // deferred query given as an argument runs again each time the property is enumerated.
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
        /// Whatever stackType is passed, the base receives StackType.OriginalMachineOperation, so
        /// Year, Month, Revision and the category codes always come from the original
        /// machine-operation constants; only PriceTableType follows stackType.
        /// </summary>
        public MachineOperationData(
            StackType stackType,
            string priceTableCode,
            OriginalPriceTableDBEntity originalPriceTableDBEntity,
            IEnumerable<MachineOperationRemarksDBEntity> remarks,
            IEnumerable<ExpenseKindAggregateSettingDBEntity> aggregates,
            IEnumerable<MachineOperationToCorrectionDBEntity> corrections,
            IEnumerable<MachineOperationConditionExtensionDBEntity> conditions,
            IEnumerable<MachineOperationConditionInheritedConditionDBEntity> inheritations,
            IEnumerable<MachineOperationConditionDisableConditionDBEntity> disables,
            IEnumerable<MachineOperationCorrectionConditionDBEntity> correctionConditions,
            IEnumerable<MachineOperationConditionMaterialSelectionDBEntity> materials,
            IEnumerable<MachineOperationConditionDeploymentDBEntity> deployments)
            : base(priceTableCode, StackType.OriginalMachineOperation)
        {
            // Any stackType other than OriginalMachineOperation, including values unrelated to
            // machine operations, yields SpecialMachineOperation.
            PriceTableType = stackType == StackType.OriginalMachineOperation
                ? PriceTableElementType.OriginalMachineOperation
                : PriceTableElementType.SpecialMachineOperation;

            //--------------------------------------
            // 引数チェック

            MachineOperationDBEntity = originalPriceTableDBEntity?.ToMachineOperation() ?? throw new ArgumentNullException();
            // By this point a null originalPriceTableDBEntity, or a null result from its
            // ToMachineOperation conversion, has already thrown ArgumentNullException, so the
            // record property is never null.
            RemarksDBEntities = remarks ?? throw new ArgumentNullException();
            AggregateDBEntities = aggregates ?? throw new ArgumentNullException();
            CorrectionDBEntities = corrections ?? throw new ArgumentNullException();
            ConditionDBEntities = conditions ?? throw new ArgumentNullException();
            InheritedConditionDBEntities = inheritations ?? throw new ArgumentNullException();
            DisableConditionDBEntities = disables ?? throw new ArgumentNullException();
            CorrectionConditionDBEntities = correctionConditions ?? throw new ArgumentNullException();
            MaterialSelectionDBEntities = materials ?? throw new ArgumentNullException();
            // Every assignment either succeeds or throws, so a constructed instance never exposes
            // a null sequence; an empty one means no rows of that kind were loaded.
            DeploymentDBEntities = deployments ?? throw new ArgumentNullException();
        }
    }
}
