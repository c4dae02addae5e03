/*
 * Holds one line of an expense item's breakdown: the item it belongs to, its position and
 * hierarchy level, its name, how its amount is added into the cost totals, display and edit flags,
 * and the formula strings that drive its amount, rounding, comment and price-adjustment values.
 * The formulas are stored only as text; nothing in this class evaluates them. Clone gives a
 * separate record that can be edited without touching the one it came from, and ToString supplies
 * the text shown for the line.
 */
namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;
    using Privizo.Types;

    /// <summary>
    /// 経費項目構成データベースエンティティです。
    /// </summary>
    public sealed class ExpenseKindConstitutionDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 経費項目コードを取得または設定します。
        /// </summary>
        /// <returns>経費項目コード</returns>
        public string ExpenseKindCode { get; set; }
        /// <summary>
        /// 構成順序を取得または設定します。
        /// </summary>
        /// <returns>構成順序</returns>
        public short ConstitutionSequence { get; set; }
        /// <summary>
        /// 経費項目項目コードを取得または設定します。
        /// </summary>
        /// <returns>経費項目項目コード</returns>
        public string ExpenseKindItemCode { get; set; }
        /// <summary>
        /// 経費項目項目階層を取得または設定します。
        /// </summary>
        /// <returns>経費項目項目階層</returns>
        public short ExpenseKindItemLevel { get; set; }
        /// <summary>
        /// 経費項目項目名称を取得または設定します。
        /// </summary>
        /// <returns>経費項目項目名称</returns>
        public string ExpenseKindItemName { get; set; }
        /// <summary>
        /// 工事原価構成種別を取得または設定します。
        /// </summary>
        /// <returns>工事原価構成種別</returns>
        public ConstructionCostConstitutionType ConstructionCostConstitutionType { get; set; }
        /// <summary>
        /// 結合加算対象種別を取得または設定します。
		/// 00: 通常　01: 末端金額合計⇒直接工事費（共通仮設費率計上対象）
		/// 02: 末端金額合計⇒直接工事費（標準市場労務費を除く）　03: 末端金額合計
		/// 04: 直接工事費（標準市場労務費を除く）　05: 純工事費計
		/// 06: 純工事費計⇒工事原価（現場管理費計上対象）
		/// 07: 純工事費計⇒工事原価（現場管理費計上対象）（標準市場労務費中差を除く）
		/// 08: （直）標準市場労務費　09: （直）労務費（外国人を除く）
		/// 10: （直）労務費（外国人を除く及び標準市場労務費を含む）（法定福利費中事業主負担除く）
		/// 11: （直）労務費（建退共加入が必要な課題の合計）
		/// 12: （直）労務費（中退共加入が必要な課題）　13: （直）労務費（建退共未加入の課題）
		/// 14: （直）労務費（中退共未加入の課題）
		/// 91: （間）末端金額合計⇒工事原価（現場管理費計上対象）
		/// 92: （間）末端金額合計⇒工事原価（現場管理費計上対象_標準市場労務費を除く）
		/// 93: （間）末端金額合計
		/// 94: （間）工事原価（現場管理費計上対象_標準市場労務費を除く）
		/// 95: （間）工事原価　96: （間）工事原価（一般管理費計上対象）
		/// 97: （間）純工事費計⇒一般管理費率計上対象　98: （間）一般管理費率計上対象
        /// </summary>
        /// <returns>結合加算対象種別</returns>
		public CombineType CombineAdditionTargetType { get; set; }
        /// <summary>
        /// 見做し計上行を取得または設定します。
		/// 0: 通常　1: 見做し計上行
        /// </summary>
        /// <returns>見做し計上行</returns>
        public bool IsDeemedAssignLine { get; set; }
        /// <summary>
        /// 単一列参照を使用するを取得または設定します。
        /// </summary>
        /// <returns>単一列参照を使用する</returns>
        public bool IsReferSingleColumn { get; set; }
        /// <summary>
        /// 編集区分を取得または設定します。
        /// </summary>
        /// <returns>編集区分</returns>
        public ExpenseItemEditableType EditableType { get; set; }
        /// <summary>
        /// 表（主）非表示を取得または設定します。
        /// </summary>
        /// <returns>表（主）非表示</returns>
        public bool IsHiddenReportMainAreaItem { get; set; }
        /// <summary>
        /// 表（非主）非表示を取得または設定します。
        /// </summary>
        /// <returns>表（非主）非表示</returns>
        public bool IsHiddenReportNotMainAreaItem { get; set; }
        /// <summary>
        /// 非表示計算式を取得または設定します。
        /// </summary>
        /// <returns>非表示計算式</returns>
        public string HiddenFormula { get; set; }
        /// <summary>
        /// 計算式[抽出条件]を取得または設定します。
        /// </summary>
        /// <returns>計算式[抽出条件]</returns>
		public string Formula { get; set; }
        /// <summary>
        /// ラウンド計算式[抽出条件]を取得または設定します。
        /// </summary>
        /// <returns>ラウンド計算式[抽出条件]</returns>
		public string RoundFormula { get; set; }
        /// <summary>
        /// コメント計算式を取得または設定します。
        /// </summary>
        /// <returns>コメント計算式</returns>
        public string CommentFormula { get; set; }
        /// <summary>
        /// コメントラウンド計算式[抽出条件]を取得または設定します。
        /// </summary>
        /// <returns>コメントラウンド計算式[抽出条件]</returns>
		public string CommentRoundFormula { get; set; }
        /// <summary>
        /// 建設物価調整配列番号計算式[抽出条件]を取得または設定します。
        /// </summary>
        /// <returns>建設物価調整配列番号計算式[抽出条件]</returns>
		public string ConstructionPriceAdjustmentSequenceFormula { get; set; }
        /// <summary>
        /// 建設物価調整最小限度を取得または設定します。
        /// </summary>
        /// <returns>建設物価調整最小限度</returns>
		public double ConstructionPriceAdjustmentMinimumLimit { get; set; }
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
        /// クローンを作成します。
        /// </summary>
        /// <returns>クローン</returns>
        public ExpenseKindConstitutionDBEntity Clone()
        {
            // MemberwiseClone creates a new object of the same runtime type and copies every
            // field, inherited ones included, so each property starts with the original's value.
            // Because the class is sealed, the runtime type is always this class, the as cast
            // always succeeds, and Clone never returns null. Reference-typed values are shared
            // rather than duplicated. Assigning a new value to a property of the clone, such as a
            // different Formula string, leaves the original unchanged.
            return this.MemberwiseClone() as ExpenseKindConstitutionDBEntity;
        }

        /// <summary>
        /// オブジェクトの文字列形式を返却します。
        /// </summary>
        /// <returns>オブジェクトの文字列形式</returns>
        public override string ToString()
        {
            // When ExpenseKindItemName is null, this returns an empty string instead, so code that
            // displays the record through ToString always receives a string. A line whose name is
            // null appears as "", and a line named "A" appears as "A".
            return this.ExpenseKindItemName ?? "";
        }
    }
}
