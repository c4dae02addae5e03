/*
 * Holds the district code and name as two bindable reactive strings. Both start null and the
 * constructor sets nothing, so a bound form opens empty.
 */
using Reactive.Bindings;

namespace Privizo.MasterMaintenance.Windows.CreateDistrict.ViewModels
{
    class CreateDistrictViewModel
    {
        #region プロパティ
        /// <summary>
        /// 地区コード
        /// </summary>
        public ReactiveProperty<string> DistrictCode { get; set; } = new ReactiveProperty<string>();

        /// <summary>
        /// 地区名
        /// </summary>
        public ReactiveProperty<string> DistrictName { get; set; } = new ReactiveProperty<string>();
        #endregion

        #region コンストラクタ
        public CreateDistrictViewModel()
        {
        }
        #endregion
    }
}
