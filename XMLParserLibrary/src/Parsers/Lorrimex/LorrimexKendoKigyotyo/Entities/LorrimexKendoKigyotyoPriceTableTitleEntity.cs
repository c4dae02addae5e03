/*
 * The header of one price table: its page number and the title fields printed above the grid, all
 * as strings. Both the ordinary and the construction package price table entities share it.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoPriceTableTitleEntity
    {
        /// <summary>
        /// Eight of the nine arguments are positional strings, so callers must match the order
        /// exactly.
        /// </summary>
        internal LorrimexKendoKigyotyoPriceTableTitleEntity(int page, string titleNumberCode, string titleName, string titleStackKindText, string titleCode, string titleUnitPrice, string titleSurveyQuantity, string titleUnit, string titleStandardNameOrConditions)
        {
            Page = page;
            TitleNumberCode = titleNumberCode;
            TitleName = titleName;
            TitleStackKindText = titleStackKindText;
            TitleCode = titleCode;
            TitleUnitPrice = titleUnitPrice;
            TitleSurveyQuantity = titleSurveyQuantity;
            TitleUnit = titleUnit;
            TitleStandardNameOrConditions = titleStandardNameOrConditions;
        }
        internal int Page { get; private set; }
        internal string TitleNumberCode { get; private set; }
        internal string TitleName { get; private set; }
        /// <summary>
        /// This property is get-only, so only the constructor can set it. The other properties have
        /// private setters that nothing else in the class uses.
        /// </summary>
        internal string TitleStackKindText { get; }
        internal string TitleCode { get; private set; }
        internal string TitleUnitPrice { get; private set; }
        internal string TitleSurveyQuantity { get; private set; }
        internal string TitleUnit { get; private set; }
        internal string TitleStandardNameOrConditions { get; private set; }
    }
}
