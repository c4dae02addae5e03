/*
 * Holds what was read from a title page: the page number, IsTenzai, the construction name,
 * Hatyumoto1, Hatyumoto2 and a telephone number. The splitter collects title pages in a list
 * rather than keeping only one.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoTitleDocumentEntity
    {
        internal LorrimexKendoKigyotyoTitleDocumentEntity(int page, bool isTenzai, string titlePageConstructionName, string hatyumoto1, string hatyumoto2, string telephoneNumber)
        {
            Page = page;
            IsTenzai = isTenzai;
            TitlePageConstructionName = titlePageConstructionName;
            Hatyumoto1 = hatyumoto1;
            Hatyumoto2 = hatyumoto2;
            TelephoneNumber = telephoneNumber;
        }
        internal int Page { get; private set; }
        internal bool IsTenzai { get; private set; }
        internal string TitlePageConstructionName { get; private set; }
        internal string Hatyumoto1 { get; private set; }
        internal string Hatyumoto2 { get; private set; }
        internal string TelephoneNumber { get; private set; }
    }
}
