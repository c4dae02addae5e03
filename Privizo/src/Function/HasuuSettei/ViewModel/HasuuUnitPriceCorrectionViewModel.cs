/*
 * Connects eight reactive properties to the construction's unit-price-correction rounding setting
 * and keeps the two in step. These cover three rounding modes, each with an on/off flag or
 * position and a rounding type. The constructor bundles the properties into one
 * ReferencePriceGroup and only then calls SetValues, which loads the stored setting into them,
 * because the group must exist before anything is read. ReflectRoundSetting writes the edited
 * values back, and IsChanged compares the properties with the setting. All three read RoundSetting
 * afresh from CoreContext.Construction on every call, so they always work against the
 * construction's current setting object.
 */
using System;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Function.HasuuSettei.Model;

namespace Privizo.Function.HasuuSettei.ViewModel
{
    /// <summary>
    /// [端数設定 その他] 単価補正端数設定 用のViewModelです。
    /// 単価補正端数設定の設定を行います。
    /// </summary>
    internal class HasuuUnitPriceCorrectionViewModel : HasuuSetteiChildViewModelBase
    {
        /// <summary>
        /// 単価補正値の端数設定へのプロパティ
        /// </summary>
        private UnitPriceCorrectionRoundSettingEntity RoundSetting { get => CoreContext.Construction.RoundSetting.UnitPriceCorrection ?? throw new Exception("単価補正端数設定取得不可"); }

        /// <summary>
        /// 明細単価(単価補正値)への端数設定 のデータグループ
        /// </summary>
        protected ReferencePriceGroup DetailsUnitPriceReference { get; }

        /// <summary>
        /// [明細単価(単価補正値)への端数 有効] に関するリアクティブプロパティ
        /// </summary>
        public ReactiveProperty<bool> RpIsMeisaiTankaEnableEndome { get; } = new ReactiveProperty<bool>();

        /// <summary>
        /// [明細単価(単価補正値)への端数 エンドメ指定] に関するリアクティブプロパティ
        /// </summary>
        public ReactiveProperty<HasuuEndomeType> RpMeisaiTankaEndomeRoundPosition { get; } = new ReactiveProperty<HasuuEndomeType>();

        /// <summary>
        /// [明細単価(単価補正値)への端数 エンドメ指定 丸め区分] に関するリアクティブプロパティ
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpMeisaiTankaEndomeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();

        /// <summary>
        /// [明細単価(単価補正値)への端数 有効] に関するリアクティブプロパティ
        /// </summary>
        public ReactiveProperty<bool> RpIsMeisaiTankaEnableYuukouketa { get; } = new ReactiveProperty<bool>();

        /// <summary>
        /// [明細単価(単価補正値)への端数 有効桁数指定] に関するリアクティブプロパティ
        /// </summary>
        public ReactiveProperty<int> RpMeisaiTankaYuukouketaRoundPosition { get; } = new ReactiveProperty<int>();

        /// <summary>
        /// [明細単価(単価補正値)への端数 有効桁数指定 丸め区分] に関するリアクティブプロパティ
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpMeisaiTankaYuukouketaRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();

        /// <summary>
        /// [明細単価(単価補正値)への端数 丸め指定] に関するリアクティブプロパティ
        /// </summary>
        public ReactiveProperty<int> RpMeisaiTankaMarumeRoundPosition { get; } = new ReactiveProperty<int>();

        /// <summary>
        /// [明細単価(単価補正値)への端数 丸め指定 丸め区分] に関するリアクティブプロパティ
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpMeisaiTankaMarumeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();

        /// <summary>
        /// ReferencePriceGroup receives the properties by position. Several share a type: three
        /// HasuuMarumeType, two int and two bool. A reordering would still compile but would tie
        /// controls to the wrong fields, so this order must match the group's parameters.
        /// </summary>
        public HasuuUnitPriceCorrectionViewModel(HasuuBunruiNode node)
            : base(node)
        {
            // 各要素に紐付けたリアクティブプロパティを参照 するデータグループの作成 ここから-------
            DetailsUnitPriceReference = new ReferencePriceGroup(
                RpIsMeisaiTankaEnableEndome,
                RpMeisaiTankaEndomeRoundPosition,
                RpMeisaiTankaEndomeRoundType,
                RpIsMeisaiTankaEnableYuukouketa,
                RpMeisaiTankaYuukouketaRoundPosition,
                RpMeisaiTankaYuukouketaRoundType,
                RpMeisaiTankaMarumeRoundPosition,
                RpMeisaiTankaMarumeRoundType
                );
            // --------------- ここまで

            SetValues();
        }

        /// <summary>
        /// 各リアクティブプロパティに値を代入し、コントロールに初期値を表示する処理です。
        /// </summary>
        protected override void SetValues()
        {
            // RoundSetting throws when the construction has no unit-price-correction setting, so
            // the view model cannot be constructed in that case instead of showing empty controls.
            DetailsUnitPriceReference.SetValues(RoundSetting.UnitPriceCorrectionRoundSetting);
        }

        /// <summary>
        /// 変更した設定値をプロパティに反映させるメソッド
        /// </summary>
        public override void ReflectRoundSetting()
        {
            // Passes the same stored setting object that SetValues read from and that IsChanged
            // compares against.
            DetailsUnitPriceReference.ReflectPriceRoundSetting(RoundSetting.UnitPriceCorrectionRoundSetting);
        }

        /// <summary>
        /// 何らかの操作を行ったか
        /// </summary>
        /// <returns>変更が有ったかどうかを返す</returns>
        public override bool IsChanged()
        {
            // The comparison uses the setting as it stands at call time, not a copy taken at
            // construction.
            return DetailsUnitPriceReference.IsChanged(RoundSetting.UnitPriceCorrectionRoundSetting);
        }
    }
}
