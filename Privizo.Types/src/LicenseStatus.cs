/*
 * Lists the four license states with the Japanese text shown for each. Values 0 to 3 are distinct,
 * so each number names exactly one state.
 */
namespace Privizo.Types
{
    /// <summary>
    /// ライセンスの状態
    /// </summary>
    public enum LicenseStatus
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "有効")]
        Valid = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "有効期間前")]
        NotYetValid = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "期限切れ")]
        Expired = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "無効")]
        Invalid = 3,
    }
}
