/*
 * Names each way a price table condition can be chosen, with the text shown for each. Every value
 * from 0 to 11 is distinct, so each number maps to exactly one factor.
 */
namespace Privizo.Types
{
    /// <summary>
    /// 代価表条件の選択要因（ExpenseKindConditionSelectionFactorType の代価表版）
    /// </summary>
    /// <remarks>
    /// Numbers 0-5 follow ExpenseKindConditionSelectionFactorType; the rest follow.
    /// </remarks>
    public enum PriceTableConditionSelectionFactorType
    {
        /// <summary>
        /// Default is 0, the value of an unset field, and its display text is empty, so an unset
        /// factor shows as blank.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        Default = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "推奨条件を自動選択")]
        Recommendation = 1,
        /// <summary>
        /// The kinds labelled (取込) are 2 to 4 and 9 to 11. Because those numbers are not
        /// contiguous, a single range test on the value cannot pick them all out.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "条件名一致(取込)")]
        PDFName = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "あいまい一致(取込)")]
        PDFRegex = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "数値一致(取込)")]
        PDFNumeric = 4,
        [System.ComponentModel.DataAnnotations.Display(Name = "単一条件")]
        Only = 5,
        [System.ComponentModel.DataAnnotations.Display(Name = "既定値のみ")]
        OnlyDefaultValue = 6,
        [System.ComponentModel.DataAnnotations.Display(Name = "展開")]
        Deployment = 7,
        [System.ComponentModel.DataAnnotations.Display(Name = "継承")]
        Inheritence = 8,
        [System.ComponentModel.DataAnnotations.Display(Name = "表示条件コード一致(取込)")]
        PDFDisplayConditionCode = 9,
        [System.ComponentModel.DataAnnotations.Display(Name = "材料一致(取込)")]
        PDFMaterial = 10,
        [System.ComponentModel.DataAnnotations.Display(Name = "材料候補(取込)")]
        PDFSuggestionMaterial = 11,
    }
}
