/*
 * Builds one OverViewEntity inside the constructor from parts the reader already holds: the title
 * pages, the conditions record and the design-money document. Each field takes the first source in
 * its chain that has non-empty text. Where several sources apply, the conditions record comes
 * before the design-money document, and that before the first title page. Every value taken is
 * stamped with the source path and the page it came from. SuccessConvertPoint rises by one for
 * each field filled and once for the IsTenzai flag, measuring how complete the overview is. Slots
 * this layout does not supply are passed as fresh empty elements or null.
 */
using System;
using System.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Converter
{
    internal class LorrimexKendoKigyotyoDefaultOverViewConverter
    {
        /// <summary>
        /// Each part of beforeData may be null and is checked before it is read.
        /// </summary>
        internal LorrimexKendoKigyotyoDefaultOverViewConverter(string originalPath, AHPDFXMLLorrimexKendoKigyotyoReader beforeData)
        {
            var isTenzai = false;

            if (beforeData.TitleDocuments != null)
            {
                // One title page flagged IsTenzai is enough. The flag adds one to
                // SuccessConvertPoint however many pages carry it.
                if (beforeData.TitleDocuments.Any(n => n.IsTenzai))
                {
                    isTenzai = true;
                    SuccessConvertPoint++;
                }
            }
            else
            {
                isTenzai = false;
            }

            // Elements start empty and keep their defaults unless a source below has text. An
            // empty element is still handed to the entity.
            var ConstructionNumber = new PDFStringElement();
            var ConstructionName = new PDFStringElement();
            var ConstructionSites = new PDFStringElement();

            if (beforeData.ConditionsRecord != null && !string.IsNullOrEmpty(beforeData.ConditionsRecord.ConstructionNumber))
            {
                ConstructionNumber.Value = beforeData.ConditionsRecord.ConstructionNumber;
                ConstructionNumber.PDFSourcePath = originalPath;
                ConstructionNumber.Page = beforeData.ConditionsRecord.Page;
                SuccessConvertPoint++;
            }

            // Only one branch of this chain runs, so the name adds at most one to the count. For
            // example, if the conditions record has an empty name but the design-money document
            // has one, the design-money value and its page are used.
            if (beforeData.ConditionsRecord != null && !string.IsNullOrEmpty(beforeData.ConditionsRecord.ConstructionName))
            {
                ConstructionName.Value = beforeData.ConditionsRecord.ConstructionName;
                ConstructionName.PDFSourcePath = originalPath;
                ConstructionName.Page = beforeData.ConditionsRecord.Page;
                SuccessConvertPoint++;
            }
            else if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ConstructionName))
            {
                ConstructionName.Value = beforeData.DesignMoneyDocument.ConstructionName;
                ConstructionName.PDFSourcePath = originalPath;
                ConstructionName.Page = beforeData.DesignMoneyDocument.Page;
                SuccessConvertPoint++;
            }
            else if (beforeData.TitleDocuments != null
                && beforeData.TitleDocuments.Any()
                && !string.IsNullOrEmpty(beforeData.TitleDocuments.First().TitlePageConstructionName))
            {
                ConstructionName.Value = beforeData.TitleDocuments.First().TitlePageConstructionName;
                ConstructionName.PDFSourcePath = originalPath;
                ConstructionName.Page = beforeData.TitleDocuments.First().Page;
                SuccessConvertPoint++;
            }

            // The site follows the same precedence as the name but has no title-page fallback.
            // When both sources are empty the element stays empty and uncounted.
            if (beforeData.ConditionsRecord != null && !string.IsNullOrEmpty(beforeData.ConditionsRecord.ConstructionSites))
            {
                ConstructionSites.Value = beforeData.ConditionsRecord.ConstructionSites;
                ConstructionSites.PDFSourcePath = originalPath;
                ConstructionSites.Page = beforeData.ConditionsRecord.Page;
                SuccessConvertPoint++;
            }
            else if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ConstructionSites))
            {
                ConstructionSites.Value = beforeData.DesignMoneyDocument.ConstructionSites;
                ConstructionSites.PDFSourcePath = originalPath;
                ConstructionSites.Page = beforeData.DesignMoneyDocument.Page;
                SuccessConvertPoint++;
            }

            var ConstructionPersonInCharge = new PDFStringElement();

            // Only the first title page is consulted. Its telephone number fills the element
            // passed in the person-in-charge position.
            if (beforeData.TitleDocuments != null
                && beforeData.TitleDocuments.Any()
                && !string.IsNullOrEmpty(beforeData.TitleDocuments.First().TelephoneNumber))
            {
                ConstructionPersonInCharge.Value = beforeData.TitleDocuments.First().TelephoneNumber;
                ConstructionPersonInCharge.PDFSourcePath = originalPath;
                ConstructionPersonInCharge.Page = beforeData.TitleDocuments.First().Page;
                SuccessConvertPoint++;
            }


            // Period, cause, outline, price and tax come only from the design-money document, and
            // all carry its page.
            var ConstructionPeriod = new PDFStringElement();
            if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ConstructionPeriod))
            {
                ConstructionPeriod.Value = beforeData.DesignMoneyDocument.ConstructionPeriod;
                ConstructionPeriod.PDFSourcePath = originalPath;
                ConstructionPeriod.Page = beforeData.DesignMoneyDocument.Page;
                SuccessConvertPoint++;
            }

            var CauseOfTheConstruction = new PDFStringElement();
            if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ReasonForConstruction))
            {
                CauseOfTheConstruction.Value = beforeData.DesignMoneyDocument.ReasonForConstruction;
                CauseOfTheConstruction.PDFSourcePath = originalPath;
                CauseOfTheConstruction.Page = beforeData.DesignMoneyDocument.Page;
                SuccessConvertPoint++;
            }

            var OutlineOfTheConstruction = new PDFStringElement();
            if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ConstructionSummary))
            {
                OutlineOfTheConstruction.Value = beforeData.DesignMoneyDocument.ConstructionSummary;
                OutlineOfTheConstruction.PDFSourcePath = originalPath;
                OutlineOfTheConstruction.Page = beforeData.DesignMoneyDocument.Page;
                SuccessConvertPoint++;
            }

            var UnitPrice = new PDFNullableIntElement();
            if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.DesignMoney))
            {
                // TakeOutInt turns the money text into the nullable int value; the value is set
                // only when the text is non-empty.
                UnitPrice.Value = beforeData.DesignMoneyDocument.DesignMoney.TakeOutInt();
                UnitPrice.PDFSourcePath = originalPath;
                UnitPrice.Page = beforeData.DesignMoneyDocument.Page;
                SuccessConvertPoint++;
            }

            var ConsumeTax = new PDFNullableIntElement();
            if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ConsumptionTax))
            {
                // The tax is converted the same way as the price and counts separately.
                ConsumeTax.Value = beforeData.DesignMoneyDocument.ConsumptionTax.TakeOutInt();
                ConsumeTax.PDFSourcePath = originalPath;
                ConsumeTax.Page = beforeData.DesignMoneyDocument.Page;
                SuccessConvertPoint++;
            }

            // Argument positions are fixed by the OverViewEntity constructor. The fourth argument
            // is always false, and SuccessReadPage passes through unchanged. The nulls and fresh
            // empty elements fill slots that these documents do not provide.
            OverViewData = new OverViewEntity(
                originalPath,
                beforeData.SuccessReadPage,
                isTenzai,
                false,
                new PDFStringElement(),
                new PDFStringElement(),
                new PDFNullableIntElement(),
                new PDFStringElement(),
                new PDFStringElement(),
                new PDFStringElement(),
                new PDFStringElement(),
                ConstructionPersonInCharge,
                ConstructionName,
                ConstructionSites,
                new PDFStringElement(),
                OutlineOfTheConstruction,
                CauseOfTheConstruction,
                UnitPrice,
                new PDFNullableIntElement(),
                ConsumeTax,
                null,
                null,
                ConstructionPeriod,
                null,
                new PDFStringElement(),
                null,
                new PDFStringElement(),
                null,
                null,
                new PDFStringElement(),
                new PDFStringElement(),
                new PDFStringElement()
                );
        }

        /// <summary>
        /// Ranges from 0 to 10: one for the IsTenzai flag plus one for each of the nine fields that
        /// can be filled.
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// Always set by the constructor, so it is never null afterwards.
        /// </summary>
        public OverViewEntity OverViewData { get; private set; }
    }
}
