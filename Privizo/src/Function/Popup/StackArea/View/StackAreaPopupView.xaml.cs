/*
 * Code-behind for the cost-area popup, which takes part in undo only when IsPopup is true. On
 * Loaded it opens an undo transaction and stores the displayed and selected stack ids. UpdateUndo
 * is handed to the view model, and also runs once on Unloaded. It commits the session as one Area
 * undo step when the view model reports IsChanged, and otherwise breaks the transaction off. After
 * unloading, a popup view disposes itself and its view model; in a property panel, which may load
 * it again, the panel disposes it.
 */
using Reactive.Bindings.Notifiers;
using Privizo.Core.Elements;
using Privizo.Core.UndoRedo;
using System;
using System.Windows;
using System.Windows.Markup;

namespace Privizo.Function.Popup.StackArea.View
{
    /// <summary>
    /// StackAreaPopupView.xaml の相互作用ロジック
    /// </summary>
    public partial class StackAreaPopupView : IDisposable
    {
        /// <summary>
        /// ポップアップか
        /// </summary>
        public bool IsPopup
        {
            get { return (bool)GetValue(IsPopupProperty); }
            set { SetValue(IsPopupProperty, value); }
        }
        public static readonly DependencyProperty IsPopupProperty =
            DependencyProperty.Register(
                "IsPopup", typeof(bool), typeof(StackAreaPopupView),
                new PropertyMetadata(false, new PropertyChangedCallback(IsPopupPropertyChangedCallback)));

        private static void IsPopupPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as StackAreaPopupView;
            // The property is registered for StackAreaPopupView, so the cast holds; the value is
            // mirrored into the view model.
            view.ViewModelObj.IsPopup = (bool)e.NewValue;
        }

        /// <summary>
        /// このビューが閉じられるか
        /// </summary>
        private bool IsUnloaded { get; set; }

        /// <summary>
        /// 取り消し・やり直し用のトランザクションID
        /// </summary>
        private Guid? UndoRedoTransactionId { get; set; }


        protected StackIdElement UndoRedoBeforeDisplayStackIdValue { get; set; }
        protected StackIdElement UndoRedoBeforeSelectedStackIdValue { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StackAreaPopupView()
        {
            InitializeComponent();
            // Lets the view model trigger the undo commit or discard itself.
            this.ViewModelObj.UpdateUndo = UpdateUndo;
            // Unloaded can fire more than once, so OnUnload guards against repeats.
            this.Unloaded += (s, e) =>
            {
                OnUnload();
            };
        }

        private void Initialized(object sender, RoutedEventArgs e)
        {
            // IsPopup must already be set when Loaded fires, or no transaction is opened for this
            // session.
            if (this.IsPopup)
            {
                this.UndoRedoTransactionId = UndoRedo.StartTransactionMode();
                this.UndoRedoBeforeDisplayStackIdValue = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                this.UndoRedoBeforeSelectedStackIdValue = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;
            }
        }

        /// <summary>
        /// 取り消し・やり直しを更新する
        /// </summary>
        void UpdateUndo()
        {
            // UpdateUndo does nothing when IsPopup is false.
            if (IsPopup && this.ViewModelObj.IsChanged)
            {
                UndoRedo.ExitTransactionMode(
                            this.UndoRedoTransactionId, Types.AddUndoStackReasonType.Area,
                            new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, Types.DocumentViewType.Stack,
                            this.UndoRedoBeforeDisplayStackIdValue, this.UndoRedoBeforeSelectedStackIdValue,
                            App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
            }
            else if (IsPopup && !this.ViewModelObj.IsChanged)
            {
                if (UndoRedo.PrivizoUndoRedoHistory.IsTransacting.Value)
                {
                    UndoRedo.BreakTransactionMode();
                }
                this.UndoRedoTransactionId = null;
                this.UndoRedoBeforeDisplayStackIdValue = null;
                this.UndoRedoBeforeSelectedStackIdValue = null;
            }
        }

        /// <summary>
        /// このビューが消されたとき
        /// </summary>
        private void OnUnload()
        {
            // Runs the commit and disposal only once per view.
            if (this.IsUnloaded)
            {
                return;
            }
            this.IsUnloaded = true;

            if (!this.IsPopup)
            {
                return;
            }

            // The undo state is settled before Dispose. Dispose then breaks off a transaction only
            // if one is still reported as active.
            this.UpdateUndo();

            this.Dispose();
        }

        /// <summary>
        /// リソースの破棄
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    if (IsPopup)
                    {
                        if (UndoRedo.PrivizoUndoRedoHistory.IsTransacting.Value)
                        {
                            UndoRedo.BreakTransactionMode();
                        }
                        this.UndoRedoTransactionId = null;
                        this.UndoRedoBeforeDisplayStackIdValue = null;
                        this.UndoRedoBeforeSelectedStackIdValue = null;
                    }

                    // Setting the view model to null, along with disposedValue, keeps a second
                    // Dispose call from disposing it again.
                    if (this.ViewModelObj != null)
                    {
                        this.ViewModelObj.Dispose();
                        this.ViewModelObj = null;
                    }
                }
                this.disposedValue = true;
            }
        }
        bool disposedValue;

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
