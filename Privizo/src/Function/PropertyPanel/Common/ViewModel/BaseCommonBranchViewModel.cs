/*
 * Mirrors the five rounding rule groups of the selected stack item into bindable reactive
 * properties, and writes the user's edits back to the model as undoable transactions. The
 * constructor picks the item's round settings by its concrete stack type. InitializeRounding then
 * detaches every handler, copies each rule from RoundSettings into the properties through
 * SetValues, and reattaches the handlers through AddEvents, so loading values never records
 * history. After that, each individual-setting flag has its own handler, while the eight rule
 * fields of a group share one listener that rewrites all eight together. Every handler snapshots
 * the old model values and registers an apply action and a restore action inside one undo
 * transaction; Dispose detaches the same handlers.
 */
using Prism.Events;
using Prism.Unity;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using System.ComponentModel;

namespace Privizo.Function.PropertyPanel.Common.ViewModel
{
    /// <summary>
    /// 共通タブ ViewModel基底クラス
    /// </summary>
    abstract class BaseCommonBranchViewModel : BaseCommonViewModel
    {
        #region プロパティ

        #region 端数

        /// <summary>
        /// 【端数】単価
        /// </summary>
        public ReactivePropertySlim<bool> RpIsHasuuTitleTanka { get; set; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】単価有効/無効
        /// </summary>
        public ReactivePropertySlim<bool> RpIsTitleTankaEnableEndome { get; set; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】端数処理位置
        /// </summary>
        public ReactivePropertySlim<HasuuEndomeType> RpTitleTankaEndomeRoundPosition { get; set; } = new ReactivePropertySlim<HasuuEndomeType>();

        /// <summary>
        /// 【端数】端数処理方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpTitleTankaEndomeRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        /// <summary>
        /// 【端数】単価
        /// </summary>
        public ReactivePropertySlim<bool> RpIsTitleTankaEnableYuukouketa { get; set; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】端数処理位置
        /// </summary>
        public ReactivePropertySlim<int> RpTitleTankaYuukouketaRoundPosition { get; set; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// 【端数】端数処理方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpTitleTankaYuukouketaRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        /// <summary>
        /// 【端数】単価
        /// </summary>
        public ReactivePropertySlim<int> RpTitleTankaMarumeRoundPosition { get; set; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// 【端数】端数処理方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpTitleTankaMarumeRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        #endregion

        #region 諸雑費端数

        /// <summary>
        /// 【端数】諸雑費丸が
        /// </summary>
        public ReactivePropertySlim<bool> RpIsHasuuTitleSyozappiMarume { get; set; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】諸雑費丸め有効/無効
        /// </summary>
        public ReactivePropertySlim<bool> RpIsTitleSyozappiMarumeEnableEndome { get; set; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】諸雑費丸め端数処理位置
        /// </summary>
        public ReactivePropertySlim<HasuuEndomeType> RpTitleSyozappiMarumeEndomeRoundPosition { get; set; } = new ReactivePropertySlim<HasuuEndomeType>();

        /// <summary>
        /// 【端数】諸雑費丸め端数処理方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpTitleSyozappiMarumeEndomeRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        /// <summary>
        /// 【端数】諸雑費丸め有効/無効
        /// </summary>
        public ReactivePropertySlim<bool> RpIsTitleSyozappiMarumeEnableYuukouketa { get; set; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】諸雑費丸め端数処理位置
        /// </summary>
        public ReactivePropertySlim<int> RpTitleSyozappiMarumeYuukouketaRoundPosition { get; set; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// 【端数】諸雑費丸め端数処理方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpTitleSyozappiMarumeYuukouketaRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        /// <summary>
        /// 【端数】諸雑費丸め丸め位置
        /// </summary>
        public ReactivePropertySlim<int> RpTitleSyozappiMarumeMarumeRoundPosition { get; set; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// 【端数】諸雑費丸め丸め方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpTitleSyozappiMarumeMarumeRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        #endregion

        #region 諸雑費率端数

        /// <summary>
        /// 【端数】諸雑費丸が
        /// </summary>
        public ReactivePropertySlim<bool> RpIsHasuuTitleSyozappiRitsuMarume { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】諸雑費丸め有効/無効
        /// </summary>
        public ReactivePropertySlim<bool> RpIsTitleSyozappiRitsuMarumeEnableEndome { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】諸雑費丸め端数処理位置
        /// </summary>
        public ReactivePropertySlim<HasuuEndomeType> RpTitleSyozappiRitsuMarumeEndomeRoundPosition { get; } = new ReactivePropertySlim<HasuuEndomeType>();

        /// <summary>
        /// 【端数】諸雑費丸め端数処理方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpTitleSyozappiRitsuMarumeEndomeRoundType { get; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        /// <summary>
        /// 【端数】諸雑費丸め有効/無効
        /// </summary>
        public ReactivePropertySlim<bool> RpIsTitleSyozappiRitsuMarumeEnableYuukouketa { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】諸雑費丸め端数処理位置
        /// </summary>
        public ReactivePropertySlim<int> RpTitleSyozappiRitsuMarumeYuukouketaRoundPosition { get; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// 【端数】諸雑費丸め端数処理方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpTitleSyozappiRitsuMarumeYuukouketaRoundType { get; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        /// <summary>
        /// 【端数】諸雑費丸め丸め位置
        /// </summary>
        public ReactivePropertySlim<int> RpTitleSyozappiRitsuMarumeMarumeRoundPosition { get; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// 【端数】諸雑費丸め丸め方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpTitleSyozappiRitsuMarumeMarumeRoundType { get; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        #endregion

        #region 明細端数

        /// <summary>
        /// 【端数】明細単価
        /// </summary>
        public ReactivePropertySlim<bool> RpIsHasuuMeisaiTanka { get; set; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】明細単価有効/無効
        /// </summary>
        public ReactivePropertySlim<bool> RpIsMeisaiTankaEnableEndome { get; set; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】明細単価端数処理位置
        /// </summary>
        public ReactivePropertySlim<HasuuEndomeType> RpMeisaiTankaEndomeRoundPosition { get; set; } = new ReactivePropertySlim<HasuuEndomeType>();

        /// <summary>
        /// 【端数】明細単価端数処理方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpMeisaiTankaEndomeRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        /// <summary>
        /// 【端数】明細単価有効/無効
        /// </summary>
        public ReactivePropertySlim<bool> RpIsMeisaiTankaEnableYuukouketa { get; set; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】明細単価端数処理位置
        /// </summary>
        public ReactivePropertySlim<int> RpMeisaiTankaYuukouketaRoundPosition { get; set; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// 【端数】明細単価端数処理方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpMeisaiTankaYuukouketaRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        /// <summary>
        /// 【端数】明細単価丸め位置
        /// </summary>
        public ReactivePropertySlim<int> RpMeisaiTankaMarumeRoundPosition { get; set; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// 【端数】明細単価丸め方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpMeisaiTankaMarumeRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        /// <summary>
        /// 【端数】明細金額
        /// </summary>
        public ReactivePropertySlim<bool> RpIsHasuuMeisaiKingaku { get; set; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】明細金額有効/無効
        /// </summary>
        public ReactivePropertySlim<bool> RpIsMeisaiKingakuEnableEndome { get; set; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】明細金額端数処理位置
        /// </summary>
        public ReactivePropertySlim<HasuuEndomeType> RpMeisaiKingakuEndomeRoundPosition { get; set; } = new ReactivePropertySlim<HasuuEndomeType>();

        /// <summary>
        /// 【端数】明細金額端数処理方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpMeisaiKingakuEndomeRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        /// <summary>
        /// 【端数】明細金額有効/無効
        /// </summary>
        public ReactivePropertySlim<bool> RpIsMeisaiKingakuEnableYuukouketa { get; set; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 【端数】明細金額端数処理位置
        /// </summary>
        public ReactivePropertySlim<int> RpMeisaiKingakuYuukouketaRoundPosition { get; set; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// 【端数】明細金額端数処理方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpMeisaiKingakuYuukouketaRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        /// <summary>
        /// 【端数】明細金額丸め位置
        /// </summary>
        public ReactivePropertySlim<int> RpMeisaiKingakuMarumeRoundPosition { get; set; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// 【端数】明細金額丸め方法
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpMeisaiKingakuMarumeRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        #endregion

        #endregion

        /// <summary>
        /// Chooses the round-settings object for SelectedStack by its concrete stack type and
        /// stores it in RoundSettings, which every other method here reads. SelectedStack is read
        /// after the base constructor has finished, so it must hold a value by then. Nothing in
        /// this class calls InitializeRounding. Until a derived class calls it, the reactive
        /// properties keep their defaults and no handlers are attached.
        /// </summary>
        public BaseCommonBranchViewModel()
        {
            // プロパティの初期化
            switch (SelectedStack)
            {
                // ClassificationStackEntity exposes its rules as RoundSettings, and the other four
                // stack types expose theirs as RoundSetting. All five must yield an
                // ICommonBranchStackRoundSetting, because that is the type the property is
                // declared with.
                case ClassificationStackEntity clsStack:
                    RoundSettings = clsStack.RoundSettings;
                    break;
                // The yardstick, special yardstick, machine operation and special machine
                // operation stacks differ only in the entity type that is matched. Each one
                // supplies its RoundSetting object directly.
                case YardstickStackEntity ysStack:
                    RoundSettings = ysStack.RoundSetting;
                    break;
                case SpecialYardstickStackEntity specialYsStack:
                    RoundSettings = specialYsStack.RoundSetting;
                    break;
                case MachineOperationStackEntity moStack:
                    RoundSettings = moStack.RoundSetting;
                    break;
                case SpecialMachineOperationStackEntity specialMoStack:
                    RoundSettings = specialMoStack.RoundSetting;
                    break;
                // Any other stack type ends up here. A null SelectedStack does too, because a type
                // pattern never matches null. Without a RoundSettings object none of the handlers
                // could read or write rules, so construction stops.
                default:
                    // A stack type added later needs its own case above before this view model can
                    // be built for it.
                    throw new System.NotSupportedException("想定されていない積上タイプです");
            }
        }

        /// <summary>
        /// 丸め配列設定
        /// </summary>
        public Privizo.Core.Interfaces.StackRoundSetting.ICommonBranchStackRoundSetting RoundSettings { get; protected set; }

        /// <summary>
        /// ViewModelで使用する値の初期化を行います
        /// </summary>
        virtual protected void InitializeRounding()
        {
            // Handlers are detached first so that the writes in SetValues do not each open an undo
            // transaction and push the loaded values straight back into the model. Detaching first
            // also stops a second call from subscribing every handler twice. Removing a handler
            // that is not attached does nothing.
            RemoveEvents();

            // The view still receives PropertyChanged from each ReactivePropertySlim, so the panel
            // shows the loaded rules, but this class hears nothing while its handlers are
            // detached.
            SetValues();

            // Reattached only after every property holds the model's value. From here on, each
            // change to an Rp Value records one undo transaction, whether it comes from the user
            // or from code.
            AddEvents();
        }

        /// <summary>
        /// 丸め用にViewModelの値を設定する処理
        /// </summary>
        private void SetValues()
        {
            // 端数配列設定
            #region 端数配列設定
            RpIsHasuuTitleTanka.Value = this.RoundSettings.IsIndividualRoundSettingTitleUnitPrice.Value;

            // Each rule group is copied in three parts: the IsYenStop flag, length and method go
            // to the Endome properties; the significant-digits flag, length and method go to the
            // Yuukouketa properties; the plain round length and method go to the Marume
            // properties.
            RpIsTitleTankaEnableEndome.Value = this.RoundSettings.TitleUnitPriceRoundSetting.IsYenStop.Value;
            // YenStopLength is converted to HasuuEndomeType for the view, and
            // TitleTanka_PropertyChanged converts it back with ToYenStopLengthType. The two
            // conversions must map each value both ways, or reloading would show a different
            // length than the one saved.
            RpTitleTankaEndomeRoundPosition.Value = HasuuEndomeConverter.ToHasuuEndomeType(this.RoundSettings.TitleUnitPriceRoundSetting.YenStopLength.Value);
            // The Rp method properties start at HasuuMarumeType.NONE and hold that value only
            // until this copy overwrites them with the converted model method.
            RpTitleTankaEndomeRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.TitleUnitPriceRoundSetting.YenStopMethod.Value);

            RpIsTitleTankaEnableYuukouketa.Value = this.RoundSettings.TitleUnitPriceRoundSetting.IsSignificantDigits.Value;
            // SignificantDigitsLength is a plain int and is copied unchanged. No range check
            // happens on either side, so a value the model rejects or cannot use must be kept out
            // by the view or the model.
            RpTitleTankaYuukouketaRoundPosition.Value = this.RoundSettings.TitleUnitPriceRoundSetting.SignificantDigitsLength.Value;
            RpTitleTankaYuukouketaRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.TitleUnitPriceRoundSetting.SignificantDigitsMethod.Value);

            // RoundLength is also copied as an int. For example, a model length of 2 shows as 2
            // and is written back as 2 by the group listener.
            RpTitleTankaMarumeRoundPosition.Value = this.RoundSettings.TitleUnitPriceRoundSetting.RoundLength.Value;
            RpTitleTankaMarumeRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.TitleUnitPriceRoundSetting.RoundMethod.Value);
            #endregion

            // 諸雑費端数設定
            #region 諸雑費端数設定
            RpIsHasuuTitleSyozappiMarume.Value = this.RoundSettings.IsIndividualRoundSettingTitleSundryExpenseRound.Value;

            // The sundry expense rules come from TitleSundryExpenseRoundRoundSetting and fill the
            // Syozappi properties in the same three parts as the unit price group, with the same
            // converters.
            RpIsTitleSyozappiMarumeEnableEndome.Value = this.RoundSettings.TitleSundryExpenseRoundRoundSetting.IsYenStop.Value;
            RpTitleSyozappiMarumeEndomeRoundPosition.Value = HasuuEndomeConverter.ToHasuuEndomeType(this.RoundSettings.TitleSundryExpenseRoundRoundSetting.YenStopLength.Value);
            RpTitleSyozappiMarumeEndomeRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.TitleSundryExpenseRoundRoundSetting.YenStopMethod.Value);

            RpIsTitleSyozappiMarumeEnableYuukouketa.Value = this.RoundSettings.TitleSundryExpenseRoundRoundSetting.IsSignificantDigits.Value;
            RpTitleSyozappiMarumeYuukouketaRoundPosition.Value = this.RoundSettings.TitleSundryExpenseRoundRoundSetting.SignificantDigitsLength.Value;
            RpTitleSyozappiMarumeYuukouketaRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.TitleSundryExpenseRoundRoundSetting.SignificantDigitsMethod.Value);

            // The rounding length and method complete the eight values that
            // SyozappiMarume_PropertyChanged later writes back as one set.
            RpTitleSyozappiMarumeMarumeRoundPosition.Value = this.RoundSettings.TitleSundryExpenseRoundRoundSetting.RoundLength.Value;
            RpTitleSyozappiMarumeMarumeRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.TitleSundryExpenseRoundRoundSetting.RoundMethod.Value);
            #endregion

            // 諸雑費率端数設定
            #region 諸雑費率端数設定
            RpIsHasuuTitleSyozappiRitsuMarume.Value = this.RoundSettings.IsIndividualRoundSettingTitleSundryExpenseRateRound.Value;

            // The sundry expense rate rules fill the SyozappiRitsu properties. These are get-only,
            // unlike the other groups, so their instances cannot be swapped after AddEvents has
            // attached handlers to them.
            RpIsTitleSyozappiRitsuMarumeEnableEndome.Value = this.RoundSettings.TitleSundryExpenseRateRoundRoundSetting.IsYenStop.Value;
            RpTitleSyozappiRitsuMarumeEndomeRoundPosition.Value = HasuuEndomeConverter.ToHasuuEndomeType(this.RoundSettings.TitleSundryExpenseRateRoundRoundSetting.YenStopLength.Value);
            RpTitleSyozappiRitsuMarumeEndomeRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.TitleSundryExpenseRateRoundRoundSetting.YenStopMethod.Value);

            RpIsTitleSyozappiRitsuMarumeEnableYuukouketa.Value = this.RoundSettings.TitleSundryExpenseRateRoundRoundSetting.IsSignificantDigits.Value;
            RpTitleSyozappiRitsuMarumeYuukouketaRoundPosition.Value = this.RoundSettings.TitleSundryExpenseRateRoundRoundSetting.SignificantDigitsLength.Value;
            RpTitleSyozappiRitsuMarumeYuukouketaRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.TitleSundryExpenseRateRoundRoundSetting.SignificantDigitsMethod.Value);

            RpTitleSyozappiRitsuMarumeMarumeRoundPosition.Value = this.RoundSettings.TitleSundryExpenseRateRoundRoundSetting.RoundLength.Value;
            RpTitleSyozappiRitsuMarumeMarumeRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.TitleSundryExpenseRateRoundRoundSetting.RoundMethod.Value);
            #endregion

            // 明細端数設定
            #region 明細端数設定
            RpIsHasuuMeisaiTanka.Value = this.RoundSettings.IsIndividualRoundSettingDetailsUnitPrice.Value;

            // The detail unit price rules come from DetailsUnitPriceRoundSetting. Their listener
            // refreshes through UpdateLowerAndUpper, not through UpdateTitleUnitPrice.
            RpIsMeisaiTankaEnableEndome.Value = this.RoundSettings.DetailsUnitPriceRoundSetting.IsYenStop.Value;
            RpMeisaiTankaEndomeRoundPosition.Value = HasuuEndomeConverter.ToHasuuEndomeType(this.RoundSettings.DetailsUnitPriceRoundSetting.YenStopLength.Value);
            RpMeisaiTankaEndomeRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.DetailsUnitPriceRoundSetting.YenStopMethod.Value);

            RpIsMeisaiTankaEnableYuukouketa.Value = this.RoundSettings.DetailsUnitPriceRoundSetting.IsSignificantDigits.Value;
            RpMeisaiTankaYuukouketaRoundPosition.Value = this.RoundSettings.DetailsUnitPriceRoundSetting.SignificantDigitsLength.Value;
            RpMeisaiTankaYuukouketaRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.DetailsUnitPriceRoundSetting.SignificantDigitsMethod.Value);

            RpMeisaiTankaMarumeRoundPosition.Value = this.RoundSettings.DetailsUnitPriceRoundSetting.RoundLength.Value;
            RpMeisaiTankaMarumeRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.DetailsUnitPriceRoundSetting.RoundMethod.Value);
            #endregion

            #region 明細金額端数設定
            // The detail amount group mirrors DetailsPriceRoundSetting, starting with its
            // individual-setting flag, exactly as the other four groups start with theirs.
            RpIsHasuuMeisaiKingaku.Value = this.RoundSettings.IsIndividualRoundSettingDetailsPrice.Value;

            RpIsMeisaiKingakuEnableEndome.Value = this.RoundSettings.DetailsPriceRoundSetting.IsYenStop.Value;
            RpMeisaiKingakuEndomeRoundPosition.Value = HasuuEndomeConverter.ToHasuuEndomeType(this.RoundSettings.DetailsPriceRoundSetting.YenStopLength.Value);
            RpMeisaiKingakuEndomeRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.DetailsPriceRoundSetting.YenStopMethod.Value);

            RpIsMeisaiKingakuEnableYuukouketa.Value = this.RoundSettings.DetailsPriceRoundSetting.IsSignificantDigits.Value;
            RpMeisaiKingakuYuukouketaRoundPosition.Value = this.RoundSettings.DetailsPriceRoundSetting.SignificantDigitsLength.Value;
            RpMeisaiKingakuYuukouketaRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.DetailsPriceRoundSetting.SignificantDigitsMethod.Value);

            RpMeisaiKingakuMarumeRoundPosition.Value = this.RoundSettings.DetailsPriceRoundSetting.RoundLength.Value;
            // This is the last value copied. Every Rp property now matches the model, which
            // AddEvents relies on so that the first user edit has correct values for all eight
            // fields of its group.
            RpMeisaiKingakuMarumeRoundType.Value = HasuuMarumeConverter.ToHasuuMarumeType(this.RoundSettings.DetailsPriceRoundSetting.RoundMethod.Value);
            #endregion
        }

        /// <summary>
        /// TextBoxなどのイベントを追加します
        /// </summary>
        private void AddEvents()
        {
            // 端数配列設定
            #region 端数配列設定
            RpIsHasuuTitleTanka.PropertyChanged += RpIsHasuuTitleTanka_PropertyChanged;

            // All eight unit price rule properties share TitleTanka_PropertyChanged, so a change
            // to any one of them records the whole group. The individual-setting flag has its own
            // handler because it lives on RoundSettings itself, not in TitleUnitPriceRoundSetting.
            RpIsTitleTankaEnableEndome.PropertyChanged += this.TitleTanka_PropertyChanged;
            RpTitleTankaEndomeRoundPosition.PropertyChanged += this.TitleTanka_PropertyChanged;
            RpTitleTankaEndomeRoundType.PropertyChanged += this.TitleTanka_PropertyChanged;

            RpIsTitleTankaEnableYuukouketa.PropertyChanged += this.TitleTanka_PropertyChanged;
            RpTitleTankaYuukouketaRoundPosition.PropertyChanged += this.TitleTanka_PropertyChanged;
            RpTitleTankaYuukouketaRoundType.PropertyChanged += this.TitleTanka_PropertyChanged;

            // The rounding position and method belong to the same listener as the yen-stop and
            // significant-digits fields. A change to them therefore also rewrites those six fields
            // from their current Rp values.
            RpTitleTankaMarumeRoundPosition.PropertyChanged += this.TitleTanka_PropertyChanged;
            RpTitleTankaMarumeRoundType.PropertyChanged += this.TitleTanka_PropertyChanged;
            #endregion

            // 諸雑費端数設定
            #region 諸雑費端数設定
            RpIsHasuuTitleSyozappiMarume.PropertyChanged += RpIsHasuuTitleSyozappiMarume_PropertyChanged;

            // The sundry expense rule fields attach to SyozappiMarume_PropertyChanged, and their
            // flag attaches to its own handler, following the unit price pattern.
            RpIsTitleSyozappiMarumeEnableEndome.PropertyChanged += this.SyozappiMarume_PropertyChanged;
            RpTitleSyozappiMarumeEndomeRoundPosition.PropertyChanged += this.SyozappiMarume_PropertyChanged;
            RpTitleSyozappiMarumeEndomeRoundType.PropertyChanged += this.SyozappiMarume_PropertyChanged;

            RpIsTitleSyozappiMarumeEnableYuukouketa.PropertyChanged += this.SyozappiMarume_PropertyChanged;
            RpTitleSyozappiMarumeYuukouketaRoundPosition.PropertyChanged += this.SyozappiMarume_PropertyChanged;
            RpTitleSyozappiMarumeYuukouketaRoundType.PropertyChanged += this.SyozappiMarume_PropertyChanged;

            RpTitleSyozappiMarumeMarumeRoundPosition.PropertyChanged += this.SyozappiMarume_PropertyChanged;
            RpTitleSyozappiMarumeMarumeRoundType.PropertyChanged += this.SyozappiMarume_PropertyChanged;
            #endregion

            // 諸雑費率端数設定
            #region 諸雑費率端数設定
            RpIsHasuuTitleSyozappiRitsuMarume.PropertyChanged += RpIsHasuuTitleSyozappiRitsuMarume_PropertyChanged;

            // The rate group's fields attach to SyozappiRitsuMarume_PropertyChanged. Because these
            // properties have no setter, the instances subscribed here stay the ones the view
            // binds to.
            RpIsTitleSyozappiRitsuMarumeEnableEndome.PropertyChanged += this.SyozappiRitsuMarume_PropertyChanged;
            RpTitleSyozappiRitsuMarumeEndomeRoundPosition.PropertyChanged += this.SyozappiRitsuMarume_PropertyChanged;
            RpTitleSyozappiRitsuMarumeEndomeRoundType.PropertyChanged += this.SyozappiRitsuMarume_PropertyChanged;

            RpIsTitleSyozappiRitsuMarumeEnableYuukouketa.PropertyChanged += this.SyozappiRitsuMarume_PropertyChanged;
            RpTitleSyozappiRitsuMarumeYuukouketaRoundPosition.PropertyChanged += this.SyozappiRitsuMarume_PropertyChanged;
            RpTitleSyozappiRitsuMarumeYuukouketaRoundType.PropertyChanged += this.SyozappiRitsuMarume_PropertyChanged;

            RpTitleSyozappiRitsuMarumeMarumeRoundPosition.PropertyChanged += this.SyozappiRitsuMarume_PropertyChanged;
            RpTitleSyozappiRitsuMarumeMarumeRoundType.PropertyChanged += this.SyozappiRitsuMarume_PropertyChanged;
            #endregion

            // 明細端数設定
            #region 明細端数設定
            RpIsHasuuMeisaiTanka.PropertyChanged += RpIsHasuuMeisaiTanka_PropertyChanged;

            // The detail unit price fields attach to MeisaiTanka_PropertyChanged. That listener
            // refreshes the dependent values with UpdateLowerAndUpper.
            RpIsMeisaiTankaEnableEndome.PropertyChanged += this.MeisaiTanka_PropertyChanged;
            RpMeisaiTankaEndomeRoundPosition.PropertyChanged += this.MeisaiTanka_PropertyChanged;
            RpMeisaiTankaEndomeRoundType.PropertyChanged += this.MeisaiTanka_PropertyChanged;

            RpIsMeisaiTankaEnableYuukouketa.PropertyChanged += this.MeisaiTanka_PropertyChanged;
            RpMeisaiTankaYuukouketaRoundPosition.PropertyChanged += this.MeisaiTanka_PropertyChanged;
            RpMeisaiTankaYuukouketaRoundType.PropertyChanged += this.MeisaiTanka_PropertyChanged;

            RpMeisaiTankaMarumeRoundPosition.PropertyChanged += this.MeisaiTanka_PropertyChanged;
            RpMeisaiTankaMarumeRoundType.PropertyChanged += this.MeisaiTanka_PropertyChanged;
            #endregion

            #region 明細金額端数設定
            // The detail amount flag gets its own handler, like the other four individual-setting
            // flags.
            RpIsHasuuMeisaiKingaku.PropertyChanged += RpIsHasuuMeisaiKingaku_PropertyChanged;

            // The eight detail amount rule fields share MeisaiKingaku_PropertyChanged. A property
            // added to this group needs a line here, a matching removal in RemoveEvents, and an
            // entry in that listener's SetValues call.
            RpIsMeisaiKingakuEnableEndome.PropertyChanged += this.MeisaiKingaku_PropertyChanged;
            RpMeisaiKingakuEndomeRoundPosition.PropertyChanged += this.MeisaiKingaku_PropertyChanged;
            RpMeisaiKingakuEndomeRoundType.PropertyChanged += this.MeisaiKingaku_PropertyChanged;

            RpIsMeisaiKingakuEnableYuukouketa.PropertyChanged += this.MeisaiKingaku_PropertyChanged;
            RpMeisaiKingakuYuukouketaRoundPosition.PropertyChanged += this.MeisaiKingaku_PropertyChanged;
            RpMeisaiKingakuYuukouketaRoundType.PropertyChanged += this.MeisaiKingaku_PropertyChanged;

            RpMeisaiKingakuMarumeRoundPosition.PropertyChanged += this.MeisaiKingaku_PropertyChanged;
            RpMeisaiKingakuMarumeRoundType.PropertyChanged += this.MeisaiKingaku_PropertyChanged;
            #endregion
        }

        /// <summary>
        /// TextBoxなどのイベントを削除します
        /// </summary>
        private void RemoveEvents()
        {
            // 端数配列設定
            #region 端数配列設定
            RpIsHasuuTitleTanka.PropertyChanged -= RpIsHasuuTitleTanka_PropertyChanged;

            // Must remove exactly the pairs that AddEvents adds. A handler left out here stays
            // attached after Dispose and keeps writing to RoundSettings and the undo history
            // whenever its property changes.
            RpIsTitleTankaEnableEndome.PropertyChanged -= this.TitleTanka_PropertyChanged;
            RpTitleTankaEndomeRoundPosition.PropertyChanged -= this.TitleTanka_PropertyChanged;
            RpTitleTankaEndomeRoundType.PropertyChanged -= this.TitleTanka_PropertyChanged;

            RpIsTitleTankaEnableYuukouketa.PropertyChanged -= this.TitleTanka_PropertyChanged;
            RpTitleTankaYuukouketaRoundPosition.PropertyChanged -= this.TitleTanka_PropertyChanged;
            RpTitleTankaYuukouketaRoundType.PropertyChanged -= this.TitleTanka_PropertyChanged;

            RpTitleTankaMarumeRoundPosition.PropertyChanged -= this.TitleTanka_PropertyChanged;
            RpTitleTankaMarumeRoundType.PropertyChanged -= this.TitleTanka_PropertyChanged;
            #endregion

            // 諸雑費端数設定
            #region 諸雑費端数設定
            RpIsHasuuTitleSyozappiMarume.PropertyChanged -= RpIsHasuuTitleSyozappiMarume_PropertyChanged;

            // The sundry expense removals mirror the additions in AddEvents line for line.
            RpIsTitleSyozappiMarumeEnableEndome.PropertyChanged -= this.SyozappiMarume_PropertyChanged;
            RpTitleSyozappiMarumeEndomeRoundPosition.PropertyChanged -= this.SyozappiMarume_PropertyChanged;
            RpTitleSyozappiMarumeEndomeRoundType.PropertyChanged -= this.SyozappiMarume_PropertyChanged;

            RpIsTitleSyozappiMarumeEnableYuukouketa.PropertyChanged -= this.SyozappiMarume_PropertyChanged;
            RpTitleSyozappiMarumeYuukouketaRoundPosition.PropertyChanged -= this.SyozappiMarume_PropertyChanged;
            RpTitleSyozappiMarumeYuukouketaRoundType.PropertyChanged -= this.SyozappiMarume_PropertyChanged;

            RpTitleSyozappiMarumeMarumeRoundPosition.PropertyChanged -= this.SyozappiMarume_PropertyChanged;
            RpTitleSyozappiMarumeMarumeRoundType.PropertyChanged -= this.SyozappiMarume_PropertyChanged;
            #endregion

            // 諸雑費率端数設定
            #region 諸雑費率端数設定
            RpIsHasuuTitleSyozappiRitsuMarume.PropertyChanged -= RpIsHasuuTitleSyozappiRitsuMarume_PropertyChanged;

            // The rate group removals pair with its additions, and this handler is used nowhere
            // else.
            RpIsTitleSyozappiRitsuMarumeEnableEndome.PropertyChanged -= this.SyozappiRitsuMarume_PropertyChanged;
            RpTitleSyozappiRitsuMarumeEndomeRoundPosition.PropertyChanged -= this.SyozappiRitsuMarume_PropertyChanged;
            RpTitleSyozappiRitsuMarumeEndomeRoundType.PropertyChanged -= this.SyozappiRitsuMarume_PropertyChanged;

            RpIsTitleSyozappiRitsuMarumeEnableYuukouketa.PropertyChanged -= this.SyozappiRitsuMarume_PropertyChanged;
            RpTitleSyozappiRitsuMarumeYuukouketaRoundPosition.PropertyChanged -= this.SyozappiRitsuMarume_PropertyChanged;
            RpTitleSyozappiRitsuMarumeYuukouketaRoundType.PropertyChanged -= this.SyozappiRitsuMarume_PropertyChanged;

            RpTitleSyozappiRitsuMarumeMarumeRoundPosition.PropertyChanged -= this.SyozappiRitsuMarume_PropertyChanged;
            RpTitleSyozappiRitsuMarumeMarumeRoundType.PropertyChanged -= this.SyozappiRitsuMarume_PropertyChanged;
            #endregion

            // 明細端数設定
            #region 明細端数設定
            RpIsHasuuMeisaiTanka.PropertyChanged -= RpIsHasuuMeisaiTanka_PropertyChanged;

            // Removing the detail unit price listener from all eight properties keeps SetValues
            // from triggering it during InitializeRounding.
            RpIsMeisaiTankaEnableEndome.PropertyChanged -= this.MeisaiTanka_PropertyChanged;
            RpMeisaiTankaEndomeRoundPosition.PropertyChanged -= this.MeisaiTanka_PropertyChanged;
            RpMeisaiTankaEndomeRoundType.PropertyChanged -= this.MeisaiTanka_PropertyChanged;

            RpIsMeisaiTankaEnableYuukouketa.PropertyChanged -= this.MeisaiTanka_PropertyChanged;
            RpMeisaiTankaYuukouketaRoundPosition.PropertyChanged -= this.MeisaiTanka_PropertyChanged;
            RpMeisaiTankaYuukouketaRoundType.PropertyChanged -= this.MeisaiTanka_PropertyChanged;

            RpMeisaiTankaMarumeRoundPosition.PropertyChanged -= this.MeisaiTanka_PropertyChanged;
            RpMeisaiTankaMarumeRoundType.PropertyChanged -= this.MeisaiTanka_PropertyChanged;
            #endregion

            #region 明細金額端数設定
            // The detail amount flag handler is removed separately from the group listener, just
            // as it was added separately.
            RpIsHasuuMeisaiKingaku.PropertyChanged -= RpIsHasuuMeisaiKingaku_PropertyChanged;

            // The last group of removals. After this line, assigning any Rp Value in this class
            // records nothing.
            RpIsMeisaiKingakuEnableEndome.PropertyChanged -= this.MeisaiKingaku_PropertyChanged;
            RpMeisaiKingakuEndomeRoundPosition.PropertyChanged -= this.MeisaiKingaku_PropertyChanged;
            RpMeisaiKingakuEndomeRoundType.PropertyChanged -= this.MeisaiKingaku_PropertyChanged;

            RpIsMeisaiKingakuEnableYuukouketa.PropertyChanged -= this.MeisaiKingaku_PropertyChanged;
            RpMeisaiKingakuYuukouketaRoundPosition.PropertyChanged -= this.MeisaiKingaku_PropertyChanged;
            RpMeisaiKingakuYuukouketaRoundType.PropertyChanged -= this.MeisaiKingaku_PropertyChanged;

            RpMeisaiKingakuMarumeRoundPosition.PropertyChanged -= this.MeisaiKingaku_PropertyChanged;
            RpMeisaiKingakuMarumeRoundType.PropertyChanged -= this.MeisaiKingaku_PropertyChanged;
            #endregion
        }

        /// <summary>
        /// Each derived tab must implement this. Nothing in this class attaches it to any event, so
        /// attaching and detaching it is the derived class's job.
        /// </summary>
        protected abstract void RoundSettingNotifier_Received(object sender, System.EventArgs e);

        #region 端数
        /// <summary>
        /// コンボボックスの選択情報が変更された
        /// </summary>
        private void RpIsHasuuTitleTanka_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // StartTransactionMode returns the id that ExitTransactionMode takes at the end of
            // this handler. Everything registered between the two calls is grouped under that one
            // transaction, so the two calls must stay paired on every path.
            var parentId = Core.UndoRedo.UndoRedo.StartTransactionMode();
            // The old flag is read before anything is recorded so the restore action can put it
            // back. For example, turning the flag from false to true captures false here.
            var beforeIsIndividualRoundSettingTitleUnitPriceValue = RoundSettings.IsIndividualRoundSettingTitleUnitPrice.Clone().Value;
            var afterIsIndividualRoundSettingTitleUnitPriceValue = this.RpIsHasuuTitleTanka.Value;
            // The first action applies the flag taken from RpIsHasuuTitleTanka and the second
            // restores the captured value; both then refresh through UpdateLowerAndUpper.
            // RoundSettings is written only inside these actions, so the model changes only when
            // the undo system runs one of them.
            Core.UndoRedo.UndoRedo.AddUndo(new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // Applies the copy of the reactive property taken when the handler ran, not the
                // value the property holds at the moment the action runs.
                this.RoundSettings.IsIndividualRoundSettingTitleUnitPrice.Value = afterIsIndividualRoundSettingTitleUnitPriceValue;
                UpdateLowerAndUpper();
            }), new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                this.RoundSettings.IsIndividualRoundSettingTitleUnitPrice.Value = beforeIsIndividualRoundSettingTitleUnitPriceValue;
                UpdateLowerAndUpper();
            }));

            // Closes the transaction with the reason StackRoundSetting and a view pair made of the
            // current document view type and DocumentViewType.Stack. App.RpConstructionManager and
            // its construction must therefore be set whenever this handler can fire.
            Core.UndoRedo.UndoRedo.ExitTransactionMode(parentId, Types.AddUndoStackReasonType.StackRoundSetting, new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, Types.DocumentViewType.Stack));
        }

        /// <summary>
        /// 【端数】単価関連リスナー
        /// </summary>
        private void TitleTanka_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // One listener covers all eight unit price rule fields, so it snapshots all eight no
            // matter which field changed. That lets the restore action return the whole group to
            // its earlier state in one step.
            var parentId = Core.UndoRedo.UndoRedo.StartTransactionMode();
            // Snapshots are kept in the model's own types, such as the yen-stop length type. The
            // restore action can therefore pass them to SetValues without any converter.
            var beforeIsYenStopValue = RoundSettings.TitleUnitPriceRoundSetting.IsYenStop.Clone().Value;
            var beforeYenStopLengthValue = RoundSettings.TitleUnitPriceRoundSetting.YenStopLength.Clone().Value;
            var beforeYenStopMethodValue = RoundSettings.TitleUnitPriceRoundSetting.YenStopMethod.Clone().Value;
            var beforeIsSignificantDigitsValue = RoundSettings.TitleUnitPriceRoundSetting.IsSignificantDigits.Clone().Value;
            var beforeSignificantDigitsLengthValue = RoundSettings.TitleUnitPriceRoundSetting.SignificantDigitsLength.Clone().Value;
            var beforeSignificantDigitsMethodValue = RoundSettings.TitleUnitPriceRoundSetting.SignificantDigitsMethod.Clone().Value;
            var beforeRoundLengthValue = RoundSettings.TitleUnitPriceRoundSetting.RoundLength.Clone().Value;
            var beforeRoundMethodValue = RoundSettings.TitleUnitPriceRoundSetting.RoundMethod.Clone().Value;

            var afterIsYenStopValue = RpIsTitleTankaEnableEndome.Value;
            var afterYenStopLengthValue = RpTitleTankaEndomeRoundPosition.Value;
            var afterYenStopMethodValue = RpTitleTankaEndomeRoundType.Value;
            var afterIsSignificantDigitsValue = RpIsTitleTankaEnableYuukouketa.Value;
            var afterSignificantDigitsLengthValue = RpTitleTankaYuukouketaRoundPosition.Value;
            var afterSignificantDigitsMethodValue = RpTitleTankaYuukouketaRoundType.Value;
            var afterRoundLengthValue = RpTitleTankaMarumeRoundPosition.Value;
            var afterRoundMethodValue = RpTitleTankaMarumeRoundType.Value;
            // The apply action writes the group from the copied Rp values, converting position
            // and method enums back to model types. The restore action writes the eight snapshots.
            // Both then call UpdateTitleUnitPrice.
            Core.UndoRedo.UndoRedo.AddUndo(new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // SetValues takes all eight fields at once. Example: changing only
                // RpTitleTankaMarumeRoundPosition from 0 to 2 still passes isYenStop, both other
                // lengths and all three methods from their Rp properties, together with
                // roundLength 2.
                RoundSettings.TitleUnitPriceRoundSetting.SetValues(
                        isYenStop: afterIsYenStopValue,
                        yenStopLength: HasuuEndomeConverter.ToYenStopLengthType(afterYenStopLengthValue),
                        yenStopMethod: HasuuMarumeConverter.ToRoundMethodType(afterYenStopMethodValue),
                        isSignificantDigits: afterIsSignificantDigitsValue,
                        significantDigitsLength: afterSignificantDigitsLengthValue,
                        significantDigitsMethod: HasuuMarumeConverter.ToRoundMethodType(afterSignificantDigitsMethodValue),
                        roundLength: afterRoundLengthValue,
                        roundMethod: HasuuMarumeConverter.ToRoundMethodType(afterRoundMethodValue));

                // Runs after SetValues, so the refresh works with the rules just written rather
                // than the previous ones.
                UpdateTitleUnitPrice();
            }), new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // Restores the values captured before the edit. In the example above, RoundLength
                // goes back to 0 and the other seven fields receive their own snapshots, even
                // though they did not change.
                RoundSettings.TitleUnitPriceRoundSetting.SetValues(isYenStop: beforeIsYenStopValue,
                     yenStopLength: beforeYenStopLengthValue,
                    yenStopMethod: beforeYenStopMethodValue,
                    isSignificantDigits: beforeIsSignificantDigitsValue,
                    significantDigitsLength: beforeSignificantDigitsLengthValue,
                    significantDigitsMethod: beforeSignificantDigitsMethodValue,
                    roundLength: beforeRoundLengthValue,
                    roundMethod: beforeRoundMethodValue);

                // Undo uses the same refresh as apply, so the dependent values follow the restored
                // rules.
                UpdateTitleUnitPrice();
            }));

            // Uses the same closing call as the flag handler above. It pairs with the
            // StartTransactionMode call at the top of this listener.
            Core.UndoRedo.UndoRedo.ExitTransactionMode(parentId, Types.AddUndoStackReasonType.StackRoundSetting, new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, Types.DocumentViewType.Stack));
        }
        #endregion

