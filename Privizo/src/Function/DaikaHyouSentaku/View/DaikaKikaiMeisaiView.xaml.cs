/*
 * Declares the MeisaiData dependency property and links the view to its view model's lifetime.
 * Setting MeisaiData, directly or by binding, fires MeisaiDataPropertyChanged in the other part of
 * this class, which forwards the value to RpContent. The constructor subscribes the breadcrumb
 * handler to RpContent once InitializeComponent has run. Dispose removes that handler and disposes
 * the view model, exactly once.
 */
namespace Privizo.Function.DaikaHyouSentaku.View
{
    using GongSolutions.Wpf.DragDrop;
    using Privizo.Function.DaikaHyouSentaku.Model.Managers;
    using Privizo.Function.DaikaHyouSentaku.ViewModel;
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// 機械明細のView
    /// </summary>
    public partial class DaikaKikaiMeisaiView : UserControl, IDaikaNavigationTargetView, IDisposable
	{
        #region "09_そのほかのかくかくしかじか"
        /// <summary>
        /// Set by the first Dispose call so that later calls neither unsubscribe again nor dispose
        /// the view model twice.
        /// </summary>
        private bool disposedValue;
        #region "01_プロパティ"
        #region MeisaiData
        /// <summary>
        /// 明細データ
        /// </summary>
        public static readonly System.Windows.DependencyProperty MeisaiDataProperty =
            System.Windows.DependencyProperty.Register(nameof(MeisaiData),
            typeof(ScreenLayerManager),
            typeof(DaikaKikaiMeisaiView),
            new System.Windows.PropertyMetadata(null, MeisaiDataPropertyChanged));
        /// <summary>
        /// 明細データ
        /// </summary>
        public ScreenLayerManager MeisaiData
        {
            get
            {
                // Bindings and styles set the dependency property directly and bypass this
                // wrapper, so any reaction to a change belongs in MeisaiDataPropertyChanged, not
                // in this getter or setter.
                return (ScreenLayerManager)GetValue(MeisaiDataProperty);
            }
            set
            {
                SetValue(MeisaiDataProperty, value);
            }
        }
        #endregion MeisaiData
        #endregion "01_プロパティ"
        #region "02_コンストラクタ"

        /// <summary>
        /// 機械明細画面Viewの新しいインスタンスを生成します。
        /// </summary>
        public DaikaKikaiMeisaiView()
        {
            this.InitializeComponent();
            // Subscribed after InitializeComponent. This handler keeps the view reachable from the
            // view model until Dispose removes it.
            this.ViewModelObj.RpContent.PropertyChanged += this.RpContent_PropertyChanged;
        }

        #endregion "02_コンストラクタ"
        #region "09_そのほか。かくかくしかじか"
        /// <summary>
        /// <see cref="System.IDisposable"/>的な終了処理。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true。アンマネージ リソースのみを破棄する場合は false。</param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls harmless.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Unsubscribing before disposing the view model stops RpContent from calling
                    // back into a view that is being torn down.
                    this.ViewModelObj.RpContent.PropertyChanged -= this.RpContent_PropertyChanged;

                    ((IDisposable)this.ViewModelObj)?.Dispose();
                }

                // Set even when disposing is false, so a later Dispose(true) does no managed
                // cleanup.
                this.disposedValue = true;
            }
        }

        /// <summary>
        /// <see cref="System.IDisposable"/>的な終了処理。
        /// </summary>
		public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            this.Dispose(disposing: true);
        }
        #endregion
        #endregion
    }
}
