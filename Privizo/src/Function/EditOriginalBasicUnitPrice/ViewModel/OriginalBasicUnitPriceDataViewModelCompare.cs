/*
 * Sorts basic unit price rows by ascending DisplayOrder and, when two orders are equal, puts the
 * shorter name first. Rows that are equal on both keys return 0, so their order depends on the
 * sort routine used.
 */
using System.Collections.Generic;

namespace Privizo.Function.EditOriginalBasicUnitPrice.ViewModel
{
    public class OriginalBasicUnitPriceDataViewModelCompare : IComparer<OriginalBasicUnitPriceDataViewModel>
    {
        public int Compare(OriginalBasicUnitPriceDataViewModel x, OriginalBasicUnitPriceDataViewModel y)
        {
            // 表示順番の値で判別
            if (x.DisplayOrder != y.DisplayOrder)
            {
                return x.DisplayOrder < y.DisplayOrder ? -1 : 1;
            }
            // 基本単価名称の文字数で判別
            int	 result = x.RpBasicUnitPriceName.Value.Length;
            // Both names must be non-null because Length is read directly; for example, name
            // lengths 3 and 5 put the 3-character name first.
            int result_ = y.RpBasicUnitPriceName.Value.Length;
            if (result != result_)
            {
                return result < result_ ? -1 : 1;
            }

            return 0;
        }
    }
}
