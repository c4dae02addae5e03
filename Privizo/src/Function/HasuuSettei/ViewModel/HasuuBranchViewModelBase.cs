/*
 * Base for branch-level rounding screens with five rounding categories: title unit price, title
 * sundry expense and its rate, detail unit price and detail amount. Each category exposes eight
 * bindable properties: flag, position and method for the yen stop; the same three for significant
 * digits; then position and method for the final rounding. The constructor bundles each set into
 * one ReferencePriceGroup. SetValues loads the groups from RoundSettings, the two Reflect methods
 * hand a settings object to each group's ReflectPriceRoundSetting, and IsChanged asks each group
 * to compare itself with RoundSettings. The constructor never calls SetValues; the derived class
 * shown calls it once its own groups exist.
 */
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core.Interfaces.RoundSetting;
using Privizo.Core.Interfaces.StackRoundSetting;
using Privizo.Function.HasuuSettei.Model;

namespace Privizo.Function.HasuuSettei.ViewModel
{
    /// <summary>
    /// 端数取得支所共通Viewmodelクラス
    /// </summary>
    abstract class HasuuBranchViewModelBase : HasuuSetteiChildViewModelBase
    {
        #region Property

        /// <summary>
        /// 端数設定値情報(支所)
        /// </summary>
        public ICommonBranchRoundSetting RoundSettings { get; }

        #region 件名単価

        /// <summary>
        /// 件名単価
        /// </summary>
        protected ReferencePriceGroup TitleUnitPriceReference { get; }

        /// <summary>
        /// 件名単価-円止め有効
        /// </summary>
        public ReactiveProperty<bool> RpIsTitleTankaEnableEndome { get; } = new ReactiveProperty<bool>();
        /// <summary>
        /// 件名単価-円止め位置
        /// </summary>
        public ReactiveProperty<HasuuEndomeType> RpTitleTankaEndomeRoundPosition { get; } = new ReactiveProperty<HasuuEndomeType>();
        /// <summary>
        /// 件名単価-円止め端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpTitleTankaEndomeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();
        /// <summary>
        /// 件名単価-有効桁有効
        /// </summary>
        public ReactiveProperty<bool> RpIsTitleTankaEnableYuukouketa { get; } = new ReactiveProperty<bool>();
        /// <summary>
        /// 件名単価-有効桁位置
        /// </summary>
        public ReactiveProperty<int> RpTitleTankaYuukouketaRoundPosition { get; } = new ReactiveProperty<int>();
        /// <summary>
        /// 件名単価-有効桁端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpTitleTankaYuukouketaRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();
        /// <summary>
        /// 件名単価-丸め位置
        /// </summary>
        public ReactiveProperty<int> RpTitleTankaMarumeRoundPosition { get; } = new ReactiveProperty<int>();
        /// <summary>
        /// 件名単価-丸め端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpTitleTankaMarumeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();

        #endregion

        #region 件名諸雑費

        /// <summary>
        /// 件名諸雑費
        /// </summary>
        protected ReferencePriceGroup TitleSundryExpenseRoundReference { get; }

        /// <summary>
        /// 件名諸雑費-円止め有効
        /// </summary>
        public ReactiveProperty<bool> RpIsTitleSyozappiMarumeEnableEndome { get; } = new ReactiveProperty<bool>();
        /// <summary>
        /// 件名諸雑費-円止め位置
        /// </summary>
        public ReactiveProperty<HasuuEndomeType> RpTitleSyozappiMarumeEndomeRoundPosition { get; } = new ReactiveProperty<HasuuEndomeType>();
        /// <summary>
        /// 件名諸雑費-円止め端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpTitleSyozappiMarumeEndomeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();
        /// <summary>
        /// 件名諸雑費-有効桁有効
        /// </summary>
        public ReactiveProperty<bool> RpIsTitleSyozappiMarumeEnableYuukouketa { get; } = new ReactiveProperty<bool>();
        /// <summary>
        /// 件名諸雑費-有効桁位置
        /// </summary>
        public ReactiveProperty<int> RpTitleSyozappiMarumeYuukouketaRoundPosition { get; } = new ReactiveProperty<int>();
        /// <summary>
        /// 件名諸雑費-有効桁端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpTitleSyozappiMarumeYuukouketaRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();
        /// <summary>
        /// 件名諸雑費-丸め位置
        /// </summary>
        public ReactiveProperty<int> RpTitleSyozappiMarumeMarumeRoundPosition { get; } = new ReactiveProperty<int>();
        /// <summary>
        /// 件名諸雑費-丸め端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpTitleSyozappiMarumeMarumeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();

        #endregion

        #region 件名諸雑費率

