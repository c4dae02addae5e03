namespace Privizo.SQLite.DBEntities
{
    using System;
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転データベースエンティティです。
    /// </summary>
    public sealed class MachineOperationDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 機械運転表示コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転表示コード</returns>
        public string MachineOperationDisplayCode { get; set; }
        /// <summary>
        /// 機械運転名称を取得または設定します。
        /// </summary>
        /// <returns>機械運転名称</returns>
        public string MachineOperationName { get; set; }
        /// <summary>
        /// 機械運転名称（カナ）を取得または設定します。
        /// </summary>
        /// <returns>機械運転名称（カナ）</returns>
        public string MachineOperationNameKana { get; set; }
        /// <summary>
        /// 機械運転名称（エイリアス）を取得または設定します。
        /// </summary>
        /// <returns>機械運転名称（エイリアス）</returns>
        public string MachineOperationNameAlias { get; set; }
        /// <summary>
        /// 機械運転名称（標準）を取得または設定します。
        /// </summary>
        /// <returns>機械運転名称（標準）</returns>
        public string MachineOperationStandardName { get; set; }
        /// <summary>
        /// 単価表形式を取得または設定します。
        /// </summary>
        /// <returns>単価表形式</returns>
        public short PriceTableType { get; set; }
        /// <summary>
        /// 数量計算式を取得または設定します。
        /// </summary>
        /// <returns>数量計算式</returns>
        public string QuantitySurveyFormula { get; set; }
        /// <summary>
        /// 単位計算式を取得または設定します。
        /// </summary>
        /// <returns>単位計算式</returns>
        public string UnitFormula { get; set; }
        /// <summary>
        /// 単価ラウンド計算式を取得または設定します。
        /// </summary>
        /// <returns>単価ラウンド計算式</returns>
        public string UnitPriceRoundFormula { get; set; }
        /// <summary>
        /// 適用を取得または設定します。
        /// </summary>
        /// <returns>適用</returns>
        public string Document { get; set; }
        /// <summary>
        /// 更新日を取得または設定します。
        /// </summary>
        /// <returns>更新日</returns>
        public DateTime UpdateDate { get; set; }
        /// <summary>
        /// 標準年月を取得または設定します。
        /// </summary>
        /// <returns>標準年月</returns>
        public DateTime StatementYearMonth { get; set; }
        /// <summary>
        /// 摘要を取得または設定します。
        /// </summary>
        /// <returns>摘要</returns>
        public string Remarks { get; set; }
        /// <summary>
        /// 表示順序を取得または設定します。
        /// </summary>
        /// <returns>表示順序</returns>
        public long DisplayOrder { get; set; }
    }
}
