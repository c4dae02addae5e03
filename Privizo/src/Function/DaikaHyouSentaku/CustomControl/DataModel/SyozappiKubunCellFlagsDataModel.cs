/*
 * Packs six sundry-expense target markers into one bit field and exposes each marker as a
 * read-only yes/no property for display cells. The markers come either from a list of numbers 1–6
 * or from a detail row's six checkboxes. Both constructors OR bits into the same private Flags
 * value, which is never changed after construction.
 */
using System;
using System.Collections.Generic;

using Privizo.Function.DaikaHyouSentaku.ViewModel;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Details;

namespace Privizo.Function.DaikaHyouSentaku.CustomControl.DataModel
{
    public class SyozappiKubunCellFlagsDataModel
    {
        /// <summary>
        /// Marker n uses bit 2^(n-1), so all six markers fit in one value and can be combined
        /// freely.
        /// </summary>
        [Flags]
        public enum FlagEnum
        {
            Zero = 0,
            Flag1 = 1,
            Flag2 = 2,
            Flag3 = 4,
            Flag4 = 8,
            Flag5 = 16,
            Flag6 = 32,
        }
        
        /// <summary>
        /// Numbers outside 1–6 are ignored, and repeats change nothing because OR is idempotent.
        /// For example, {1, 3, 3, 9} gives 1|4 = 5, so only HasFlag1 and HasFlag3 are true. An
        /// empty sequence leaves Flags at Zero.
        /// </summary>
        public SyozappiKubunCellFlagsDataModel(IEnumerable<short> sequences)
        {
            foreach (var seq in sequences)
            {
                switch (seq)
                {
                    case 1:
                        Flags |= FlagEnum.Flag1;
                        break;
                    case 2:
                        Flags |= FlagEnum.Flag2;
                        break;
                    case 3:
                        Flags |= FlagEnum.Flag3;
                        break;
                    case 4:
                        Flags |= FlagEnum.Flag4;
                        break;
                    case 5:
                        Flags |= FlagEnum.Flag5;
                        break;
                    case 6:
                        Flags |= FlagEnum.Flag6;
                        break;
                }
            }
        }

        /// <summary>
        /// Checkbox n sets marker n. A null detail throws when its first property is read.
        /// </summary>
        public SyozappiKubunCellFlagsDataModel(PriceTableDetailViewModel detail)
        {
            if (detail.RpIsSundryExpenseTarget1.Value) Flags |= FlagEnum.Flag1;
            if (detail.RpIsSundryExpenseTarget2.Value) Flags |= FlagEnum.Flag2;
            if (detail.RpIsSundryExpenseTarget3.Value) Flags |= FlagEnum.Flag3;
            if (detail.RpIsSundryExpenseTarget4.Value) Flags |= FlagEnum.Flag4;
            if (detail.RpIsSundryExpenseTarget5.Value) Flags |= FlagEnum.Flag5;
            if (detail.RpIsSundryExpenseTarget6.Value) Flags |= FlagEnum.Flag6;
        }

        /// <summary>
        /// Each flag is a single bit, so the masked value equals the flag only when that bit is
        /// set.
        /// </summary>
        bool HasFlag(FlagEnum flag) { return (Flags & flag) == flag; }
        /// <summary>
        /// Flags starts at Zero, so markers that are never set read as false.
        /// </summary>
        FlagEnum Flags { get; set; }

        public bool HasFlag1 => HasFlag(FlagEnum.Flag1);
        public bool HasFlag2 => HasFlag(FlagEnum.Flag2);
        public bool HasFlag3 => HasFlag(FlagEnum.Flag3);
        public bool HasFlag4 => HasFlag(FlagEnum.Flag4);
        public bool HasFlag5 => HasFlag(FlagEnum.Flag5);
        public bool HasFlag6 => HasFlag(FlagEnum.Flag6);
    }
}