        /// <summary>
        /// 件名諸雑費率
        /// </summary>
        protected ReferencePriceGroup TitleSundryExpenseRateRoundReference { get; }

        /// <summary>
        /// 件名諸雑費率-円止め有効
        /// </summary>
        public ReactiveProperty<bool> RpIsTitleSyozappiRitsuMarumeEnableEndome { get; } = new ReactiveProperty<bool>();
        /// <summary>
        /// 件名諸雑費率-円止め位置
        /// </summary>
        public ReactiveProperty<HasuuEndomeType> RpTitleSyozappiRitsuMarumeEndomeRoundPosition { get; } = new ReactiveProperty<HasuuEndomeType>();
        /// <summary>
        /// 件名諸雑費率-円止め端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpTitleSyozappiRitsuMarumeEndomeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();
        /// <summary>
        /// 件名諸雑費率-有効桁有効
        /// </summary>
        public ReactiveProperty<bool> RpIsTitleSyozappiRitsuMarumeEnableYuukouketa { get; } = new ReactiveProperty<bool>();
        /// <summary>
        /// 件名諸雑費率-有効桁位置
        /// </summary>
        public ReactiveProperty<int> RpTitleSyozappiRitsuMarumeYuukouketaRoundPosition { get; } = new ReactiveProperty<int>();
        /// <summary>
        /// 件名諸雑費率-有効桁端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpTitleSyozappiRitsuMarumeYuukouketaRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();
        /// <summary>
        /// 件名諸雑費率-丸め位置
        /// </summary>
        public ReactiveProperty<int> RpTitleSyozappiRitsuMarumeMarumeRoundPosition { get; } = new ReactiveProperty<int>();
        /// <summary>
        /// 件名諸雑費率-丸め端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpTitleSyozappiRitsuMarumeMarumeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();

        #endregion

        #region 明細単価

        /// <summary>
        /// 明細単価
        /// </summary>
        protected ReferencePriceGroup DetailsUnitPriceReference { get; }

        /// <summary>
        /// 明細単価-円止め有効
        /// </summary>
        public ReactiveProperty<bool> RpIsMeisaiTankaEnableEndome { get; } = new ReactiveProperty<bool>();
        /// <summary>
        /// 明細単価-円止め位置
        /// </summary>
        public ReactiveProperty<HasuuEndomeType> RpMeisaiTankaEndomeRoundPosition { get; } = new ReactiveProperty<HasuuEndomeType>();
        /// <summary>
        /// 明細単価-円止め端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpMeisaiTankaEndomeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();
        /// <summary>
        /// 明細単価-有効桁有効
        /// </summary>
        public ReactiveProperty<bool> RpIsMeisaiTankaEnableYuukouketa { get; } = new ReactiveProperty<bool>();
        /// <summary>
        /// 明細単価-有効桁位置
        /// </summary>
        public ReactiveProperty<int> RpMeisaiTankaYuukouketaRoundPosition { get; } = new ReactiveProperty<int>();
        /// <summary>
        /// 明細単価-有効桁端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpMeisaiTankaYuukouketaRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();
        /// <summary>
        /// 明細単価-丸め位置
        /// </summary>
        public ReactiveProperty<int> RpMeisaiTankaMarumeRoundPosition { get; } = new ReactiveProperty<int>();
        /// <summary>
        /// 明細単価-丸め端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpMeisaiTankaMarumeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();

        #endregion

        #region 明細金額

        /// <summary>
        /// 明細金額
        /// </summary>
        protected ReferencePriceGroup DetailsPriceReference { get; }

