/*
 * Holds one line of a breakdown's item definition: its codes, level and name, cost-constitution
 * and combine types, the texts for value, rounding, display condition and comments, print-hiding
 * flags, minimum-limit settings and display order. Every constructor ends in the private one,
 * which assigns each argument to its property. Newtonsoft.Json also uses that constructor when
 * reading JSON, because of the JsonConstructor attribute, matching parameter names to JSON
 * property names. The public constructors copy a database entity, copy another instance, or copy
 * an instance while replacing the formula, the rounding text and the four trailing flags. Clone
 * goes through the plain copy constructor.
 */
using Newtonsoft.Json;
using Privizo.SQLite.DBEntities;
using Privizo.Common;
using Privizo.Types;

namespace Privizo.Core.Entities.Expenses
{
    /// <summary>
    /// 内訳構成エンティティクラスです。
    /// </summary>
    public class ExpenseKindConstitutionEntity : ICloneable<ExpenseKindConstitutionEntity>
    {
        /// <summary>内訳コードを取得します。</summary>
        public string ExpenseKindCode { get; }
        /// <summary>構成順序を取得します。</summary>
        public short ConstitutionSequence { get; }
        /// <summary>内訳科目コードを取得します。</summary>
        public string ExpenseKindItemCode { get; }
        /// <summary>内訳科目階層を取得または設定します。</summary>
        public short ExpenseKindItemLevel { get; set; }
        /// <summary>内訳科目名称を取得します。</summary>
        public string ExpenseKindItemName { get; }
        /// <summary>建設費構成区分を取得します。</summary>
        public ConstructionCostConstitutionType ConstructionCostConstitutionType { get; }
        /// <summary>項目同士の計算区分を取得します。</summary>
        public CombineType CombineAdditionTargetType { get; }
        /// <summary>一式計上項目であることを示す値を取得します。</summary>
        public bool IsDeemedAssignLine { get; }
        /// <summary>行指定の参照時に単列設定にすることを示す値を取得します。</summary>
        public bool IsReferSingleColumn { get; }
        /// <summary>数式欄入力区分を取得します。</summary>
        public ExpenseItemEditableType EditableType { get; }
        /// <summary>総括表印刷時に非表示項目かを示す値を取得または設定します。</summary>
        public bool IsHiddenReportMainAreaItem { get; set; }
        /// <summary>総括表以外を印刷時に非表示項目かを示す値を取得または設定します。</summary>
        public bool IsHiddenReportNotMainAreaItem { get; set; }
        /// <summary>表示条件式を取得します。</summary>
        public string HiddenFormula { get; }
        /// <summary>数式を取得します。</summary>
        public string Formula { get; }
        /// <summary>端数処理の内容を取得します。</summary>
        public string RoundFormula { get; }
        /// <summary>コメントを取得します。</summary>
        public string CommentFormula { get; }
        /// <summary>端数コメントを取得します。</summary>
        public string CommentRoundFormula { get; }
        /// <summary>最低制限算定額の算定順序を取得します。</summary>
        public string ConstructionPriceAdjustmentSequenceFormula { get; }
        /// <summary>最低制限額を取得します。</summary>
        public double ConstructionPriceAdjustmentMinimumLimit { get; }
        /// <summary>表示順序を取得します。</summary>
        public long DisplayOrder { get; }
        /// <summary>再計上項目であることを示す値を取得します。</summary>
        public bool IsCombinedArea { get; }
        /// <summary>割合率を取消項目であることを示す値を取得します。</summary>
        public bool IsChanged { get; }
        /// <summary>割合率を取消項目であることを示す値を取得します。</summary>
        public bool IsRebated { get; }
        /// <summary>工事金額を割戻し項目であることを示す値を取得します。</summary>
        public bool IsConstructionPriceRebated { get; }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="expenseKindCode">内訳コードです。</param>
        /// <param name="constitutionSequence">構成順序です。</param>
        /// <param name="expenseKindItemCode">内訳科目コードです。</param>
        /// <param name="expenseKindItemLevel">内訳科目階層です。</param>
        /// <param name="expenseKindItemName">内訳科目名称です。</param>
        /// <param name="constructionCostConstitutionType">建設費構成区分です。</param>
        /// <param name="combineAdditionTargetType">項目同士の計算区分です。</param>
        /// <param name="isDeemedAssignLine">一式計上項目であることを示す値です。</param>
        /// <param name="isReferSingleColumn">行指定の参照時に単列設定にすることを示す値です。</param>
        /// <param name="editableType">数式欄入力区分です。</param>
        /// <param name="isHiddenReportMainAreaItem">総括表印刷時に非表示項目かを示す値です。</param>
        /// <param name="isHiddenReportNotMainAreaItem">総括表以外を印刷時に非表示項目かを示す値です。</param>
        /// <param name="hiddenFormula">表示条件式です。</param>
        /// <param name="formula">数式です。</param>
        /// <param name="roundFormula">端数処理の内容です。</param>
        /// <param name="commentFormula">コメントです。</param>
        /// <param name="commentRoundFormula">端数コメントです。</param>
        /// <param name="constructionPriceAdjustmentSequenceFormula">最低制限算定額の算定順序です。</param>
        /// <param name="constructionPriceAdjustmentMinimumLimit">最低制限額です。</param>
        /// <param name="displayOrder">表示順序です。</param>
        /// <param name="isCombinedArea">再計上項目であることを示す値です。</param>
        /// <param name="isChanged">割合率を取消項目であることを示す値を取得します。</param>
        /// <param name="isRebated">割合率を取消項目であることを示す値を取得します。</param>
        /// <param name="isConstructionPriceRebated">工事金額を割戻し項目</param>
        [JsonConstructor]
        private ExpenseKindConstitutionEntity(
            string expenseKindCode,
            short constitutionSequence,
            string expenseKindItemCode,
            short expenseKindItemLevel,
            string expenseKindItemName,
            ConstructionCostConstitutionType constructionCostConstitutionType,
            CombineType combineAdditionTargetType,
            bool isDeemedAssignLine,
            bool isReferSingleColumn,
            ExpenseItemEditableType editableType,
            bool isHiddenReportMainAreaItem,
            bool isHiddenReportNotMainAreaItem,
            string hiddenFormula,
            string formula,
            string roundFormula,
            string commentFormula,
            string commentRoundFormula,
            string constructionPriceAdjustmentSequenceFormula,
            double constructionPriceAdjustmentMinimumLimit,
            long displayOrder,
            bool isCombinedArea = false,
            bool isChanged = false,
            bool isRebated = false,
            bool isConstructionPriceRebated = false)
        {
            // Assignments are plain: no argument is checked for null or range, so null codes or
            // texts, a negative level or any double limit pass straight into the properties.
            this.ExpenseKindCode = expenseKindCode;
            this.ConstitutionSequence = constitutionSequence;
            this.ExpenseKindItemCode = expenseKindItemCode;
            // ExpenseKindItemLevel has a public setter, so unlike most properties here it can
            // change after construction; a copy takes whatever level the source holds when it is
            // copied.
            this.ExpenseKindItemLevel = expenseKindItemLevel;
            this.ExpenseKindItemName = expenseKindItemName;
            // The constitution type, the combine type and the editable type are stored unchanged;
            // no constructor here checks their values.
            this.ConstructionCostConstitutionType = constructionCostConstitutionType;
            this.CombineAdditionTargetType = combineAdditionTargetType;
            // These two flags, like the other getter-only properties, cannot change once the
            // constructor returns.
            this.IsDeemedAssignLine = isDeemedAssignLine;
            this.IsReferSingleColumn = isReferSingleColumn;
            this.EditableType = editableType;
            // The two print-hiding flags can also be set later. Setting them on one instance
            // leaves a copy made earlier unchanged, because the bool values were copied when the
            // copy constructor ran.
            this.IsHiddenReportMainAreaItem = isHiddenReportMainAreaItem;
            this.IsHiddenReportNotMainAreaItem = isHiddenReportNotMainAreaItem;
            // HiddenFormula, Formula, RoundFormula and the two comment texts are kept as the given
            // strings; this class never parses or evaluates them.
            this.HiddenFormula = hiddenFormula;
            // Formula and RoundFormula are the only texts the replacing copy constructor
            // overrides; every other text comes from the source.
            this.Formula = formula;
            this.RoundFormula = roundFormula;
            this.CommentFormula = commentFormula;
            this.CommentRoundFormula = commentRoundFormula;
            // The minimum-limit calculation order is kept as a string, while the limit itself is a
            // double; every public constructor copies both unchanged.
            this.ConstructionPriceAdjustmentSequenceFormula = constructionPriceAdjustmentSequenceFormula;
            this.ConstructionPriceAdjustmentMinimumLimit = constructionPriceAdjustmentMinimumLimit;
            // DisplayOrder, a long, is stored apart from ConstitutionSequence, a short, and the
            // class never relates the two values.
            this.DisplayOrder = displayOrder;
            // These four flags default to false. The two constructors that take a source pass
            // them, while the database constructor passes only the first twenty arguments. For
            // example, an instance built from a database entity always has IsCombinedArea false,
            // and so does its Clone.
            this.IsCombinedArea = isCombinedArea;
            this.IsChanged = isChanged;
            this.IsRebated = isRebated;
            // The replacing copy constructor declares all four flags without defaults, so its
            // callers must pass each one explicitly.
            IsConstructionPriceRebated = isConstructionPriceRebated;
        }

