/*
 * Builds one title entity per title page from the converter's page XML, reading fixed bands whose
 * coordinates come from LorrimexKendoKigyotyoReaderConf. For each page it takes the page number
 * and flags a scattered-site estimate when the normalized text of the band from top 170 to bottom
 * 220 contains 点在. It takes the construction name from the band from 230 to 270 and splits the
 * contractor rectangle into code, name and city. The resulting list is exposed through
 * TitleDocuments.
 */
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader
{
    /// <summary>
    /// AH PDF XML 読込み クラス
    /// </summary>
    class LorrimexKendoKigyotyoTitleReader
    {
        internal LorrimexKendoKigyotyoTitleReader(
            IEnumerable<XElement> titleDocumentXElements,
            LorrimexKendoKigyotyoReaderConf conf)
        {
            if (titleDocumentXElements == null ||
                !titleDocumentXElements.Any() ||
                conf == null)
            {
                // Null or empty input, or a missing configuration, leaves TitleDocuments null
                // rather than empty.
                return;
            }

            var titleDocumens = new List<LorrimexKendoKigyotyoTitleDocumentEntity>();

            foreach (var pageXElement in titleDocumentXElements)
            {
                var page = AHPDFXMLReaderCore.GetXElementPage(pageXElement);

                var tenzaiRun =
                    PrivizoFormating.ReplacePrivizoFormatStringEx(
                        AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(
                            pageXElement,
                            t: conf.Tenzai_t,
                            b: conf.Tenzai_b)
                        );
                // A null or empty band counts as not scattered, and Contains is never called on
                // it.
                var isTenzai = !string.IsNullOrEmpty(tenzaiRun) && tenzaiRun.Contains(conf.TenzaiWord);

                var constructionName = 
                    PrivizoFormating.ReplacePrivizoFormatStringEx(
                        AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(
                            pageXElement,
                            t: conf.TitlePageConstructionName_t,
                            b: conf.TitlePageConstructionName_b)
                        );

                // f.特定領域

                // 受注者情報
                var hattyu = AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_AreaSplit_targetXML(
                        pageXElement,
                        l: conf.HattyumotoInformation_l,
                        t: conf.HattyumotoInformation_t,
                        r: conf.HattyumotoInformation_r,
                        b: conf.HattyumotoInformation_b
                    ).ToArray();

                // The contractor rectangle must split into exactly three pieces, read in order as
                // code, name and city. Two or four pieces, for example, give three empty strings
                // rather than a partial result.
                var (nameCode, name, addressCity)
                    = hattyu.Count() == 3 ?
                        (hattyu[0], hattyu[1], hattyu[2])
                        : (string.Empty, string.Empty, string.Empty);
                
                titleDocumens.Add(new LorrimexKendoKigyotyoTitleDocumentEntity(
                    page: page,
                    isTenzai: isTenzai,
                    titlePageConstructionName: constructionName,
                    hatyumoto1: nameCode,
                    hatyumoto2: name,
                    telephoneNumber: addressCity));
            }

            this.TitleDocuments = titleDocumens;
        }

        internal IEnumerable<LorrimexKendoKigyotyoTitleDocumentEntity> TitleDocuments { get; }
    }
}
