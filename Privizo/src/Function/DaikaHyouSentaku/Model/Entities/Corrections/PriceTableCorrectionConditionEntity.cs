/*
 * Copies one correction condition row from a yardstick, machine-operation or construction-package
 * table into a single shape, so later code can handle correction conditions without knowing the
 * table kind. Each constructor maps its kind's own code column to PriceTableCode and copies the
 * sequence numbers and the three formula strings unchanged. The formulas are stored here, not
 * evaluated.
 */
using Privizo.SQLite.DBEntities;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.Corrections
{
    /// <summary>
    /// 単価表補正条件定義の処理用データ
    /// </summary>
    public sealed class PriceTableCorrectionConditionEntity
    {
        /// <summary>
        /// 単価表コード
        /// </summary>
        public string PriceTableCode { get; }

        /// <summary>
        /// 連番
        /// </summary>
        public short CorrectionConditionSequence { get; }

        /// <summary>
        /// 補正対象列番号
        /// </summary>
        public short CorrectionTargetConstitutionSequence { get; }


        /// <summary>
        /// 補正対象の要素科目コード指定式
        /// </summary>
        public string CorrectionTargetBasicUnitPriceCodeFormula { get; }

        /// <summary>
        /// 補正係数コード算出式
        /// </summary>
        public string CorrectionCodeFormula { get; }

        /// <summary>
        /// 補正値算出式
        /// </summary>
        public string CorrectionValueFormula { get; }

        /// <summary>
        /// Rejects a null row with ArgumentNullException; string fields are copied without checks,
        /// so null or empty formulas pass through.
        /// </summary>
        public PriceTableCorrectionConditionEntity(YardstickCorrectionConditionDBEntity value)
        {
            if(value == null)
            {
                throw new ArgumentNullException();
            }

            // After mapping, the entity no longer records which table kind the row came from.
            PriceTableCode = value.YardstickCode;
            CorrectionConditionSequence = value.CorrectionConditionSequence;
            CorrectionTargetConstitutionSequence = value.CorrectionTargetConstitutionSequence;
            CorrectionTargetBasicUnitPriceCodeFormula = value.CorrectionTargetBasicUnitPriceCodeFormula;
            CorrectionCodeFormula = value.CorrectionCodeFormula;
            CorrectionValueFormula = value.CorrectionValueFormula;
        }

        public PriceTableCorrectionConditionEntity(MachineOperationCorrectionConditionDBEntity value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            // Same mapping as the yardstick row, with the machine-operation code becoming
            // PriceTableCode.
            PriceTableCode = value.MachineOperationCode;
            CorrectionConditionSequence = value.CorrectionConditionSequence;
            CorrectionTargetConstitutionSequence = value.CorrectionTargetConstitutionSequence;
            CorrectionTargetBasicUnitPriceCodeFormula = value.CorrectionTargetBasicUnitPriceCodeFormula;
            CorrectionCodeFormula = value.CorrectionCodeFormula;
            CorrectionValueFormula = value.CorrectionValueFormula;
        }

        public PriceTableCorrectionConditionEntity(ConstructionPackageCorrectionConditionDBEntity value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            // The construction-package code becomes PriceTableCode. The properties are set in a
            // different order here, which has no effect because each is assigned once from the
            // row.
            PriceTableCode = value.ConstructionPackageCode;
            CorrectionConditionSequence = value.CorrectionConditionSequence;
            CorrectionTargetBasicUnitPriceCodeFormula = value.CorrectionTargetBasicUnitPriceCodeFormula;
            CorrectionTargetConstitutionSequence = value.CorrectionTargetConstitutionSequence;
            CorrectionCodeFormula = value.CorrectionCodeFormula;
            CorrectionValueFormula = value.CorrectionValueFormula;
        }
    }
}