        #region 諸雑費端数

        /// <summary>
        /// コンボボックスの選択情報が変更された
        /// </summary>
        private void RpIsHasuuTitleSyozappiMarume_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Same steps as the unit price flag handler, applied to
            // IsIndividualRoundSettingTitleSundryExpenseRound. It refreshes through
            // UpdateLowerAndUpper, while this group's rule listener refreshes through
            // UpdateTitleUnitPrice.
            var parentId = Core.UndoRedo.UndoRedo.StartTransactionMode();
            // For example, if the sundry expense flag was true before the user cleared it, true is
            // captured here and restored on undo.
            var beforeIsIndividualRoundSettingTitleSundryExpenseRoundValue = RoundSettings.IsIndividualRoundSettingTitleSundryExpenseRound.Clone().Value;
            var afterIsIndividualRoundSettingTitleSundryExpenseRoundValue = this.RpIsHasuuTitleSyozappiMarume.Value;
            Core.UndoRedo.UndoRedo.AddUndo(new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // Applies the copy of RpIsHasuuTitleSyozappiMarume taken when the handler ran.
                this.RoundSettings.IsIndividualRoundSettingTitleSundryExpenseRound.Value = afterIsIndividualRoundSettingTitleSundryExpenseRoundValue;
                UpdateLowerAndUpper();
            }), new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                this.RoundSettings.IsIndividualRoundSettingTitleSundryExpenseRound.Value = beforeIsIndividualRoundSettingTitleSundryExpenseRoundValue;
                UpdateLowerAndUpper();
            }));

            // Closes the single-flag transaction so one undo step reverts this toggle.
            Core.UndoRedo.UndoRedo.ExitTransactionMode(parentId, Types.AddUndoStackReasonType.StackRoundSetting, new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, Types.DocumentViewType.Stack));
        }

        /// <summary>
        /// 【端数】諸雑費丸め関連リスナー
        /// </summary>
        private void SyozappiMarume_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Snapshots all eight fields of TitleSundryExpenseRoundRoundSetting before recording,
            // exactly as TitleTanka_PropertyChanged does for the unit price rules.
            var parentId = Core.UndoRedo.UndoRedo.StartTransactionMode();
            var beforeIsYenStopValue = RoundSettings.TitleSundryExpenseRoundRoundSetting.IsYenStop.Clone().Value;
            var beforeYenStopLengthValue = RoundSettings.TitleSundryExpenseRoundRoundSetting.YenStopLength.Clone().Value;
            var beforeYenStopMethodValue = RoundSettings.TitleSundryExpenseRoundRoundSetting.YenStopMethod.Clone().Value;
            var beforeIsSignificantDigitsValue = RoundSettings.TitleSundryExpenseRoundRoundSetting.IsSignificantDigits.Clone().Value;
            var beforeSignificantDigitsLengthValue = RoundSettings.TitleSundryExpenseRoundRoundSetting.SignificantDigitsLength.Clone().Value;
            var beforeSignificantDigitsMethodValue = RoundSettings.TitleSundryExpenseRoundRoundSetting.SignificantDigitsMethod.Clone().Value;
            var beforeRoundLengthValue = RoundSettings.TitleSundryExpenseRoundRoundSetting.RoundLength.Clone().Value;
            var beforeRoundMethodValue = RoundSettings.TitleSundryExpenseRoundRoundSetting.RoundMethod.Clone().Value;

            var afterIsYenStopValue = RpIsTitleSyozappiMarumeEnableEndome.Value;
            var afterYenStopLengthValue = RpTitleSyozappiMarumeEndomeRoundPosition.Value;
            var afterYenStopMethodValue = RpTitleSyozappiMarumeEndomeRoundType.Value;
            var afterIsSignificantDigitsValue = RpIsTitleSyozappiMarumeEnableYuukouketa.Value;
            var afterSignificantDigitsLengthValue = RpTitleSyozappiMarumeYuukouketaRoundPosition.Value;
            var afterSignificantDigitsMethodValue = RpTitleSyozappiMarumeYuukouketaRoundType.Value;
            var afterRoundLengthValue = RpTitleSyozappiMarumeMarumeRoundPosition.Value;
            var afterRoundMethodValue = RpTitleSyozappiMarumeMarumeRoundType.Value;
            // Registers the apply and restore pair for the sundry expense rules. The model is
            // touched only inside these two closures.
            Core.UndoRedo.UndoRedo.AddUndo(new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // Writes the Syozappi properties into the sundry expense rules. The yen-stop
                // position goes through ToYenStopLengthType and the three methods go through
                // ToRoundMethodType, mirroring the conversions in SetValues.
                RoundSettings.TitleSundryExpenseRoundRoundSetting.SetValues(
                        isYenStop: afterIsYenStopValue,
                        yenStopLength: HasuuEndomeConverter.ToYenStopLengthType(afterYenStopLengthValue),
                        yenStopMethod: HasuuMarumeConverter.ToRoundMethodType(afterYenStopMethodValue),
                        isSignificantDigits: afterIsSignificantDigitsValue,
                        significantDigitsLength: afterSignificantDigitsLengthValue,
                        significantDigitsMethod: HasuuMarumeConverter.ToRoundMethodType(afterSignificantDigitsMethodValue),
                        roundLength: afterRoundLengthValue,
                        roundMethod: HasuuMarumeConverter.ToRoundMethodType(afterRoundMethodValue));

                // The sundry expense rules also refresh through UpdateTitleUnitPrice, the same
                // refresh the unit price group uses.
                UpdateTitleUnitPrice();
            }), new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // Puts back all eight captured sundry expense values in a single SetValues call.
                RoundSettings.TitleSundryExpenseRoundRoundSetting.SetValues(isYenStop: beforeIsYenStopValue,
                     yenStopLength: beforeYenStopLengthValue,
                    yenStopMethod: beforeYenStopMethodValue,
                    isSignificantDigits: beforeIsSignificantDigitsValue,
                    significantDigitsLength: beforeSignificantDigitsLengthValue,
                    significantDigitsMethod: beforeSignificantDigitsMethodValue,
                    roundLength: beforeRoundLengthValue,
                    roundMethod: beforeRoundMethodValue);

                UpdateTitleUnitPrice();
            }));

            // Ends the transaction opened at the top of this listener with the same reason and
            // view pair as the others.
            Core.UndoRedo.UndoRedo.ExitTransactionMode(parentId, Types.AddUndoStackReasonType.StackRoundSetting, new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, Types.DocumentViewType.Stack));
        }

        #endregion

        #region 諸雑費率端数

        /// <summary>
        /// コンボボックスの選択情報が変更された
        /// </summary>
        private void RpIsHasuuTitleSyozappiRitsuMarume_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The rate flag handler follows the same transaction shape for
            // IsIndividualRoundSettingTitleSundryExpenseRateRound and refreshes through
            // UpdateLowerAndUpper.
            var parentId = Core.UndoRedo.UndoRedo.StartTransactionMode();
            // The old rate flag is captured before the transaction records anything, so undo can
            // return to it.
            var beforeIsIndividualRoundSettingTitleSundryExpenseRateRoundValue = RoundSettings.IsIndividualRoundSettingTitleSundryExpenseRateRound.Clone().Value;
            var afterIsIndividualRoundSettingTitleSundryExpenseRateRoundValue = this.RpIsHasuuTitleSyozappiRitsuMarume.Value;
            Core.UndoRedo.UndoRedo.AddUndo(new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // Writes the copy of RpIsHasuuTitleSyozappiRitsuMarume taken when the handler ran
                // to the rate flag on RoundSettings.
                this.RoundSettings.IsIndividualRoundSettingTitleSundryExpenseRateRound.Value = afterIsIndividualRoundSettingTitleSundryExpenseRateRoundValue;
                UpdateLowerAndUpper();
            }), new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                this.RoundSettings.IsIndividualRoundSettingTitleSundryExpenseRateRound.Value = beforeIsIndividualRoundSettingTitleSundryExpenseRateRoundValue;
                UpdateLowerAndUpper();
            }));

            // Closes the rate flag transaction.
            Core.UndoRedo.UndoRedo.ExitTransactionMode(parentId, Types.AddUndoStackReasonType.StackRoundSetting, new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, Types.DocumentViewType.Stack));
        }

        /// <summary>
        /// 【端数】諸雑費率丸め関連リスナー
        /// </summary>
        private void SyozappiRitsuMarume_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Snapshots all eight rate rule fields from TitleSundryExpenseRateRoundRoundSetting,
            // for the same one-step undo as the other group listeners.
            var parentId = Core.UndoRedo.UndoRedo.StartTransactionMode();
            var beforeIsYenStopValue = RoundSettings.TitleSundryExpenseRateRoundRoundSetting.IsYenStop.Clone().Value;
            var beforeYenStopLengthValue = RoundSettings.TitleSundryExpenseRateRoundRoundSetting.YenStopLength.Clone().Value;
            var beforeYenStopMethodValue = RoundSettings.TitleSundryExpenseRateRoundRoundSetting.YenStopMethod.Clone().Value;
            var beforeIsSignificantDigitsValue = RoundSettings.TitleSundryExpenseRateRoundRoundSetting.IsSignificantDigits.Clone().Value;
            var beforeSignificantDigitsLengthValue = RoundSettings.TitleSundryExpenseRateRoundRoundSetting.SignificantDigitsLength.Clone().Value;
            var beforeSignificantDigitsMethodValue = RoundSettings.TitleSundryExpenseRateRoundRoundSetting.SignificantDigitsMethod.Clone().Value;
            var beforeRoundLengthValue = RoundSettings.TitleSundryExpenseRateRoundRoundSetting.RoundLength.Clone().Value;
            var beforeRoundMethodValue = RoundSettings.TitleSundryExpenseRateRoundRoundSetting.RoundMethod.Clone().Value;

            var afterIsYenStopValue = RpIsTitleSyozappiRitsuMarumeEnableEndome.Value;
            var afterYenStopLengthValue = RpTitleSyozappiRitsuMarumeEndomeRoundPosition.Value;
            var afterYenStopMethodValue = RpTitleSyozappiRitsuMarumeEndomeRoundType.Value;
            var afterIsSignificantDigitsValue = RpIsTitleSyozappiRitsuMarumeEnableYuukouketa.Value;
            var afterSignificantDigitsLengthValue = RpTitleSyozappiRitsuMarumeYuukouketaRoundPosition.Value;
            var afterSignificantDigitsMethodValue = RpTitleSyozappiRitsuMarumeYuukouketaRoundType.Value;
            var afterRoundLengthValue = RpTitleSyozappiRitsuMarumeMarumeRoundPosition.Value;
            var afterRoundMethodValue = RpTitleSyozappiRitsuMarumeMarumeRoundType.Value;
            // The apply action writes the copied SyozappiRitsu values and the restore action writes
            // the snapshots. Both target TitleSundryExpenseRateRoundRoundSetting.
            Core.UndoRedo.UndoRedo.AddUndo(new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // For example, switching RpIsTitleSyozappiRitsuMarumeEnableYuukouketa from false
                // to true writes isSignificantDigits true, along with the current length and
                // method and the other five fields unchanged.
                RoundSettings.TitleSundryExpenseRateRoundRoundSetting.SetValues(
                        isYenStop: afterIsYenStopValue,
                        yenStopLength: HasuuEndomeConverter.ToYenStopLengthType(afterYenStopLengthValue),
                        yenStopMethod: HasuuMarumeConverter.ToRoundMethodType(afterYenStopMethodValue),
                        isSignificantDigits: afterIsSignificantDigitsValue,
                        significantDigitsLength: afterSignificantDigitsLengthValue,
                        significantDigitsMethod: HasuuMarumeConverter.ToRoundMethodType(afterSignificantDigitsMethodValue),
                        roundLength: afterRoundLengthValue,
                        roundMethod: HasuuMarumeConverter.ToRoundMethodType(afterRoundMethodValue));

                // Like the unit price and sundry expense groups, the rate rules refresh through
                // UpdateTitleUnitPrice.
                UpdateTitleUnitPrice();
            }), new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // Restores the rate rules exactly as they were captured, without conversion.
                RoundSettings.TitleSundryExpenseRateRoundRoundSetting.SetValues(isYenStop: beforeIsYenStopValue,
                     yenStopLength: beforeYenStopLengthValue,
                    yenStopMethod: beforeYenStopMethodValue,
                    isSignificantDigits: beforeIsSignificantDigitsValue,
                    significantDigitsLength: beforeSignificantDigitsLengthValue,
                    significantDigitsMethod: beforeSignificantDigitsMethodValue,
                    roundLength: beforeRoundLengthValue,
                    roundMethod: beforeRoundMethodValue);

                UpdateTitleUnitPrice();
            }));

            // Closes the rate rule transaction.
            Core.UndoRedo.UndoRedo.ExitTransactionMode(parentId, Types.AddUndoStackReasonType.StackRoundSetting, new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, Types.DocumentViewType.Stack));
        }

        #endregion

        #region 明細端数

        /// <summary>
        /// 【端数】明細単価
        /// </summary>
        private void RpIsHasuuMeisaiTanka_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The detail unit price flag handler opens its transaction like the others and
            // refreshes through UpdateLowerAndUpper.
            var parentId = Core.UndoRedo.UndoRedo.StartTransactionMode();
            // The flag is read without Clone. Because it is a bool, the captured local is a copy,
            // and later writes to the model cannot change it. A flag that was false stays false
            // here after the apply action sets the model to true.
            var beforeIsIndividualRoundSettingDetailsUnitPriceValue = RoundSettings.IsIndividualRoundSettingDetailsUnitPrice.Value;
            var afterIsIndividualRoundSettingDetailsUnitPriceValue = this.RpIsHasuuMeisaiTanka.Value;
            Core.UndoRedo.UndoRedo.AddUndo(new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // Writes the copy of RpIsHasuuMeisaiTanka taken when the handler ran to the detail
                // unit price flag.
                this.RoundSettings.IsIndividualRoundSettingDetailsUnitPrice.Value = afterIsIndividualRoundSettingDetailsUnitPriceValue;
                UpdateLowerAndUpper();
            }), new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                this.RoundSettings.IsIndividualRoundSettingDetailsUnitPrice.Value = beforeIsIndividualRoundSettingDetailsUnitPriceValue;
                UpdateLowerAndUpper();
            }));

            // Closes the detail unit price flag transaction.
            Core.UndoRedo.UndoRedo.ExitTransactionMode(parentId, Types.AddUndoStackReasonType.StackRoundSetting, new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, Types.DocumentViewType.Stack));
        }

        /// <summary>
        /// 【端数】明細単価関連リスナー
        /// </summary>
        private void MeisaiTanka_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Snapshots all eight DetailsUnitPriceRoundSetting fields so that undo restores the
            // whole detail unit price group at once.
            var parentId = Core.UndoRedo.UndoRedo.StartTransactionMode();
            var beforeIsYenStopValue = RoundSettings.DetailsUnitPriceRoundSetting.IsYenStop.Clone().Value;
            var beforeYenStopLengthValue = RoundSettings.DetailsUnitPriceRoundSetting.YenStopLength.Clone().Value;
            var beforeYenStopMethodValue = RoundSettings.DetailsUnitPriceRoundSetting.YenStopMethod.Clone().Value;
            var beforeIsSignificantDigitsValue = RoundSettings.DetailsUnitPriceRoundSetting.IsSignificantDigits.Clone().Value;
            var beforeSignificantDigitsLengthValue = RoundSettings.DetailsUnitPriceRoundSetting.SignificantDigitsLength.Clone().Value;
            var beforeSignificantDigitsMethodValue = RoundSettings.DetailsUnitPriceRoundSetting.SignificantDigitsMethod.Clone().Value;
            var beforeRoundLengthValue = RoundSettings.DetailsUnitPriceRoundSetting.RoundLength.Clone().Value;
            var beforeRoundMethodValue = RoundSettings.DetailsUnitPriceRoundSetting.RoundMethod.Clone().Value;

            var afterIsYenStopValue = RpIsMeisaiTankaEnableEndome.Value;
            var afterYenStopLengthValue = RpMeisaiTankaEndomeRoundPosition.Value;
            var afterYenStopMethodValue = RpMeisaiTankaEndomeRoundType.Value;
            var afterIsSignificantDigitsValue = RpIsMeisaiTankaEnableYuukouketa.Value;
            var afterSignificantDigitsLengthValue = RpMeisaiTankaYuukouketaRoundPosition.Value;
            var afterSignificantDigitsMethodValue = RpMeisaiTankaYuukouketaRoundType.Value;
            var afterRoundLengthValue = RpMeisaiTankaMarumeRoundPosition.Value;
            var afterRoundMethodValue = RpMeisaiTankaMarumeRoundType.Value;
            // Registers the detail unit price apply and restore pair. The model is written only
            // inside these closures.
            Core.UndoRedo.UndoRedo.AddUndo(new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // Writes the Meisai Tanka properties into the detail unit price rules, using the
                // same converters as the title groups.
                RoundSettings.DetailsUnitPriceRoundSetting.SetValues(
                        isYenStop: afterIsYenStopValue,
                        yenStopLength: HasuuEndomeConverter.ToYenStopLengthType(afterYenStopLengthValue),
                        yenStopMethod: HasuuMarumeConverter.ToRoundMethodType(afterYenStopMethodValue),
                        isSignificantDigits: afterIsSignificantDigitsValue,
                        significantDigitsLength: afterSignificantDigitsLengthValue,
                        significantDigitsMethod: HasuuMarumeConverter.ToRoundMethodType(afterSignificantDigitsMethodValue),
                        roundLength: afterRoundLengthValue,
                        roundMethod: HasuuMarumeConverter.ToRoundMethodType(afterRoundMethodValue));

                // The detail rules refresh through UpdateLowerAndUpper instead of
                // UpdateTitleUnitPrice, both when applying and when restoring.
                UpdateLowerAndUpper();
            }), new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // Restores the eight captured detail unit price values.
                RoundSettings.DetailsUnitPriceRoundSetting.SetValues(isYenStop: beforeIsYenStopValue,
                     yenStopLength: beforeYenStopLengthValue,
                    yenStopMethod: beforeYenStopMethodValue,
                    isSignificantDigits: beforeIsSignificantDigitsValue,
                    significantDigitsLength: beforeSignificantDigitsLengthValue,
                    significantDigitsMethod: beforeSignificantDigitsMethodValue,
                    roundLength: beforeRoundLengthValue,
                    roundMethod: beforeRoundMethodValue);

                UpdateLowerAndUpper();
            }));

            // Closes the detail unit price transaction.
            Core.UndoRedo.UndoRedo.ExitTransactionMode(parentId, Types.AddUndoStackReasonType.StackRoundSetting, new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, Types.DocumentViewType.Stack));
        }

        /// <summary>
        /// 【端数】明細金額
        /// </summary>
        private void RpIsHasuuMeisaiKingaku_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The detail amount flag handler has the same shape as the detail unit price one and
            // targets IsIndividualRoundSettingDetailsPrice.
            var parentId = Core.UndoRedo.UndoRedo.StartTransactionMode();
            // As with the detail unit price flag, this bool is captured by value. Undo therefore
            // restores the flag exactly as it was before the edit.
            var beforeIsIndividualRoundSettingDetailsPriceValue = RoundSettings.IsIndividualRoundSettingDetailsPrice.Value;
            var afterIsIndividualRoundSettingDetailsPriceValue = this.RpIsHasuuMeisaiKingaku.Value;
            Core.UndoRedo.UndoRedo.AddUndo(new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // Writes the copy of RpIsHasuuMeisaiKingaku taken when the handler ran to the
                // model flag.
                this.RoundSettings.IsIndividualRoundSettingDetailsPrice.Value = afterIsIndividualRoundSettingDetailsPriceValue;
                UpdateLowerAndUpper();
            }), new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                this.RoundSettings.IsIndividualRoundSettingDetailsPrice.Value = beforeIsIndividualRoundSettingDetailsPriceValue;
                UpdateLowerAndUpper();
            }));

            // Closes the detail amount flag transaction.
            Core.UndoRedo.UndoRedo.ExitTransactionMode(parentId, Types.AddUndoStackReasonType.StackRoundSetting, new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, Types.DocumentViewType.Stack));
        }

        /// <summary>
        /// 【端数】明細金額関連リスナー
        /// </summary>
        private void MeisaiKingaku_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Snapshots all eight DetailsPriceRoundSetting fields before recording.
            var parentId = Core.UndoRedo.UndoRedo.StartTransactionMode();
            var beforeIsYenStopValue = RoundSettings.DetailsPriceRoundSetting.IsYenStop.Clone().Value;
            var beforeYenStopLengthValue = RoundSettings.DetailsPriceRoundSetting.YenStopLength.Clone().Value;
            var beforeYenStopMethodValue = RoundSettings.DetailsPriceRoundSetting.YenStopMethod.Clone().Value;
            var beforeIsSignificantDigitsValue = RoundSettings.DetailsPriceRoundSetting.IsSignificantDigits.Clone().Value;
            var beforeSignificantDigitsLengthValue = RoundSettings.DetailsPriceRoundSetting.SignificantDigitsLength.Clone().Value;
            var beforeSignificantDigitsMethodValue = RoundSettings.DetailsPriceRoundSetting.SignificantDigitsMethod.Clone().Value;
            var beforeRoundLengthValue = RoundSettings.DetailsPriceRoundSetting.RoundLength.Clone().Value;
            var beforeRoundMethodValue = RoundSettings.DetailsPriceRoundSetting.RoundMethod.Clone().Value;

            var afterIsYenStopValue = RpIsMeisaiKingakuEnableEndome.Value;
            var afterYenStopLengthValue = RpMeisaiKingakuEndomeRoundPosition.Value;
            var afterYenStopMethodValue = RpMeisaiKingakuEndomeRoundType.Value;
            var afterIsSignificantDigitsValue = RpIsMeisaiKingakuEnableYuukouketa.Value;
            var afterSignificantDigitsLengthValue = RpMeisaiKingakuYuukouketaRoundPosition.Value;
            var afterSignificantDigitsMethodValue = RpMeisaiKingakuYuukouketaRoundType.Value;
            var afterRoundLengthValue = RpMeisaiKingakuMarumeRoundPosition.Value;
            var afterRoundMethodValue = RpMeisaiKingakuMarumeRoundType.Value;
            // Registers the detail amount apply and restore pair under the transaction opened
            // above.
            Core.UndoRedo.UndoRedo.AddUndo(new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // Writes the Meisai Kingaku properties into the detail amount rules. For example,
                // a rounding position of 3 is passed as roundLength 3 without conversion.
                RoundSettings.DetailsPriceRoundSetting.SetValues(
                        isYenStop: afterIsYenStopValue,
                        yenStopLength: HasuuEndomeConverter.ToYenStopLengthType(afterYenStopLengthValue),
                        yenStopMethod: HasuuMarumeConverter.ToRoundMethodType(afterYenStopMethodValue),
                        isSignificantDigits: afterIsSignificantDigitsValue,
                        significantDigitsLength: afterSignificantDigitsLengthValue,
                        significantDigitsMethod: HasuuMarumeConverter.ToRoundMethodType(afterSignificantDigitsMethodValue),
                        roundLength: afterRoundLengthValue,
                        roundMethod: HasuuMarumeConverter.ToRoundMethodType(afterRoundMethodValue));

                // Refreshes through UpdateLowerAndUpper, like the detail unit price group.
                UpdateLowerAndUpper();
            }), new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(() =>
            {
                // Restores the eight captured detail amount values.
                RoundSettings.DetailsPriceRoundSetting.SetValues(isYenStop: beforeIsYenStopValue,
                     yenStopLength: beforeYenStopLengthValue,
                    yenStopMethod: beforeYenStopMethodValue,
                    isSignificantDigits: beforeIsSignificantDigitsValue,
                    significantDigitsLength: beforeSignificantDigitsLengthValue,
                    significantDigitsMethod: beforeSignificantDigitsMethodValue,
                    roundLength: beforeRoundLengthValue,
                    roundMethod: beforeRoundMethodValue);

                UpdateLowerAndUpper();
            }));

            // Closes the detail amount transaction. This is the last handler that writes to
            // RoundSettings.
            Core.UndoRedo.UndoRedo.ExitTransactionMode(parentId, Types.AddUndoStackReasonType.StackRoundSetting, new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, Types.DocumentViewType.Stack));
        }
        #endregion

        /// <summary>
        /// このViewModelで使用しているオブジェクトのリソースを解放します。
        /// </summary>
        /// <param name="disposing">Managedリソースを解放する場合はtrue、それ以外はfalse</param>
        protected override void Dispose(bool disposing)
        {
            // Under the dispose pattern, managed objects are touched only when disposing is true.
            // On the finalizer path the handlers are left alone.
            if (disposing)
            {
                // Detaching stops the reactive properties from calling back into this instance
                // after disposal. The view may still hold them through bindings, and a callback
                // would write to RoundSettings and the undo history.
                RemoveEvents();
            }

            // Called last and on both paths, so the base class releases its own resources after
            // this class's handlers are gone.
            base.Dispose(disposing);
        }
    }
}
