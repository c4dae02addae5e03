/*
 * View model for an adjustment item that is only a switch, with no value to type or choose.
 * Replacing RpContent reloads the tick and flags from the entry with the write-back handlers
 * detached. After that, ticking or invalidating writes to the entry and calls ApplyValues inside
 * an UpdateStartUndo/UpdateExitUndo pair, which is an undo step in the panel and only a change
 * flag in the popup.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.UndoRedo;
using Privizo.Types;
using System.Collections.Generic;

namespace Privizo.Function.Popup.Correction.ViewModel.Items
{
    /// <summary>
    /// 派生、非派生の補正項目用
    /// </summary>
    internal class CorrectionItemSwitchViewModel : CorrectionItemViewModelBase
    {

        /// <summary>
        /// 補正項目ビューモデルコンストラクタ
        /// </summary>
        public CorrectionItemSwitchViewModel() : base()
        {
            // Each replacement of RpContent.Value raises PropertyChanged, so every newly selected
            // entry is loaded into this view model.
            RpContent.PropertyChanged += RpContent_PropertyChanged;
        }

        #region イベント

        /// <summary>
        /// 補正情報が変更されたときの更新処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RpContent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // コンテンツが変わるとTwoWayで繋がっているプロパティが変わってしまうのでイベント解除しておく
            RpSelect.PropertyChanged -= RpSelect_PropertyChanged;
            // RestoreInput sets RpSelect and RpIsInvalid, so both handlers are detached to keep
            // the load out of the entry and the undo history.
            RpIsInvalid.PropertyChanged -= RpIsInvalid_PropertyChanged;

            // The name is refreshed for each new entry before its values are restored.
            RpName.Value = GetName();

            // 入力値が同じならデータ更新しない
            RestoreInput();

            // 解除したイベントを登録し直す
            RpSelect.PropertyChanged += RpSelect_PropertyChanged;
            RpIsInvalid.PropertyChanged += RpIsInvalid_PropertyChanged;
        }

        /// <summary>
        /// 「補正項目ラベル」ビューを表示した時
        /// </summary>
        private void RpSelect_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateStartUndo();

            // StackBoardに補正情報を設定する
            RpContent.Value.IsSelected = RpSelect.Value;
            // ApplyValues runs after IsSelected is set, so the entry recomputes with the new tick.
            RpContent.Value.ApplyValues();

            UpdateExitUndo();
        }

        private void RpIsInvalid_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateStartUndo();

            RpContent.Value.IsInvalid = RpIsInvalid.Value;
            // The apply comes before reading IsFixed, so RpFixed reflects the entry after the
            // invalid flag changed.
            RpContent.Value.ApplyValues();

            // 物件補正画面で物件情報が選択状態になると、物件情報よりランクがLowの提案補正の物件情報がFixedになり直接編集不可になる。
            // そのため値が未入力の場合、StackBoardから再取得する
            RpFixed.Value = RpContent.Value.IsFixed;

            UpdateExitUndo();
        }
        #endregion

        /// <summary>
        /// ボックス図に入力されている補正値や選択内容から画面UIに反映する
        /// </summary>
        private void RestoreInput()
        {
            // 補正情報を設定する
            RpSelect.Value = RpContent.Value.IsSelected;
            // The tick and invalid flag captured here are all that the popup's change check
            // compares.
            InitialSelect = RpSelect.Value;
            InitialInvalidSelect = RpContent.Value.IsInvalid;
            RpFixed.Value = RpContent.Value.IsFixed;
            RpIsInvalid.Value = RpContent.Value.IsInvalid;
            RpIsSiteClosingCorrection.Value = RpContent.Value.IsSiteClosingCorrection;

            // Called after the flags are set, so the border reflects the loaded state.
            SetBorderColor();
        }
        #region Undo関連メソッド

        /// <summary>
        /// Undo開始時処理
        /// </summary>
        public override void UpdateStartUndo()
        {
            if (!IsPopup)
            {
                // In the panel, a transaction opens and the current display and selected stack ids
                // are cloned for the undo view.
                UndoRedoTransactionId = UndoRedo.StartTransactionMode();
                UndoRedoBeforeDisplayStackIdValue = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                UndoRedoBeforeSelectedStackIdValue = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;
            }
        }

        /// <summary>
        /// Undo終了時処理
        /// </summary>
        public override void UpdateExitUndo()
        {
            if (IsPopup)
            {
                // With no value to compare, only the tick and the invalid flag decide IsChanged.
                // Ticking and then unticking again gives false.
                if (InitialSelect != RpSelect.Value || InitialInvalidSelect != RpIsInvalid.Value)
                {
                    IsChanged = true;
                }
                else
                {
                    IsChanged = false;
                }
            }
            else
            {
                // Closes the open transaction as a Correction step in the Stack view, with the
                // stack ids from before and after the edit.
                UndoRedo.ExitTransactionMode(
                    UndoRedoTransactionId
                    , AddUndoStackReasonType.Correction
                    , new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, UndoRedoBeforeDisplayStackIdValue, UndoRedoBeforeSelectedStackIdValue, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value)
                );
            }
        }
        #endregion
    }
}
