namespace Privizo.Types
{
    /// <summary>
    /// 補正タイプ
    /// </summary>
    public enum CorrectionType
    {
        /// <summary>
        /// 定数値
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "定数値")]
        Constant = 10,

        /// <summary>
        /// 入力値
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "入力値")]
        Input = 20,

        /// <summary>
        /// 選択値
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "選択値")]
        Select = 30,

        /// <summary>
        /// 入力／選択値
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "入力／選択値")]
        InputSelect = 40,

        /// <summary>
        /// 表選択値
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "表選択値")]
        TableSelect = 50,

        /// <summary>
        /// スイッチ型
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "スイッチ型")]
        Switch = 60,

        /// <summary>
        /// 加算率
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "加算率")]
        AdditionRate = 70,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>未設定（008/011）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        None = 0,
        /// <summary>None の別名（003）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        NotSet = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "直接")]
        Direct = 80,
        [System.ComponentModel.DataAnnotations.Display(Name = "夜間")]
        NightTime = 90,
        /// <summary>Input の別名（003: 代替補正 CR801～CR804 と現場閉所の単価補正。入力値を持ち、008 は入力型として扱う）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "入力値")]
        PercentageAdjustment = Input,
    }
}
