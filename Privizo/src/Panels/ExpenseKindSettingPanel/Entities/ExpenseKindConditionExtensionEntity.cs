/*
 * Models one node of an expense kind's condition tree, read from a database row, plus the changing
 * state the panel binds to (selection, entered value, visibility, errors). Nodes of the same
 * ConditionCode form a chain through Node and ParentNode, with ParentNode 0 marking a root.
 * Deselecting a node clears its entered value and learning state. GetConditionState walks from
 * each root down the selected chain and sums up whether the whole set of conditions is complete.
 */
using Privizo.Core.Elements;
using Privizo.SQLite.DBEntities;
using Privizo.Panels.ExpenseKindSettingPanel.Types;
using System;
using System.ComponentModel;
using System.Linq;
using Privizo.Types;

namespace Privizo.Panels.ExpenseKindSettingPanel.Entities
{
    public class ExpenseKindConditionExtensionEntity
    {
        #region Properties

        /// <summary>費目コードを取得します</summary>
        public string ExpenseKindCode { get; }

        /// <summary>条件コードを取得します</summary>
        public string ConditionCode { get; }

        /// <summary>所属チェーンのノードを取得します</summary>
        public long Node { get; }

        /// <summary>所属チェーンの親ノードを取得します</summary>
        public long ParentNode { get; }

        /// <summary>[為スクリプト]条件項目選定コードを取得します</summary>
        public string ConditionItemCode { get; }

        /// <summary>条件タイトルを取得します</summary>
        public string ConditionTitle { get; }

        /// <summary>[為処理]条件タイトルエイリアスを取得します</summary>
        public string ConditionTitleAlias { get; }

        /// <summary>[為処理]条件タイトル正規表現を取得します</summary>
        public string ConditionTitleRegex { get; }

        /// <summary>条件を入力する方法を取得します</summary>
        public ExpenseKindConditionInputType InputType { get; }

        /// <summary>[為スクリプト]推薦式を取得します</summary>
        public string RecommendFormula { get; }

        /// <summary>[為利用]PDF照合を取得します</summary>
        public bool IsPDFMatching { get; }

        /// <summary>注釈を取得します</summary>
        public string Annotation { get; }

        /// <summary>表示順序を取得します</summary>
        public long DisplayOrder { get; }

        /// <summary>[為処理]条件項目値を取得します</summary>
        public string SelectionValue { get; }

        /// <summary>[為スクリプト]入力既定値式を取得します</summary>
        public string DefaultInputValueFormula { get; }

        /// <summary>[為スクリプト]入力プレイスホルダ式を取得します</summary>
        public string PlaceHolderValueFormula { get; }

        /// <summary>[為スクリプト]入力値検査式を取得します</summary>
        public string InputCheckFormula { get; }

        #region Elements

        /// <summary>入力可能であるかを取得します</summary>
        public IsEnabledElement IsEnabled { get; }

        /// <summary>表示可能であるかを取得します</summary>
        public IsVisibleElement IsVisible { get; }

        /// <summary>推薦状態を取得します</summary>
        public RecommendElement Recommend { get; }

        /// <summary>学習が適用されているか(他の人による学習による推薦力の上昇はこちらではなく推薦力で行います)を取得します</summary>
        public Element<bool> IsAppliedLearning { get; }

        /// <summary>入力既定値を取得します</summary>
        public DefaultInputValueElement DefaultInputValue { get; }

        /// <summary>入力プレイスホルダを取得します</summary>
        public PlaceHolderValueElement PlaceHolderValue { get; }

        /// <summary>入力値検査を取得します</summary>
        public InputCheckElement InputCheck { get; }

        /// <summary>選択されているかを取得します</summary>
        public IsSelectedElement IsSelected { get; }

        /// <summary>条件項目値取得します</summary>
        public ConditionItemValueElement ConditionItemValue { get; }

        /// <summary>選定値ファクター種類を取得します</summary>
        public Element<ExpenseKindConditionSelectionFactorType> ConditionSelectionFactor { get; }

        /// <summary>子要素を持っているかを取得します</summary>
        public bool HasChild { get; }

        #region エラー状態

        /// <summary>エラーになっているかを取得します</summary>
        public bool HasError => GetHasError();

        /// <summary>入力されている値が入力値検査によって判定されたエラーメッセージを表示します</summary>
        public string InputValueErrorMassage { get; set; } = string.Empty;

        #endregion エラー状態

        #endregion Elements

        #endregion Properties

        #region Constructors

