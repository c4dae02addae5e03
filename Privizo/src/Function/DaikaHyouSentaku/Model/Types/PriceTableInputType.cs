/*
 * Converts between a stored two-character input type code and the Types enum, in both directions.
 * The constructor parses a code and ToTypeString writes it back, so a value keeps its code when it
 * is read and written again, e.g. "20" becomes Calculation and returns as "20".
 */
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Types
{
    /// <summary>
    /// 価格表入力種類区分クラス
    /// </summary>
    public class PriceTableInputType
    {
        public enum Types
        {
            None = 00,
            Input = 10,
            Calculation = 20,
            Reference = 30,
        }
        public Types Type { get; private set; }

        public PriceTableInputType(string inputType)
        {
            // Trim lets padded codes such as "10 " still match; a null string throws before the
            // switch is reached.
            switch (inputType.Trim())
            {
                case "00":
                    this.Type = Types.None;
                    break;

                case "10":
                    this.Type = Types.Input;
                    break;

                case "20":
                    this.Type = Types.Calculation;
                    break;

                case "30":
                    this.Type = Types.Reference;
                    break;

                // Unlike the short-coded types, an unknown code is rejected with a plain Exception
                // rather than mapped to None.
                default:
                    throw new Exception();
            }
        }

        public PriceTableInputType(Types type)
        {
            this.Type = type;
        }
    }

    public static class PriceTableInputTypeExtension
    {
        public static string ToTypeString(this PriceTableInputType.Types type)
        {
            switch (type)
            {
                case PriceTableInputType.Types.None: return "00";
                case PriceTableInputType.Types.Input: return "10";
                case PriceTableInputType.Types.Calculation: return "20";
                case PriceTableInputType.Types.Reference: return "30";
                default: throw new NotImplementedException();
            }
        }
    }
}
