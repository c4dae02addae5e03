/*
 * Represents a lump-sum special yardstick row. It can be built fresh, from a JSON payload, from
 * another special row, from any yardstick stack, or from a specific yardstick row that it keeps as
 * its Source. Each path sets the price table type, the PDF flag, the PDF source and a rounding
 * setting taken through Clone(). UpdateSource later swaps the linked source and carries the
 * current PDF source across to the new one.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Prism.Mvvm;
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;
using System.Collections.Generic;

namespace Privizo.Core.Entities.Stack
{
    public sealed class SpecialYardstickStackEntity : BranchStackEntity, ICloneable<SpecialYardstickStackEntity>, IYardstickStackCore
    {
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.SpecialYardstick);

        public PriceTableTypeElement PriceTableType { get; } = new PriceTableTypeElement(Privizo.Types.PriceTableType.Wholesale);

        public IsPDFSpecialPriceTableElement IsPDFSpecialPriceTable { get; } = new IsPDFSpecialPriceTableElement(false);

        public IPDFSource PDFSource { get; set; }

        public YardstickStackEntity Source { get; private set; }
        
        public YardstickStackRoundSettingEntity RoundSetting { get; private set; }

        /// <summary>JSON デシリアライズ用のコンストラクタ</summary>
        [JsonConstructor]
        [SuppressMessage("Usage", "S1133:Remove this use of the 'obsolete' code.", Justification = "JSONデシリアライズのため")]
        private SpecialYardstickStackEntity()
        {
            // Deserialization starts from an empty rounding setting, so RoundSetting has a value
            // before the payload is applied.
            RoundSetting = new YardstickStackRoundSettingEntity();
        }

        public SpecialYardstickStackEntity(YardstickRoundSettingEntity roundSetting, IEnumerable<ExpenseKindAggregateEntity> expenseKindAggregates)
        {
            RoundSetting = new YardstickStackRoundSettingEntity(roundSetting);

            ExpenseKindAggregates = expenseKindAggregates;

            // A new row starts as a single lump-sum unit: the unit is fixed to this value and the
            // survey quantity to 1.
            Unit.Value = "式";
            SurveyQuantity.Value = "1";
        }

        public SpecialYardstickStackEntity(SpecialYardstickStackEntity stack) : base(stack)
        {
            PDFSource = stack.PDFSource;

            Source = stack.Source;

            PriceTableType.Value = stack.PriceTableType.Value;

            IsPDFSpecialPriceTable.Value = stack.IsPDFSpecialPriceTable.Value;

            // RoundSetting goes through Clone(), while PDFSource and Source point to the same
            // objects as the original row's.
            RoundSetting = stack.RoundSetting.Clone();
        }

        public SpecialYardstickStackEntity(IYardstickStack stack) : base(stack)
        {
            // A generic yardstick stack gives no source or PDF link, so both start empty and the
            // PDF flag is off.
            PDFSource = null;

            Source = null;

            // Keeps the SpecialYardstick type in its own element rather than taking the type of the
            // given stack.
            StackType = new StackTypeElement(Privizo.Types.StackType.SpecialYardstick);

            PriceTableType.Value = stack.PriceTableType.Value;

            IsPDFSpecialPriceTable.Value = false;

            RoundSetting = stack.RoundSetting.Clone();
        }

        public SpecialYardstickStackEntity(YardstickStackEntity stack) : base(stack)
        {
            Source = stack;

            PriceTableType.Value = stack.PriceTableType.Value;

            IsPDFSpecialPriceTable.Value = false;

            RoundSetting = stack.RoundSetting.Clone();

            PDFSource = stack.PDFSource;
        }

        /// <summary>
        /// 複製
        /// </summary>
        /// <returns>複製された新しいオブジェクト</returns>
        public SpecialYardstickStackEntity Clone() => new SpecialYardstickStackEntity(this);

        public void UpdateSource(YardstickStackEntity yardstickStackEntity)
        {
            if (yardstickStackEntity != null)
            {
                // The incoming source takes over the PDF source of the current one before the
                // swap; with no current source it gets null.
                yardstickStackEntity.PDFSource = Source?.PDFSource;

                Source = yardstickStackEntity;
            }
            else
            {
                // A null argument only unlinks the source; this row's own PDFSource is left as it
                // is.
                Source = null;
            }
        }
    }
}
