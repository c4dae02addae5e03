/*
 * Turns parsed tree rows and summary strings into the pieces the converter needs.
 * GetKeihiZoneTotalLineNumbers finds every row whose name contains an expense-section word and
 * collects TotalLineNumbers from that row up to the next row of the same Level.
 * GetSummaryInformations walks summary strings in order and sorts each one into total-line
 * indexes, management classes, a code word, a unit-price correction or a memo. Both methods keep
 * no state, so results depend only on their arguments and the helpers they call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Privizo.Common.Format;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Common;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Converter
{
    internal static class MimenixDobokuConverterUtility
    {
        internal static IEnumerable<int> GetKeihiZoneTotalLineNumbers (IEnumerable<MimenixDobokuTreeDocumentEntity> readTreeDocumentElements, string[] keihiZoneWords )
        {
            var resultList = new List<int>();

            // 経費欄に存在するTotalLineNumberの配列の作成
            foreach ( var inKeihiZonwWordLine in readTreeDocumentElements.Where( x => !string.IsNullOrEmpty(x.Name)
                                                                                                && keihiZoneWords.Any(y => x.Name.Contains(y))) )
            {
                // 経費欄の行より後にある同じ階層の行を取得
                var nextLevel0ReadTreeDocuments = readTreeDocumentElements.Where( x => x.TotalLineNumber > inKeihiZonwWordLine.TotalLineNumber && x.Level == inKeihiZonwWordLine.Level );

                // (探索対象がない場合) 経費欄に存在する1つ目のTotalLineNumberを格納する
                if ( nextLevel0ReadTreeDocuments == null || !nextLevel0ReadTreeDocuments.Any() )
                {
                    // Skips the marker's own line when an earlier span already covered it.
                    if ( !resultList.Any( x => x == inKeihiZonwWordLine.TotalLineNumber ) )
                    {
                        resultList.Add( inKeihiZonwWordLine.TotalLineNumber );
                    }
                }
                // (探索対象がある場合) 経費欄に存在する1つ目のTotalLineNumberと次の同じ階層の行のTotalLineNumberの間のTotalLineNumberを格納する
                else
                {
                    // The chosen sibling ends a half-open span: the marker line is included and
                    // the sibling's line is not.
                    var nextLevel0ReadTreeDocument = nextLevel0ReadTreeDocuments.Where(x => x.TotalLineNumber == nextLevel0ReadTreeDocuments.Min(y => y.TotalLineNumber)).First();

                    // The predicate checks resultList as rows are added, so lines shared by
                    // overlapping spans appear only once.
                    resultList.AddRange
                    (
                        readTreeDocumentElements.Where( x => x.TotalLineNumber >= inKeihiZonwWordLine.TotalLineNumber
                                                                    && x.TotalLineNumber < nextLevel0ReadTreeDocument.TotalLineNumber
                                                                    && !resultList.Any(y => y == x.TotalLineNumber)
                                                                    ).Select( x => x.TotalLineNumber )
                    );
                }
            }

            return resultList;
        }

        /// <summary>
        /// Returns, in this order: integers from bracketed lists, management-class entries, a
        /// correction list, the last code word found, memo lines, and the unit-price correction
        /// state. Later lines overwrite codeWord and the correction, so only the last of each
        /// survives.
        /// </summary>
        internal static (List<int> deletedSummaryLines, List<AttachKanrikuInformationEntity> kanrikuInformations, List<HoseiInformation> confirmHoseiInformations, string nameSpaceCode, List<string> summaryLines, AttachTankaHoseiInformationEntity attachTankaHoseiInformationEntity) GetSummaryInformations( IEnumerable<string> summaries, string syozappiSyuukeiMark, char syozappiSyuukeiSplitMark, string summaryKanrikuRegexPattern, string summaryCodeWordRegexPattern, string japaneseRegexPattern, string summaryTankaHosei, string syozappiRituMark, string syozappiRituUnitMark, string tankaHoseiDivisionMark )
        {
            var syozappiList = new List<int>();
            var kanrikuList = new List<AttachKanrikuInformationEntity>();
            var hoseiList = new List<HoseiInformation>();
            var codeWord = string.Empty;
            var memoList = new List<string>();
            var tankaHoseiInformation = new AttachTankaHoseiInformationEntity();

            // 摘要を変換
            foreach ( var summary in summaries )
            {
                // 個別経費等の補足情報にて改行修飾(\\RN)があるため、改行を戻す
                var summaryLine = PrivizoFormating.ReplacePrivizoFormatStringEx( summary );
                // Lines that come back empty after reformatting are skipped before any pattern is
                // tried.
                if ( string.IsNullOrEmpty( summaryLine ) ) continue;

                // 総数量出力欄・総数量積上欄に対する処理 ex.(必要に応じ分可能) [0,3,4][1,2]
                if ( Regex.IsMatch( summaryLine, syozappiSyuukeiMark ) )
                {
                    // Example: "[0,3,4][1,2]" splits into bracket marks and contents; only parts
                    // that parse as int add values, giving 0, 3, 4, 1 and 2.
                    var syouzappiResults = Regex.Split( summaryLine, syozappiSyuukeiMark );
                    foreach ( var syouzappiResult in syouzappiResults )
                    {
                        foreach ( var item in syouzappiResult.Split( syozappiSyuukeiSplitMark ) )
                        {
                            if ( int.TryParse( item, out int value ) )
                            {
                                syozappiList.Add( value );
                            }
                        }
                    }

                    // Strips the matched bracket text so the rest of the line can be classified
                    // below; a line that held nothing else stops here.
                    summaryLine = Regex.Replace( summaryLine, syozappiSyuukeiMark, "" );
                    if ( string.IsNullOrEmpty(summaryLine) ) continue;
                }

                // 管理区分に対する処理
                if ( Regex.IsMatch( summaryLine, summaryKanrikuRegexPattern ) )
                {
                    // A management-class line is stored whole and goes no further, so it can never
                    // also become a code word, correction or memo.
                    kanrikuList.Add( new AttachKanrikuInformationEntity( true, summaryLine ) );
                }
                else
                {
                    // 単価補正の付属情報に対する処理
                    if ( Regex.IsMatch( summaryLine, summaryCodeWordRegexPattern ) )
                    {
                        var code = Regex.Match( summaryLine, summaryCodeWordRegexPattern ).Value;
                        // Only a parenthesised token with no Japanese character counts, such as
                        // "(A1)", and it is kept with its parentheses. It is cut from the line,
                        // and a line that held only the code stops here.
                        if ( !Regex.IsMatch(code, japaneseRegexPattern) )
                        {
                            codeWord = code;
                            summaryLine = summaryLine.Replace( code, "" );

                            if ( string.IsNullOrEmpty(summaryLine) ) continue;
                        }
                    }

                    // 単価補正に対する処理
                    if ( Regex.IsMatch( summaryLine, summaryTankaHosei) )
                    {
                        // A line containing the correction word sets IsSelected and replaces any
                        // earlier correction with the one parsed from this line.
                        tankaHoseiInformation.IsSelected = true;
                        tankaHoseiInformation.ConfirmTankaHoseiInformation = ConverterUtility.GetTankaHosei ( summaryLine, syozappiRituMark, tankaHoseiDivisionMark, syozappiRituUnitMark );
                    }

                    else
                    {
                        // Everything not claimed above, including text left after removing
                        // brackets or a code word, becomes a memo in input order.
                        memoList.Add( summaryLine );
                    }
                }
            }

            return ( syozappiList, kanrikuList, hoseiList, codeWord, memoList, tankaHoseiInformation );
        }
    }
}
