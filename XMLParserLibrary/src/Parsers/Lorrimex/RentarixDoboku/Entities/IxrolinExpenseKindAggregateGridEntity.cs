/*
 * Holds one row of an expense-kind aggregate grid: its page, running and per-page line numbers,
 * its level and three text columns, all kept exactly as passed.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities
{
    class IxrolinExpenseKindAggregateGridEntity
    {
        internal IxrolinExpenseKindAggregateGridEntity(int page, int totalLineNumber, int pageLineNumber, int level, string name, string nameDetail, string totalAmount)
        {
            Page = page;
            TotalLineNumber = totalLineNumber;
            PageLineNumber = pageLineNumber;
            Level = level;
            Name = name;
            NameDetail = nameDetail;
            TotalAmount = totalAmount;
        }

        /// <summary>
        /// Every property is written only by the constructor, and no value is parsed or checked, so
        /// the amount stays text with its printed formatting.
        /// </summary>
        internal int Page { get; private set; }
        internal int TotalLineNumber { get; private set; }
        internal int PageLineNumber { get; private set; }
        internal int Level { get; private set; }

        /// <summary>
        /// 金抜設計書　工種（種別）別数量総括表リストのCD列と名称列の値を入れる箇所
        /// </summary>
        internal string Name { get; private set; }

        /// <summary>
        /// 金抜設計書　工種（種別）別数量総括表リストの工種（種別）名称新規細別列の値を入れる箇所
        /// </summary>
        internal string NameDetail { get; private set; }

        /// <summary>
        /// 金抜設計書　工種（種別）初期契約額新規の金額列の値を入れる箇所
        /// </summary>
        internal string TotalAmount { get; private set; }
    }
}
