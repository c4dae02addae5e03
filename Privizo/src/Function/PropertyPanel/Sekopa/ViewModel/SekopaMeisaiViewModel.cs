/*
 * Construction breakdown view model that adds only a settable UpdateDate string to the shared
 * detail base; nothing here assigns it.
 */
using Privizo.Function.PropertyPanel.Common.ViewModel.ConstructionPackageDetails;

namespace Privizo.Function.PropertyPanel.Sekopa.ViewModel
{
	/// <summary>
	/// スタック情報タブ > パレット情報 > 施工内訳
	/// </summary>
	internal class SekopaMeisaiViewModel : BaseConstructionPackageDetailViewModel
	{
		public string UpdateDate { get; set; }

		public SekopaMeisaiViewModel() : base()
		{
		}
	}
}
