/*
 * Condition screen source shared by yardstick and machine-operation price tables. It keeps the
 * selected parent table and its condition manager, and chooses the screen type from the parent's
 * stack type when it is constructed. ScreenType has a protected setter, so a derived class can
 * assign it for stack types that the switch here does not handle.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Interfaces;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Types;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources {
    /// <summary>
    /// 単価表選択条件設定画面で使用する情報を保持するエンティティです。
    /// </summary>
    public class ConditionScreenSourceEntity : IPriceTableSelectionScreenSource {
        /// <summary>
        /// 単価表選択エンティティ
        /// </summary>
        public PriceTablePriceTableSelectionEntity ParentPriceTable { get; }

        /// <summary>
        /// 条件管理マネージャ
        /// </summary>
        public ConditionManager ConditionManager { get; }

        /// <summary>
        /// 画面種別
        /// </summary>
        public PriceTableSelectionScreenType ScreenType { get; protected set; }

        public ConditionScreenSourceEntity(
            PriceTablePriceTableSelectionEntity parentPriceTable,
            ConditionManager conditionManagr
        ) {
            // Both arguments are required; if either is null, an exception is thrown before the
            // stack type is read.
            this.ParentPriceTable = parentPriceTable ?? throw new ArgumentNullException();
            this.ConditionManager = conditionManagr ?? throw new ArgumentNullException();

            // The stack type is read only once, so ScreenType does not follow later changes. Any
            // stack type other than these two cases leaves ScreenType at its default value until a
            // derived constructor sets it.
            switch (this.ParentPriceTable.StackType.Value) {
                case StackType.Yardstick:
                    this.ScreenType = PriceTableSelectionScreenType.YardstickCondition;
                    break;
                case StackType.MachineOperation:
                    this.ScreenType = PriceTableSelectionScreenType.MachineOperationCondition;
                    break;
            }
        }
    }
}
