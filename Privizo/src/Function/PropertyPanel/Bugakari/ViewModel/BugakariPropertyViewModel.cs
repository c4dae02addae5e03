/*
 * Property panel view model for a labor-rate item. The constructor builds a stack node view model
 * from the selected base stack node and fills display-only text from it (update date, statement
 * year and month, standard year, price-list type), along with the condition view model and the
 * price-list PDF source. The item's quantity-rounding settings are copied into three bindable
 * properties, and an edit to any of them becomes an undo transaction that writes the value back
 * into the settings entity and recalculates the title total price. When the rounding-settings
 * notifier fires, the values are reloaded with handlers detached, so reloading is not recorded as
 * a user edit.
 */
using Privizo.Common.Converter;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.UndoRedo;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Function.Popup.PriceTableCondition.ViewModel;
using Privizo.Function.PropertyPanel.Common.ViewModel.ConstructionPackages;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Reactive.Bindings.Extensions;

namespace Privizo.Function.PropertyPanel.Bugakari.ViewModel
{
    /// <summary>
    /// 歩掛プロパティViewModel
    /// </summary>
    internal class BugakariPropertyViewModel : BaseCommonBranchViewModel
    {
        public BugakariPropertyViewModel() : base()
        {
            #region 購読設定
            // The subscription is added to Disposable so it is released together with the view
            // model.
            RcJyoukenButton.Subscribe(ClickRcJyoukenButton).AddTo(Disposable);
            #endregion

            // 条件リンクエラーメッセージ
            RpConditionLinkErrorMessage.AddTo(Disposable);

            // トレースノード
            var yardstickStackNodeViewModel = new YardstickStackNodeViewModel(this.SelectedBaseStackNode);
            // Every piece of information set up below is read from this same node view model.
            this.StackNodeVM = yardstickStackNodeViewModel;

            // 情報
            this.UpdateDate = yardstickStackNodeViewModel.UpdateDate.ToString("yyyy年MM月dd日");
            // The statement year and month are shown in Japanese calendar form through
            // FormatConverter.
            this.StatementYearMonth = FormatConverter.GetDisplayJapaneseCalendarYear(yardstickStackNodeViewModel.StatementYearMonth);
            this.KijyunNendo = yardstickStackNodeViewModel.GetDisplayStandardYear();

            // 条件
            this.GenJyoukenViewModel = new GenJyoukenViewModel(yardstickStackNodeViewModel.Conditions);

            // 端数処理の設定
            InitializeRounding();

            // 端数処理変更イベント
            this.RoundSettingNotifier.Received += RoundSettingNotifier_Received;

            // 物価資料の種類
            PriceTableType = yardstickStackNodeViewModel.PriceTableType.GetDisplayName();

            // 物価資料PDF条件
            RpPDFSource.Value = PriceTableConditionPopupViewModel.GetPriceTablePDFSource(yardstickStackNodeViewModel);
        }

        /// <summary>
        /// 最終更新日
        /// </summary>
        public string UpdateDate { get; }

        /// <summary>
        /// 明細年月
        /// </summary>
        public string StatementYearMonth { get; }


        #region ========== PDF表示条件 ==========

        /// <summary>
        /// 物価資料PDF条件
        /// </summary>
        public Reactive.Bindings.ReactivePropertySlim<PriceTablePDFSourceEntity> RpPDFSource { get; set; } = new Reactive.Bindings.ReactivePropertySlim<PriceTablePDFSourceEntity>();

        #endregion

        #region ========== 条件 ボタンイベント ==========

        // ***** 「条件」ボタン イベント ここから *****

        /// <summary>
        /// 条件ボタン
        /// </summary>
        public Reactive.Bindings.ReactiveCommand RcJyoukenButton { get; } = new Reactive.Bindings.ReactiveCommand();
        /// <summary>
        /// 条件ボタンクリック
        /// </summary>
        public void ClickRcJyoukenButton()
        {
            // 条件設定ダイアログを開く
            OpenConditionSettingDialog();
        }

        // ***** 「条件」ボタン イベント ここまで *****

        #endregion




        /// <summary>
        /// 積算年度
        /// </summary>
        public string KijyunNendo { get; set; }

        #region ========== 条件ViewModel ==========

        // ***** 条件ViewModel ここから *****

        /// <summary>
        /// 条件ViewModel
        /// </summary>
        public GenJyoukenViewModel GenJyoukenViewModel { get; }

