/*
 * Hosts the expense category aggregate view model and, in popup mode, gathers the user's edits
 * into one undo step. On Loaded it opens an undo transaction and records the displayed and
 * selected stack positions as the before state. Both the view model's UpdateUndo call and
 * unloading end that transaction in the same way: they commit it with before and current positions
 * if the view model reports a change, and otherwise break it. IsPopup is read when the control
 * loads, so it must be set before then. Unloading in popup mode also disposes the control and its
 * view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Privizo.Function.Popup.ExpenseKindAggregates.ViewModel;
using Privizo.Types;

namespace Privizo.Function.Popup.ExpenseKindAggregates.View
{
    /// <summary>
    /// 経費区分集約一覧.
    /// </summary>
    public partial class ExpenseKindAggregatePopupView : UserControl, IDisposable
    {
        /// <summary>
        /// IsPopup 依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty IsPopupProperty =
            DependencyProperty.Register(nameof(IsPopup), typeof(bool), typeof(ExpenseKindAggregatePopupView), new PropertyMetadata(false, IsPopupPropertyChangedCallback));

        /// <summary>
        /// ポップアップ表示かどうか.
        /// </summary>
        public bool IsPopup
        {
            get { return (bool)GetValue(IsPopupProperty); }
            set { this.SetValue(IsPopupProperty, value); }
        }

        /// <summary>
        /// Is popup property changed callback.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The e.</param>
        private static void IsPopupPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ExpenseKindAggregatePopupView).ViewModelObj.IsPopup = (bool)e.NewValue;
        }

        /// <summary>
        /// アンロード済みかどうか.
        /// </summary>
        private bool IsUnloaded { get; set; }

        /// <summary>
        /// undo redo トランザクション ID
        /// </summary>
        private Guid? UndoRedoTransactionId { get; set; }

        /// <summary>
        /// 表示対象階層位置ID値
        /// </summary>
        protected Core.Elements.StackIdElement UndoRedoBeforeDisplayStackIdValue { get; set; }

        /// <summary>
        /// undo redo対象階層位置ID値
        /// </summary>
        protected Core.Elements.StackIdElement UndoRedoBeforeSelectedStackIdValue { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpenseKindAggregatePopupView"/> class.
        /// </summary>
        public ExpenseKindAggregatePopupView()
        {
            // This must run first. It creates ViewModelObj from the XAML DataContext, and the next
            // line uses it.
            this.InitializeComponent();

            // This lets the view model commit or abandon the undo transaction while the popup is
            // still open.
            this.ViewModelObj.UpdateUndo = this.UpdateUndo;
            this.Unloaded += (s, e) => { this.OnUnload(); };
        }

        /// <summary>
        /// ロードされたら呼ばれます.
        /// </summary>
        /// <param name="sender">イベントオブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void Initialized(object sender, RoutedEventArgs e)
        {
            // A transaction is opened only in popup mode. Setting IsPopup after load does not open
            // one.
            if (this.IsPopup)
            {
                // The id is kept so ExitTransactionMode closes this same transaction.
                this.UndoRedoTransactionId = Core.UndoRedo.UndoRedo.StartTransactionMode();
                // The current display and selected stack ids become the before positions stored
                // with the undo step.
                this.UndoRedoBeforeDisplayStackIdValue = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                this.UndoRedoBeforeSelectedStackIdValue = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;
            }
        }

        /// <summary>
        /// undo redo を更新する.
        /// </summary>
        private void UpdateUndo()
        {
            // When there is a change, the edits are committed as one undo step tagged Correction,
            // with the before positions and the current ones.
            if (this.IsPopup && this.ViewModelObj.IsChanged)
            {
                // 変更されているなら
                Core.UndoRedo.UndoRedo.ExitTransactionMode(this.UndoRedoTransactionId, AddUndoStackReasonType.Correction, new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, this.UndoRedoBeforeDisplayStackIdValue, this.UndoRedoBeforeSelectedStackIdValue, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
            }
            else if (this.IsPopup && !this.ViewModelObj.IsChanged)
            {
                // 変更されていないなら
                if (Core.UndoRedo.UndoRedo.PrivizoUndoRedoHistory.IsTransacting.Value)
                {
                    // With no change, no undo step is recorded. Break is called only while the
                    // history reports an active transaction.
                    Core.UndoRedo.UndoRedo.BreakTransactionMode();
                }

                // The stored id and positions are cleared so that nothing left over is used later.
                this.UndoRedoTransactionId = null;
                this.UndoRedoBeforeDisplayStackIdValue = null;
                this.UndoRedoBeforeSelectedStackIdValue = null;
            }
        }

        /// <summary>
        /// アンロード時に呼ばれる処理
        /// </summary>
        private void OnUnload()
        {
            // The flag makes the unload work run once per instance even if Unloaded is raised
            // again.
            if (this.IsUnloaded)
            {
                return;
            }

            this.IsUnloaded = true;
            // Outside popup mode there is no transaction to close, and this return also skips the
            // Dispose below.
            if (!this.IsPopup)
            {
                return;
            }

            // Changes are committed here under the ExpenseKindAggregate reason, unlike the
            // Correction reason used by UpdateUndo.
            if (this.ViewModelObj.IsChanged)
            {
                // 変更されているなら
                Core.UndoRedo.UndoRedo.ExitTransactionMode(this.UndoRedoTransactionId, AddUndoStackReasonType.ExpenseKindAggregate, new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, this.UndoRedoBeforeDisplayStackIdValue, this.UndoRedoBeforeSelectedStackIdValue, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
            }
            else
            {
                // 変更されていないなら
                if (Core.UndoRedo.UndoRedo.PrivizoUndoRedoHistory.IsTransacting.Value)
                {
                    // Break happens only if a transaction is still active, for example one not
                    // already ended by UpdateUndo.
                    Core.UndoRedo.UndoRedo.BreakTransactionMode();
                }

                // The state is cleared the same way as in UpdateUndo.
                this.UndoRedoTransactionId = null;
                this.UndoRedoBeforeDisplayStackIdValue = null;
                this.UndoRedoBeforeSelectedStackIdValue = null;
            }

            // Disposing after the commit means the Break in Dispose acts only if a transaction is
            // still open.
            this.Dispose();
        }

        #region IDisposable Support

        /// <summary>
        /// To detect redundant calls
        /// </summary>
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        /// <param name="disposing">リソースを破棄する</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose do nothing.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // A transaction still open when the control is disposed is broken, so no undo
                    // transaction is left running.
                    if (this.IsPopup)
                    {
                        if (Core.UndoRedo.UndoRedo.PrivizoUndoRedoHistory.IsTransacting.Value)
                        {
                            Core.UndoRedo.UndoRedo.BreakTransactionMode();
                        }

                        this.UndoRedoTransactionId = null;
                        this.UndoRedoBeforeDisplayStackIdValue = null;
                        this.UndoRedoBeforeSelectedStackIdValue = null;
                    }

                    // After this, ViewModelObj is null, and the IsPopup callback and UpdateUndo
                    // can no longer reach it.
                    if (this.ViewModelObj != null)
                    {
                        this.ViewModelObj.Dispose();
                        this.ViewModelObj = null;
                    }
                }

                // This is set even when disposing is false, and that path does no cleanup.
                this.disposedValue = true;
            }
        }

        // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            this.Dispose(true);
        }
        #endregion
    }
}
