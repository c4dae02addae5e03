/*
 * Records one management-category line read from a PDF: source path, page, its line number across
 * the whole document and within the page, its nesting level, name, name detail and total amount.
 */
namespace XMLParserLibrary.Entities
{
    public class KanrihikubunEntity
    {
        public KanrihikubunEntity(
            string pdfSourcePath
            , int page
            , int totalLineNumber
            , int pageLineNumber
            , int level
            , string name
            , string nameDetail
            , string totalAmount
            )
        {
            PDFSourcePath = pdfSourcePath;
            Page = page;
            TotalLineNumber = totalLineNumber;
            PageLineNumber = pageLineNumber;
            Level = level;
            Name = name;
            NameDetail = nameDetail;
            TotalAmount = totalAmount;
        }
        public string PDFSourcePath { get; private set; }
        public int Page { get; private set; }
        public int TotalLineNumber { get; private set; }
        public int PageLineNumber { get; private set; }
        public int Level { get; private set; }
        public string Name { get; private set; }
        public string NameDetail { get; private set; }
        /// <summary>
        /// The total is kept as the text that was read, not parsed into a number. Callers must
        /// convert it themselves and handle blank or malformed values.
        /// </summary>
        public string TotalAmount { get; private set; }
    }
}
