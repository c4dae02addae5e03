/*
 * The conditions (条件) chosen for a price table row, with the material a reference condition
 * picked, and the tree of them down the price table's lower rows.
 */
using Privizo.Core.Elements;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities
{
    /// <summary>
    /// Every property is read-only and set only by the constructor, which stores each argument as
    /// given without a null check, so any element may be null; Clone allows for that on each
    /// element.
    /// </summary>
    public class ConditionEntity : Privizo.Common.ICloneable<ConditionEntity>
    {
        public IsSelectedElement IsSelected { get; }
        public ConditionCodeElement ConditionCode { get; }
        public NodeElement ParentNode { get; }
        /// <summary>
        /// Clone rebuilds Node and ParentNode, as well as InputType, MaterialQuantity, MaterialUnit
        /// and MaterialUnitPrice, from their Value through a constructor rather than calling Clone
        /// on them.
        /// </summary>
        public NodeElement Node { get; }
        public ConditionItemCodeElement ConditionItemCode { get; }
        public InputTypeElement InputType { get; }
        public ConditionTitleElement ConditionTitle { get; }
        public ConditionItemValueElement ConditionItemValue { get; }
        public BasicUnitPriceCodeElement MaterialCode { get; }
        public BasicUnitPriceCodeElement MaterialDisplayCode { get; }
        public BasicUnitPriceCodeElement MaterialDisplaySubCode { get; }
        public BasicUnitPriceNameElement MaterialName { get; }
        public BasicUnitPriceStandardNameElement MaterialStandardName { get; }
        public QuantityElement MaterialQuantity { get; }
        public UnitElement MaterialUnit { get; }
        public UnitPriceElement MaterialUnitPrice { get; }
        /// <summary>
        /// Unlike the other members this uses the generic Element type, with the price table's
        /// selection factor enum as its value.
        /// </summary>
        public Element<PriceTableConditionSelectionFactorType> ConditionSelectionFactor { get; }

        /// <summary>
        /// Newtonsoft.Json fills this read-only entity only through this constructor, matching JSON
        /// properties to parameter names, so renaming a parameter leaves that value null on load.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ConditionEntity(IsSelectedElement isSelected, ConditionCodeElement conditionCode, NodeElement parentNode, NodeElement node, ConditionItemCodeElement conditionItemCode,
            InputTypeElement inputType, ConditionTitleElement conditionTitle, ConditionItemValueElement conditionItemValue, BasicUnitPriceCodeElement materialCode,
            BasicUnitPriceCodeElement materialDisplayCode, BasicUnitPriceCodeElement materialDisplaySubCode, BasicUnitPriceNameElement materialName,
            BasicUnitPriceStandardNameElement materialStandardName, QuantityElement materialQuantity, UnitElement materialUnit, UnitPriceElement materialUnitPrice,
            Element<PriceTableConditionSelectionFactorType> conditionSelectionFactor)
        {
            IsSelected = isSelected;
            ConditionCode = conditionCode;
            ParentNode = parentNode;
            Node = node;
            ConditionItemCode = conditionItemCode;
            InputType = inputType;
            ConditionTitle = conditionTitle;
            ConditionItemValue = conditionItemValue;
            MaterialCode = materialCode;
            MaterialDisplayCode = materialDisplayCode;
            MaterialDisplaySubCode = materialDisplaySubCode;
            MaterialName = materialName;
            MaterialStandardName = materialStandardName;
            MaterialQuantity = materialQuantity;
            MaterialUnit = materialUnit;
            MaterialUnitPrice = materialUnitPrice;
            ConditionSelectionFactor = conditionSelectionFactor;
        }

        /// <summary>The copy keeps the values in new elements, so a later edit of one leaves the other.</summary>
        public ConditionEntity Clone() => new ConditionEntity(IsSelected?.Clone(), ConditionCode?.Clone(), ParentNode == null ? null : new NodeElement(ParentNode.Value),
            Node == null ? null : new NodeElement(Node.Value), ConditionItemCode?.Clone(), InputType == null ? null : new InputTypeElement(InputType.Value), ConditionTitle?.Clone(),
            ConditionItemValue?.Clone(), MaterialCode?.Clone(), MaterialDisplayCode?.Clone(), MaterialDisplaySubCode?.Clone(), MaterialName?.Clone(), MaterialStandardName?.Clone(),
            MaterialQuantity == null ? null : new QuantityElement(MaterialQuantity.Value), MaterialUnit == null ? null : new UnitElement(MaterialUnit.Value),
            MaterialUnitPrice == null ? null : new UnitPriceElement(MaterialUnitPrice.Value), ConditionSelectionFactor?.Clone());
    }

    /// <summary>
    /// Each node pairs a constitution sequence with its conditions and nests child nodes the same
    /// way, so the depth of the object follows the row tree.
    /// </summary>
    public class ConditionTree
    {
        /// <summary>
        /// The copy constructor passes this same element on rather than a new one, so a copied tree
        /// shares its sequence element with the source.
        /// </summary>
        public ReadOnlyElement<short> ConstitutionSequence { get; }
        public IEnumerable<ConditionEntity> Conditions { get; }
        public IEnumerable<ConditionTree> Children { get; }

        /// <summary>
        /// Deserialization goes through here too, so the null-to-empty rule below also covers a
        /// list missing from the JSON.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ConditionTree(ReadOnlyElement<short> constitutionSequence, IEnumerable<ConditionEntity> conditions, IEnumerable<ConditionTree> children)
        {
            ConstitutionSequence = constitutionSequence;
            // ToArray takes a snapshot: later changes to the caller's sequence do not show, and in
            // the copy constructor the lazy Select runs here once, so each condition is cloned
            // once rather than on every enumeration; null becomes an empty array, so Conditions is
            // never null.
            Conditions = conditions?.ToArray() ?? new ConditionEntity[0];
            // The same for children; when copying, each child's copy constructor runs here, so the
            // whole subtree is copied recursively, as deep as the tree goes.
            Children = children?.ToArray() ?? new ConditionTree[0];
        }

        /// <summary>A copy with cloned conditions and copied children, so an edit of one tree leaves the other.</summary>
        public ConditionTree(ConditionTree source) : this(source.ConstitutionSequence, source.Conditions.Select(x => x.Clone()), source.Children.Select(x => new ConditionTree(x))) { }
    }
}
