/*
 * Converts the data held by an AHPDFXMLRentarixDobokuReader into entity objects. All the work
 * happens inside each class's constructor, so callers construct a converter and then read its
 * result properties, which are never changed afterwards. The unit price converter builds one
 * TourokutankaEntity for each named row. The overview converter builds one OverViewEntity from the
 * reader's title document and design money document. Each converter also counts the values it
 * filled in SuccessConvertPoint, and each uses its own RentarixDobokuConverterConf instance to
 * supply the marker strings it looks for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Converter
{
    /// <summary>
    /// Builds the list of registered unit price entries, one for each reader row that has a name.
    /// </summary>
    internal class RentarixDobokuDefaultIndividualUnitPricesConverter
    {
        private RentarixDobokuConverterConf ConverterConf { get; } = new RentarixDobokuConverterConf();

        /// <summary>
        /// The property initializer sets SuccessConvertPoint to 0 before this body runs, so each
        /// created entity adds exactly one to it.
        /// </summary>
        internal RentarixDobokuDefaultIndividualUnitPricesConverter(string originalPath, AHPDFXMLRentarixDobokuReader beforeData)
        {
            var datas = new List<TourokutankaEntity>();

            // When IndividualUnitPrices is null or empty, the loop is skipped and
            // IndividualUnitPriceDatas becomes an empty list, never null.
            if (beforeData.IndividualUnitPrices != null && beforeData.IndividualUnitPrices.Any())
            {
                // Rows whose Name is null or empty are dropped silently and are not counted.
                foreach (var item in beforeData.IndividualUnitPrices.Where(x => !string.IsNullOrEmpty(x.Name)))
                {

                    // A blank source price gives an element with IsBlank set and no Value. Text
                    // that is present but cannot be parsed gives Value 0 with IsBlank left unset.
                    // Downstream code can therefore tell a missing price from an unreadable one.
                    var unitPrice = new Elements.ApproximateDoubleElemnt();
                    if (!string.IsNullOrEmpty(item.UnitPrice))
                    {
                        // The text is first normalized with VBReplaceNarrow and then parsed with
                        // double.TryParse, which uses the current culture.
                        if(double.TryParse(Privizo.Common.Format.PrivizoFormating.VBReplaceNarrow(item.UnitPrice), out var value))
                        {
                            unitPrice.Value = value;
                        }
                        else
                        {
                            unitPrice.Value = 0;
                        }
                    }
                    else
                    {

                        unitPrice.IsBlank = true;
                    }

                    // The summaries are copied into a new list, so the entity does not share the
                    // reader's collection. item.Summaries must not be null, because a foreach over
                    // null throws.
                    var summaryLines = new List<string>();
                    foreach (var line in item.Summaries)
                    {
                        summaryLines.Add(line);
                    }

                    // The management information list, its summary and the correction information
                    // are always passed empty or default; this converter never fills them.
                    var attachKanrikuInformations = new List<AttachKanrikuInformationEntity>();
                    var attachKanrikuSummary = string.Empty;
                    var attachTankaHoseiInformation = new AttachTankaHoseiInformationEntity();
                    // True when any summary line, after ReplacePrivizoFormatStringEx normalization,
                    // contains any of the four configured marker strings. With no summary lines,
                    // the result is false.
                    var isAchievementRateOfTwoDaysAWeek =
                        summaryLines.Select(x => Privizo.Common.Format.PrivizoFormating.ReplacePrivizoFormatStringEx(x))
                        .Any(x => x.Contains(ConverterConf.AchievementRateOfTwoDaysAWeek1) ||
                        x.Contains(ConverterConf.AchievementRateOfTwoDaysAWeek2) ||
                        x.Contains(ConverterConf.AchievementRateOfTwoDaysAWeek3) ||
                        x.Contains(ConverterConf.AchievementRateOfTwoDaysAWeek4));

                    // The sixth argument is always an empty string. The page and line numbers are
                    // taken unchanged from the reader row.
                    datas.Add(new TourokutankaEntity(
                        originalPath,
                        item.Page,
                        item.TotalLineNumber,
                        item.PageLineNumber,
                        item.Code,
                        string.Empty,
                        item.Name,
                        item.StandardName,
                        item.QuantityUnit,
                        unitPrice,
                        attachKanrikuSummary,
                        attachKanrikuInformations,
                        summaryLines,
                        attachTankaHoseiInformation,
                        isAchievementRateOfTwoDaysAWeek));
                    SuccessConvertPoint = SuccessConvertPoint + 1;
                }
            }

            // Assigned once, after the loop finishes.
            IndividualUnitPriceDatas = datas;
        }
        public int SuccessConvertPoint { get; private set; } = 0;

        /// <summary>
        /// 新規登録単価
        /// </summary>
        public IEnumerable<TourokutankaEntity> IndividualUnitPriceDatas { get; private set; }
    }

    /// <summary>
    /// Builds the project overview record. The construction code, description and reason come from
    /// DesignMoneyDocument; the date, orderer, name and place come from TitleDocument.
    /// </summary>
    internal class RentarixDobokuDefaultOverViewConverter
    {
        private RentarixDobokuConverterConf ConverterConf { get; } = new RentarixDobokuConverterConf();

        /// <summary>
        /// SuccessConvertPoint counts only the construction code, name, place, place detail,
        /// description and reason, so it ranges from 0 to 6. Filling the design date or the orderer
        /// fields does not add to it.
        /// </summary>
        internal RentarixDobokuDefaultOverViewConverter(string originalPath, AHPDFXMLRentarixDobokuReader beforeData)
        {
            // When TreeDocuments is null, the ?. chain yields null, and the comparison with true
            // turns that into false.
            bool isSekoukasyoBetu = ((beforeData.TreeDocuments?.Any(x => x.IsSekoukasyobetu)) == true);

            // Always passed as false.
            bool isNewProject = false;

            Elements.PDFStringElement constructionCode = new Elements.PDFStringElement();
            // Every element receives its source path and page only when it receives a value. An
            // element left unfilled keeps its defaults.
            if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ConstructionCode))
            {
                constructionCode.Value = beforeData.DesignMoneyDocument.ConstructionCode;
                constructionCode.PDFSourcePath = originalPath;
                constructionCode.Page = beforeData.DesignMoneyDocument.Page;
                SuccessConvertPoint = SuccessConvertPoint + 1;
            }

            Elements.PDFStringElement designYear = new Elements.PDFStringElement();
            Elements.PDFNullableIntElement designMonth = new Elements.PDFNullableIntElement();
            // The length check guarantees at least three characters, so Substring(0, 2) cannot
            // throw and text remains after the first two characters. For example, "123" gives a
            // year of "12".
            if (beforeData.TitleDocument != null &&
                !string.IsNullOrEmpty(beforeData.TitleDocument.DesignDate) &&
                beforeData.TitleDocument.DesignDate.Count() > 2)
            {
                designYear.Value = beforeData.TitleDocument.DesignDate.Substring(0, 2);
                designYear.PDFSourcePath = originalPath;
                designYear.Page = beforeData.TitleDocument.Page;

                // When the date contains ConverterConf.GannenWord, the month is fixed at 1.
                // Otherwise, it comes from Utility.TakeOutInt applied to the whole date string
                // with int.MaxValue as its second argument.
                if (beforeData.TitleDocument.DesignDate.Contains(ConverterConf.GannenWord))
                {
                    designMonth.Value = 1;
                    designMonth.PDFSourcePath = originalPath;
                    designMonth.Page = beforeData.TitleDocument.Page;
                }
                else
                {
                    designMonth.Value = XMLParserLibrary.Core.Utility.TakeOutInt(beforeData.TitleDocument.DesignDate, int.MaxValue);
                    designMonth.PDFSourcePath = originalPath;
                    designMonth.Page = beforeData.TitleDocument.Page;

                }
            }

            // nengetu_1 is never filled and is passed with its defaults.
            Elements.PDFStringElement nengetu_1 = new Elements.PDFStringElement();
            Elements.PDFStringElement hatyumoto_1 = new Elements.PDFStringElement();
            Elements.PDFStringElement hatyumoto_2 = new Elements.PDFStringElement();
            if (beforeData.TitleDocument != null &&
                !string.IsNullOrEmpty(beforeData.TitleDocument.Hatyumoto))
            {
                // The split is on a single space character. "A B" fills both parts, and "A" fills
                // only hatyumoto_1. Three or more pieces, including those made by a double space
                // such as "A  B", fill neither part.
                var spl = beforeData.TitleDocument.Hatyumoto.Split(' ');
                if (spl.Count() == 2)
                {
                    hatyumoto_1.Value = spl[0];
                    hatyumoto_1.PDFSourcePath = originalPath;
                    hatyumoto_1.Page = beforeData.TitleDocument.Page;

                    hatyumoto_2.Value = spl[1];
                    hatyumoto_2.PDFSourcePath = originalPath;
                    hatyumoto_2.Page = beforeData.TitleDocument.Page;
                }
                else if (spl.Count() == 1)
                {
                    hatyumoto_1.Value = spl[0];
                    hatyumoto_1.PDFSourcePath = originalPath;
                    hatyumoto_1.Page = beforeData.TitleDocument.Page;
                }
            }

            // Both jigyomei elements are passed with their defaults.
            Elements.PDFStringElement jigyomei_1 = new Elements.PDFStringElement();
            Elements.PDFStringElement jigyomei_2 = new Elements.PDFStringElement();

            Elements.PDFStringElement hiroinkoji_1 = new Elements.PDFStringElement();
            if (beforeData.TitleDocument != null &&
                !string.IsNullOrEmpty(beforeData.TitleDocument.TitlePageConstructionName))
            {
                // The construction name is taken from the title page.
                hiroinkoji_1.Value = beforeData.TitleDocument.TitlePageConstructionName;
                hiroinkoji_1.PDFSourcePath = originalPath;
                hiroinkoji_1.Page = beforeData.TitleDocument.Page;
                SuccessConvertPoint = SuccessConvertPoint + 1;
            }

            Elements.PDFStringElement basyo_1 = new Elements.PDFStringElement();
            if (beforeData.TitleDocument != null &&
                !string.IsNullOrEmpty(beforeData.TitleDocument.ConstructionPlace))
            {
                basyo_1.Value = beforeData.TitleDocument.ConstructionPlace;
                basyo_1.PDFSourcePath = originalPath;
                basyo_1.Page = beforeData.TitleDocument.Page;
                SuccessConvertPoint = SuccessConvertPoint + 1;
            }

            Elements.PDFStringElement basyo_2 = new Elements.PDFStringElement();
            if (beforeData.TitleDocument != null &&
                !string.IsNullOrEmpty(beforeData.TitleDocument.ConstructionPlaceDetail))
            {
                basyo_2.Value = beforeData.TitleDocument.ConstructionPlaceDetail;
                basyo_2.PDFSourcePath = originalPath;
                basyo_2.Page = beforeData.TitleDocument.Page;
                SuccessConvertPoint = SuccessConvertPoint + 1;
            }

            Elements.PDFStringElement koujigaiyou_2 = new Elements.PDFStringElement();
            if (beforeData.DesignMoneyDocument != null &&
                !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ConstructionDescription))
            {
                koujigaiyou_2.Value = beforeData.DesignMoneyDocument.ConstructionDescription;
                koujigaiyou_2.PDFSourcePath = originalPath;
                koujigaiyou_2.Page = beforeData.DesignMoneyDocument.Page;
                SuccessConvertPoint = SuccessConvertPoint + 1;
            }

            Elements.PDFStringElement teannriyuu_2 = new Elements.PDFStringElement();
            if (beforeData.DesignMoneyDocument != null &&
                !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ConstructionReason))
            {
                teannriyuu_2.Value = beforeData.DesignMoneyDocument.ConstructionReason;
                teannriyuu_2.PDFSourcePath = originalPath;
                teannriyuu_2.Page = beforeData.DesignMoneyDocument.Page;
                SuccessConvertPoint = SuccessConvertPoint + 1;
            }

            // These remaining overview fields are never filled here. The element objects stay at
            // their defaults, and the nullable flags stay null.
            Elements.PDFNullableIntElement hatyuhouhou_1 = new Elements.PDFNullableIntElement();
            Elements.PDFNullableIntElement basyoHoutou = new Elements.PDFNullableIntElement();
            Elements.PDFNullableIntElement basyoZitan = new Elements.PDFNullableIntElement();
            bool? k_P = null;
            bool? k_1_66 = null;
            Elements.PDFStringElement k_1B = new Elements.PDFStringElement();
            bool? kirikae_P = null;
            Elements.PDFStringElement kirikae_1 = new Elements.PDFStringElement();
            bool? kirikae_66 = null;
            Elements.PDFStringElement p_1 = new Elements.PDFStringElement();
            bool? basyo_Hoteiku = null;
            bool? basyo_Zittanku = null;
            Elements.PDFStringElement E_1 = new Elements.PDFStringElement();
            Elements.PDFStringElement E_2 = new Elements.PDFStringElement();
            Elements.PDFStringElement E_3 = new Elements.PDFStringElement();

            // The read page count is copied from the reader's SuccessReadPage, not computed here.
            OverViewData = new OverViewEntity(
                originalPath,
                beforeData.SuccessReadPage,
                isSekoukasyoBetu,
                isNewProject,
                constructionCode,
                designYear,
                designMonth,
                nengetu_1,
                hatyumoto_1,
                hatyumoto_2,
                jigyomei_1,
                jigyomei_2,
                hiroinkoji_1,
                basyo_1,
                basyo_2,
                koujigaiyou_2,
                teannriyuu_2,
                hatyuhouhou_1,
                basyoHoutou,
                basyoZitan,
                k_P,
                k_1_66,
                k_1B,
                kirikae_P,
                kirikae_1,
                kirikae_66,
                p_1,
                basyo_Hoteiku,
                basyo_Zittanku,
                E_1,
                E_2,
                E_3);
        }

        /// <summary>
        /// The value is final once the constructor returns.
        /// </summary>
        public int SuccessConvertPoint { get; private set; } = 0;
        public OverViewEntity OverViewData { get; private set; }
    }
}
