/*
 * Holds the string names of the display regions: one that fills the whole view, plus the docked
 * panels for selection, settings, properties, simulation, reverse calculation, aggregation,
 * history, search, errors and debugging.
 */
namespace Privizo.ViewModel.Common
{
    internal static class ViewRegions
    {
        // ビュー全体を表示するRegion
        public static readonly string MainViewFull = "Rgn_MainViewFull";

        // 左上に表示させるPanel
        public static readonly string PanelKisoTankaSentaku = "Rgn_PanelKisoTankaSentaku";      // 基礎単価選択
        /// <summary>
        /// Each string value is the region's name, and it does not always match the field name:
        /// here the value has a lowercase "h", and the property panel's value repeats "Panel".
        /// </summary>
        public static readonly string PanelDaikaHyouSentaku = "Rgn_PanelDaikahyouSentaku";      // 代価表選択
        public static readonly string PanelKeihiKubunSettei = "Rgn_PanelKeihiKubunSettei";      // 経費区分設定
        public static readonly string PanelProperty = "Rgn_PanelPanelProperty";                 // プロパティパネル
        public static readonly string PanelSimulation = "Rgn_PanelSimulation";                  // シミュレーションパネル
        public static readonly string PanelInverseCalculation = "Rgn_PanelInverseCalculation";  // 逆算パネル
        public static readonly string PanelUchiwakeSyuukei = "Rgn_PanelUchiwakeSyuukei";        // 内訳集計パネル
        public static readonly string PanelUnitPriceSummary = "Rgn_PanelUnitPriceSummary";      // 単価集計パネル
        /// <summary>
        /// These two values drop the "Panel" part that the other panel names carry.
        /// </summary>
        public static readonly string PanelHistory = "Rgn_History";                             // 履歴パネル
        public static readonly string PanelStackSearch = "Rgn_StackSearch";                     // スタック検索パネル

        public static readonly string PanelError = "Rgn_PanelError";                            // エラーパネル

        public static readonly string PanelDebug = "Rgn_PanelDebug";                            // デバッグパネル
    }
}
