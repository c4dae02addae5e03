/*
 * Groups one price table: the page-wide word it was recorded under, its title block and the grid
 * rows beneath it.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities
{
    class RentarixDobokuPriceTableEntity
    {
        internal RentarixDobokuPriceTableEntity(string keihitaisyouryouikiWord, RentarixDobokuPriceTableTitleEntity title, List<RentarixDobokuGridContentsEntity> gridContents)
        {
            KeihitaisyouryouikiWord = keihitaisyouryouikiWord;
            Title = title;
            // The list passed in is kept by reference and exposed as IEnumerable, so later changes
            // the caller makes to that list show through GridContents.
            GridContents = gridContents;
        }

        /// <summary>
        /// [金抜設計書]【見積条件】見積条件説明リストの計上対象工区名 の金額を入れる箇所
        /// </summary>
        internal string KeihitaisyouryouikiWord { get; private set; }

        internal RentarixDobokuPriceTableTitleEntity Title { get;  }

        /// <summary>
        /// 金抜起動書　表題の下にある4階層以下の表
        /// </summary>
        internal IEnumerable<RentarixDobokuGridContentsEntity> GridContents { get; }
    }
}
