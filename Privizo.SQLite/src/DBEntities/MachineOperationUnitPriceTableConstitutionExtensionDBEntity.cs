namespace Privizo.SQLite.DBEntities
{
    using Privizo.Types;

    /// <summary>
    /// 機械運転単価表構成データベースエンティティ
    /// </summary>
    public sealed class MachineOperationUnitPriceTableConstitutionExtensionDBEntity
    {
        /// <summary>
        /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 構成順序を取得または設定します。
        /// </summary>
        /// <returns>構成順序</returns>
        public short ConstitutionSequence { get; set; }
        /// <summary>
        /// /// 構成名称を取得または設定します。
        /// </summary>
        /// <returns>構成名称</returns>
        public string ConstitutionName { get; set; }
        /// <summary>
        /// 構成名称（標準）を取得または設定します。
        /// </summary>
        /// <returns>構成名称（標準）</returns>
        public string ConstitutionStandardName { get; set; }
        /// <summary>
        /// 単位を取得または設定します。
        /// </summary>
        /// <returns>単位</returns>
        public string Unit { get; set; }
        /// <summary>
        /// 数量を取得または設定します。
        /// </summary>
        /// <returns>数量</returns>
        public string Quantity { get; set; }
        /// <summary>
        /// 摘要を取得または設定します。
        /// </summary>
        /// <returns>摘要</returns>
        public string Summary { get; set; }
        /// <summary>
        /// 参照種別を取得または設定します。
        /// 0: 通常　1: 基礎単価　2: 基礎単価（非表示）　3: 条件　4: リース商品
        /// </summary>
        /// <returns>参照種別</returns>
        public string ReferenceType { get; set; }
        /// <summary>
        /// 参照コード計算式を取得または設定します。
        /// 基礎単価コード
        /// </summary>
        /// <returns>参照コード計算式</returns>
        public string ReferenceCodeFormula { get; set; }
        /// <summary>
        /// 構成名称計算式を取得または設定します。
        /// </summary>
        /// <returns>構成名称計算式</returns>
        public string ConstitutionNameFormula { get; set; }
        /// <summary>
        /// 構成名称（標準）計算式を取得または設定します。
        /// </summary>
        /// <returns>構成名称（標準）計算式</returns>
        public string ConstitutionStandardNameFormula { get; set; }
        /// <summary>
        /// 単位計算式を取得または設定します。
        /// </summary>
        /// <returns>単位計算式</returns>
        public string UnitFormula { get; set; }
        /// <summary>
        /// 非表示計算式を取得または設定します。
        /// </summary>
        /// <returns>非表示計算式</returns>
        public string HiddenFormula { get; set; }
        /// <summary>
        /// 表示順序を取得または設定します。
        /// </summary>
        /// <returns>表示順序</returns>
        public long DisplayOrder { get; set; }
        /// <summary>
        /// 数量入力様式を取得または設定します。
        /// </summary>
        /// <returns>数量入力様式</returns>
        public string QuantityInputType { get; set; }
        /// <summary>
        /// 数量計算式を取得または設定します。
        /// </summary>
        /// <returns>数量計算式</returns>
        public string QuantityFormula { get; set; }
        /// <summary>
        /// 数量ラウンド設定種別を取得または設定します。
        /// </summary>
        /// <returns>数量ラウンド設定種別</returns>
        public QuantityRoundSettingKindType QuantityRoundSettingKind { get; set; }
        /// <summary>
        /// 数量ラウンド計算式を取得または設定します。
        /// </summary>
        /// <returns>数量ラウンド計算式</returns>
        public string QuantityRoundFormula { get; set; }
        /// <summary>
        /// 単価入力様式を取得または設定します。
        /// </summary>
        /// <returns>単価入力様式</returns>
        public string UnitPriceInputType { get; set; }
        /// <summary>
        /// 単価計算式を取得または設定します。
        /// </summary>
        /// <returns>単価計算式</returns>
        public string UnitPriceFormula { get; set; }
        /// <summary>
        /// 単価ラウンド計算式を取得または設定します。
        /// </summary>
        /// <returns>単価ラウンド計算式</returns>
        public string UnitPriceRoundFormula { get; set; }
        /// <summary>
        /// 金額入力様式を取得または設定します。
        /// </summary>
        /// <returns>金額入力様式</returns>
        public string PriceInputType { get; set; }
        /// <summary>
        /// 金額計算式を取得または設定します。
        /// </summary>
        /// <returns>金額計算式</returns>
        public string PriceFormula { get; set; }
        /// <summary>
        /// 金額ラウンド計算式を取得または設定します。
        /// </summary>
        /// <returns>金額ラウンド計算式</returns>
        public string PriceRoundFormula { get; set; }
        /// <summary>
        /// 率入力様式を取得または設定します。
        /// </summary>
        /// <returns>率入力様式</returns>
        public string RateInputType { get; set; }
        /// <summary>
        /// 率計算式を取得または設定します。
        /// </summary>
        /// <returns>率計算式</returns>
        public string RateFormula { get; set; }
        /// <summary>
        /// 率ラウンド計算式を取得または設定します。
        /// </summary>
        /// <returns>率ラウンド計算式</returns>
        public string RateRoundFormula { get; set; }
    }
}
