/*
 * Forwards each CurrentConditionManager assigned to the MeisaiData dependency property into
 * RpContent of the GenJyoukenViewModel held as DataContext. Disposing the control disposes
 * ViewModelObj once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Prism.Ioc;

using Privizo.Common;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Function.DaikaHyouSentaku.ViewModel;

namespace Privizo.Function.DaikaHyouSentaku.View {
    /// <summary>
    /// GenJyoukenView.xaml の相互作用ロジック
    /// </summary>
    public partial class GenJyoukenView : UserControl, IDisposable {

        #region 変数群

        /// <summary>
        /// Set on the first Dispose so that later calls do nothing.
        /// </summary>
        private bool disposedValue = false;

        #endregion


        #region プロパティ

        /// <summary>
        /// The default is null, and WPF calls MeisaiDataPropertyChanged only when the value
        /// actually changes, so assigning the same manager again does not push it a second time.
        /// </summary>
        public static readonly DependencyProperty MeisaiDataProperty
            = DependencyProperty.Register(nameof(MeisaiData), typeof(CurrentConditionManager), typeof(GenJyoukenView),
                                                            new PropertyMetadata(null, new PropertyChangedCallback(MeisaiDataPropertyChanged)));

        public CurrentConditionManager  MeisaiData {
            get { return (CurrentConditionManager)GetValue(MeisaiDataProperty); }
            set { SetValue(MeisaiDataProperty, value); }
        }

        #endregion

        /// <summary>
        /// DataContext must already be a GenJyoukenViewModel when MeisaiData changes. Assigning
        /// null passes null on to RpContent.
        /// </summary>
        private static void MeisaiDataPropertyChanged(DependencyObject dpObj, DependencyPropertyChangedEventArgs e) {
            var obj = (dpObj as GenJyoukenView);
            var vm = (obj.DataContext as GenJyoukenViewModel);
            vm.RpContent.Value = (e.NewValue as CurrentConditionManager);
        }

        /// <summary>
        /// 現条件画面に紐づくClassの初期化
        /// </summary>
        public GenJyoukenView() {

            InitializeComponent();
        }

        #region Dispose 関連メソッド

        /// <summary>
        /// When disposing is true, ViewModelObj is disposed if present. The flag is set either way.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposedValue) {
                if (disposing) {
                    this.ViewModelObj?.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose() {
            // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
            Dispose(true);
        }
        #endregion
    }
}