        /// <summary>
        /// 明細金額-円止め有効
        /// </summary>
        public ReactiveProperty<bool> RpIsMeisaiKingakuEnableEndome { get; } = new ReactiveProperty<bool>();
        /// <summary>
        /// 明細金額-円止め位置
        /// </summary>
        public ReactiveProperty<HasuuEndomeType> RpMeisaiKingakuEndomeRoundPosition { get; } = new ReactiveProperty<HasuuEndomeType>();
        /// <summary>
        /// 明細金額-円止め端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpMeisaiKingakuEndomeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();
        /// <summary>
        /// 明細金額-有効桁有効
        /// </summary>
        public ReactiveProperty<bool> RpIsMeisaiKingakuEnableYuukouketa { get; } = new ReactiveProperty<bool>();
        /// <summary>
        /// 明細金額-有効桁位置
        /// </summary>
        public ReactiveProperty<int> RpMeisaiKingakuYuukouketaRoundPosition { get; } = new ReactiveProperty<int>();
        /// <summary>
        /// 明細金額-有効桁端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpMeisaiKingakuYuukouketaRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();
        /// <summary>
        /// 明細金額-丸め位置
        /// </summary>
        public ReactiveProperty<int> RpMeisaiKingakuMarumeRoundPosition { get; } = new ReactiveProperty<int>();
        /// <summary>
        /// 明細金額-丸め端数
        /// </summary>
        public ReactiveProperty<HasuuMarumeType> RpMeisaiKingakuMarumeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="node">ノード</param>
        /// <param name="roundSetting">端数設定</param>
        public HasuuBranchViewModelBase(
            HasuuBunruiNode node,
            ICommonBranchRoundSetting roundSetting) : base(node)
        {

            // Only stored here; nothing in this constructor reads it, while SetValues,
            // ReflectBranchRoundSetting and IsChanged pair each group with the member of this
            // object for the same category.
            RoundSettings = roundSetting;

            // グループを作成
            TitleUnitPriceReference = new ReferencePriceGroup(RpIsTitleTankaEnableEndome, RpTitleTankaEndomeRoundPosition, RpTitleTankaEndomeRoundType, RpIsTitleTankaEnableYuukouketa, RpTitleTankaYuukouketaRoundPosition, RpTitleTankaYuukouketaRoundType, RpTitleTankaMarumeRoundPosition, RpTitleTankaMarumeRoundType);
            // Every group takes its category's eight properties in the same order: yen-stop flag,
            // position, method; significant-digit flag, count, method; rounding position, method.
            // Neighbouring arguments share types (two int, several HasuuMarumeType), so a swapped
            // pair still compiles but binds one control to the wrong part of the rule.
            TitleSundryExpenseRoundReference = new ReferencePriceGroup(RpIsTitleSyozappiMarumeEnableEndome, RpTitleSyozappiMarumeEndomeRoundPosition, RpTitleSyozappiMarumeEndomeRoundType, RpIsTitleSyozappiMarumeEnableYuukouketa, RpTitleSyozappiMarumeYuukouketaRoundPosition, RpTitleSyozappiMarumeYuukouketaRoundType, RpTitleSyozappiMarumeMarumeRoundPosition, RpTitleSyozappiMarumeMarumeRoundType);
            // The sundry expense rate gets its own group, separate from the sundry expense amount
            // above, so the two can hold different rules.
            TitleSundryExpenseRateRoundReference = new ReferencePriceGroup(RpIsTitleSyozappiRitsuMarumeEnableEndome, RpTitleSyozappiRitsuMarumeEndomeRoundPosition, RpTitleSyozappiRitsuMarumeEndomeRoundType, RpIsTitleSyozappiRitsuMarumeEnableYuukouketa, RpTitleSyozappiRitsuMarumeYuukouketaRoundPosition, RpTitleSyozappiRitsuMarumeYuukouketaRoundType, RpTitleSyozappiRitsuMarumeMarumeRoundPosition, RpTitleSyozappiRitsuMarumeMarumeRoundType);
            // Detail unit price group, paired with DetailsUnitPriceRoundSetting in SetValues, both
            // Reflect methods and IsChanged.
            DetailsUnitPriceReference = new ReferencePriceGroup(RpIsMeisaiTankaEnableEndome, RpMeisaiTankaEndomeRoundPosition, RpMeisaiTankaEndomeRoundType, RpIsMeisaiTankaEnableYuukouketa, RpMeisaiTankaYuukouketaRoundPosition, RpMeisaiTankaYuukouketaRoundType, RpMeisaiTankaMarumeRoundPosition, RpMeisaiTankaMarumeRoundType);
            // A further category needs its eight properties, a group here and a matching line in
            // SetValues, ReflectBranchRoundSetting, ReflectBranchStackRoundSetting and IsChanged;
            // a missing line leaves that category unloaded, unwritten or ignored by the change
            // check.
            DetailsPriceReference = new ReferencePriceGroup(RpIsMeisaiKingakuEnableEndome, RpMeisaiKingakuEndomeRoundPosition, RpMeisaiKingakuEndomeRoundType, RpIsMeisaiKingakuEnableYuukouketa, RpMeisaiKingakuYuukouketaRoundPosition, RpMeisaiKingakuYuukouketaRoundType, RpMeisaiKingakuMarumeRoundPosition, RpMeisaiKingakuMarumeRoundType);
        }

        #endregion

        #region Method

