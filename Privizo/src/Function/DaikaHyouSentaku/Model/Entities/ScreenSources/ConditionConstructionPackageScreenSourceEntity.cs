/*
 * Condition screen source for composite price tables. The base class stores the parent table and
 * the condition manager; this class then requires the parent's stack type to be
 * ConstructionPackage and exposes the table's composite formula dictionary. A mismatched parent
 * throws at construction, while a parent of the wrong type or with no dictionary throws only when
 * the property is read.
 */
using System;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Interfaces;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System.Collections.Generic;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources {
    /// <summary>
    /// 単価表選択条件設定画面で使用する情報を保持するエンティティです。
    /// 複合単価の場合
    /// </summary>
    public class ConditionConstructionPackageScreenSourceEntity : ConditionScreenSourceEntity, IPriceTableSelectionConstructionPackageScreenSource {
        /// <summary>
        /// 単価表 複合単価情報表示内容 複合単価式種別／単価表 複合単価情報表示内容取得用関数
        /// </summary>
        public Dictionary<ConstructionPackageFormulaType, ConstructionPackageFormulaTypeDBEntity> DBConstructionPackageDisplayFormulas => (this.ParentPriceTable as ConstructionPackagePriceTableSelectionEntity)?.DBConstructionPackageDisplayFormulas ?? throw new Exception();

        /// <summary>
        /// The base constructor runs first, so a null parent fails there with ArgumentNullException
        /// before the stack type check here. The ScreenType set by the base switch is then
        /// overwritten.
        /// </summary>
        public ConditionConstructionPackageScreenSourceEntity(
            ConstructionPackagePriceTableSelectionEntity parentPriceTable,
            ConditionManager conditionManagr
        ) : base(parentPriceTable, conditionManagr) {
            this.ScreenType = this.ParentPriceTable.StackType.Value == StackType.ConstructionPackage ? PriceTableSelectionScreenType.ConstructionPackageCondition : throw new Exception();
        }
    }
}
