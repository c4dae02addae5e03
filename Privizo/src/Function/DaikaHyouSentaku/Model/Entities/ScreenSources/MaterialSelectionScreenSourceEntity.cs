/*
 * Source for the material selection condition screen, built from a condition manager alone. The
 * parent price table is taken from the manager's PriceTable, and the screen type is always
 * MaterialSelection whatever the table's stack type. ConditionListItem is not set here and stays
 * null until a caller assigns the item carried over from the parent condition list.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Interfaces;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Conditions;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources {
    /// <summary>
    /// 資材選択条件設定画面で使用する情報を保持するエンティティです。
    /// </summary>
    public class MaterialSelectionScreenSourceEntity : IPriceTableSelectionScreenSource {
        /// <summary>
        /// 単価表選択エンティティ
        /// </summary>
        public PriceTablePriceTableSelectionEntity ParentPriceTable { get; }

        /// <summary>
        /// 条件管理マネージャ
        /// </summary>
        public ConditionManager ConditionManager { get; }

        /// <summary>
        /// 親から引き継がれる条件一覧の項目
        /// </summary>
        public PriceTableConditionListItemViewModel ConditionListItem { get; set; }

        /// <summary>
        /// 画面種別
        /// </summary>
        public PriceTableSelectionScreenType ScreenType { get; private set; }

        public MaterialSelectionScreenSourceEntity(
            ConditionManager conditionManager
        ) {
            // The null check comes first because the next line reads PriceTable through the
            // manager.
            this.ConditionManager = conditionManager ?? throw new ArgumentNullException();
            this.ParentPriceTable = this.ConditionManager.PriceTable;
            // Unlike the condition screen source, the screen type is fixed here and does not
            // depend on the stack type.
            this.ScreenType = PriceTableSelectionScreenType.MaterialSelection;
        }
    }
}
