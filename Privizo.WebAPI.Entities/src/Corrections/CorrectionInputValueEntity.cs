namespace Privizo.WebAPI.Entities.Corrections
{
    /// <summary>
    /// 補正入力値エンティティ
    /// </summary>
    public class CorrectionInputValueEntity : CommonColumnEntity
    {
        // 補正年
        public string CorrectionYear { get; set; }

        // 補正月
        public string CorrectionMonth { get; set; }

        // 補正改訂回数
        public short CorrectionRevision { get; set; }

        // 補正コード
        public string CorrectionCode { get; set; }

        // 初期入力値
        public string DefaultInputValue { get; set; }

        // プレースホルダ
        public string PlaceHolderValue { get; set; }

        // 入力値のチェック処理
        public string InputCheckFormula { get; set; }
    }
}