        /// <summary>
        /// 値を設定
        /// </summary>
        protected override void SetValues()
        {
            // Loads each group from the RoundSettings member of the same category; this pairing
            // must match ReflectBranchRoundSetting and IsChanged, or a category would load from
            // one setting and be compared with another.
            TitleUnitPriceReference.SetValues(RoundSettings.TitleUnitPriceRoundSetting);
            // Sundry expense amount and its rate load from two separate members, so either can be
            // rounded differently from the other.
            TitleSundryExpenseRoundReference.SetValues(RoundSettings.TitleSundryExpenseRoundRoundSetting);
            // Only these five groups are handled here; the yardstick screen loads its detail
            // quantity group in its own override after calling this one.
            TitleSundryExpenseRateRoundReference.SetValues(RoundSettings.TitleSundryExpenseRateRoundRoundSetting);
            // The detail unit price and detail amount groups follow the same one-to-one pairing.
            DetailsUnitPriceReference.SetValues(RoundSettings.DetailsUnitPriceRoundSetting);
            DetailsPriceReference.SetValues(RoundSettings.DetailsPriceRoundSetting);
        }

        /// <summary>
        /// 保存値を反映（支所）
        /// </summary>
        protected void ReflectBranchRoundSetting()
        {
            // 画面から値を設定
            TitleUnitPriceReference.ReflectPriceRoundSetting(RoundSettings.TitleUnitPriceRoundSetting);
            // Same category-to-member pairing as SetValues, so each group reaches only its own
            // category's setting.
            TitleSundryExpenseRoundReference.ReflectPriceRoundSetting(RoundSettings.TitleSundryExpenseRoundRoundSetting);
            // The sundry expense rate group is handed the rate setting, never the amount setting
            // above.
            TitleSundryExpenseRateRoundReference.ReflectPriceRoundSetting(RoundSettings.TitleSundryExpenseRateRoundRoundSetting);
            // Only the branch's own members are targeted here; stack settings are handled
            // separately by ReflectBranchStackRoundSetting.
            DetailsUnitPriceReference.ReflectPriceRoundSetting(RoundSettings.DetailsUnitPriceRoundSetting);
            DetailsPriceReference.ReflectPriceRoundSetting(RoundSettings.DetailsPriceRoundSetting);
        }

        /// <summary>
        /// 保存値を反映（支所単価組）
        /// </summary>
        protected void ReflectBranchStackRoundSetting(ICommonBranchStackRoundSetting target)
        {
            // 個別設定されていない項目はグループ設定値を適用
            if (target.IsIndividualRoundSettingTitleUnitPrice.Value == false)
            {
                // Each category is decided on its own: a stack that marked a category as
                // individual keeps its own rule there. E.g. with only
                // IsIndividualRoundSettingDetailsPrice true, the first four categories take the
                // group values and the detail amount is left as it was.
                TitleUnitPriceReference.ReflectPriceRoundSetting(target.TitleUnitPriceRoundSetting);
            }
            // The flag and the setting passed must belong to the same category; pairing one
            // category's flag with another's setting would overwrite an individually set rule.
            if (target.IsIndividualRoundSettingTitleSundryExpenseRound.Value == false)
            {
                TitleSundryExpenseRoundReference.ReflectPriceRoundSetting(target.TitleSundryExpenseRoundRoundSetting);
            }
            // The rate has its own flag, so a stack can keep the rate individual while the sundry
            // expense amount follows the group, or the other way round.
            if (target.IsIndividualRoundSettingTitleSundryExpenseRateRound.Value == false)
            {
                // The target is the stack's own setting, not RoundSettings, so the branch values
                // written by ReflectBranchRoundSetting are left alone.
                TitleSundryExpenseRateRoundReference.ReflectPriceRoundSetting(target.TitleSundryExpenseRateRoundRoundSetting);
            }
            if (target.IsIndividualRoundSettingDetailsUnitPrice.Value == false)
            {
                DetailsUnitPriceReference.ReflectPriceRoundSetting(target.DetailsUnitPriceRoundSetting);
            }
            if (target.IsIndividualRoundSettingDetailsPrice.Value == false)
            {
                // There is no branch for true: individually set categories are not touched at all,
                // not even reset.
                DetailsPriceReference.ReflectPriceRoundSetting(target.DetailsPriceRoundSetting);
            }
        }

        /// <summary>
        /// 保存確認画面から端数設定が変更されているならtrue
        /// </summary>
        public override bool IsChanged() =>
            TitleUnitPriceReference.IsChanged(RoundSettings.TitleUnitPriceRoundSetting) ||
            TitleSundryExpenseRoundReference.IsChanged(RoundSettings.TitleSundryExpenseRoundRoundSetting) ||
            TitleSundryExpenseRateRoundReference.IsChanged(RoundSettings.TitleSundryExpenseRateRoundRoundSetting) ||
            DetailsUnitPriceReference.IsChanged(RoundSettings.DetailsUnitPriceRoundSetting) ||
            DetailsPriceReference.IsChanged(RoundSettings.DetailsPriceRoundSetting);

        #endregion
    }
}