        /// <summary>
        /// 費目条件拡張情報エンティティを初期化する
        /// </summary>
        /// <param name="dbEntity">データベースエンティティ</param>
        /// <param name="hasChild">子</param>
        public ExpenseKindConditionExtensionEntity(ExpenseKindConditionExtensionDBEntity dbEntity, bool hasChild)
        {
            if (dbEntity == null)
            {
                throw new ArgumentNullException();
            }

            HasChild = hasChild;
            ExpenseKindCode = dbEntity.ExpenseKindCode;
            ConditionCode = dbEntity.ConditionCode;
            Node = dbEntity.Node;
            ParentNode = dbEntity.ParentNode;
            ConditionItemCode = dbEntity.ConditionItemCode;
            ConditionTitle = dbEntity.ConditionTitle;
            ConditionTitleAlias = dbEntity.ConditionTitleAlias;
            ConditionTitleRegex = dbEntity.ConditionTitleRegex;
            // The raw input type from the row is wrapped so GetHasError can test InputType.Type.
            InputType = new ExpenseKindConditionInputType(dbEntity.InputType);
            RecommendFormula = dbEntity.RecommendFormula;
            // The row stores the negative flag, so it is inverted here; a row with
            // CanNotPDFMatching false gives IsPDFMatching true.
            IsPDFMatching = !dbEntity.CanNotPDFMatching;
            Annotation = dbEntity.Annotation;
            DisplayOrder = dbEntity.DisplayOrder;
            SelectionValue = dbEntity.SelectionValue;
            DefaultInputValueFormula = dbEntity.DefaultInputValueFormula;
            PlaceHolderValueFormula = dbEntity.PlaceHolderValueFormula;
            InputCheckFormula = dbEntity.InputCheckFormula;

            // Every node starts enabled, visible, unselected, not recommended and unlearned, with
            // empty strings and the Default factor.
            IsEnabled = new IsEnabledElement(true);
            IsVisible = new IsVisibleElement(true);
            Recommend = new RecommendElement(false);
            IsAppliedLearning = new Element<bool>(false);
            DefaultInputValue = new DefaultInputValueElement(string.Empty);
            PlaceHolderValue = new PlaceHolderValueElement(string.Empty);
            InputCheck = new InputCheckElement(string.Empty);
            IsSelected = new IsSelectedElement(false);
            ConditionItemValue = new ConditionItemValueElement(string.Empty);
            ConditionSelectionFactor = new Element<ExpenseKindConditionSelectionFactorType>(ExpenseKindConditionSelectionFactorType.Default);

            // Subscribed after IsSelected exists, so deselecting resets the dependent elements for
            // the entity's whole life.
            IsSelected.PropertyChanged += IsSelected_PropertyChanged;
        }
        #endregion Constructors

        #region Event

        #region Entity

        /// <summary>
        /// The handler checks Value on any property change; turning a node off clears its learning
        /// flag, entered value and factor, so stale input cannot count toward errors or PDF
        /// factors.
        /// </summary>
        private void IsSelected_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var isSelectedElement = (IsSelectedElement)sender;

            if (isSelectedElement.Value == false)
            {
                IsAppliedLearning.Value = false;
                ConditionItemValue.Value = string.Empty;
                ConditionSelectionFactor.Value = ExpenseKindConditionSelectionFactorType.Default;
            }
        }
        #endregion Entity
        #endregion Event

        #region 他クラスが利用する物

