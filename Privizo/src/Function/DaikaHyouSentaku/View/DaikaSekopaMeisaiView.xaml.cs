/*
 * Shows a grid of package lines under a strip of breadcrumbs, and turns grid input into calls on
 * the view model. A ScreenLayerManager arrives through the MeisaiData dependency property and is
 * copied into the view model's RpContent. RpContent's change notification then rebuilds the
 * breadcrumbs. Grid selection is forwarded to the view model, and a row double click or Enter
 * moves on to the next view. Dispose detaches the RpContent handler and then disposes the view
 * model.
 */
using System;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.ViewModel;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Utilities;
using ActiproSoftware.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Details;

namespace Privizo.Function.DaikaHyouSentaku.View
{
    /// <summary>
    /// DaikaSekopaMeisaiView.xaml の相互作用ロジック
    /// </summary>
    public partial class DaikaSekopaMeisaiView : UserControl, IDaikaNavigationTargetView, IDisposable
    {
        /// <summary>
        /// Set on the first Dispose call so that later calls do nothing.
        /// </summary>
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        public ScreenLayerManager MeisaiData
        {
            get { return (ScreenLayerManager)GetValue(MeisaiDataProperty); }
            set { SetValue(MeisaiDataProperty, value); }
        }


        // MeisaiData ビューモデルからビューに送られるコンテンツの更新 依存プロパティ (更新可能)
        public static readonly System.Windows.DependencyProperty MeisaiDataProperty = System.Windows.DependencyProperty.Register("MeisaiData", typeof(ScreenLayerManager), typeof(DaikaSekopaMeisaiView),
            new System.Windows.PropertyMetadata( // MeisaiDataの依存プロパティのコールバックを追加
               null, // 特にデフォルト値なし
               new System.Windows.PropertyChangedCallback(MeisaiDataPropertyChanged)) // コールバックは下方に
           );

        // MeisaiData依存プロパティ変更による、ビューモデルに対する処理
        private static void MeisaiDataPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // DataGridの情報を反映する
            var view = (d as DaikaSekopaMeisaiView);
            var viewmodel = view.DataContext as DaikaSekopaMeisaiViewModel;
            // A new value that is not a ScreenLayerManager is stored as null; either way the
            // change raises RpContent_PropertyChanged, which redraws the breadcrumbs.
            viewmodel.RpContent.Value = e.NewValue as ScreenLayerManager;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DaikaSekopaMeisaiView()
        {
            InitializeComponent();
            // Subscribed after InitializeComponent because ViewModelObj is created by the XAML
            // DataContext; Dispose removes this handler again.
            ViewModelObj.RpContent.PropertyChanged += RpContent_PropertyChanged;
        }

        private void RpContent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Rebuilds the breadcrumbs from the current RpContent value every time RpContent
            // raises a change.
            BreadCrumbsUtility.CreateBreadCrumbs(CtlStkPnlBreadCrumbs, ViewModelObj.RpContent.Value);
        }

        private void ThemedDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // These checks ignore double clicks on column headers, borders, scrollbar thumbs and
            // repeat buttons, and on an ElementChrome that has a parent, so only a double click on
            // a row content cell navigates.
            if ((Mouse.DirectlyOver is System.Windows.Controls.Primitives.DataGridColumnHeader)) return;
            if ((Mouse.DirectlyOver is System.Windows.Controls.Border)) return;
            if ((Mouse.DirectlyOver is System.Windows.Controls.Primitives.Thumb)) return;
            if ((Mouse.DirectlyOver is System.Windows.Controls.Primitives.RepeatButton)) return;
            if (Mouse.DirectlyOver is ElementChrome && (Mouse.DirectlyOver as ElementChrome).Parent != null) return;
            ViewModelObj.On_RcNextView();
        }

        private void ThemedDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem becomes null when the selection is cleared or the item is of another
            // type, and that null is passed on.
            ViewModelObj.On_SekopaItemSelectoinChange(CtlDataGridItemList.SelectedItem as PriceTableConstructionPackageDetailViewModel);
        }

        #region UserControl初期フォーカス処理
        // 初期フォーカス用　一番最初にフォーカスされる場所に常にフォーカスを向ける
        public void FocusAny()
        {
            CtlDataGridItemList.Focus();
        }
        #endregion

        #region リスト固有処理

        private void DataGridItemList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Unlike the double click path, Enter runs RcNextView only when its CanExecute
                // returns true.
                if (ViewModelObj.RcNextView.CanExecute())
                {
                    ViewModelObj.RcNextView.Execute();
                }
            }
        }

        #endregion

        #region IDisposable Support

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Detaches the handler before the view model is disposed, so no breadcrumb
                    // rebuild is triggered during teardown.
                    ViewModelObj.RpContent.PropertyChanged -= RpContent_PropertyChanged;
                    ViewModelObj?.Dispose();
                }

                disposedValue = true;
            }
        }

        // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(true);
        }
        #endregion
    }
}
