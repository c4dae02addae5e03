namespace Privizo.Panels.ExpenseKindSettingPanel.Types
{
    /// <summary>
    /// 経費区分設定の画面
    /// </summary>
    public enum ExpenseKindViewType
    {
        Start,
        List,
        SelectCondition,
        Confirm,
    }

    /// <summary>
    /// 経費区分設定を開いているパネル
    /// </summary>
    public enum ExpenseKindSettingViewPanelType
    {
        ExpenseKindSettingPanel,
        SimulationPanel,
        Edit,
    }

    /// <summary>
    /// 経費区分の学習 (stored as int)
    /// </summary>
    public enum ExpenseKindLearningType
    {
        Default,
        Cache,
    }

    /// <summary>
    /// 経費区分の推薦 (stored as int)
    /// </summary>
    public enum ExpenseKindRecommendLearningType
    {
        Default,
        NotUseRecommend,
    }
}
