namespace Privizo.MasterMaintenance.Models.DuplicateChecks
{
    /// <summary>
    /// 重複チェックしてから読み込むモデル
    /// </summary>
    public interface IDuplicateCheckableLoadModel
    {
        /// <summary>
        /// 内部コードの重複（空でなければ中止）
        /// </summary>
        string DuplicateCheckExcelCode();

        /// <summary>
        /// 表示用コードの重複（空でなければ確認）
        /// </summary>
        string DuplicateCheckExcelDisplayCode();

        /// <summary>
        /// 登録済みデータとの重複（空でなければ確認）
        /// </summary>
        string DuplicateCheck();

        /// <summary>
        /// 読み込み
        /// </summary>
        void Load();
    }
}
