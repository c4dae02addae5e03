/*
 * Declares the MeisaiData dependency property for the material picker and ties the view model's
 * lifetime to the view. Setting MeisaiData runs MeisaiDataPropertyChanged in the other part of
 * this class, which pushes the value into RpContent and so triggers breadcrumb rebuilding and
 * reselection. Dispose undoes the constructor's subscription and disposes the view model once.
 */
namespace Privizo.Function.DaikaHyouSentaku.View
{
    using Privizo.Function.DaikaHyouSentaku.Model.Managers;
    using System;
    using System.Windows.Controls;

    /// <summary>
	/// 対価等作成画面のView
	/// </summary>
    public partial class DaikaKisoTankaView : UserControl, IDaikaNavigationTargetView, IDisposable
	{
        #region "09_そのほかのかくかくしかじか"
        /// <summary>
        /// Guards Dispose so that cleanup runs at most once per instance.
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
            typeof(DaikaKisoTankaView),
            new System.Windows.PropertyMetadata(null, MeisaiDataPropertyChanged));
        /// <summary>
        /// 明細データ
        /// </summary>
        public ScreenLayerManager MeisaiData
        {
            get
            {
                // The WPF property system may set the value without calling this wrapper, so
                // change handling lives in the registered callback.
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
        /// 対価等作成画面Viewの新しいインスタンスを生成します。
        /// </summary>
        public DaikaKisoTankaView()
		{
			this.InitializeComponent();
            // RpContent_PropertyChanged reads ViewModelObj, so the subscription comes after
            // InitializeComponent and lasts until Dispose.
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
            // A second call does nothing.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // The handler is removed before the view model is disposed, so no breadcrumb
                    // or selection update reaches the view during teardown.
                    this.ViewModelObj.RpContent.PropertyChanged -= this.RpContent_PropertyChanged;

                    ((IDisposable)this.ViewModelObj)?.Dispose();
                }

                // Marked disposed even when disposing is false, so managed cleanup cannot run
                // later.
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
