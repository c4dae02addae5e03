/*
 * Brings every value that can fill a price table condition into one shape. The value can come from
 * a saved ConditionEntity, a learned entry, a condition inherited from another table, or a
 * deployment row. Each constructor records the origin through ConditionSelectionFactor and
 * IsAppliedLearning, and fills what that origin lacks with empty strings or zero nodes.
 * TextInputValue is the only member that can change afterwards, through the SetTextInputValue
 * overloads.
 */
using Privizo.Core.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Inheritences;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Learnings;
using Privizo.Types;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions
{
    /// <summary>
    /// 代価表の条件取得エンティティ
    /// </summary>
    public class PriceTableConditionSource
    {
        public string ConditionCode { get; }

        public long ParentNode { get; }

        public long Node { get; }

        public ConditionInputType InputType { get; }

        public string ConditionItemCode { get; }

        /// <summary>
        /// Empty unless built by the inheritance constructor, which copies the source condition's
        /// convert data.
        /// </summary>
        public string ConditionConvertData { get; } = string.Empty;

        public string TextInputValue { get; private set; }

        public string MaterialCode { get; }

        public string MaterialDisplayCode { get; }

        public string MaterialName { get; }

        public string MaterialStandardName { get; }

        public string MaterialQuantity { get; }

        public string MaterialUnit { get; }

        public string MaterialUnitPrice { get; }

        /// <summary>
        /// True only when built by the learning constructor.
        /// </summary>
        public bool IsAppliedLearning { get; }

        public PriceTableConditionSelectionFactorType ConditionSelectionFactor { get; }

        /// <summary>
        /// Set only by the inheritance constructor, to the condition code and item code the value
        /// came from; empty for every other origin.
        /// </summary>
        public string InheritanceOriginConditionCode { get; }

        public string InheritanceOriginConditionItemCode { get; }

        /// <summary>
        /// Set only by the inheritance constructor, from the selected material; false when there is
        /// no material or for any other origin.
        /// </summary>
        public bool IsOriginalMaterial { get; }

        /// <summary>
        /// Copies a saved condition as it stands, keeping its own selection factor and marking
        /// learning as not applied.
        /// </summary>
        public PriceTableConditionSource(ConditionEntity condition)
        {
            if ((object)condition == null)
                throw new ArgumentNullException();

            this.ConditionCode = condition.ConditionCode.Value;
            this.InheritanceOriginConditionCode = string.Empty;
            this.InheritanceOriginConditionItemCode = string.Empty;
            this.ParentNode = condition.ParentNode.Value;
            this.Node = condition.Node.Value;
            this.InputType = condition.InputType.Value;
            this.ConditionItemCode = condition.ConditionItemCode.Value;
            this.TextInputValue = condition.ConditionItemValue.Value;
            this.MaterialCode = condition.MaterialCode.Value;
            this.MaterialDisplayCode = condition.MaterialDisplayCode.Value;
            this.MaterialName = condition.MaterialName.Value;
            this.MaterialStandardName = condition.MaterialStandardName.Value;
            this.MaterialQuantity = condition.MaterialQuantity.Value;
            this.MaterialUnit = condition.MaterialUnit.Value;
            this.MaterialUnitPrice = condition.MaterialUnitPrice.Value;
            this.IsAppliedLearning = false;
            this.ConditionSelectionFactor = condition.ConditionSelectionFactor.Value;
        }

        /// <summary>
        /// Learned entries carry no parent node or item code. ParentNode is therefore 0,
        /// ConditionItemCode is empty and the input type is fixed to Selection.
        /// </summary>
        public PriceTableConditionSource(PriceTableLearningConditionEntity learning)
        {
            if (learning == null)
                throw new ArgumentNullException();

            this.ConditionCode = learning.ConditionCode;
            this.InheritanceOriginConditionCode = string.Empty;
            this.InheritanceOriginConditionItemCode = string.Empty;
            this.ParentNode = 0;
            this.Node = learning.Node;
            this.InputType = Privizo.Types.ConditionInputType.Selection;
            this.ConditionItemCode = string.Empty;
            this.TextInputValue = learning.TextInputValue;
            this.MaterialCode = learning.BasicUnitPriceCode;
            this.MaterialDisplayCode = string.Empty;
            this.MaterialName = learning.Name;
            this.MaterialStandardName = learning.StandardName;
            this.MaterialQuantity = learning.Quantity;
            this.MaterialUnit = learning.Unit;
            // The decimal price becomes text under the current culture and keeps its scale; 12.50
            // gives "12.50" where the culture uses a dot as separator.
            this.MaterialUnitPrice = learning.UnitPrice.ToString();
            this.IsAppliedLearning = true;
            this.ConditionSelectionFactor = PriceTableConditionSelectionFactorType.Default;
        }

        /// <summary>
        /// Places the inherited value under the condition code it is inherited into, and keeps the
        /// origin codes alongside. Tree position, input type, text value and material all come from
        /// the source condition.
        /// </summary>
        public PriceTableConditionSource(PriceTableConditionEntity source, PriceTableInheritConditionEntity inherit)
        {
            if (source == null)
                throw new ArgumentNullException();

            if (inherit == null)
                throw new ArgumentNullException();

            this.ConditionCode = inherit.InheritedConditionCode;
            this.InheritanceOriginConditionCode = inherit.ConditionCode;
            this.InheritanceOriginConditionItemCode = inherit.ConditionItemCode;
            this.ParentNode = source.ParentNode.Value;
            this.Node = source.Node.Value;
            this.InputType = source.InputType;
            // The inherited item code is used unless it is empty and the source is an Input or
            // None condition; in that case the source's own item code is kept. Example: an empty
            // inherited code with an Input source whose item code is A gives A, while the same
            // empty code with a Selection source gives an empty code.
            this.ConditionItemCode = (string.IsNullOrEmpty(inherit.InheritedConditionItemCode) && (source.InputType == ConditionInputType.Input || source.InputType == ConditionInputType.None)) ? source.ConditionItemCode.Value : inherit.InheritedConditionItemCode;
            this.TextInputValue = source.ConditionItemValue.Value;
            // With no selected material, every material field below is empty.
            this.MaterialCode = source.SelectedMaterial?.BasicUnitPriceCode ?? string.Empty;
            this.MaterialDisplayCode = source.SelectedMaterial?.BasicUnitPriceDisplayCode ?? string.Empty;
            this.MaterialName = source.SelectedMaterial?.BasicUnitPriceName ?? string.Empty;
            this.MaterialStandardName = source.SelectedMaterial?.BasicUnitPriceStandardName ?? string.Empty;
            this.MaterialQuantity = source.SelectedMaterial?.Quantity ?? string.Empty;
            this.MaterialUnit = source.SelectedMaterial?.Unit ?? string.Empty;
            this.MaterialUnitPrice = source.SelectedMaterial?.UnitPrice ?? string.Empty;
            this.IsAppliedLearning = false;
            this.ConditionSelectionFactor = PriceTableConditionSelectionFactorType.Inheritence;
            this.ConditionConvertData = source.ConditionConvertData;
            this.IsOriginalMaterial = source.SelectedMaterial?.IsOriginalMaterial ?? false;
        }

        /// <summary>
        /// Deployment rows target a condition directly and carry no tree position. Both nodes are
        /// therefore 0, and the input type is Selection.
        /// </summary>
        public PriceTableConditionSource(PriceTableConditionDeploymentEntity deployment)
        {
            if (deployment == null)
                throw new ArgumentNullException();

            this.ConditionCode = deployment.TargetConditionCode;
            this.InheritanceOriginConditionCode = string.Empty;
            this.InheritanceOriginConditionItemCode = string.Empty;
            this.ParentNode = 0;
            this.Node = 0;
            this.InputType = Privizo.Types.ConditionInputType.Selection;
            this.ConditionItemCode = deployment.TargetConditionItemCode;
            this.TextInputValue = deployment.TextInputValue;
            this.MaterialCode = deployment.BasicUnitPriceCode;
            this.MaterialDisplayCode = string.Empty;
            this.MaterialName = deployment.Name;
            this.MaterialStandardName = deployment.StandardName;
            // Quantity and UnitPrice are decimals in the deployment entity and become text under
            // the current culture.
            this.MaterialQuantity = deployment.Quantity.ToString();
            this.MaterialUnit = deployment.Unit;
            this.MaterialUnitPrice = deployment.UnitPrice.ToString();
            this.IsAppliedLearning = false;
            this.ConditionSelectionFactor = PriceTableConditionSelectionFactorType.Deployment;
        }

        /// <summary>
        /// Replaces the text value with ConditionConvertData. For any source not built by the
        /// inheritance constructor, this sets it to an empty string.
        /// </summary>
        public void SetTextInputValue()
        {
            this.SetTextInputValue(this.ConditionConvertData);
        }

        /// <summary>
        /// Overwrites the text value with whatever is passed, null included.
        /// </summary>
        public void SetTextInputValue(string inputData)
        {
            this.TextInputValue = inputData;
        }
    }
}
