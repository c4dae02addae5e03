/*
 * Converts the two-character input-type code to and from an enum that separates pick-from-list
 * conditions from typed-value conditions. The view model branches on this enum when it builds
 * display text.
 */
using System;

namespace Privizo.Panels.ExpenseKindSettingPanel.Types
{
    public class ExpenseKindConditionInputType
    {
        /// <summary>
        /// 入力タイプ
        /// </summary>
        public enum Types
        {
            Selection = 0,
            Input = 10,
        }

        /// <summary>
        /// 入力タイプ
        /// </summary>
        public Types Type { get; private set; }

        /// <summary>
        /// 入力タイプ
        /// </summary>
        /// <param name="inputType">入力タイプ（"00":選択型,"10":入力型）</param>
        public ExpenseKindConditionInputType(string inputType)
        {
            // Trim lets padded codes such as "10 " match. A null argument throws
            // NullReferenceException from Trim, and any other code throws NotSupportedException.
            switch (inputType.Trim())
            {
                case "00":
                    Type = Types.Selection;
                    break;
                case "10":
                    Type = Types.Input;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        public ExpenseKindConditionInputType(Types type)
        {
            Type = type;
        }

        /// <summary>
        /// 経費種別条件入力区分を文字列で返します
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Reverses the constructor mapping, so "10 " turns into Input and comes back as "10".
            // The padding is not kept.
            switch (Type)
            {
                case Types.Selection:
                    return "00";
                case Types.Input:
                    return "10";
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
