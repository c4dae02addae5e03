/*
 * Material selection screen source for composite price tables, which adds the composite formula
 * dictionary to the base material selection source. The parent table comes from the condition
 * manager, and the property throws when that table is not a
 * ConstructionPackagePriceTableSelectionEntity or has no dictionary.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Interfaces;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;
using System.Collections.Generic;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources {
    /// <summary>
    /// 資材選択条件設定画面で使用する情報を保持するエンティティです。
    /// </summary>
    public class MaterialSelectionConstructionPackageScreenSource: MaterialSelectionScreenSourceEntity, IPriceTableSelectionConstructionPackageScreenSource {
        /// <summary>
        /// 単価表 複合単価情報表示内容 複合単価式種別／単価表 複合単価情報表示内容取得用関数
        /// </summary>
        public Dictionary<ConstructionPackageFormulaType, ConstructionPackageFormulaTypeDBEntity> DBConstructionPackageDisplayFormulas => (this.ParentPriceTable as ConstructionPackagePriceTableSelectionEntity)?.DBConstructionPackageDisplayFormulas ?? throw new Exception();

        /// <summary>
        /// No stack type check is done here, so a non-composite parent is detected only when
        /// DBConstructionPackageDisplayFormulas is read.
        /// </summary>
        public MaterialSelectionConstructionPackageScreenSource(
            ConditionManager conditionManager
        ) : base(conditionManager) { }
    }
}
