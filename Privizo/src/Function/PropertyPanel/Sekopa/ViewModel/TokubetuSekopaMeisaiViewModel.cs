/*
 * Breakdown view model for the special construction set; all behaviour comes from the shared
 * detail base, and the constructor only calls it.
 */
using Privizo.Function.PropertyPanel.Common.ViewModel.ConstructionPackageDetails;

namespace Privizo.Function.PropertyPanel.Sekopa.ViewModel
{
	/// <summary>
	/// スタック情報 > パレット情報 > 施工内訳
	/// </summary>
	class TokubetuSekopaMeisaiViewModel : BaseConstructionPackageDetailViewModel
	{
		public TokubetuSekopaMeisaiViewModel() : base()
		{
		}
	}
}
