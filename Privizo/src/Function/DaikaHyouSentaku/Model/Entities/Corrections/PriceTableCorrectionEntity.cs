/*
 * Holds one surcharge or coefficient correction on a price table's unit price. It can be built
 * from a shared correction instance, from an addition-rate row, from a coefficient row, or from a
 * bare code, type and origin. Every path except the shared-instance one fixes the target to the
 * unit price. ToCorrectionEntity hands the whole entity to CorrectionCreationUtility to build the
 * shared correction record.
 */
using System;
using Privizo.Core.Entities.Correction;
using Privizo.Model.Corrections.Utilities;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.Corrections
{
     public class PriceTableCorrectionEntity
    {
        public string CorrectionCode { get; private set; }

        public CorrectionType CorrectionType { get; private set; }

        public CorrectionTargetType CorrectionTarget { get; private set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// InputValue starts at 1, SelectionSequence at 1 and Cell at empty. The code-only
        /// constructor keeps all three defaults, and the coefficient constructor overwrites only
        /// InputValue.
        /// </summary>
        public decimal InputValue { get; set; } = 1M;

        public short SelectionSequence { get; set; } = 1;

        public short? InputSelectionSequence { get; set; }

        public string Cell { get; set; } = string.Empty;

        public bool IsFixedByContext { get; set; }

        public bool IsFixedByParent { get; set; }

        public bool IsInvalid { get; set; }

        public CorrectionOriginType CorrectionOrigin { get; }

        public bool IsAlternativeCorrection { get; }

        /// <summary>
        /// Only the addition-rate constructor sets this; every other path leaves it at 0.
        /// </summary>
        public decimal AdditionRate { get; }

        /// <summary>
        /// For an addition-rate row, InputValue holds what GetCorrectionCoefficient made of the
        /// rate, so this returns the raw rate instead. Any other origin returns InputValue; for
        /// example, origin Coefficient with InputValue 1.2 gives 1.2.
        /// </summary>
        public decimal InputValueForCreatingCorrection => this.CorrectionOrigin != CorrectionOriginType.AdditionRate ? this.InputValue : this.AdditionRate;

        /// <summary>
        /// Copies every selection, sequence and fixing flag from the shared instance. That includes
        /// IsCharacteristicCorrection, which no other constructor sets.
        /// </summary>
        public PriceTableCorrectionEntity(Privizo.Model.Corrections.Common.CorrectionInstanceSource source)
        {
            if (source == null)
                throw new ArgumentNullException();

            this.CorrectionCode = source.CorrectionCode;
            this.CorrectionType = source.CorrectionType;
            this.CorrectionTarget = source.CorrectionTargetType;
            this.IsSelected = source.IsSelected;
            this.InputValue = source.InputValue;
            this.SelectionSequence = source.SelectionSequence;
            this.InputSelectionSequence = source.InputSelectionSequence;
            this.Cell = source.Cell;
            this.IsFixedByContext = source.IsFixedByContext;
            this.IsFixedByParent = source.IsFixedByParent;
            this.IsInvalid = source.IsInvalid;
            this.CorrectionOrigin = source.CorrectionOrigin;
            this.IsAlternativeCorrection = source.IsAlternativeCorrection;
            this.IsCharacteristicCorrection = source.IsCharacteristicCorrection;
        }

        public PriceTableCorrectionEntity(Privizo.SQLite.DBEntities.BasicUnitPriceAdditionRateDBEntity source)
        {
            // Casting to object forces a reference comparison, so any == operator defined on the
            // row type is bypassed.
            if ((object)source == null)
                throw new ArgumentNullException();

            this.CorrectionCode = source.AdditionSymbol;
            this.CorrectionType = CorrectionType.AdditionRate;
            this.CorrectionTarget = CorrectionTargetType.UnitPrice;
            // InputValue takes the converted coefficient, while the raw rate is kept in
            // AdditionRate for InputValueForCreatingCorrection.
            this.InputValue = CorrectionAdditionRateEntity.GetCorrectionCoefficient(source.AdditionRate);
            this.CorrectionOrigin = CorrectionOriginType.AdditionRate;
            this.AdditionRate = source.AdditionRate;
        }

        public PriceTableCorrectionEntity(Privizo.SQLite.DBEntities.BasicUnitPriceCoefficientDBEntity source)
        {
            if ((object)source == null)
                throw new ArgumentNullException();

            this.CorrectionCode = source.CoefficientSymbol;
            this.CorrectionType = CorrectionType.Constant;
            this.CorrectionTarget = CorrectionTargetType.UnitPrice;
            this.InputValue = source.Coefficient;
            this.CorrectionOrigin = CorrectionOriginType.Coefficient;
        }

        /// <summary>
        /// An empty code is rejected with the same ArgumentNullException as null. The new
        /// correction targets the unit price and keeps the defaults: not selected, InputValue 1,
        /// sequence 1.
        /// </summary>
        public PriceTableCorrectionEntity(string correctionCode, CorrectionType correctionType, CorrectionOriginType correctionOrigin)
        {
            if (string.IsNullOrEmpty(correctionCode))
                throw new ArgumentNullException();

            this.CorrectionCode = correctionCode;
            this.CorrectionType = correctionType;
            this.CorrectionTarget = CorrectionTargetType.UnitPrice;
            this.CorrectionOrigin = correctionOrigin;
        }

        /// <summary>
        /// Set only by the CorrectionInstanceSource constructor; false for corrections built from
        /// database rows or from a bare code.
        /// </summary>
        public bool IsCharacteristicCorrection { get; private set; }

        public Privizo.Core.Entities.CorrectionEntity ToCorrectionEntity()
        {
            return CorrectionCreationUtility.CreateCorrectionEntity(this);
        }
    }
}
