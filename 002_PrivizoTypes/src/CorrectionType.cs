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
    }
}