        /// <summary>
        /// 条件リンクエラーメッセージ
        /// </summary>
        public Reactive.Bindings.ReactivePropertySlim<string> RpConditionLinkErrorMessage { get; private set; } = new Reactive.Bindings.ReactivePropertySlim<string>();

        // ***** 条件ViewModel ここまで *****

        #endregion

        #region ========== 端数処理の処理 ==========

        /// <summary>
        /// 物価資料の種類
        /// </summary>
        public string PriceTableType { get; }

        /// <summary>
        /// 端数処理に関するpropertyを監視
        /// </summary>
        protected override void RoundSettingNotifier_Received(object sender, System.EventArgs e)
        {
            // 端数設定の初期化
            InitializeRounding();
        }

        /// <summary>
        /// 端数設定初期化
        /// </summary>
        protected override void InitializeRounding()
        {
            // Handlers are removed before SetValues so that copying the stored values into the
            // properties does not fire the edit handlers and record undo entries. Removing a
            // handler that was never attached does nothing, so the first call is harmless.
            // Removing before adding also keeps repeated notifications from attaching the handlers
            // twice, which would register every edit twice.
            RemoveEvents();
            SetValues();
            AddEvents();

            // 端数計算を行う際の端数設定を取得
            base.InitializeRounding();
        }

        /// <summary>
        /// Copies the entity into the bindable properties; the stored round method is converted to
        /// the quantity rounding type the panel binds to.
        /// </summary>
        private void SetValues()
        {
            // 歩掛単位数量の個別設定
            RpIsHasuuMeisaiSuuryo.Value = YardstickStackRoundSetting
                .IsIndividualRoundSettingDetailsQuantity
                .Value;

            // 歩掛単位数量の端数処理位置
            RpMeisaiSuuryoMarumeRoundPosition.Value = YardstickStackRoundSetting
                .DetailsQuantityRoundSetting
                .RoundLength
                .Value;

            // 歩掛単位数量の端数処理タイプ
            RpMeisaiSuuryoMarumeRoundType.Value = Privizo.Common.HasuuSuuryoMarumeConverter.ToHasuuSuuryoMarumeType(
                YardstickStackRoundSetting
                .DetailsQuantityRoundSetting
                .RoundMethod.Value);
        }

        /// <summary>
        /// イベントを追加します
        /// </summary>
        private void AddEvents()
        {
            // Position and type share one handler because the entity stores them as a pair through
            // SetValues.
            RpIsHasuuMeisaiSuuryo.PropertyChanged += RpIsHasuuMeisaiSuuryo_PropertyChanged;

            RpMeisaiSuuryoMarumeRoundPosition.PropertyChanged += MeisaiSuuryo_PropertyChanged;
            RpMeisaiSuuryoMarumeRoundType.PropertyChanged += MeisaiSuuryo_PropertyChanged;
        }

        /// <summary>
        /// イベントを削除します
        /// </summary>
        private void RemoveEvents()
        {
            RpIsHasuuMeisaiSuuryo.PropertyChanged -= RpIsHasuuMeisaiSuuryo_PropertyChanged;

            RpMeisaiSuuryoMarumeRoundPosition.PropertyChanged -= MeisaiSuuryo_PropertyChanged;
            RpMeisaiSuuryoMarumeRoundType.PropertyChanged -= MeisaiSuuryo_PropertyChanged;
        }

        /// <summary>
        /// The cast is repeated on every read, so undo actions always use the settings object that
        /// is current when they run. A null or non-labor-rate settings object fails the pattern and
        /// throws InvalidCastException.
        /// </summary>
        private YardstickStackRoundSettingEntity YardstickStackRoundSetting
        {
            get
            {
                if (!(RoundSettings is YardstickStackRoundSettingEntity settingEntity))
                    throw new InvalidCastException("歩掛端数設定にキャスト不可");

                return settingEntity;
            }
        }

        /// <summary>
        /// 端数処理個別設定
        /// </summary>
        public Reactive.Bindings.ReactivePropertySlim<bool> RpIsHasuuMeisaiSuuryo { get; set; } = new Reactive.Bindings.ReactivePropertySlim<bool>();

        /// <summary>
        /// 歩掛単位数量端数処理位置
        /// </summary>
        public Reactive.Bindings.ReactivePropertySlim<int> RpMeisaiSuuryoMarumeRoundPosition { get; set; } = new Reactive.Bindings.ReactivePropertySlim<int>();

