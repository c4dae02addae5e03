/*
 * Code-behind for the detail screen: the XAML creates the view model as the DataContext under the
 * name ViewModelObj, the MeisaiData property pushes each new value into the view model's
 * RpContent, and every change of RpContent rebuilds the breadcrumb panel. A double-click on a data
 * row, or Enter in the grid, asks the view model to move to the next view. Dispose unhooks the
 * breadcrumb handler and then disposes the view model.
 */
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Primitives;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.ViewModel;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Utilities;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privizo.Function.DaikaHyouSentaku.View
{
    /// <summary>
    /// S_大科Bugakari明細画面
    /// </summary>
    public partial class DaikaBugakariMeisaiView : UserControl, IDaikaNavigationTargetView, IDisposable
    {

        /// <summary>
        /// MeisaiDataプロパティ
        /// </summary>
        public static readonly DependencyProperty MeisaiDataProperty =
            DependencyProperty.Register("MeisaiData",
                typeof(ScreenLayerManager),
                typeof(DaikaBugakariMeisaiView),
                new PropertyMetadata(null, MeisaiDataPropertyChanged));

        /// <summary>
        /// MeisaiDataプロパティ
        /// </summary>
        public ScreenLayerManager MeisaiData
        {
            set
            {
                SetValue(MeisaiDataProperty, value);
            }
            get
            {
                return (ScreenLayerManager)GetValue(MeisaiDataProperty);
            }
        }

        /// <summary>
        /// MeisaiDataプロパティ変更通知（デフォルト値時も変更通知が飛ぶ）
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void MeisaiDataPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (((d as DaikaBugakariMeisaiView).DataContext) as DaikaBugakariMeisaiViewModel).RpContent.Value = e.NewValue as ScreenLayerManager;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DaikaBugakariMeisaiView()
        {
            // InitializeComponent must run first, because ViewModelObj is created by the XAML and
            // is still null before this call.
            InitializeComponent();

            // Dispose removes this subscription.
            ViewModelObj.RpContent.PropertyChanged += RpContent_PropertyChanged;
        }

        private void RpContent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Rebuilds the breadcrumbs in the WrapPanel from whatever RpContent now holds.
            BreadCrumbsUtility.CreateBreadCrumbs(CtlStkPnlBreadCrumbs, ViewModelObj.RpContent.Value);
        }

        private void CtlDataGridItemList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if ((e.MouseDevice.DirectlyOver as System.Windows.Controls.Primitives.DataGridColumnHeader) != null) { return; } // 見出し

            // Hits on borders, thumbs and repeat buttons are ignored, so double-clicks on empty
            // grid area, resize grips or scroll bar parts do not navigate.
            if ((e.MouseDevice.DirectlyOver as System.Windows.Controls.Border) != null) { return; }
            if ((e.MouseDevice.DirectlyOver as System.Windows.Controls.Primitives.Thumb) != null) { return; }
            if ((e.MouseDevice.DirectlyOver as System.Windows.Controls.Primitives.RepeatButton) != null) { return; }

            var obj = (e.MouseDevice.DirectlyOver as ActiproSoftware.Windows.Controls.Primitives.ElementChrome);
            // An Actipro ElementChrome is skipped only when it has a parent, and one without a
            // parent falls through to navigation.
            if ((obj != null) && (obj.Parent != null)) { return; }

            // This calls the handler directly, whereas Enter goes through the command's
            // CanExecute.
            ViewModelObj.On_RcNextView();
        }

        /// <summary>
        /// フォーカス
        /// </summary>
        public void FocusAny()
        {
            // Focus goes to the grid so that its PreviewKeyDown handling of Enter applies.
            this.CtlDataGridItemList.Focus();
        }

        /// <summary>
        /// キー操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridItemList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The key is not marked handled, so the grid still runs its own Enter handling
            // afterwards.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                if (ViewModelObj.RcNextView.CanExecute())
                {
                    ViewModelObj.RcNextView.Execute();
                }
            }
        }

        #region " IDisposable Support "
        /// <summary>
        /// Guards against a second Dispose unsubscribing and disposing the view model again.
        /// </summary>
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    ViewModelObj.RpContent.PropertyChanged -= RpContent_PropertyChanged;
                    ViewModelObj?.Dispose();
                }
            }
            disposedValue = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
