namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転修正条件データベースエンティティです。
    /// </summary>
    public sealed class MachineOperationCorrectionConditionDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 修正条件順序を取得または設定します。
        /// </summary>
        /// <returns>修正条件順序</returns>
        public short CorrectionConditionSequence { get; set; }
        /// <summary>
        /// 修正対象構成順序を取得または設定します。
        /// </summary>
        /// <returns>修正対象構成順序</returns>
        public short CorrectionTargetConstitutionSequence { get; set; }
        /// <summary>
        /// 修正対象基礎単価コード計算式を取得または設定します。
        /// </summary>
        /// <returns>修正対象基礎単価コード計算式</returns>
        public string CorrectionTargetBasicUnitPriceCodeFormula { get; set; }
        /// <summary>
        /// 修正コード計算式を取得または設定します。
        /// </summary>
        /// <returns>修正コード計算式</returns>
        public string CorrectionCodeFormula { get; set; }
        /// <summary>
        /// 修正値計算式を取得または設定します。
        /// </summary>
        /// <returns>修正値計算式</returns>
        public string CorrectionValueFormula { get; set; }
    }
}