        /// <summary>
        /// <see cref="ExpenseKindConstitutionDBEntity" />からインスタンスを初期化します。
        /// </summary>
        /// <param name="entity"><see cref="ExpenseKindConstitutionDBEntity" />です。</param>
        public ExpenseKindConstitutionEntity(ExpenseKindConstitutionDBEntity entity)
            : this(
                entity.ExpenseKindCode,
                entity.ConstitutionSequence,
                entity.ExpenseKindItemCode,
                entity.ExpenseKindItemLevel,
                entity.ExpenseKindItemName,
                entity.ConstructionCostConstitutionType,
                entity.CombineAdditionTargetType,
                entity.IsDeemedAssignLine,
                entity.IsReferSingleColumn,
                entity.EditableType,
                entity.IsHiddenReportMainAreaItem,
                entity.IsHiddenReportNotMainAreaItem,
                entity.HiddenFormula,
                entity.Formula,
                entity.RoundFormula,
                entity.CommentFormula,
                entity.CommentRoundFormula,
                entity.ConstructionPriceAdjustmentSequenceFormula,
                entity.ConstructionPriceAdjustmentMinimumLimit,
                entity.DisplayOrder)
        { }

        /// <summary>
        /// <see cref="ExpenseKindConstitutionEntity" />からインスタンスを初期化します。
        /// </summary>
        /// <param name="source"><see cref="ExpenseKindConstitutionEntity" />です。</param>
        /// <param name="newFormula">数式です。</param>
        /// <param name="newRoundFormula">端数処理の内容です。</param>
        /// <param name="isCombinedArea">再計上項目であることを示す値です。</param>
        /// <param name="isChanged">割合率を取消項目であることを示す値を取得します。</param>
        /// <param name="isRebated">割合率を取消項目であることを示す値を取得します。</param>
        /// <param name="isConstructionPriceRebated">工事金額を割戻し項目</param>
        public ExpenseKindConstitutionEntity(ExpenseKindConstitutionEntity source, string newFormula, string newRoundFormula, bool isCombinedArea, bool isChanged, bool isRebated, bool isConstructionPriceRebated)
            : this(source.ExpenseKindCode, source.ConstitutionSequence, source.ExpenseKindItemCode, source.ExpenseKindItemLevel, source.ExpenseKindItemName, source.ConstructionCostConstitutionType, source.CombineAdditionTargetType, source.IsDeemedAssignLine, source.IsReferSingleColumn,
                      source.EditableType, source.IsHiddenReportMainAreaItem, source.IsHiddenReportNotMainAreaItem, source.HiddenFormula, newFormula, newRoundFormula, source.CommentFormula, source.CommentRoundFormula, source.ConstructionPriceAdjustmentSequenceFormula, source.ConstructionPriceAdjustmentMinimumLimit, source.DisplayOrder, isCombinedArea, isChanged, isRebated, isConstructionPriceRebated)
        { }

