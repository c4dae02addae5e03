/*
 * Builds one project overview from the reader's title pages, conditions record and design-money
 * page, all inside the constructor, so OverViewData and SuccessConvertPoint are read afterward.
 * Each field is filled from a fixed source, or from a ranked list of sources where the first with
 * non-empty text wins. A filled field copies that text, originalPath, and the page of the source
 * it came from. SuccessConvertPoint rises by one for the correction flag and for each filled
 * field, so it ranges from 0 to 10; for example, a reader with only a conditions record holding
 * number, name and sites gives 3. Fields with no source stay as freshly created empty elements,
 * and every overview slot this reader cannot supply receives a new empty element or null.
 */
using System;
using System.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Converter
{
    /// <summary>
    /// Holds no state beyond the two properties the constructor sets once; a null beforeData throws
    /// at the first property access, because only its sub-documents are null-checked.
    /// </summary>
    class LorrimexKendoKigyotyoDefaultOverViewConverter
    {


        /// <summary>
        /// コンストラクタ
        /// </summary>
        internal LorrimexKendoKigyotyoDefaultOverViewConverter(string originalPath, AHPDFXMLLorrimexKendoKigyotyoReader beforeData)
        {
            // 訂正の有無
            bool correctionFlg = false;

            // 訂正の有無の判定
            if (beforeData.TitleDocuments != null && beforeData.TitleDocuments.Any(n => n.IsTenzai))
            {
                // 一つでも訂正があれば変更
                correctionFlg = true;
                // The correction flag counts as a converted item, so a document with any IsTenzai
                // title page scores one point even when no field is filled.
                SuccessConvertPoint++;
            }
            else
            {
                // Reached both when TitleDocuments is null and when no title page has IsTenzai
                // set; neither case adds a point.
                correctionFlg = false;
            }

            // 工事番号セット
            PDFStringElement constructionNumber = new PDFStringElement();
            
            // The construction number has a single source, the conditions record; when that is
            // missing, the element stays empty.
            if (beforeData.ConditionsRecord != null && !string.IsNullOrEmpty(beforeData.ConditionsRecord.ConstructionNumber))
            {
                constructionNumber.Value = beforeData.ConditionsRecord.ConstructionNumber;
                constructionNumber.PDFSourcePath = originalPath;
                constructionNumber.Page = beforeData.ConditionsRecord.Page;
                // 成功数追加
                SuccessConvertPoint++;
            }

            // 工事名セット
            PDFStringElement constructionName = new PDFStringElement();

            // The name is taken from the conditions record first, then the design-money page, then
            // the first title page; only the chosen branch counts, so the name adds at most one
            // point.
            if (beforeData.ConditionsRecord != null && !string.IsNullOrEmpty(beforeData.ConditionsRecord.ConstructionName))
            {
                constructionName.Value = beforeData.ConditionsRecord.ConstructionName;
                constructionName.PDFSourcePath = originalPath;
                constructionName.Page = beforeData.ConditionsRecord.Page;
                // 成功数追加
                SuccessConvertPoint++;
            }
            else if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ConstructionName))
            {
                constructionName.Value = beforeData.DesignMoneyDocument.ConstructionName;
                constructionName.PDFSourcePath = originalPath;
                // Page comes from whichever document supplied the value, so the pages recorded for
                // different fields can differ.
                constructionName.Page = beforeData.DesignMoneyDocument.Page;
                // 成功数追加
                SuccessConvertPoint++;
            }
            else if (beforeData.TitleDocuments != null && beforeData.TitleDocuments.Any() && !string.IsNullOrEmpty(beforeData.TitleDocuments.First().TitlePageConstructionName))
            {
                // Only the first title page is consulted; a name on a later title page is never
                // used.
                constructionName.Value = beforeData.TitleDocuments.First().TitlePageConstructionName;
                constructionName.PDFSourcePath = originalPath;
                constructionName.Page = beforeData.TitleDocuments.First().Page;
                // 成功数追加
                SuccessConvertPoint++;
            }

            // 工事場所セット
            PDFStringElement constructionSites = new PDFStringElement();

            // Sites fall back from the conditions record to the design-money page and have no
            // title-page source.
            if (beforeData.ConditionsRecord != null && !string.IsNullOrEmpty(beforeData.ConditionsRecord.ConstructionSites))
            {
                constructionSites.Value = beforeData.ConditionsRecord.ConstructionSites;
                constructionSites.PDFSourcePath = originalPath;
                constructionSites.Page = beforeData.ConditionsRecord.Page;
                // 成功数追加
                SuccessConvertPoint++;
            }
            else if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ConstructionSites))
            {
                constructionSites.Value = beforeData.DesignMoneyDocument.ConstructionSites;
                constructionSites.PDFSourcePath = originalPath;
                constructionSites.Page = beforeData.DesignMoneyDocument.Page;
                // 成功数追加
                SuccessConvertPoint++;
            }

            // 電話番号セット
            PDFStringElement telephoneNumber = new PDFStringElement();

            // The telephone number comes only from the first title page, even when later title
            // pages carry one.
            if (beforeData.TitleDocuments != null && beforeData.TitleDocuments.Any() && !string.IsNullOrEmpty(beforeData.TitleDocuments.First().TelephoneNumber))
            {
                telephoneNumber.Value = beforeData.TitleDocuments.First().TelephoneNumber;
                telephoneNumber.PDFSourcePath = originalPath;
                telephoneNumber.Page = beforeData.TitleDocuments.First().Page;
                // 成功数追加
                SuccessConvertPoint++;
            }

            // 工期セット
            PDFStringElement constructionPeriod = new PDFStringElement();

            // Period, reason, summary, amount and tax come only from the design-money page, so a
            // null DesignMoneyDocument leaves all five of these fields empty.
            if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ConstructionPeriod))
            {
                constructionPeriod.Value = beforeData.DesignMoneyDocument.ConstructionPeriod;
                constructionPeriod.PDFSourcePath = originalPath;
                constructionPeriod.Page = beforeData.DesignMoneyDocument.Page;
                // 成功数追加
                SuccessConvertPoint++;
            }

            // 工事理由
            PDFStringElement constructionReason = new PDFStringElement();

            if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ReasonForConstruction))
            {
                constructionReason.Value = beforeData.DesignMoneyDocument.ReasonForConstruction;
                constructionReason.PDFSourcePath = originalPath;
                constructionReason.Page = beforeData.DesignMoneyDocument.Page;
                // 成功数追加
                SuccessConvertPoint++;
            }

            // 工事概要
            PDFStringElement constructionSummary = new PDFStringElement();

            if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ConstructionSummary))
            {
                constructionSummary.Value = beforeData.DesignMoneyDocument.ConstructionSummary;
                constructionSummary.PDFSourcePath = originalPath;
                constructionSummary.Page = beforeData.DesignMoneyDocument.Page;
                // 成功数追加
                SuccessConvertPoint++;
            }
 
            // 設計金額
            PDFNullableIntElement designAmount = new PDFNullableIntElement();

            if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.DesignMoney))
            {
                // The point is counted whenever the text is non-empty, whatever integer
                // Utility.TakeOutInt returns for it; int.MaxValue is passed as its second
                // argument.
                designAmount.Value = Utility.TakeOutInt(beforeData.DesignMoneyDocument.DesignMoney,int.MaxValue);
                designAmount.PDFSourcePath = originalPath;
                designAmount.Page = beforeData.DesignMoneyDocument.Page;
                // 成功数追加
                SuccessConvertPoint++;
            }

            // 消費税
            PDFNullableIntElement Tax = new PDFNullableIntElement();

            if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.ConsumptionTax))
            {
                // Handled the same way as the design amount: the count depends only on the tax
                // text being non-empty.
                Tax.Value = Utility.TakeOutInt(beforeData.DesignMoneyDocument.ConsumptionTax,int.MaxValue);
                Tax.PDFSourcePath = originalPath;
                Tax.Page = beforeData.DesignMoneyDocument.Page;
                // 成功数追加
                SuccessConvertPoint++;
            }



            // 何もセット出来ない項目


            OverViewData = new OverViewEntity(
                                        originalPath,
                                        beforeData.SuccessReadPage,
                                        correctionFlg,
                                        false,
                                        constructionNumber,
                                        new PDFStringElement(),
                                        new PDFNullableIntElement(),
                                        new PDFStringElement(),
                                        new PDFStringElement(),
                                        new PDFStringElement(),
                                        new PDFStringElement(),
                                        telephoneNumber,
                                        constructionName,
                                        constructionSites,
                                        new PDFStringElement(),
                                        constructionSummary,
                                        constructionReason,
                                        designAmount,
                                        new PDFNullableIntElement(),
                                        Tax,
                                        null,
                                        null,
                                        constructionPeriod,
                                        null,
                                        new PDFStringElement(),
                                        null,
                                        new PDFStringElement(),
                                        null,
                                        null,
                                        new PDFStringElement(),
                                        new PDFStringElement(),
                                        new PDFStringElement());


        }


        /// <summary>
        ///  概要情報の構造体
        /// </summary>
        public OverViewEntity OverViewData { get; private set; }

        /// <summary>
        ///  成功した項目数
        /// </summary>
        public int SuccessConvertPoint { get; private set; } = 0;
    }
}
