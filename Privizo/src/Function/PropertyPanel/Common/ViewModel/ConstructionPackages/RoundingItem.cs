/*
 * Builds a one-line readable summary of a construction package's rounding rules and publishes it
 * through a reactive property for the panel to bind. SetRoundSettingString reads the held rounding
 * settings object and appends clauses in a fixed order: an individual-setting marker, an optional
 * yen-stop clause, an optional significant-digits clause, and a decimal clause that is always
 * present. Each rounding method and position is turned into its display name through the
 * converters before it is appended.
 */
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Types;
using System;
using System.Linq;
using System.Text;

namespace Privizo.Function.PropertyPanel.Common.ViewModel.ConstructionPackages
{
    /// <summary>
    /// 構成部材一式の端数処理の項目
    /// </summary>
    internal class RoundingItem : PropertyPanelViewModelBase, IDisposable
    {
        /// <summary>
        /// 端数処理設定文字
        /// </summary>
        public Reactive.Bindings.ReactiveProperty<string> RpRoundingString { get; }

        /// <summary>
        /// 選択
        /// </summary>
        public Reactive.Bindings.ReactiveProperty<bool> RpIsSelected { get; }

        /// <summary>
        /// 端数処理情報クラス
        /// </summary>
        private ConstructionPackageDetailsStackRoundSettingEntity RoundSetting { get; set; } = null;

        /// <summary>
        /// One rounding button of a construction-package item, labelled with its settings.
        /// </summary>
        public RoundingItem(ConstructionPackageDetailsStackRoundSettingEntity roundSetting)
        {
            RoundSetting = roundSetting;
            RpRoundingString = new Reactive.Bindings.ReactiveProperty<string>(string.Empty);
            RpIsSelected = new Reactive.Bindings.ReactiveProperty<bool>(false);
            SetRoundSettingString();
        }

        /// <summary>
        /// 端数処理文言取得
        /// </summary>
        public void SetRoundSettingString()
        {
            // Example: individual setting on, yen stop off, significant digits on with length 3
            // and decimal length 2 gives "* 有効桁3 桁になるよう <method> , 小数点 2 位を <method>", where each
            // <method> is the converter's display name.
            var value = new StringBuilder();

            // 個別設定
            if (RoundSetting.IsIndividualRoundSetting.Value)
            {
                // The marker is appended first so it always leads the text for individually set
                // items.
                value.Append("* ");
            }

            // 円止め
            if (RoundSetting.ConstitutionItemRoundSetting.IsYenStop.Value)
            {
                // The stored length is converted to its end-stop type so the position shows as a
                // display name rather than a raw number.
                value.Append(Privizo.Common.HasuuEndomeConverter.ToHasuuEndomeType(RoundSetting.ConstitutionItemRoundSetting.YenStopLength.Value).GetDisplayName());
                value.Append(" の位置で ");
                value.Append(Privizo.Common.HasuuMarumeConverter.ToHasuuMarumeType(RoundSetting.ConstitutionItemRoundSetting.YenStopMethod.Value).GetDisplayName());
                // Each optional clause ends with a separator because the decimal clause always
                // follows it.
                value.Append(" , ");
            }

            // 有効桁
            if (RoundSetting.ConstitutionItemRoundSetting.IsSignificantDigits.Value)
            {
                value.Append("有効桁");
                value.Append(RoundSetting.ConstitutionItemRoundSetting.SignificantDigitsLength.Value.ToString());
                value.Append(" 桁になるよう ");
                value.Append(Privizo.Common.HasuuMarumeConverter.ToHasuuMarumeType(RoundSetting.ConstitutionItemRoundSetting.SignificantDigitsMethod.Value).GetDisplayName());
                value.Append(" , ");
            }

            // 小数点以下
            value.Append("小数点 ");
            // The decimal clause is appended unconditionally, so the text never ends with a
            // separator.
            value.Append(RoundSetting.ConstitutionItemRoundSetting.RoundLength.Value.ToString());
            value.Append(" 位を ");
            value.Append(Privizo.Common.HasuuMarumeConverter.ToHasuuMarumeType(RoundSetting.ConstitutionItemRoundSetting.RoundMethod.Value).GetDisplayName());

            // The property is set once, with the finished text, so bound views get a single change
            // and never see a partial string.
            RpRoundingString.Value = value.ToString();
        }

        // ========------------------------
        #region IDisposableメンバーの実装
        // ========------------------------

        /// <summary>
        /// Dispose処理
        /// </summary>
        public void Dispose()
        {
        }

        // ***** IDisposableメンバーの実装 ここまで *****
        #endregion

    }
}
