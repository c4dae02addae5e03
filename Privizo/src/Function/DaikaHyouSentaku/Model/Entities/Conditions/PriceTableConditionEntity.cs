/*
 * Holds one condition of a price table while it is being filled in. It carries the condition's
 * identity and tree position, the chosen text value or selected material, and the formulas for
 * defaults, placeholders, checks and recommendations. It also carries mutable flags for selection,
 * visibility, enablement, recommendation and learning. Each of the three row constructors fills
 * the fixed metadata from its table's condition row and starts every mutable element at a neutral
 * value. Clone makes a copy for editing, ToConditionEntity turns the current state into the shared
 * ConditionEntity record, and HasError tells whether required input is still missing.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Learnings;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Inheritences;
using System;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using Privizo.Common;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions
{
    /// <summary>
    /// 代価表の条件要素エンティティ
    /// </summary>
    public class PriceTableConditionEntity : ICloneable<PriceTableConditionEntity>
    {
        /// <summary>
        /// IsSelected
        /// </summary>
        public IsSelectedElement IsSelected { get; }

        /// <summary>
        /// PriceTableCode
        /// </summary>
        public PriceTableCodeElement PriceTableCode { get; }

        /// <summary>
        /// コードID
        /// </summary>
        public ConditionCodeElement ConditionCode { get; }

        /// <summary>
        /// ノードID
        /// </summary>
        public NodeElement Node { get; }

        /// <summary>
        /// 親ノードID
        /// </summary>
        public NodeElement ParentNode { get; }

        /// <summary>
        /// PDFマッチングを行うかどうか
        /// </summary>
        public bool IsPDFMatching { get; } = true;

        /// <summary>
        /// PDFマッチングの必要がある場合はマッチングを行うためのディスプレイCode
        /// </summary>
        public DisplayCodeElement PDFConditionMatchingDisplayCode { get; } = new DisplayCodeElement(string.Empty);

        /// <summary>
        /// 条件項目Code
        /// </summary>
        public ConditionItemCodeElement ConditionItemCode { get; }

        /// <summary>
        /// 条件項目値
        /// </summary>
        public ConditionItemValueElement ConditionItemValue { get; }

        /// <summary>
        /// 選択した代価表情報
        /// </summary>
        public SelectedMaterialEntity SelectedMaterial { get; set; }

        /// <summary>
        /// 条件名
        /// </summary>
        public string ConditionTitle { get; }

        /// <summary>
        /// Alternative title read from the condition row and stored as is. ToConditionEntity does
        /// not pass it on; it carries only ConditionTitle.
        /// </summary>
        public string ConditionTitleAlias { get; }

        /// <summary>
        /// 入力方式
        /// </summary>
        public ConditionInputType InputType { get; }

        /// <summary>
        /// 入力用の変換データ
        /// </summary>
        public string ConditionConvertData { get; set; }

        /// <summary>
        /// 推奨計算式
        /// </summary>
        public string RecommendFormula { get; }

        /// <summary>
        /// 注釈
        /// </summary>
        public string Annotation { get; }

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; }

        /// <summary>
        /// 値セレクション
        /// </summary>
        public string SelectionValue { get; }

        /// <summary>
        /// 入力値計算式
        /// </summary>
        public string DefaultInputValueFormula { get; }

        /// <summary>
        /// 入力値プレイスホルダー
        /// </summary>
        public string PlaceHolderValueFormula { get; }

        /// <summary>
        /// 入力チェック
        /// </summary>
        public string InputCheckFormula { get; }

        /// <summary>
        /// Given by the caller of the row constructors rather than read from the row, and copied
        /// unchanged by Clone.
        /// </summary>
        public bool HasChild { get; }

        /// <summary>
        /// Never set in this class. For a visible, enabled Input condition, a non-empty message
        /// makes HasError true even when a value is present.
        /// </summary>
        public string InputValueErrorMassage { get; set; }

        /// <summary>
        /// IsEnabled and IsVisible both start true. When either is false, HasError is always false.
        /// </summary>
        public IsEnabledElement IsEnabled { get; }

        public IsVisibleElement IsVisible { get; }

        /// <summary>
        /// Recommend and IsAppliedLearning start false, and the DefaultInputValue, PlaceHolderValue
        /// and InputCheck elements start empty. This class only creates and copies them.
        /// </summary>
        public RecommendElement Recommend { get; }

        public Element<bool> IsAppliedLearning { get; }

        public DefaultInputValueElement DefaultInputValue { get; }

        public PlaceHolderValueElement PlaceHolderValue { get; }

        public InputCheckElement InputCheck { get; }

        /// <summary>
        /// Recomputed on every read from the current element values; see GetHasError.
        /// </summary>
        public bool HasError => this.GetHasError();

        /// <summary>
        /// Starts as Default in every row constructor. Clone copies the current value, and
        /// ToConditionEntity passes it on.
        /// </summary>
        public Element<PriceTableConditionSelectionFactorType> ConditionSelectionFactor { get; }

        /// <summary>
        /// Builds the condition from a yardstick condition row. It starts unselected, with no value
        /// and no material, and PDF matching is the inverse of the row's CanNotPDFMatching flag.
        /// </summary>
        public PriceTableConditionEntity(YardstickConditionExtensionDBEntity yardstick, bool hasChild)
        {
            // Casting to object forces a reference comparison, bypassing any == operator defined
            // on the row type.
            if ((object)yardstick == null)
                throw new ArgumentNullException();

            this.HasChild = hasChild;
            this.IsSelected = new IsSelectedElement(false);
            this.PriceTableCode = new PriceTableCodeElement(yardstick.YardstickCode);
            this.ConditionCode = new ConditionCodeElement(yardstick.ConditionCode);
            this.Node = new NodeElement(yardstick.Node);
            this.ParentNode = new NodeElement(yardstick.ParentNode);
            // Writes into the element created by the property initializer instead of replacing it,
            // so the display code lives in that same DisplayCodeElement object.
            this.PDFConditionMatchingDisplayCode.Value = yardstick.ConditionItemDisplayCode;
            this.ConditionItemCode = new ConditionItemCodeElement(yardstick.ConditionItemCode);
            // The value and material start empty, so a visible, enabled Input or Reference
            // condition reports HasError until one is supplied.
            this.ConditionItemValue = new ConditionItemValueElement(string.Empty);
            this.SelectedMaterial = null;
            this.ConditionTitle = yardstick.ConditionTitle;
            this.ConditionTitleAlias = yardstick.ConditionTitleAlias;
            this.InputType = yardstick.InputType.ToEnum(ConditionInputType.Selection);
            this.RecommendFormula = yardstick.RecommendFormula;
            // Overrides the initializer's default of true: matching stays on unless the row says
            // it cannot be done.
            this.IsPDFMatching = !yardstick.CanNotPDFMatching;
            this.Annotation = yardstick.Annotation;
            this.DisplayOrder = yardstick.DisplayOrder;
            this.SelectionValue = yardstick.SelectionValue;
            this.DefaultInputValueFormula = yardstick.DefaultInputValueFormula;
            this.PlaceHolderValueFormula = yardstick.PlaceHolderValueFormula;
            this.InputCheckFormula = yardstick.InputCheckFormula;
            this.ConditionConvertData = yardstick.ConditionConvertData;
            this.IsEnabled = new IsEnabledElement(true);
            this.IsVisible = new IsVisibleElement(true);
            this.Recommend = new RecommendElement(false);
            this.IsAppliedLearning = new Element<bool>(false);
            this.DefaultInputValue = new DefaultInputValueElement(string.Empty);
            this.PlaceHolderValue = new PlaceHolderValueElement(string.Empty);
            this.InputCheck = new InputCheckElement(string.Empty);
            this.ConditionSelectionFactor = new Element<PriceTableConditionSelectionFactorType>(PriceTableConditionSelectionFactorType.Default);
        }

        /// <summary>
        /// Same mapping as the yardstick constructor, reading the machine operation code as
        /// PriceTableCode.
        /// </summary>
        public PriceTableConditionEntity(MachineOperationConditionExtensionDBEntity machineOperation, bool hasChild)
        {
            if ((object)machineOperation == null)
                throw new ArgumentNullException();

            this.HasChild = hasChild;
            this.IsSelected = new IsSelectedElement(false);
            this.PriceTableCode = new PriceTableCodeElement(machineOperation.MachineOperationCode);
            this.ConditionCode = new ConditionCodeElement(machineOperation.ConditionCode);
            this.Node = new NodeElement(machineOperation.Node);
            this.ParentNode = new NodeElement(machineOperation.ParentNode);
            this.PDFConditionMatchingDisplayCode.Value = machineOperation.ConditionItemDisplayCode;
            this.ConditionItemCode = new ConditionItemCodeElement(machineOperation.ConditionItemCode);
            this.ConditionItemValue = new ConditionItemValueElement(string.Empty);
            this.SelectedMaterial = null;
            this.ConditionTitle = machineOperation.ConditionTitle;
            this.ConditionTitleAlias = machineOperation.ConditionTitleAlias;
            this.InputType = machineOperation.InputType.ToEnum(ConditionInputType.Selection);
            this.ConditionConvertData = machineOperation.ConditionConvertData;
            this.RecommendFormula = machineOperation.RecommendFormula;
            this.IsPDFMatching = !machineOperation.CanNotPDFMatching;
            this.Annotation = machineOperation.Annotation;
            this.DisplayOrder = machineOperation.DisplayOrder;
            this.SelectionValue = machineOperation.SelectionValue;
            this.DefaultInputValueFormula = machineOperation.DefaultInputValueFormula;
            this.PlaceHolderValueFormula = machineOperation.PlaceHolderValueFormula;
            this.InputCheckFormula = machineOperation.InputCheckFormula;
            this.IsEnabled = new IsEnabledElement(true);
            this.IsVisible = new IsVisibleElement(true);
            this.Recommend = new RecommendElement(false);
            this.IsAppliedLearning = new Element<bool>(false);
            this.DefaultInputValue = new DefaultInputValueElement(string.Empty);
            this.PlaceHolderValue = new PlaceHolderValueElement(string.Empty);
            this.InputCheck = new InputCheckElement(string.Empty);
            this.ConditionSelectionFactor = new Element<PriceTableConditionSelectionFactorType>(PriceTableConditionSelectionFactorType.Default);
        }

        /// <summary>
        /// Same mapping as the yardstick constructor, reading the construction package code as
        /// PriceTableCode.
        /// </summary>
        public PriceTableConditionEntity(ConstructionPackageConditionExtensionDBEntity constructionPackage, bool hasChild)
        {
            if ((object)constructionPackage == null)
                throw new ArgumentNullException();

            this.HasChild = hasChild;
            this.IsSelected = new IsSelectedElement(false);
            this.PriceTableCode = new PriceTableCodeElement(constructionPackage.ConstructionPackageCode);
            this.ConditionCode = new ConditionCodeElement(constructionPackage.ConditionCode);
            this.Node = new NodeElement(constructionPackage.Node);
            this.ParentNode = new NodeElement(constructionPackage.ParentNode);
            this.PDFConditionMatchingDisplayCode.Value = constructionPackage.ConditionItemDisplayCode;
            this.ConditionItemCode = new ConditionItemCodeElement(constructionPackage.ConditionItemCode);
            this.ConditionItemValue = new ConditionItemValueElement(string.Empty);
            this.SelectedMaterial = null;
            this.ConditionTitle = constructionPackage.ConditionTitle;
            this.ConditionTitleAlias = constructionPackage.ConditionTitleAlias;
            this.InputType = constructionPackage.InputType.ToEnum(ConditionInputType.Selection);
            this.ConditionConvertData = constructionPackage.ConditionConvertData;
            this.RecommendFormula = constructionPackage.RecommendFormula;
            this.IsPDFMatching = !constructionPackage.CanNotPDFMatching;
            this.Annotation = constructionPackage.Annotation;
            this.DisplayOrder = constructionPackage.DisplayOrder;
            this.SelectionValue = constructionPackage.SelectionValue;
            this.DefaultInputValueFormula = constructionPackage.DefaultInputValueFormula;
            this.PlaceHolderValueFormula = constructionPackage.PlaceHolderValueFormula;
            this.InputCheckFormula = constructionPackage.InputCheckFormula;
            this.IsEnabled = new IsEnabledElement(true);
            this.IsVisible = new IsVisibleElement(true);
            this.Recommend = new RecommendElement(false);
            this.IsAppliedLearning = new Element<bool>(false);
            this.DefaultInputValue = new DefaultInputValueElement(string.Empty);
            this.PlaceHolderValue = new PlaceHolderValueElement(string.Empty);
            this.InputCheck = new InputCheckElement(string.Empty);
            this.ConditionSelectionFactor = new Element<PriceTableConditionSelectionFactorType>(PriceTableConditionSelectionFactorType.Default);
        }

        /// <summary>
        /// Copy constructor used by Clone. Each element is rebuilt from its current Value, and
        /// SelectedMaterial goes through its own copy constructor, so setting an element's value on
        /// the clone does not touch the source.
        /// </summary>
        private PriceTableConditionEntity(PriceTableConditionEntity source)
        {
            if (source == null)
                throw new ArgumentNullException();

            this.HasChild = source.HasChild;
            this.IsSelected = new IsSelectedElement(source.IsSelected.Value);
            this.PriceTableCode = new PriceTableCodeElement(source.PriceTableCode.Value);
            this.ConditionCode = new ConditionCodeElement(source.ConditionCode.Value);
            this.Node = new NodeElement(source.Node.Value);
            this.ParentNode = new NodeElement(source.ParentNode.Value);
            // This element is assigned by reference, so the clone and the source share one
            // DisplayCodeElement and a change to its Value shows in both.
            this.PDFConditionMatchingDisplayCode = source.PDFConditionMatchingDisplayCode;
            this.ConditionItemCode = new ConditionItemCodeElement(source.ConditionItemCode.Value);
            this.ConditionItemValue = new ConditionItemValueElement(source.ConditionItemValue.Value);
            // A null material stays null rather than becoming an empty entity, so HasError and
            // ToConditionEntity give the same result on the clone as on the source.
            this.SelectedMaterial = source.SelectedMaterial == null ? null : new SelectedMaterialEntity(source.SelectedMaterial);
            this.ConditionTitle = source.ConditionTitle;
            this.ConditionTitleAlias = source.ConditionTitleAlias;
            this.InputType = source.InputType;
            this.ConditionConvertData = source.ConditionConvertData;
            this.RecommendFormula = source.RecommendFormula;
            this.IsPDFMatching = source.IsPDFMatching;
            this.Annotation = source.Annotation;
            this.DisplayOrder = source.DisplayOrder;
            this.SelectionValue = source.SelectionValue;
            this.DefaultInputValueFormula = source.DefaultInputValueFormula;
            this.PlaceHolderValueFormula = source.PlaceHolderValueFormula;
            this.InputCheckFormula = source.InputCheckFormula;
            this.IsEnabled = new IsEnabledElement(source.IsEnabled.Value);
            this.IsVisible = new IsVisibleElement(source.IsVisible.Value);
            this.Recommend = new RecommendElement(source.Recommend.Value);
            this.IsAppliedLearning = new Element<bool>(source.IsAppliedLearning.Value);
            this.DefaultInputValue = new DefaultInputValueElement(source.DefaultInputValue.Value);
            this.PlaceHolderValue = new PlaceHolderValueElement(source.PlaceHolderValue.Value);
            this.InputCheck = new InputCheckElement(source.InputCheck.Value);
            this.ConditionSelectionFactor = new Element<PriceTableConditionSelectionFactorType>(source.ConditionSelectionFactor.Value);
        }

        /// <summary>
        /// Returns a new entity through the copy constructor; see there for the one member that
        /// stays shared.
        /// </summary>
        public PriceTableConditionEntity Clone()
        {
            return new PriceTableConditionEntity(this);
        }

        /// <summary>
        /// Builds the shared ConditionEntity from freshly created elements, so the result holds no
        /// element object of this entity. When no material is selected, every material field falls
        /// back to an empty string. The code, display code and display sub code all travel as
        /// BasicUnitPriceCodeElement values. IsEnabled, IsVisible, the formulas and the
        /// recommendation state are not carried over.
        /// </summary>
        public ConditionEntity ToConditionEntity()
        {
            return new ConditionEntity(new IsSelectedElement(this.IsSelected.Value), new ConditionCodeElement(this.ConditionCode.Value), new NodeElement(this.ParentNode.Value), new NodeElement(this.Node.Value), new ConditionItemCodeElement(this.ConditionItemCode.Value), new InputTypeElement(this.InputType), new ConditionTitleElement(this.ConditionTitle), new ConditionItemValueElement(this.ConditionItemValue.Value), new BasicUnitPriceCodeElement(this.SelectedMaterial?.BasicUnitPriceCode ?? string.Empty), new BasicUnitPriceCodeElement(this.SelectedMaterial?.BasicUnitPriceDisplayCode ?? string.Empty), new BasicUnitPriceCodeElement(this.SelectedMaterial?.BasicUnitPriceDisplaySubCode ?? string.Empty), new BasicUnitPriceNameElement(this.SelectedMaterial?.BasicUnitPriceName ?? string.Empty), new BasicUnitPriceStandardNameElement(this.SelectedMaterial?.BasicUnitPriceStandardName ?? string.Empty), new QuantityElement(this.SelectedMaterial?.Quantity ?? string.Empty), new UnitElement(this.SelectedMaterial?.Unit ?? string.Empty), new UnitPriceElement(this.SelectedMaterial?.UnitPrice ?? string.Empty), new Element<PriceTableConditionSelectionFactorType>(this.ConditionSelectionFactor.Value));
        }

        /// <summary>
        /// Decides whether the condition still needs input. A visible, enabled Input condition with
        /// value "  " gives true, and with value "3" and no error message gives false. A Reference
        /// condition whose material has an empty code gives true. A Selection condition always
        /// gives false.
        /// </summary>
        private bool GetHasError()
        {
            // Checked first, so a hidden or disabled condition never reports an error, whatever
            // its value.
            if (!this.IsVisible.Value || !this.IsEnabled.Value)
                return false;

            if (this.InputType == ConditionInputType.Input)
            {
                // Whitespace-only text counts as missing.
                if (string.IsNullOrWhiteSpace(this.ConditionItemValue.Value))
                    return true;

                // A present value is still an error when InputValueErrorMassage is not empty.
                return !string.IsNullOrEmpty(this.InputValueErrorMassage);
            }
            else if (this.InputType == ConditionInputType.Reference)
            {
                // True when no material is selected or its BasicUnitPriceCode is blank. The
                // null-conditional yields null for a missing material, and IsNullOrWhiteSpace
                // treats null as blank.
                return string.IsNullOrWhiteSpace(this.SelectedMaterial?.BasicUnitPriceCode);
            }
            // Any other input type never reports an error here.
            return false;
        }
    }
}
