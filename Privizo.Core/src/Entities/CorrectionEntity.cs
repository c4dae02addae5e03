/*
 * A correction (補正) on a row: which one, whether it is selected or invalid, what it applies to
 * (quantity, unit price or price), its value and rounding, and where it came from. The kinds
 * differ in how the value is chosen (constant, input, selection, table cell, switch, addition rate).
 */
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities
{
    public abstract class CorrectionEntity : ICloneable<CorrectionEntity>
    {
        public IsSelectedElement IsSelected { get; }
        public CorrectionCodeElement CorrectionCode { get; }
        public CorrectionTargetElement CorrectionTarget { get; }
        public virtual CorrectionValueElement CorrectionValue { get; }
        public IsFixedElement IsFixedByContext { get; }
        public IsFixedElement IsFixedByParent { get; }
        public IsInvalidCorrectionElement IsInvalid { get; }
        public ReadOnlyElement<CorrectionOriginType> CorrectionOrigin { get; }
        public BoolValueElement IsCharacteristicCorrection { get; }
        /// <summary>Whether the correction stands in for another; only an entered value can.</summary>
        public virtual IsAlternativeCorrectionElement IsAlternativeCorrection { get; } = new IsAlternativeCorrectionElement(false);
        public CorrectionTypeElement CorrectionType { get; set; } = new CorrectionTypeElement(Privizo.Types.CorrectionType.NotSet);
        public PriorityOrderElement PriorityOrder { get; set; } = new PriorityOrderElement(0);
        public CorrectionRoundSetting RoundSetting { get; set; }

        protected CorrectionEntity(IsSelectedElement isSelected, CorrectionCodeElement correctionCode, CorrectionTargetElement correctionTarget,
            CorrectionValueElement correctionValue, IsFixedElement isFixedByContext, IsFixedElement isFixedByParent,
            IsInvalidCorrectionElement isInvalid, ReadOnlyElement<CorrectionOriginType> correctionOrigin, BoolValueElement isCharacteristicCorrection)
        {
            IsSelected = isSelected;
            CorrectionCode = correctionCode;
            CorrectionTarget = correctionTarget;
            CorrectionValue = correctionValue ?? new CorrectionValueElement(1);
            IsFixedByContext = isFixedByContext;
            IsFixedByParent = isFixedByParent;
            IsInvalid = isInvalid;
            CorrectionOrigin = correctionOrigin;
            IsCharacteristicCorrection = isCharacteristicCorrection ?? new BoolValueElement(false);
        }

        /// <summary>The copy keeps the values but none of the elements, so later edits stay apart.</summary>
        public abstract CorrectionEntity Clone();

        /// <summary>Copies what the concrete constructors do not take.</summary>
        protected T CopyRest<T>(T clone) where T : CorrectionEntity
        {
            clone.CorrectionType = CorrectionType.Clone();
            clone.PriorityOrder = PriorityOrder.Clone();
            clone.RoundSetting = RoundSetting;
            return clone;
        }

        protected IsSelectedElement CloneIsSelected() => new IsSelectedElement(IsSelected.Value);
        protected CorrectionCodeElement CloneCode() => new CorrectionCodeElement(CorrectionCode.Value);
        protected CorrectionTargetElement CloneTarget() => new CorrectionTargetElement(CorrectionTarget.Value);
        protected CorrectionValueElement CloneValue() => new CorrectionValueElement(CorrectionValue.Value);
        protected IsFixedElement CloneFixedByContext() => new IsFixedElement(IsFixedByContext.Value);
        protected IsFixedElement CloneFixedByParent() => new IsFixedElement(IsFixedByParent.Value);
        protected IsInvalidCorrectionElement CloneInvalid() => new IsInvalidCorrectionElement(IsInvalid.Value);
        protected ReadOnlyElement<CorrectionOriginType> CloneOrigin() => new ReadOnlyElement<CorrectionOriginType>(CorrectionOrigin.Value);
        protected BoolValueElement CloneCharacteristic() => new BoolValueElement(IsCharacteristicCorrection.Value);
    }
}
