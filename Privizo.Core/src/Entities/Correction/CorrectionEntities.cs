/*
 * The kinds of correction, by how the value is chosen.
 */
using Newtonsoft.Json;
using Privizo.Core.Elements;
using Privizo.Types;

namespace Privizo.Core.Entities.Correction
{
    /// <summary>A fixed value from the correction master.</summary>
    public sealed class CorrectionConstantEntity : CorrectionEntity
    {
        /// <summary>
        /// Every kind hands the nine shared values to the base, which turns a null value into 1 and
        /// a null characteristic flag into false; the other elements are kept as given, even null.
        /// </summary>
        [JsonConstructor]
        public CorrectionConstantEntity(IsSelectedElement isSelected, CorrectionCodeElement correctionCode, CorrectionTargetElement correctionTarget, CorrectionValueElement correctionValue,
            IsFixedElement isFixedByContext, IsFixedElement isFixedByParent, IsInvalidCorrectionElement isInvalid, ReadOnlyElement<CorrectionOriginType> correctionOrigin, BoolValueElement isCharacteristicCorrection)
            : base(isSelected, correctionCode, correctionTarget, correctionValue, isFixedByContext, isFixedByParent, isInvalid, correctionOrigin, isCharacteristicCorrection) { }

        /// <summary>
        /// Each Clone helper builds a new element from the current Value, so the elements it reads
        /// must not be null; CopyRest then copies the type and priority order and assigns the round
        /// setting, which no constructor takes.
        /// </summary>
        public override CorrectionEntity Clone() => CopyRest(new CorrectionConstantEntity(CloneIsSelected(), CloneCode(), CloneTarget(), CloneValue(), CloneFixedByContext(), CloneFixedByParent(), CloneInvalid(), CloneOrigin(), CloneCharacteristic()));
    }

    /// <summary>A value the user enters.</summary>
    public sealed class CorrectionInputEntity : CorrectionEntity
    {
        /// <summary>
        /// Overrides the base default so this kind can carry the flag it is given.
        /// </summary>
        public override IsAlternativeCorrectionElement IsAlternativeCorrection { get; }

        [JsonConstructor]
        public CorrectionInputEntity(IsSelectedElement isSelected, CorrectionCodeElement correctionCode, CorrectionTargetElement correctionTarget, CorrectionValueElement correctionValue,
            IsFixedElement isFixedByContext, IsFixedElement isFixedByParent, IsInvalidCorrectionElement isInvalid, ReadOnlyElement<CorrectionOriginType> correctionOrigin,
            IsAlternativeCorrectionElement isAlternativeCorrection, BoolValueElement isCharacteristicCorrection)
            : base(isSelected, correctionCode, correctionTarget, correctionValue, isFixedByContext, isFixedByParent, isInvalid, correctionOrigin, isCharacteristicCorrection)
        {
            // A missing flag becomes false, so Clone can always read its Value.
            IsAlternativeCorrection = isAlternativeCorrection ?? new IsAlternativeCorrectionElement(false);
        }

        /// <summary>
        /// The flag is copied into a new element and passed before the characteristic flag,
        /// following the constructor's parameter order.
        /// </summary>
        public override CorrectionEntity Clone() => CopyRest(new CorrectionInputEntity(CloneIsSelected(), CloneCode(), CloneTarget(), CloneValue(), CloneFixedByContext(), CloneFixedByParent(), CloneInvalid(), CloneOrigin(),
            new IsAlternativeCorrectionElement(IsAlternativeCorrection.Value), CloneCharacteristic()));
    }

    /// <summary>A value picked from the master's list.</summary>
    public sealed class CorrectionSelectionEntity : CorrectionEntity
    {
        /// <summary>
        /// The selection sequence kept beside the correction value; Clone copies it into a new
        /// element.
        /// </summary>
        public SelectionSequenceElement SelectionSequence { get; }

