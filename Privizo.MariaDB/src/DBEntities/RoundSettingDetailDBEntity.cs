using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 端数設定明細テーブルデータエンティティ
    /// </summary>
    public class RoundSettingDetailDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 端数設定コード
        /// </summary>
        public string RoundSettingCode { get; set; }

        /// <summary>
        /// 明細分類1
        /// </summary>
        public string Category01 { get; set; }

        /// <summary>
        /// 明細分類2
        /// </summary>
        public string Category02 { get; set; }

        /// <summary>
        /// 明細分類3
        /// </summary>
        public string Category03 { get; set; }

        /// <summary>
        /// 明細分類4
        /// </summary>
        public string Category04 { get; set; }

        /// <summary>
        /// 明細分類5
        /// </summary>
        public string Category05 { get; set; }

        /// <summary>
        /// 明細分類6
        /// </summary>
        public string Category06 { get; set; }

        /// <summary>
        /// 明細分類7
        /// </summary>
        public string Category07 { get; set; }

        /// <summary>
        /// 明細分類8
        /// </summary>
        public string Category08 { get; set; }

        /// <summary>
        /// 明細分類9
        /// </summary>
        public string Category09 { get; set; }

        /// <summary>
        /// 有効な端数処理が設定されているか
        /// </summary>
        public int IsYenStop { get; set; }

        /// <summary>
        /// 有効桁数
        /// </summary>
        public int YenStopLength { get; set; }

        /// <summary>
        /// 端数処理区分
        /// </summary>
        public int YenStopMethod { get; set; }

        /// <summary>
        /// 有効な前3桁処理が設定されているか
        /// </summary>
        public int IsSignificantDigits { get; set; }

        /// <summary>
        /// 有効前3桁の有効桁数
        /// </summary>
        public int SignificantDigitsLength { get; set; }

        /// <summary>
        /// 有効前3桁を処理する場合の端数処理区分
        /// </summary>
        public int SignificantDigitsMethod { get; set; }

        /// <summary>
        /// 端数桁数
        /// </summary>
        public int RoundLength { get; set; }

        /// <summary>
        /// 端数処理方法
        /// </summary>
        public int RoundMethod { get; set; }

        #endregion プロパティ
    }
}