        /// <summary>
        /// <see cref="ExpenseKindConstitutionEntity" />からインスタンスを初期化します。
        /// </summary>
        /// <param name="source"><see cref="ExpenseKindConstitutionEntity" />です。</param>
        public ExpenseKindConstitutionEntity(ExpenseKindConstitutionEntity source)
            : this(source.ExpenseKindCode, source.ConstitutionSequence, source.ExpenseKindItemCode, source.ExpenseKindItemLevel, source.ExpenseKindItemName, source.ConstructionCostConstitutionType, source.CombineAdditionTargetType, source.IsDeemedAssignLine, source.IsReferSingleColumn,
                  source.EditableType, source.IsHiddenReportMainAreaItem, source.IsHiddenReportNotMainAreaItem, source.HiddenFormula, source.Formula, source.RoundFormula, source.CommentFormula, source.CommentRoundFormula, source.ConstructionPriceAdjustmentSequenceFormula, source.ConstructionPriceAdjustmentMinimumLimit, source.DisplayOrder,
                  source.IsCombinedArea, source.IsChanged, source.IsRebated, source.IsConstructionPriceRebated)
        {
        }
        /// <summary>
        /// 複製して生成した新しいオブジェクトを返します。
        /// </summary>
        /// <returns>複製して生成した新しいオブジェクトです。</returns>
        public ExpenseKindConstitutionEntity Clone() => new ExpenseKindConstitutionEntity(this);
    }
}
