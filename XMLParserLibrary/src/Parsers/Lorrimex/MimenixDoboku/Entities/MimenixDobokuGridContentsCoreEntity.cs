/*
 * Holds one line of a grid: its page and line number, the serial number, code and conditions from
 * the name field, the name, quantity and unit, unit price, price and summary lines. Values read
 * from the grid stay as text, and only page and line number are ints. The multi-line parts,
 * conditions and summaries, are kept as string sequences.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    /// <summary>
    /// 横浜市土木一式工事：グリッド内容（コア）用エンティティ
    /// </summary>
    class MimenixDobokuGridContentsCoreEntity
    {
        /// <summary>
        /// ページ
        /// </summary>
        internal int Page { get; private set; }

        /// <summary>
        /// 行番号
        /// </summary>
        internal int LineNumber { get; private set; }

        /// <summary>
        /// （名入れ）ページ先頭の連番
        /// </summary>
        internal string NameSpaceSerialNumber { get; private set; }

        /// <summary>
        /// （名入れ）コード
        /// </summary>
        internal string NameSpaceCode { get; private set; }

        /// <summary>
        /// 名称
        /// </summary>
        internal string Name { get; private set; }

        /// <summary>
        /// （名入れ）条件
        /// </summary>
        internal IEnumerable<string> NameSpaceConditions { get; private set; }

        /// <summary>
        /// 数量単位
        /// </summary>
        internal string QuantityUnit { get; private set; }

        /// <summary>
        /// 数量
        /// </summary>
        internal string Quantity { get; private set; }

        /// <summary>
        /// 単価
        /// </summary>
        internal string UnitPrice { get; private set; }

        /// <summary>
        /// 金額
        /// </summary>
        internal string Price { get; private set; }

        /// <summary>
        /// 摘要
        /// </summary>
        internal IEnumerable<string> Summaries { get; private set; }

        /// <summary>
        /// Eleven positional arguments, most of them strings, so quantity, unitPrice and price can
        /// be swapped without a compile error. The two sequences are stored as given, lazy or not.
        /// </summary>
        internal MimenixDobokuGridContentsCoreEntity(
            int page,
            int lineNumber,
            string nameSpaceSerialNumber,
            string nameSpaceCode,
            string name,
            IEnumerable<string> nameSpaceConditions,
            string quantityUnit,
            string quantity,
            string unitPrice,
            string price,
            IEnumerable<string> summaries
        )
        {
            this.Page = page;
            this.LineNumber = lineNumber;
            this.NameSpaceSerialNumber = nameSpaceSerialNumber;
            this.NameSpaceCode = nameSpaceCode;
            this.Name = name;
            // A null sequence stays null rather than becoming empty, so code reading these
            // properties has to allow for both.
            this.NameSpaceConditions = nameSpaceConditions;
            this.QuantityUnit = quantityUnit;
            this.Quantity = quantity;
            this.UnitPrice = unitPrice;
            this.Price = price;
            this.Summaries = summaries;
        }
    }
}
