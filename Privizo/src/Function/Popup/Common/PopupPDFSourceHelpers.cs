/*
 * Resolves the grid contents core entity for a stack node view model by matching its concrete
 * type. It then passes that node's PDFSource to PDFSourceUtility.GetGridContentsCoreFromParent.
 * Every supported node type takes the same path, and only the type check differs.
 */
using System;
using XMLParserLibrary.Interfaces;
using Privizo.Core.Util;
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Function.Popup.Common
{
	/// <summary>
	/// ポップアップ用PDFソース補助クラス
	/// </summary>
	public static class PopupPDFSourceHelpers
	{
		/// <summary>
		/// スタックノードViewModelのPDFソースからグリッド内容コア情報を取得する
		/// </summary>
		public static IGridContentsCoreEntity GetGridContentsCoreEntity(BaseStackNodeViewModel vm)
		{
			IGridContentsCoreEntity gridContentsCoreEntity;
			// Type patterns never match null, so a null vm falls through to default like any
			// unsupported type, and the ?. inside each case never short-circuits.
			switch (vm)
			{
				case ClassificationStackNodeViewModel _classificationStackNodeViewModel:
					gridContentsCoreEntity = PDFSourceUtility.GetGridContentsCoreFromParent(_classificationStackNodeViewModel?.PDFSource);
					break;
				case PriceTableStackNodeViewModel _priceTableStackNodeViewModel:
					gridContentsCoreEntity = PDFSourceUtility.GetGridContentsCoreFromParent(_priceTableStackNodeViewModel?.PDFSource);
					break;
				case SpecialYardstickStackNodeViewModel _specialYardstickStackNodeViewModel:
					gridContentsCoreEntity = PDFSourceUtility.GetGridContentsCoreFromParent(_specialYardstickStackNodeViewModel?.PDFSource);
					break;
				case SpecialMachineOperationStackNodeViewModel _specialMachineOperationStackNodeViewModel:
					gridContentsCoreEntity = PDFSourceUtility.GetGridContentsCoreFromParent(_specialMachineOperationStackNodeViewModel?.PDFSource);
					break;
				case SpecialConstructionPackageStackNodeViewModel _specialConstructionPackageStackNodeViewModel:
					gridContentsCoreEntity = PDFSourceUtility.GetGridContentsCoreFromParent(_specialConstructionPackageStackNodeViewModel?.PDFSource);
					break;
				case BasicUnitPriceStackNodeViewModel _basicUnitPriceStackNodeViewModel:
					gridContentsCoreEntity = PDFSourceUtility.GetGridContentsCoreFromParent(_basicUnitPriceStackNodeViewModel?.PDFSource);
					break;
				case SpecialBasicUnitPriceStackNodeViewModel _specialBasicUnitPriceStackNodeViewModel:
					gridContentsCoreEntity = PDFSourceUtility.GetGridContentsCoreFromParent(_specialBasicUnitPriceStackNodeViewModel?.PDFSource);
					break;
				// Any node type not listed here, including null, throws NotSupportedException
				// instead of returning null.
				default:
					throw new NotSupportedException();
			}

			return gridContentsCoreEntity;
		}
	}
}
