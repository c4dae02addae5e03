/*
 * Holds one calculated-quantity line from a PDF: source path, page, document and page line
 * numbers, three application type names, type name, name, quantity, the reason for the quantity,
 * its unit and its summary. Every value is set once through the Json.NET constructor, and nothing
 * is derived or checked.
 */
using Newtonsoft.Json;

namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// 積算数量Entity
    /// </summary>
    public class SekisanSuuryoEntity
    {

        /// <summary>
        /// Json.NET matches JSON property names to these parameters, ignoring case, so renaming a
        /// parameter changes which saved value fills it. No argument is validated, and null strings
        /// are kept as null.
        /// </summary>
        [JsonConstructor]
        public SekisanSuuryoEntity(
            string pdfSourcePath
            , int page
            , int totalLineNumber
            , int pageLineNumber
            , string applicationTypeName1
            , string applicationTypeName2
            , string applicationTypeName3
            , string typeName
            , string name
            , double quantity
            , string quantityReason
            , string quantityUnit
            , string summary
            )
        {
            PDFSourcePath = pdfSourcePath;
            Page = page;
            TotalLineNumber = totalLineNumber;
            PageLineNumber = pageLineNumber;
            // The three application type names are stored as separate properties, in order 1, 2
            // and 3, rather than as a list.
            ApplicationTypeName1 = applicationTypeName1;
            ApplicationTypeName2 = applicationTypeName2;
            ApplicationTypeName3 = applicationTypeName3;
            TypeName = typeName;
            Name = name;
            // Quantity is a plain, non-nullable double, unlike the ApproximateDoubleElemnt values
            // in UchiwakeEntity and TourokutankaEntity, so every row carries a number.
            // QuantityReason holds the text that goes with it.
            Quantity = quantity;
            QuantityReason = quantityReason;
            QuantityUnit = quantityUnit;
            Summary = summary;
        }
        /// <summary>
        /// PDFファイルのパス
        /// </summary>
        public string PDFSourcePath { get; private set; }
        /// <summary>
        /// ページ番号
        /// </summary>
        public int Page { get; private set; }
        /// <summary>
        /// 総合行番号
        /// </summary>
        public int TotalLineNumber { get; private set; }
        /// <summary>
        /// ページ行番号
        /// </summary>
        /// <remarks>ページの中で最初の行を「1」となるように格納</remarks>
        public int PageLineNumber { get; private set; }
        /// <summary>
        /// 適用区分名１
        /// </summary>
        public string ApplicationTypeName1 { get; private set; }
        /// <summary>
        /// 適用区分名２
        /// </summary>
        public string ApplicationTypeName2 { get; private set; }
        /// <summary>
        /// 適用区分名３
        /// </summary>
        public string ApplicationTypeName3 { get; private set; }
        /// <summary>
        /// 種別
        /// </summary>
        public string TypeName { get; private set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// 数量
        /// </summary>
        public double Quantity { get; private set; }
        /// <summary>
        /// 数量理由
        /// </summary>
        public string QuantityReason { get; private set; }
        /// <summary>
        /// 数量単位
        /// </summary>
        public string QuantityUnit { get; private set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary { get; private set; }

    }
}
