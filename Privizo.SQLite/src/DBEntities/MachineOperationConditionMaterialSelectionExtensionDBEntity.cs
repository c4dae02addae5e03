namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;
    using Privizo.Types;

    /// <summary>
    /// 機械運転条件材料選択データベースエンティティです（付加情報付き）。
    /// </summary>
    public sealed class MachineOperationConditionMaterialSelectionExtensionDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 条件コードを取得または設定します。
        /// </summary>
        /// <returns>条件コード</returns>
        public string ConditionCode { get; set; }
        /// <summary>
        /// 条件項目コードを取得または設定します。
        /// </summary>
        /// <returns>条件項目コード</returns>
        public string ConditionItemCode { get; set; }
        /// <summary>
        /// 基礎単価コードを取得または設定します。
        /// </summary>
        /// <returns>基礎単価コード</returns>
        public string BasicUnitPriceCode { get; set; }
        /// <summary>
        /// 推奨計算式を取得または設定します。
        /// </summary>
        /// <returns>推奨計算式</returns>
        public string RecommendFormula { get; set; }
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
        /// <summary>
        /// 基礎単価表示コードを取得または設定します。
        /// </summary>
        /// <returns>基礎単価表示コード</returns>
        public string BasicUnitPriceDisplayCode { get; set; }
        /// <summary>
        /// 基礎単価名称を取得または設定します。
        /// </summary>
        /// <returns>基礎単価名称</returns>
        public string BasicUnitPriceName { get; set; }
        /// <summary>
        /// 基礎単価名称（カナ）を取得または設定します。
        /// </summary>
        /// <returns>基礎単価名称（カナ）</returns>
        public string BasicUnitPriceNameKana { get; set; }
        /// <summary>
        /// 基礎単価名称（エイリアス）を取得または設定します。
        /// </summary>
        /// <returns>基礎単価名称（エイリアス）</returns>
        public string BasicUnitPriceNameAlias { get; set; }
        /// <summary>
        /// 基礎単価名称（標準）を取得または設定します。
        /// </summary>
        /// <returns>基礎単価名称（標準）</returns>
        public string BasicUnitPriceStandardName { get; set; }
        /// <summary>
        /// 基礎単価種別を取得または設定します。
        /// 00: 未設定　01: 外部単価　02: STD補正単価　03: 補正単価
        /// </summary>
        /// <returns>基礎単価種別</returns>
        public BasicUnitPriceType BasicUnitPriceType { get; set; }
        /// <summary>
        /// 単位を取得または設定します。
        /// </summary>
        /// <returns>単位</returns>
        public string Unit { get; set; }
        /// <summary>
        /// 単価を取得または設定します。
        /// </summary>
        /// <returns>単価</returns>
        public string UnitPrice { get; set; }
        /// <summary>
        /// 単価種別を取得または設定します。
        /// 00: 職種累計　01: 基礎単価表の単価　02: 表単価　03: 国単価　04: 都道府県単価　05: 年度基礎単価表の単価
        /// 06: 外部単価　07: 時間単価　08: 二次製品価格
        /// </summary>
        /// <returns>単価種別</returns>
        public string UnitPriceType { get; set; }
        /// <summary>
        /// 適用を取得または設定します。
        /// </summary>
        /// <returns>適用</returns>
        public string Document { get; set; }
        /// <summary>
        /// 選択単価を取得または設定します。
        /// </summary>
        /// <returns>選択単価</returns>
        public string SelectionUnitPrice { get; set; }
        /// <summary>
        /// 更新日を取得または設定します。
        /// </summary>
        /// <returns>更新日</returns>
		public string UpdateDate { get; set; }
    }
}