        /// <summary>
        /// The extra parameter sits between the origin and the characteristic flag; JSON is matched
        /// by parameter name, so that order matters only for calls in code.
        /// </summary>
        [JsonConstructor]
        public CorrectionSelectionEntity(IsSelectedElement isSelected, CorrectionCodeElement correctionCode, CorrectionTargetElement correctionTarget, CorrectionValueElement correctionValue,
            IsFixedElement isFixedByContext, IsFixedElement isFixedByParent, IsInvalidCorrectionElement isInvalid, ReadOnlyElement<CorrectionOriginType> correctionOrigin,
            SelectionSequenceElement selectionSequence, BoolValueElement isCharacteristicCorrection)
            : base(isSelected, correctionCode, correctionTarget, correctionValue, isFixedByContext, isFixedByParent, isInvalid, correctionOrigin, isCharacteristicCorrection)
        {
            // A missing sequence becomes 0, so the property is never null.
            SelectionSequence = selectionSequence ?? new SelectionSequenceElement(0);
        }

        public override CorrectionEntity Clone() => CopyRest(new CorrectionSelectionEntity(CloneIsSelected(), CloneCode(), CloneTarget(), CloneValue(), CloneFixedByContext(), CloneFixedByParent(), CloneInvalid(), CloneOrigin(),
            new SelectionSequenceElement(SelectionSequence.Value), CloneCharacteristic()));
    }

    /// <summary>A value picked from the master's list, or entered.</summary>
    public sealed class CorrectionInputSelectionEntity : CorrectionEntity
    {
        /// <summary>
        /// Uses its own element type, not the plain selection kind's, so the two sequences are not
        /// interchangeable.
        /// </summary>
        public InputSelectionSequenceElement SelectionSequence { get; }

        [JsonConstructor]
        public CorrectionInputSelectionEntity(IsSelectedElement isSelected, CorrectionCodeElement correctionCode, CorrectionTargetElement correctionTarget, CorrectionValueElement correctionValue,
            IsFixedElement isFixedByContext, IsFixedElement isFixedByParent, IsInvalidCorrectionElement isInvalid, ReadOnlyElement<CorrectionOriginType> correctionOrigin,
            InputSelectionSequenceElement selectionSequence, BoolValueElement isCharacteristicCorrection)
            : base(isSelected, correctionCode, correctionTarget, correctionValue, isFixedByContext, isFixedByParent, isInvalid, correctionOrigin, isCharacteristicCorrection)
        {
            // A missing sequence becomes an element holding null rather than 0, unlike the plain
            // selection kind.
            SelectionSequence = selectionSequence ?? new InputSelectionSequenceElement(null);
        }

        public override CorrectionEntity Clone() => CopyRest(new CorrectionInputSelectionEntity(CloneIsSelected(), CloneCode(), CloneTarget(), CloneValue(), CloneFixedByContext(), CloneFixedByParent(), CloneInvalid(), CloneOrigin(),
            new InputSelectionSequenceElement(SelectionSequence.Value), CloneCharacteristic()));
    }

    /// <summary>A value picked from a cell of the master's table.</summary>
    public sealed class CorrectionTableSelectionEntity : CorrectionEntity
    {
        /// <summary>
        /// The chosen cell, kept beside the correction value.
        /// </summary>
        public CellElement Cell { get; }

        [JsonConstructor]
        public CorrectionTableSelectionEntity(IsSelectedElement isSelected, CorrectionCodeElement correctionCode, CorrectionTargetElement correctionTarget, CorrectionValueElement correctionValue,
            IsFixedElement isFixedByContext, IsFixedElement isFixedByParent, IsInvalidCorrectionElement isInvalid, ReadOnlyElement<CorrectionOriginType> correctionOrigin,
            CellElement cell, BoolValueElement isCharacteristicCorrection)
            : base(isSelected, correctionCode, correctionTarget, correctionValue, isFixedByContext, isFixedByParent, isInvalid, correctionOrigin, isCharacteristicCorrection)
        {
            // A missing cell becomes an element holding an empty string, so Clone can read its
            // Value.
            Cell = cell ?? new CellElement(string.Empty);
        }

