/*
 * Turns a stored short code or an enum value into the reason a control is unavailable: hidden, not
 * selectable, or none.
 */
using System;

namespace Privizo.Panels.ExpenseKindSettingPanel.Types
{
    public class DisableConditionType
    {
        /// <summary>
        /// コントロールが無効になる原因
        /// </summary>
        public enum Types
        {
            None = 0,
            Invisible = 1,
            Disable = 2,
        }

        /// <summary>
        /// コントロールが無効になる原因
        /// </summary>
        public Types Type { get; private set; }

        /// <summary>
        /// コントロールが無効になる原因
        /// </summary>
        /// <param name="type">区分（1：非表示,2:選択不可）</param>
        public DisableConditionType(short type)
        {
            // 1 maps to Invisible and 2 maps to Disable. Any other value, including 0 and
            // negatives, falls to None, so unknown codes never throw.
            switch (type)
            {
                case 1:
                    Type = Types.Invisible;
                    break;
                case 2:
                    Type = Types.Disable;
                    break;
                default:
                    Type = Types.None;
                    break;
            }
        }

        public DisableConditionType(Types type)
        {
            Type = type;
        }
    }
}
