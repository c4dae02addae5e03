/*
 * Presents one imported property correction item to the view as bindable reactive properties. The
 * parameterless constructor leaves all four text values empty and the item Collapsed, so an item
 * built without data stays hidden. The entity constructor copies the market and standard
 * correction display names and icon file names once and then makes the item Visible. Later changes
 * to the entity do not reach these properties, because nothing links them after construction.
 */
namespace Privizo.MasterMaintenance.Pages.LoadSiteClosingCorrection.ViewModels
{
    using System.Windows;
    using Prism.Mvvm;
    using Reactive.Bindings;
    using Privizo.MariaDB.DBEntities;

    /// <summary>
    /// 物件修正率ファイル取込項目ビューモデルクラス
    /// </summary>
    public class SiteClosingCorrectionItemViewModel : BindableBase
    {
        /// <summary>
        /// 市場物件単価修正名称
        /// </summary>
        public ReactivePropertySlim<string> MarketUnitPriceCorrectionDisplayName { get; } = new ReactivePropertySlim<string>(string.Empty);

        /// <summary>
        /// 市場物件単価修正アイコンファイル名
        /// </summary>
        public ReactivePropertySlim<string> MarketUnitPriceCorrectionIconFileName { get; } = new ReactivePropertySlim<string>(string.Empty);

        /// <summary>
        /// 標準物件単価修正名称
        /// </summary>
        public ReactivePropertySlim<string> StandardUnitPriceCorrectionDisplayName { get; } = new ReactivePropertySlim<string>(string.Empty);

        /// <summary>
        /// 標準物件単価修正アイコンファイル名
        /// </summary>
        public ReactivePropertySlim<string> StandardUnitPriceCorrectionIconFileName { get; } = new ReactivePropertySlim<string>(string.Empty);

        /// <summary>
        /// 項目の表示・非表示
        /// </summary>
        public ReactivePropertySlim<Visibility> ItemVisibility { get; } = new ReactivePropertySlim<Visibility>(Visibility.Collapsed);

        /// <summary>
        /// 初期化
        /// </summary>
        public SiteClosingCorrectionItemViewModel()
        {
        }

        /// <summary>
        /// 初期化(物件修正率ファイル取込項目エンティティクラス)
        /// </summary>
        public SiteClosingCorrectionItemViewModel(SiteClosingCorrectionDBEntity entity)
        {
            /// 詳細の各テキストボックスに表示する値の取得
            this.MarketUnitPriceCorrectionDisplayName.Value = entity.MarketUnitPriceCorrectionDisplayName;
            // The icon file names are taken exactly as the entity holds them, and no path or
            // existence check happens here.
            this.MarketUnitPriceCorrectionIconFileName.Value = entity.MarketUnitPriceCorrectionIconFileName;
            this.StandardUnitPriceCorrectionDisplayName.Value = entity.StandardUnitPriceCorrectionDisplayName;
            this.StandardUnitPriceCorrectionIconFileName.Value = entity.StandardUnitPriceCorrectionIconFileName;

            // 表示する
            this.ItemVisibility.Value = Visibility.Visible;
        }
    }
}
