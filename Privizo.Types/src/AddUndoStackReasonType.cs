/*
 * Lists the reasons an entry is pushed onto an undo stack. Each reason carries a Japanese Display
 * name, which EnumExtension.GetDisplayName reads when the reason is shown. Values 0 to 14 are
 * written out, SpecialStack to LowerClassification are numbered by position from 15 to 45, and a
 * second block starts at 100. Several names are aliases of existing values, so a switch or
 * dictionary keyed on this enum treats each alias and its target as one case.
 */
namespace Privizo.Types
{
    /// <summary>
    /// The members after DisplaySubCode take their numbers from position. Inserting, removing or
    /// reordering any of them shifts every later value up to LowerClassification, and any code that
    /// stores or compares these as integers would then read a different reason.
    /// </summary>
    public enum AddUndoStackReasonType
    {
        /// <summary>
        /// GetDisplayName returns the empty Display name as is, so None shows as an empty string
        /// rather than "None". Undefined shares the value 0 and also carries an empty name, so the
        /// text is empty whichever of the two names ToString picks.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        None = 0,
        /// <summary>
        /// 初期状態
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "初期状態")]
        Initial = 1,
        /// <summary>
        /// 数量変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "数量変更")]
        Quantity = 2,
        /// <summary>
        /// 単価変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "単価変更")]
        UnitPrice = 3,
        /// <summary>
        /// 金額変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "金額変更")]
        Price = 4,
        /// <summary>
        /// 算定数量変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "算定数量変更")]
        SurveyQuantity = 5,
        /// <summary>
        /// 算定単価変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "算定単価変更")]
        SurveyUnitPrice = 6,
        /// <summary>
        /// 合計金額変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "合計金額変更")]
        TotalPrice = 7,
        /// <summary>
        /// 積算地区単価変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "積算地区単価変更")]
        EstimateAreaUnitPrice = 8,
        /// <summary>
        /// 表記用コード変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "表記用コード変更")]
        NotationCode = 9,
        /// <summary>
        /// 名称変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "名称変更")]
        Name = 10,
        /// <summary>
        /// 規格名称変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "規格名称変更")]
        StandardName = 11,
        /// <summary>
        /// 単位変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "単位変更")]
        Unit = 12,
        /// <summary>
        /// 摘要変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "摘要変更")]
        Summary = 13,
        /// <summary>
        /// 枝番変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "枝番変更")]
        DisplaySubCode = 14,
        /// <summary>
        /// 特別積上げ変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "特別積上に変更")]
        SpecialStack,
        /// <summary>
        /// 領域変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "領域変更")]
        Area,
        /// <summary>
        /// 経費区分集計変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "経費区分集計変更")]
        ExpenseKindAggregate,
        /// <summary>
        /// 補正変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "補正変更")]
        Correction,
        /// <summary>
        /// 諸雑費対象フラグ・番号変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費対象フラグ・番号変更")]
        SundryExpenseTargetOrNumber,
        /// <summary>
        /// 諸雑費率変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費率変更")]
        SundryExpenseRate,
        /// <summary>
        /// 諸雑費処理種別変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費種別変更")]
        SundryExpenseProcessType,
        /// <summary>
        /// メモ変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "メモ変更")]
        Memo,
        /// <summary>
        /// 積上追加
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "積上追加")]
        AddStack,
        /// <summary>
        /// 単価変更(基礎単価集計パネル)
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "単価変更(基礎単価集計パネル)")]
        BasicUnitPriceAggregate,
        /// <summary>
        /// 積上上書き
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "積上上書き")]
        ReplaceStack,
        /// <summary>
        /// 削除
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "削除")]
        Delete,
        /// <summary>
        /// コピーから貼り付け
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "コピーから貼り付け")]
        CopyPaste,
        /// <summary>
        /// 切り取りから貼り付け
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "切り取りから貼り付け")]
        CutPaste,
        /// <summary>
        /// 移動
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "移動")]
        Move,
        /// <summary>
        /// 経費区分設定変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "経費区分設定変更")]
        ExpenseKindSetting,
        /// <summary>
        /// 全体端数設定変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "全体端数設定変更")]
        ConstructionRoundSetting,
        /// <summary>
        /// 個別端数設定変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "個別端数設定変更")]
        StackRoundSetting,
        /// <summary>
        /// 経費項目設定変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "経費項目変更")]
        ExpenseItems,
        /// <summary>
        /// 基礎単価集計分類変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "基礎単価集計分類変更")]
        BasicUnitPriceAggregateCategory,
        /// <summary>
        /// 工事基本情報変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "工事基本情報変更")]
        ConstructionInformation,
        /// <summary>
        /// 特別基礎単価分類設定変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "特別基礎単価分類変更")]
        SpecialBasicUnitPriceAggregateCategories,
        /// <summary>
        /// StackLevelSetting is 37 and ConditionLink is 38 by position. Neither has a summary, so
        /// the Display name is the only text that GetDisplayName can return for them.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "階層形式のレベル固定設定変更")]
        StackLevelSetting,
        [System.ComponentModel.DataAnnotations.Display(Name = "条件リンク設定変更")]
        ConditionLink,
        /// <summary>
        /// PDF取込数量差分行積上げ
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "PDF取込で残った積上追加")]
        AddPDFFloatedStack,
        /// <summary>
        /// BasicUnitPriceUnitConversion is 40, between AddPDFFloatedStack (39) and
        /// ExpenseTargetArea (41). Moving it changes its own number and those of every member after
        /// it in the implicit run.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "基礎単価単位変換")]
        BasicUnitPriceUnitConversion,
        /// <summary>
        /// 経費対象領域変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "経費対象領域変更")]
        ExpenseTargetArea,
        /// <summary>
        /// 積上げ集計金額変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "積上集計金額変更")]
        ExpenseTargetAreaAggregateItem,
        /// <summary>
        /// 週休二日補正変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "週休二日補正変更")]
        SiteClosingCorrection,
        /// <summary>
        /// 単価補正設定変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "単価補正設定変更")]
        UnitPriceCorrection,
        /// <summary>
        /// 下位内訳状態変更
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "下位内訳状態変更")]
        LowerClassification,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>None の別名（003）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        Undefined = None,
        /// <summary>
        /// Numbering jumps to an explicit 100, well above the implicit block ending at 45.
        /// Undefined sits just before it with the value 0. A member declared without a number
        /// directly after Undefined would take 1 and alias Initial, because the compiler counts on
        /// from the previous value, so each new member here needs its own explicit number.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "分類変更")]
        ChangeClassification = 100,
        [System.ComponentModel.DataAnnotations.Display(Name = "分類間の摘要統合")]
        MergeBetweenClassificationSummary = 101,
        [System.ComponentModel.DataAnnotations.Display(Name = "積上挿入")]
        StackInsert = 102,
        [System.ComponentModel.DataAnnotations.Display(Name = "積上削除")]
        StackRemove = 103,
        [System.ComponentModel.DataAnnotations.Display(Name = "積上置換")]
        StackReplace = 104,
        /// <summary>
        /// The explicit values 100 to 105 are consecutive, so 106 is the next unused one in this
        /// block.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "分類同期")]
        SynchronizeClassification = 105,
        /// <summary>
        /// AddOrExchangeBasicUnitPrice equals AddStack (23) and has no Display attribute of its
        /// own. GetDisplayName still returns 積上追加: when the field named by ToString lacks a Display
        /// name, it searches every public field with the same value and takes the first name it
        /// finds.
        /// </summary>
        AddOrExchangeBasicUnitPrice = AddStack,
        /// <summary>
        /// AddOrExchangeBasicUnitPriceGroup equals ReplaceStack (25), so it displays as 積上上書き. A
        /// switch cannot list it together with ReplaceStack, because two case labels with the same
        /// constant value do not compile.
        /// </summary>
        AddOrExchangeBasicUnitPriceGroup = ReplaceStack,
    }

}
