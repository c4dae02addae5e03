using System.Collections.Generic;

namespace Privizo.MasterMaintenance.Pages.LoadPriceTableHierarchy.ViewModels.Controls
{
    /// <summary>明細書階層根ビューモデル</summary>
    class PriceTableHierarchyRootViewModel
    {
        /// <summary>明細書階層ビューモデルリスト</summary>
        public List<PriceTableHierarchyViewModel> Children { get; set; }
    }
}