        /// <summary>
        /// 歩掛単位数量端数処理タイプ
        /// </summary>
        public Reactive.Bindings.ReactivePropertySlim<Privizo.Common.HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType { get; set; } = new Reactive.Bindings.ReactivePropertySlim<Privizo.Common.HasuuSuuryoMarumeType>(Privizo.Common.HasuuSuuryoMarumeType.NONE);

        /// <summary>
        /// 端数処理個別化の切替
        /// </summary>
        private void RpIsHasuuMeisaiSuuryo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // トランザクション開始
            var setId = UndoRedo.StartTransactionMode();

            // 変更前の値
            var beforeIsIndividualRoundSettingDetailsQuantityValue = YardstickStackRoundSetting
                .IsIndividualRoundSettingDetailsQuantity.Clone().Value;

            // 変更後の値
            var afterIsIndividualRoundSettingDetailsQuantityValue = RpIsHasuuMeisaiSuuryo.Value;

            // Undo登録
            UndoRedo.AddUndo(
                () =>
                {
                    // This action writes the edited value, captured when the change was made,
                    // into the entity.
                    YardstickStackRoundSetting.IsIndividualRoundSettingDetailsQuantity.Value = afterIsIndividualRoundSettingDetailsQuantityValue;
                    UpdateTitleTotalPrice();
                },
                () =>
                {
                    // This action restores the value that was captured in a local before the
                    // change.
                    YardstickStackRoundSetting.IsIndividualRoundSettingDetailsQuantity.Value = beforeIsIndividualRoundSettingDetailsQuantityValue;
                    UpdateTitleTotalPrice();
                }
                , reason: AddUndoStackReasonType.None
                , view: null
                );

            // トランザクション終了
            UndoRedo.ExitTransactionMode(
                setId
                , AddUndoStackReasonType.StackRoundSetting
                , new UndoRedoStackView(
                    App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
                    DocumentViewType.Stack,
                    null,
                    null,
                    null,
                    null));
        }

        /// <summary>
        /// 歩掛単位端数処理
        /// </summary>
        private void MeisaiSuuryo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // トランザクション開始
            var setId = UndoRedo.StartTransactionMode();

            // 変更前の値
            int beforeRoundLengthValue = YardstickStackRoundSetting
                .DetailsQuantityRoundSetting
                .RoundLength
                .Clone()
                .Value;
            // Both length and method are captured, because SetValues writes them together and
            // restoring only one would leave the pair mismatched.
            var beforeRoundMethodValue = YardstickStackRoundSetting
                .DetailsQuantityRoundSetting
                .RoundMethod.Clone()
                .Value;

            // 変更後の値
            int afterRoundLengthValue = RpMeisaiSuuryoMarumeRoundPosition.Value;
            var afterRoundTypeValue = RpMeisaiSuuryoMarumeRoundType.Value;

            // Undo登録
            UndoRedo.AddUndo(
                () =>
                {
                    // The edited position and type are converted back to the entity's round-method
                    // type and written as a pair.
                    YardstickStackRoundSetting.DetailsQuantityRoundSetting.SetValues(
                        afterRoundLengthValue,
                        Privizo.Common.HasuuSuuryoMarumeConverter.ToRoundMethodType(afterRoundTypeValue)
                        );

                    // The total price is recalculated after every write in either direction, so it
                    // always matches the current rounding settings.
                    UpdateTitleTotalPrice();
                },
                () =>
                {
                    YardstickStackRoundSetting.DetailsQuantityRoundSetting.SetValues(
                       beforeRoundLengthValue,
                       beforeRoundMethodValue
                       );

                    // Restores the length and method pair captured before the edit.
                    UpdateTitleTotalPrice();
                }
                , reason: AddUndoStackReasonType.None
                , view: null
                );

            // トランザクション終了
            UndoRedo.ExitTransactionMode(
                setId
                , AddUndoStackReasonType.StackRoundSetting
                , new UndoRedoStackView(
                    App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
                    DocumentViewType.Stack,
                    null,
                    null,
                    null,
                    null));
        }

        #endregion

        #region Dispose処理

        /// <summary>
        /// Handlers and the notifier subscription are detached so that later setting notifications
        /// or property changes no longer reach a disposed view model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.RemoveEvents();

                this.RoundSettingNotifier.Received -= RoundSettingNotifier_Received;
            }

            // The base class is disposed last, after this class has detached its own handlers.
            base.Dispose(disposing);
        }

        #endregion






    }
}