        /// <summary>
        /// Computed on every read of HasError, so it reflects the current elements and the error
        /// text set from outside.
        /// </summary>
        private bool GetHasError()
        {
            // Hidden or disabled nodes never count as errors, whatever their value.
            if (IsVisible.Value == false || IsEnabled.Value == false)
            {
                return false;
            }

            // Only nodes with Input type can be in error; other input types always return false.
            if (InputType.Type is ExpenseKindConditionInputType.Types.Input)
            {
                if (string.IsNullOrWhiteSpace(ConditionItemValue.Value))
                {
                    return true;
                }

                // A non-blank value is an error only while an error message is set, for example
                // after a failed input check.
                return string.IsNullOrEmpty(InputValueErrorMassage) == false;
            }

            return false;
        }
        #endregion 他クラスが利用する物
    }

    /// <summary>
    /// Helpers that judge conditions as a set or test one condition's selection factor.
    /// </summary>
    public static class ExpenseKindConditionExtensionEntityExtension
    {
        #region Public

        /// <summary>
        /// Returns Valid, PartValid or NotValid for the whole list by checking each root's selected
        /// chain.
        /// </summary>
        public static ExpenseKindConditionStateType GetConditionState(this System.Collections.Generic.IEnumerable<ExpenseKindConditionExtensionEntity> conditions)
        {
            if (conditions == null)
            {
                throw new ArgumentNullException();
            }

            // An empty list counts as Valid.
            if (conditions.Any() == false)
            {
                return ExpenseKindConditionStateType.Valid;
            }

            // Pairs each root with the selected nodes found below it, in order from the root down.
            var rootConditions = new System.Collections.Generic.List<(ExpenseKindConditionExtensionEntity rootCondition, System.Collections.Generic.IEnumerable<ExpenseKindConditionExtensionEntity> selectedChildren)>();
            // Only nodes whose ParentNode is 0 are roots; ToArray fixes the set before the chains
            // are built.
            foreach (var x in conditions.Where(x => x.ParentNode == 0L).ToArray())
            {
                var selectedItemList = new System.Collections.Generic.List<ExpenseKindConditionExtensionEntity>();
                RecursiveAddSelectedChild(x, conditions, selectedItemList);
                rootConditions.Add((x, selectedItemList));
            }

            // CheckVlid returns true when a root still needs input, so any means at least one root
            // is incomplete and notAny means at least one is complete or hidden.
            var any = rootConditions.Any(x => CheckVlid(x));
            var notAny = rootConditions.Any(x => CheckVlid(x) == false);

            // Example: root A has no selected child (true) and root B has a complete chain
            // (false), so both flags are set and the result is PartValid.
            if (any && notAny)
            {
                return ExpenseKindConditionStateType.PartValid;
            }
            else if (any)
            {
                // Every root still needs input.
                return ExpenseKindConditionStateType.NotValid;
            }
            else if (notAny)
            {
                // No root needs input: each is complete, hidden or disabled.
                return ExpenseKindConditionStateType.Valid;
            }
            else
            {
                // Reached only when the list is not empty but holds no node with ParentNode 0, so
                // neither flag can be set.
                throw new System.NotSupportedException();
            }

            // Follows one path down: at each level it takes the first selected node of the same
            // ConditionCode whose ParentNode equals the current Node, so further selected siblings
            // are ignored.
            static void RecursiveAddSelectedChild(ExpenseKindConditionExtensionEntity parent, System.Collections.Generic.IEnumerable<ExpenseKindConditionExtensionEntity> allConditions, System.Collections.Generic.List<ExpenseKindConditionExtensionEntity> selection)
            {
                // Matching on ConditionCode as well keeps chains of different conditions apart
                // even when they use the same node numbers.
                var firsts = allConditions.Where(x => x.IsSelected.Value && x.ConditionCode == parent.ConditionCode && x.ParentNode == parent.Node).FirstOrDefault();
                if (firsts != null)
                {
                    selection.Add(firsts);
                    RecursiveAddSelectedChild(firsts, allConditions, selection);
                }
            }

            // True means the root still needs input; false means it is complete or hidden.
            static bool CheckVlid((ExpenseKindConditionExtensionEntity rootCondition, System.Collections.Generic.IEnumerable<ExpenseKindConditionExtensionEntity> selectedChildren) rootCondition)
            {
                // A hidden or disabled root is treated as complete, so it never makes the result
                // PartValid or NotValid.
                if (rootCondition.rootCondition.IsVisible.Value == false || rootCondition.rootCondition.IsEnabled.Value == false)
                {
                    return false;
                }

                // A visible root with nothing selected below it is still incomplete.
                if (rootCondition.selectedChildren.Any() == false)
                {
                    return true;
                }

                // Any error on the selected path makes the root incomplete.
                if (rootCondition.selectedChildren.Any(x => x.HasError))
                {
                    return true;
                }
                else if (rootCondition.selectedChildren.Last().HasChild)
                {
                    // The deepest selected node still has children, so the path stops short of a
                    // leaf; only a path that reaches a leaf with no errors returns false.
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// True only for a selected node whose factor is one of the three PDF kinds.
        /// </summary>
        public static bool IsSelectedPDFFactor(this ExpenseKindConditionExtensionEntity entity)
        {
            // The factor is checked first; because deselecting resets it to Default, an unselected
            // node reads false either way.
            switch (entity.ConditionSelectionFactor.Value)
            {
                case ExpenseKindConditionSelectionFactorType.PDFName:
                case ExpenseKindConditionSelectionFactorType.PDFRegex:
                case ExpenseKindConditionSelectionFactorType.PDFNumeric:
                    return entity.IsSelected.Value;
                default:
                    return false;
            }
        }
        #endregion Public
    }
}
