/*
 * Read-only results of one parse of a converted XML: its format, source path, overview, combine
 * type and the sequences of extracted entities.
 */
using Privizo.Types;
using System.Collections.Generic;
using XMLParserLibrary.Entities;
using XMLParserLibrary.FormatCheckers;

namespace XMLParserLibrary.Interfaces
{
    /// <summary>
    /// AHPDFのXMLから変換を行うパーサー
    /// </summary>
    public interface IAHPDFXMLParser
    {
        /// <summary>
        /// Every member is get-only, so consumers can read the results but not set them.
        /// </summary>
        int ParsePoint { get; }
        FormatKind.FormatKinds FormatKind { get; }
        string OriginalPath { get; }
        OverViewEntity OverViewData { get; }
        CombineType CombineType { get; }
        IEnumerable<ExpenseValueEntity> Expenses { get; }
        IEnumerable<UchiwakeEntity> UchiwakeDatas { get; }
        IEnumerable<DaikahyouEntity> DaikahyouDatas { get; }
        IEnumerable<TourokutankaEntity> TourokutankaDatas { get; }
        IEnumerable<SekisanSuuryoEntity> SekisanSuuryoDatas { get; }
        IEnumerable<KanrihikubunEntity> KanrihikubunDatas { get; }
    }
}
