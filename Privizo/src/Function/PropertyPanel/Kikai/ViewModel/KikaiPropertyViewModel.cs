/*
 * Builds the side panel for one machine-operation stack node. The constructor wraps the selected
 * base stack node, then formats its update date, statement month, base year, site conditions,
 * price table type and PDF source once into read-only values. Rounding settings for four quantity
 * categories are copied into reactive properties that the panel binds to. Each user edit runs a
 * handler that records an undo/redo pair on the shared round-setting entity. Loading always
 * follows the same order: detach handlers, copy entity values in, reattach. External round-setting
 * notifications repeat that cycle, and Dispose detaches everything.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Common.Converter;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.UndoRedo;
using Privizo.Function.Popup.PriceTableCondition.ViewModel;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Privizo.Function.PropertyPanel.Kikai.ViewModel
{
    /// <summary>
    /// 機械運転のプロパティビューモデル
    /// </summary>
    class KikaiPropertyViewModel : BaseCommonBranchViewModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public KikaiPropertyViewModel()
        {
            // 機械運転スタックノードビューモデルの生成
            var itemStackNodeViewModel = new MachineOperationStackNodeViewModel(SelectedBaseStackNode, false);

            // 機械運転スタックノードビューモデルのフィールドにセットする
            StackNodeVM = itemStackNodeViewModel;

            // 更新日年月日をセット
            UpdateDate = itemStackNodeViewModel.UpdateDate.ToString("yyyy年MM月dd日");

            //年月をセットする
            StatementYearMonth = FormatConverter.GetDisplayJapaneseCalendarYear(itemStackNodeViewModel.StatementYearMonth);

            // 条件設定ボタンのクリックハンドラを登録
            RcJyoukenButton.Subscribe(ClickRcJyoukenButton);

            // Base-year text is read once here; it has only a getter and raises no change
            // notification, so later changes on the node are not shown until a new view model is
            // built.
            KijyunNendo = itemStackNodeViewModel.GetDisplayStandardYear();

            // The site-conditions child view model is built from the node's Conditions collection
            // and is exposed as is to the view.
            GenJyoukenViewModel = new GenJyoukenViewModel(itemStackNodeViewModel.Conditions);

            // Must run before the notifier subscription below, so the panel starts filled from the
            // entity and with its edit handlers attached. If the base RoundSettings is not a
            // machine-operation entity, the RoundSetting getter throws and construction fails
            // here.
            InitializeRounding();

            // Each Received event reloads every rounding property from the entity; Dispose removes
            // this subscription.
            RoundSettingNotifier.Received += RoundSettingNotifier_Received;
            // The enum's display name is shown, not its raw value; the value is read from the
            // node's reactive PriceTableType.
            PriceTableType = EnumExtension.GetDisplayName(itemStackNodeViewModel.PriceTableType.Value);

            //condition storage
            RpPDFSource.Value = PriceTableConditionPopupViewModel.GetPriceTablePDFSource(itemStackNodeViewModel);
        }

        /// <summary>
        /// Gets 更新日
        /// </summary>
        public string UpdateDate { get; }

        /// <summary>
        /// Gets 年月
        /// </summary>
        public string StatementYearMonth { get; }

        /// <summary>
        /// PDF別のコンディションストレージ
        /// </summary>
        public ReactiveProperty<Core.Entities.PDFSource.PriceTablePDFSourceEntity> RpPDFSource { get; } = new ReactiveProperty<Core.Entities.PDFSource.PriceTablePDFSourceEntity>();

        /// <summary>
        /// Gets 条件設定ボタンのコマンド
        /// </summary>
        public ReactiveCommand RcJyoukenButton { get; } = new ReactiveCommand();

        /// <summary>
        /// 条件設定ボタンのクリックハンドラ
        /// </summary>
        public void ClickRcJyoukenButton()
        {
            // Button clicks reach this through the RcJyoukenButton subscription made in the
            // constructor; the dialog itself is opened by the base class.
            OpenConditionSettingDialog();
        }

        /// <summary>
        /// Gets 基準年度
        /// </summary>
        public string KijyunNendo { get; }

        /// <summary>
        /// 現場条件ビューモデル
        /// </summary>
        public GenJyoukenViewModel GenJyoukenViewModel { get; }

        /// <summary>
        /// 何らかの条件設定ダイアログを開いた時のエラーメッセージ
        /// </summary>
        public ReactivePropertySlim<string> RpConditionLinkErrorMessage { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

        /// <summary>
        /// 歩掛単価を開いた時のエラーメッセージ
        /// </summary>
        public ReactivePropertySlim<string> RpConditionSisetteiErrorMessage { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

        /// <summary>
        /// Gets 単価表種類名
        /// </summary>
        public string PriceTableType { get; }

        /// <summary>
        /// 端数設定が通知されたときの処理
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        protected override void RoundSettingNotifier_Received(object sender, EventArgs e)
        {
            // Another part of the program changed the round settings, so the panel values are
            // re-read from the entity rather than edited in place.
            InitializeRounding();
        }

        /// <summary>
        /// 端数設定プロパティを初期化します。
        /// </summary>
        protected override void InitializeRounding()
        {
            // Detaching first means the assignments in SetValues do not fire the edit handlers,
            // which would otherwise start undo transactions that only write back values just
            // loaded. It also keeps repeated calls from stacking duplicate subscriptions, which
            // would record one undo entry per extra handler for a single edit.
            RemoveEvents();
            SetValues();
            // Reattached only after all values are in place, so from here on only real user edits
            // reach the handlers.
            AddEvents();

            // The base class's rounding setup runs after this class's properties are filled.
            base.InitializeRounding();
        }

        /// <summary>
        /// 値を設定する
        /// </summary>
        private void SetValues()
        {
            // The flag is copied as is; the entity's reactive value is read, not the reactive
            // object, so the panel keeps its own property instances.
            this.RpIsHasuuMeisaiSuuryo.Value = this.RoundSetting.IsIndividualRoundSettingDetailsQuantity.Value;

            // Each category is copied as a pair: the round length as an int, and the entity's
            // RoundMethodType converted to the panel's HasuuSuuryoMarumeType.
            // MeisaiSuuryo_PropertyChanged converts back with ToRoundMethodType.
            this.RpMeisaiSuuryoMarumeRoundPosition_Sonryo.Value = this.RoundSetting.DetailsQuantityLossRoundSetting.RoundLength.Value;
            this.RpMeisaiSuuryoMarumeRoundType_Sonryo.Value = this.RoundSetting.DetailsQuantityLossRoundSetting.RoundMethod.Value.ToHasuuSuuryoMarumeType();

            this.RpMeisaiSuuryoMarumeRoundPosition_Sonmou.Value = this.RoundSetting.DetailsQuantityWearCostRoundSetting.RoundLength.Value;
            this.RpMeisaiSuuryoMarumeRoundType_Sonmou.Value = this.RoundSetting.DetailsQuantityWearCostRoundSetting.RoundMethod.Value.ToHasuuSuuryoMarumeType();

            this.RpMeisaiSuuryoMarumeRoundPosition_Roumu.Value = this.RoundSetting.DetailsQuantityLaborCostRoundSetting.RoundLength.Value;
            this.RpMeisaiSuuryoMarumeRoundType_Roumu.Value = this.RoundSetting.DetailsQuantityLaborCostRoundSetting.RoundMethod.Value.ToHasuuSuuryoMarumeType();

            this.RpMeisaiSuuryoMarumeRoundPosition_Sonota.Value = this.RoundSetting.DetailsQuantityOtherRoundSetting.RoundLength.Value;
            this.RpMeisaiSuuryoMarumeRoundType_Sonota.Value = this.RoundSetting.DetailsQuantityOtherRoundSetting.RoundMethod.Value.ToHasuuSuuryoMarumeType();
        }

        /// <summary>
        /// 右ペインコントロールの数量、端数設定のイベントを追加する。想定外の値変更をしないため。
        /// </summary>
        private void AddEvents()
        {
            // The flag has its own handler because its undo entry covers only the flag.
            this.RpIsHasuuMeisaiSuuryo.PropertyChanged += RpIsHasuuMeisaiSuuryo_PropertyChanged;

            // All eight length and method properties share one handler, which snapshots and
            // rewrites all four categories at once. A change to any single field therefore records
            // one undo entry that covers the whole quantity rounding block.
            this.RpMeisaiSuuryoMarumeRoundPosition_Sonryo.PropertyChanged += MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Sonryo.PropertyChanged += MeisaiSuuryo_PropertyChanged;

            this.RpMeisaiSuuryoMarumeRoundPosition_Sonmou.PropertyChanged += MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Sonmou.PropertyChanged += MeisaiSuuryo_PropertyChanged;

            this.RpMeisaiSuuryoMarumeRoundPosition_Roumu.PropertyChanged += MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Roumu.PropertyChanged += MeisaiSuuryo_PropertyChanged;

            this.RpMeisaiSuuryoMarumeRoundPosition_Sonota.PropertyChanged += MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Sonota.PropertyChanged += MeisaiSuuryo_PropertyChanged;
        }

        /// <summary>
        /// 右ペインコントロールの数量、端数設定のイベントを削除する。想定外の値変更をしないため
        /// </summary>
        private void RemoveEvents()
        {
            // Removing a delegate that was never attached has no effect in C#, so the first call
            // from InitializeRounding, before any AddEvents, leaves nothing behind.
            this.RpIsHasuuMeisaiSuuryo.PropertyChanged -= RpIsHasuuMeisaiSuuryo_PropertyChanged;

            this.RpMeisaiSuuryoMarumeRoundPosition_Sonryo.PropertyChanged -= MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Sonryo.PropertyChanged -= MeisaiSuuryo_PropertyChanged;

            this.RpMeisaiSuuryoMarumeRoundPosition_Sonmou.PropertyChanged -= MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Sonmou.PropertyChanged -= MeisaiSuuryo_PropertyChanged;

            this.RpMeisaiSuuryoMarumeRoundPosition_Roumu.PropertyChanged -= MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Roumu.PropertyChanged -= MeisaiSuuryo_PropertyChanged;

            this.RpMeisaiSuuryoMarumeRoundPosition_Sonota.PropertyChanged -= MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Sonota.PropertyChanged -= MeisaiSuuryo_PropertyChanged;
        }

        /// <summary>
        /// 現在の右ペインで扱っている機械の運転の端数設定エンティティ
        /// </summary>
        private MachineOperationStackRoundSettingEntity RoundSetting
        {
            get
            {
                // The property is cast again on every access, so it always reflects the current
                // base RoundSettings. The `as` cast gives null for both another entity type and
                // null, and either case throws InvalidCastException.
                return this.RoundSettings as MachineOperationStackRoundSettingEntity
                    ?? throw new InvalidCastException("機械運転端数設定にキャスト不可");
            }
        }

        /// <summary>
        /// 個別端数設定を設定するかどうか
        /// </summary>
        public ReactivePropertySlim<bool> RpIsHasuuMeisaiSuuryo { get; set; } = new ReactivePropertySlim<bool>();

        #region 数量使用料、数量摩耗損等、数量労務費、数量その他

        /// <summary>
        /// Gets or sets 数量端数端数･精度
        /// </summary>
        public ReactivePropertySlim<int> RpMeisaiSuuryoMarumeRoundPosition_Sonryo { get; set; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// Gets or sets 数量端数端数方式
        /// </summary>
        public ReactivePropertySlim<HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType_Sonryo { get; set; } = new ReactivePropertySlim<HasuuSuuryoMarumeType>(HasuuSuuryoMarumeType.NONE);

        /// <summary>
        /// Gets or sets 数量端数端数・精度
        /// </summary>
        public ReactivePropertySlim<int> RpMeisaiSuuryoMarumeRoundPosition_Sonmou { get; set; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// Gets or sets 数量端数端数方式
        /// </summary>
        public ReactivePropertySlim<HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType_Sonmou { get; set; } = new ReactivePropertySlim<HasuuSuuryoMarumeType>(HasuuSuuryoMarumeType.NONE);

        /// <summary>
        /// Gets or sets 数量端数端数・精度
        /// </summary>
        public ReactivePropertySlim<int> RpMeisaiSuuryoMarumeRoundPosition_Roumu { get; set; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// Gets or sets 数量端数端数方式
        /// </summary>
        public ReactivePropertySlim<HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType_Roumu { get; set; } = new ReactivePropertySlim<HasuuSuuryoMarumeType>(HasuuSuuryoMarumeType.NONE);

        /// <summary>
        /// Gets or sets 数量端数端数・精度
        /// </summary>
        public ReactivePropertySlim<int> RpMeisaiSuuryoMarumeRoundPosition_Sonota { get; set; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// Gets or sets 数量端数端数方式
        /// </summary>
        public ReactivePropertySlim<HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType_Sonota { get; set; } = new ReactivePropertySlim<HasuuSuuryoMarumeType>(HasuuSuuryoMarumeType.NONE);
        #endregion

        /// <summary>
        /// [数量]端数処理設定を個別設定する場合を個別設定/同一設定の切り替えしたときの処理
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">PropertyChangedの引数</param>
        private void RpIsHasuuMeisaiSuuryo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The returned id is passed to ExitTransactionMode so that everything added in between
            // is grouped as one undo step.
            Guid? undoRedoSetId = UndoRedo.StartTransactionMode();

            // Captured before AddUndo because the reactive property has already changed while the
            // entity still holds the old value. Clone().Value takes a copy of the value rather
            // than keeping a reference to the entity's reactive object.
            bool beforeIsIndividualRoundSettingDetailsQuantityValue = this.RoundSetting.IsIndividualRoundSettingDetailsQuantity.Clone().Value;
            bool afterIsHasuuMeisaiSuuryoValue = this.RpIsHasuuMeisaiSuuryo.Value;

            // The first action writes the panel's flag into the entity, and the second restores
            // the captured value. Both then call UpdateTitleTotalPrice, so the title total follows
            // the flag in either direction.
            UndoRedo.AddUndo
            (
                () =>
                {
                    this.RoundSetting.IsIndividualRoundSettingDetailsQuantity.Value = afterIsHasuuMeisaiSuuryoValue;
                    UpdateTitleTotalPrice();
                },
                () =>
                {
                    this.RoundSetting.IsIndividualRoundSettingDetailsQuantity.Value = beforeIsIndividualRoundSettingDetailsQuantityValue;
                    UpdateTitleTotalPrice();
                }
            );

            // The step is tagged as a stack round-setting change, with the construction's current
            // document view type paired with the Stack view.
            UndoRedo.ExitTransactionMode(undoRedoSetId, AddUndoStackReasonType.StackRoundSetting, new UndoRedoStackView
            (
                App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
                DocumentViewType.Stack
            ));
        }

        /// <summary>
        /// [数量]端数処理設定のプロパティを変更した時の処理
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">PropertyChangedの引数</param>
        private void MeisaiSuuryo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Same transaction pattern as the flag handler, with the same grouping id passed to
            // ExitTransactionMode below.
            Guid? undoRedoSetId = UndoRedo.StartTransactionMode();
            // The sender is not checked, so all eight entity values are snapshot before any of
            // them is overwritten. For example, if only the wear-cost method changes, the other
            // three categories are still captured and restored unchanged.
            int beforeLossRoundRoundLengthValue = this.RoundSetting.DetailsQuantityLossRoundSetting.RoundLength.Clone().Value;
            RoundMethodType beforeLossRoundRoundMethodValue = this.RoundSetting.DetailsQuantityLossRoundSetting.RoundMethod.Clone().Value;

            int beforeWearCostRoundLengthValue = this.RoundSetting.DetailsQuantityWearCostRoundSetting.RoundLength.Clone().Value;
            RoundMethodType beforeWearCostRoundMethodValue = this.RoundSetting.DetailsQuantityWearCostRoundSetting.RoundMethod.Clone().Value;

            int beforeRoundLaborCostLengthValue = this.RoundSetting.DetailsQuantityLaborCostRoundSetting.RoundLength.Clone().Value;
            RoundMethodType beforeRoundLaborCostMethodValue = this.RoundSetting.DetailsQuantityLaborCostRoundSetting.RoundMethod.Clone().Value;

            int beforeRoundOtherLengthValue = this.RoundSetting.DetailsQuantityOtherRoundSetting.RoundLength.Clone().Value;
            RoundMethodType beforeRoundOtherMethodValue = this.RoundSetting.DetailsQuantityOtherRoundSetting.RoundMethod.Clone().Value;

            int afterSonryoPosition = this.RpMeisaiSuuryoMarumeRoundPosition_Sonryo.Value;
            HasuuSuuryoMarumeType afterSonryoType = this.RpMeisaiSuuryoMarumeRoundType_Sonryo.Value;
            int afterSonmouPosition = this.RpMeisaiSuuryoMarumeRoundPosition_Sonmou.Value;
            HasuuSuuryoMarumeType afterSonmouType = this.RpMeisaiSuuryoMarumeRoundType_Sonmou.Value;
            int afterRoumuPosition = this.RpMeisaiSuuryoMarumeRoundPosition_Roumu.Value;
            HasuuSuuryoMarumeType afterRoumuType = this.RpMeisaiSuuryoMarumeRoundType_Roumu.Value;
            int afterSonotaPosition = this.RpMeisaiSuuryoMarumeRoundPosition_Sonota.Value;
            HasuuSuuryoMarumeType afterSonotaType = this.RpMeisaiSuuryoMarumeRoundType_Sonota.Value;

            // The first action writes all four categories as the panel held them at the edit, and
            // the second restores the eight snapshot values.
            UndoRedo.AddUndo
            (
                () =>
                {
                    // Each SetValues call takes the length first and then the method converted
                    // back to RoundMethodType.
                    this.RoundSetting.DetailsQuantityLossRoundSetting.SetValues(afterSonryoPosition, afterSonryoType.ToRoundMethodType());
                    this.RoundSetting.DetailsQuantityWearCostRoundSetting.SetValues(afterSonmouPosition, afterSonmouType.ToRoundMethodType());
                    this.RoundSetting.DetailsQuantityLaborCostRoundSetting.SetValues(afterRoumuPosition, afterRoumuType.ToRoundMethodType());
                    this.RoundSetting.DetailsQuantityOtherRoundSetting.SetValues(afterSonotaPosition, afterSonotaType.ToRoundMethodType());

                    // Called once after all four categories are set, so the total is computed from
                    // a consistent set of settings.
                    UpdateTitleTotalPrice();
                },
                () =>
                {
                    // The restored values are the raw RoundMethodType snapshots, so no enum
                    // conversion is needed on this path.
                    this.RoundSetting.DetailsQuantityLossRoundSetting.SetValues(beforeLossRoundRoundLengthValue, beforeLossRoundRoundMethodValue);
                    this.RoundSetting.DetailsQuantityWearCostRoundSetting.SetValues(beforeWearCostRoundLengthValue, beforeWearCostRoundMethodValue);
                    this.RoundSetting.DetailsQuantityLaborCostRoundSetting.SetValues(beforeRoundLaborCostLengthValue, beforeRoundLaborCostMethodValue);
                    this.RoundSetting.DetailsQuantityOtherRoundSetting.SetValues(beforeRoundOtherLengthValue, beforeRoundOtherMethodValue);

                    UpdateTitleTotalPrice();
                }
            );

            // Recorded with the same reason and view pairing as the flag change.
            UndoRedo.ExitTransactionMode(undoRedoSetId, AddUndoStackReasonType.StackRoundSetting, new UndoRedoStackView
            (
                App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
                DocumentViewType.Stack
            ));
        }

        #region IDispose

        /// <summary>
        /// オブジェクトのリソースを解放し、アンマネージド リソースの解放に関連付けられているデフォルトのデストラクタを
        /// 非表示にします。
        /// </summary>
        /// <param name="disposing">
        /// マネージド リソースなど、明示的な呼び出しの間に解放するか、アンマネージド リソースのみが解放される場合は
        /// true。通常は false。
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching stops panel edits made during or after disposal from recording undo
                // entries on the shared entity.
                RemoveEvents();
                // The notifier's event no longer references this instance, so a later notification
                // cannot run InitializeRounding on a disposed panel.
                RoundSettingNotifier.Received -= RoundSettingNotifier_Received;
            }

            // The base Dispose is always called, including when disposing is false.
            base.Dispose(disposing);
        }
        #endregion
    }
}
