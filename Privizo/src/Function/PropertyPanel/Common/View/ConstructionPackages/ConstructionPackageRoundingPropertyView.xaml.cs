using System;
using System.Windows.Controls;
using Privizo.Function.PropertyPanel.Common.ViewModel.ConstructionPackages;

namespace Privizo.Function.PropertyPanel.Common.View.ConstructionPackages
{
    /// <summary>
    /// 施工パッケージの端数処理のビュー
    /// </summary>
    public partial class ConstructionPackageRoundingPropertyView : UserControl , IDisposable
    {
        /// <summary>
        /// 本クラスのメインで利用するコンストラクタ
        /// </summary>
        public ConstructionPackageRoundingPropertyView()
        {
            //初期化
            InitializeComponent();

            // ビューモデルを生成して自動バインドします。
            this.DataContext = new ConstructionPackageRoundingPropertyViewModel();
        }
        /// <summary>
        /// ディスポーズ処理
        /// </summary>
        public void Dispose()
        {
            // ディスポーザブル可能な場合、キャストしてDisposeする
            (this.DataContext as IDisposable)?.Dispose();
        }
    }
}