        public override CorrectionEntity Clone() => CopyRest(new CorrectionTableSelectionEntity(CloneIsSelected(), CloneCode(), CloneTarget(), CloneValue(), CloneFixedByContext(), CloneFixedByParent(), CloneInvalid(), CloneOrigin(),
            new CellElement(Cell.Value), CloneCharacteristic()));
    }

    /// <summary>On or off, with no value of its own.</summary>
    public sealed class CorrectionSwitchEntity : CorrectionEntity
    {
        /// <summary>
        /// No value parameter is taken: the base always receives 1, so every switch has a
        /// correction value of 1.
        /// </summary>
        [JsonConstructor]
        public CorrectionSwitchEntity(IsSelectedElement isSelected, CorrectionCodeElement correctionCode, CorrectionTargetElement correctionTarget,
            IsFixedElement isFixedByContext, IsFixedElement isFixedByParent, IsInvalidCorrectionElement isInvalid, ReadOnlyElement<CorrectionOriginType> correctionOrigin, BoolValueElement isCharacteristicCorrection)
            : base(isSelected, correctionCode, correctionTarget, new CorrectionValueElement(1), isFixedByContext, isFixedByParent, isInvalid, correctionOrigin, isCharacteristicCorrection) { }

        /// <summary>
        /// Clone passes no value either; the new instance gets 1 from its constructor again.
        /// </summary>
        public override CorrectionEntity Clone() => CopyRest(new CorrectionSwitchEntity(CloneIsSelected(), CloneCode(), CloneTarget(), CloneFixedByContext(), CloneFixedByParent(), CloneInvalid(), CloneOrigin(), CloneCharacteristic()));
    }

    /// <summary>An addition rate in percent; the correction value is the coefficient it gives.</summary>
    public sealed class CorrectionAdditionRateEntity : CorrectionEntity
    {
        /// <summary>
        /// The stored input; the correction value is derived from it on each read.
        /// </summary>
        public RateElement AdditionRate { get; }

        /// <summary>
        /// Computed on every read and returned as a new element, so editing the returned element
        /// changes nothing. The rate text is parsed with the current culture; text that does not
        /// parse counts as 0, giving 1, and a rate of 25 gives 1.25.
        /// </summary>
        public override CorrectionValueElement CorrectionValue => new CorrectionValueElement(GetCorrectionCoefficient(decimal.TryParse(AdditionRate.Value, out var rate) ? rate : 0));

        /// <summary>
        /// The base gets null as its value and so stores 1, but the property override hides it; any
        /// code reading CorrectionValue, the base's CloneValue included, sees the rate-derived
        /// value.
        /// </summary>
        [JsonConstructor]
        public CorrectionAdditionRateEntity(IsSelectedElement isSelected, CorrectionCodeElement correctionCode, CorrectionTargetElement correctionTarget, RateElement additionRate,
            IsFixedElement isFixedByContext, IsFixedElement isFixedByParent, IsInvalidCorrectionElement isInvalid, ReadOnlyElement<CorrectionOriginType> correctionOrigin, BoolValueElement isCharacteristicCorrection)
            : base(isSelected, correctionCode, correctionTarget, null, isFixedByContext, isFixedByParent, isInvalid, correctionOrigin, isCharacteristicCorrection)
        {
            // A missing rate becomes 0, so the coefficient defaults to 1.
            AdditionRate = additionRate ?? new RateElement(0);
        }

        /// <summary>1 plus the rate in percent: a rate of 10 gives 1.1.</summary>
        public static decimal GetCorrectionCoefficient(decimal additionRate) => 1 + additionRate / 100;

        /// <summary>
        /// Only the rate is copied; the clone works out its correction value from it again.
        /// </summary>
        public override CorrectionEntity Clone() => CopyRest(new CorrectionAdditionRateEntity(CloneIsSelected(), CloneCode(), CloneTarget(), new RateElement(AdditionRate.Value), CloneFixedByContext(), CloneFixedByParent(), CloneInvalid(), CloneOrigin(), CloneCharacteristic()));
    }
}
