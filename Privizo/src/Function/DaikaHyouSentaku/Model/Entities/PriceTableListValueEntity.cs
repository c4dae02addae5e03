/*
 * Holds one price table list row: element type, node number, code, display code, name,
 * specification, unit, remarks, update date and estimate year-month. All properties have private
 * setters and are set only by the constructor, so a row does not change after it is built.
 */
using Privizo.Types;
using System;
namespace Privizo.Function.DaikaHyouSentaku.Model.Entities
{
    /// <summary>
    /// 代価表一覧Entity
    /// </summary>
    public class PriceTableListValueEntity
    {
        /// <summary>
        /// 代価表一覧種別
        /// </summary>
        public PriceTableElementType ElementType { get; private set; }

        /// <summary>
        /// ノード番号
        /// </summary>
        public Int64 Node { get; private set; }

        /// <summary>
        /// 代価表コード
        /// </summary>
        public string PriceTableCode { get; private set; }

        /// <summary>
        /// 代価表表示コード
        /// </summary>
        public string PriceTableDisplayCode { get; private set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string PriceTableName { get; private set; }

        /// <summary>
        /// 規格
        /// </summary>
        public string PriceTableStandardName { get; private set; }

        /// <summary>
        /// 単位
        /// </summary>
        public string Unit { get; private set; }

        /// <summary>
        /// 備考
        /// </summary>
        public string Remarks { get; private set; }

        /// <summary>
        /// 更新日
        /// </summary>
        public string UpdateDate { get; private set; }

        /// <summary>
        /// 積算YYYYMM
        /// </summary>
        public string StatementYearMonth { get; private set; }

        /// <summary>
        /// The values are stored exactly as passed, with no null checks, trimming or parsing.
        /// UpdateDate and StatementYearMonth stay in whatever string format the caller supplies.
        /// Nine of the arguments are consecutive strings, so swapping two of them still compiles
        /// and silently puts a value in the wrong column.
        /// </summary>
        public PriceTableListValueEntity
        (PriceTableElementType elementType,
         Int64 node,
         string priceTableCode,
         string priceTableDisplayCode,
         string priceTableName,
         string priceTableStandardName,
         string unit,
         string remarks,
         string updateDate,
         string statementYearMonth)
        {
            ElementType = elementType;
            Node = node;
            PriceTableCode = priceTableCode;
            PriceTableDisplayCode = priceTableDisplayCode;
            PriceTableName = priceTableName;
            PriceTableStandardName = priceTableStandardName;
            Unit = unit;
            Remarks = remarks;
            UpdateDate = updateDate;
            StatementYearMonth = statementYearMonth;
        }
    }
}
