using Reactive.Bindings;
using Privizo.Types;

namespace Privizo.Pages.Home.ViewModel {
    partial class HomeViewModel {
        // 工事庶務情報ポップアップ 工事種別
        public ReactivePropertySlim<string> RpConstructionType { get; private set; } = new ReactivePropertySlim<string>();
        // 工事庶務情報ポップアップ 業務分類区分
        public ReactivePropertySlim<BusinessClassificationType> RpBusinessClassificationType { get; private set; } = new ReactivePropertySlim<BusinessClassificationType>(BusinessClassificationType.CivilEngineeringWork);
        // 工事庶務情報ポップアップ 施工地域
        public ReactivePropertySlim<string> RpLicenseDistrictName { get; private set; } = new ReactivePropertySlim<string>();
        // 工事庶務情報ポップアップ 発注者
        public ReactivePropertySlim<string> RpOrdererName { get; private set; } = new ReactivePropertySlim<string>();
        // 工事庶務情報ポップアップ 単価地区
        public ReactivePropertySlim<string> RpUnitPriceDistrictName { get; private set; } = new ReactivePropertySlim<string>();
        // 工事庶務情報ポップアップ 完成時点単価年度
        public ReactivePropertySlim<string> RpUnitPriceYear { get; private set; } = new ReactivePropertySlim<string>();
        // 工事庶務情報ポップアップ 見積書基準単価表年度
        public ReactivePropertySlim<string> RpPriceTableBaseBusinessYear { get; private set; } = new ReactivePropertySlim<string>();
        // 工事庶務情報ポップアップ 基礎単価基準年度
        public ReactivePropertySlim<string> RpBasicUnitPriceBaseBusinessYear { get; private set; } = new ReactivePropertySlim<string>();
        // 工事庶務情報ポップアップ 見積書基準機械損料表年度
        public ReactivePropertySlim<string> RpMachineLossBaseBusinessYear { get; private set; } = new ReactivePropertySlim<string>();
        // 工事庶務情報ポップアップ 工事庶務情報を取得する
        public ReactiveCommand BasicInformationPopupCommand { get; } = new ReactiveCommand();
    }
}
