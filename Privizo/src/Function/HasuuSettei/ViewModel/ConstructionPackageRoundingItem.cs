/*
 * Builds a one-line readable text of a construction package item's rounding rule and tells whether
 * another rule for the same item differs from it. The constructor keeps the entity and builds the
 * text into RpRoundingString at once; SetRoundSettingString can rebuild it from the same entity.
 * IsChanged compares only ConstitutionItemRoundSetting, after checking that both entities carry
 * the same item key.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core.Entities;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Types;
using System;
using System.Text;

namespace Privizo.Function.HasuuSettei.ViewModel
{
    /// <summary>
    /// 工事パッケージで使用するクラス
    /// </summary>
    class ConstructionPackageRoundingItem : BindableBase
    {

        #region Property

        /// <summary>
        /// 端数設定文字列
        /// </summary>
        public ReactiveProperty<string> RpRoundingString { get; } = new ReactiveProperty<string>(string.Empty);

        /// <summary>
        /// 選択フラグ
        /// </summary>
        public ReactiveProperty<bool> RpIsSelected { get; } = new ReactiveProperty<bool>();

        /// <summary>
        /// 端数設定
        /// </summary>
        private ConstructionPackageRoundSettingEntity RoundSetting { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="roundSetting">端数設定</param>
        public ConstructionPackageRoundingItem(ConstructionPackageRoundSettingEntity roundSetting)
        {
            // Must be stored before the text is built, since SetRoundSettingString reads it on
            // every call.
            RoundSetting = roundSetting;
            SetRoundSettingString();
        }

        #endregion

        #region Method

        /// <summary>
        /// 分類階層の端数設定文字列を設定
        /// </summary>
        public void SetRoundSettingString()
        {
            StringBuilder sb = new StringBuilder();

            // The yen-stop and significant-digit parts are optional and each ends with " , " so
            // the fixed decimal part can follow; with both flags off the text is only the decimal
            // part.
            if (RoundSetting.ConstitutionItemRoundSetting.IsYenStop.Value)
            {
                // The stored position and method values go through the enum conversions so their
                // display names are shown, not raw numbers.
                sb.Append(RoundSetting.ConstitutionItemRoundSetting.YenStopLength.Value.ToHasuuEndomeType().GetDisplayName());
                sb.Append(" の位置で ");
                sb.Append(RoundSetting.ConstitutionItemRoundSetting.YenStopMethod.Value.ToHasuuMarumeType().GetDisplayName());
                sb.Append(" , ");
            }
            if (RoundSetting.ConstitutionItemRoundSetting.IsSignificantDigits.Value)
            {
                sb.Append("有効桁");
                sb.Append(RoundSetting.ConstitutionItemRoundSetting.SignificantDigitsLength.Value);
                sb.Append(" 桁になるよう ");
                sb.Append(RoundSetting.ConstitutionItemRoundSetting.SignificantDigitsMethod.Value.ToHasuuMarumeType().GetDisplayName());
                sb.Append(" , ");
            }
            // Always appended, so the text is never empty; e.g. yen stop on, significant digits
            // off and RoundLength 2 give "<position> の位置で <method> , 小数点 2 位を <method>".
            sb.Append("小数点 ");
            sb.Append(RoundSetting.ConstitutionItemRoundSetting.RoundLength.Value);
            sb.Append(" 位を ");
            sb.Append(RoundSetting.ConstitutionItemRoundSetting.RoundMethod.Value.ToHasuuMarumeType().GetDisplayName());

            // Setting the value notifies bindings when the text differs, so calling this again
            // refreshes the view.
            RpRoundingString.Value = sb.ToString();
        }

        /// <summary>
        /// 端数設定を変更前と比較
        /// </summary>
        /// <param name="roundSetting">端数設定</param>
        /// <returns>真:変更が合った 偽:変更がなかった</returns>
        public bool IsChanged(ConstructionPackageRoundSettingEntity roundSetting)
        {
            // Comparing the rules of two different items is treated as a caller error, so a key
            // mismatch throws a plain Exception instead of returning a result.
            if (RoundSetting.ConstitutionItemKey.Value != roundSetting.ConstitutionItemKey.Value)
            {
                throw new Exception();
            }

            PriceRoundSettingEntity current = RoundSetting.ConstitutionItemRoundSetting;
            PriceRoundSettingEntity target = roundSetting.ConstitutionItemRoundSetting;

            // Each field is compared on its own, so a change of YenStopLength counts even when
            // IsYenStop is false on both sides; the first difference ends the check with true.
            return current.IsYenStop.Value != target.IsYenStop.Value ||
                   current.YenStopLength.Value != target.YenStopLength.Value ||
                   current.YenStopMethod.Value != target.YenStopMethod.Value ||
                   current.IsSignificantDigits.Value != target.IsSignificantDigits.Value ||
                   current.SignificantDigitsLength.Value != target.SignificantDigitsLength.Value ||
                   current.SignificantDigitsMethod.Value != target.SignificantDigitsMethod.Value ||
                   current.RoundLength.Value != target.RoundLength.Value ||
                   current.RoundMethod.Value != target.RoundMethod.Value;
        }

        #endregion
    }
}
