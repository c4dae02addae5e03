/*
 * Reads correction coefficients from fixed-layout strings and answers structural questions about a
 * flat list of estimate lines. The two coefficient parsers check exact-length patterns and copy
 * the first five characters into a confirm-correction object, unless that value is 1.000. The
 * hierarchy helpers treat the lines as a tree that is encoded only by Level and TotalLineNumber. A
 * parent is the nearest earlier line one level up, and the children are the next-level lines that
 * come before the next sibling. The ancestor walk repeats the parent lookup, and the descendant
 * walk repeats the child lookup. The breakdown and link tests add keyword checks from the
 * converter configuration to these walks, and the rounding helper writes the first matching
 * keyword onto a unit-price correction entity.
 */
using Privizo.Common.Format;
using Privizo.Elements;
using Privizo.Elements.Bases;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Converter
{
    /// <summary>
    /// Every member is static and keeps no state, so callers can use them in any order. The
    /// hierarchy helpers rescan the whole collection on each call instead of building an index.
    /// </summary>
    internal class RentarixDobokuConverterUtility
    {
        /// <summary>
        /// Returns an unset AttachConfirmHoseiInformation for blank or malformed text. Otherwise it
        /// returns one whose ConfirmHoseiInformationCoefficient is set only when the coefficient is
        /// not 1.000, so a neutral coefficient and an unrecognised string give objects in the same
        /// state.
        /// </summary>
        internal static AttachConfirmHoseiInformation GetPriceTableAttachConfirmHoseiInformation(string originalText)
        {
            // Accepts exactly fifteen characters in this order: a digit, a point, three digits, a
            // dash, six digits, a point and two digits. For example, 1.050-123456.78 matches.
            bool IsMatchingFormat(string o)
            {
                if (o.Count() != 15)
                {
                    return false;
                }

                // Index 5 accepts three dash characters: the ASCII hyphen, the horizontal bar and
                // the full-width hyphen-minus. char.IsDigit also accepts other Unicode decimal
                // digits, including full-width ones.
                if (!(char.IsDigit(o[0])
                    && o[1] == '.'
                    && char.IsDigit(o[2])
                    && char.IsDigit(o[3])
                    && char.IsDigit(o[4])
                    && (o[5] == '-'
                        || o[5] == '―'
                        || o[5] == '－'))) return false;

                return char.IsDigit(o[6])
                    && char.IsDigit(o[7])
                    && char.IsDigit(o[8])
                    && char.IsDigit(o[9])
                    && char.IsDigit(o[10])
                    && char.IsDigit(o[11])
                    && o[12] == '.'
                    && char.IsDigit(o[13])
                    && char.IsDigit(o[14]);
            }

            if (string.IsNullOrEmpty(originalText) || string.IsNullOrWhiteSpace(originalText))
            {
                return new AttachConfirmHoseiInformation();
            }

            // The length and pattern test runs on the result of ReplacePrivizoFormatStringEx, not on
            // the raw text. The null and whitespace guard above is the only check made on the raw
            // input.
            var text = originalText.ReplacePrivizoFormatStringEx();
            if (IsMatchingFormat(text))
            {
                // The first five characters are the coefficient. For 1.050-123456.78 this gives
                // 1.050, which is stored as text. The rest of the string is validated but not
                // kept, and the ordinal comparison skips only the literal 1.000.
                var hosysuC0 = text.Substring(0, 5);
                var confirmHosei = new AttachConfirmHoseiInformation();
                if (hosysuC0 != "1.000")
                {
                    confirmHosei.ConfirmHoseiInformationCoefficient = hosysuC0;
                }
                return confirmHosei;
            }
            else
            {
                return new AttachConfirmHoseiInformation();
            }
        }

        internal static AttachConfirmHoseiInformation GetDataListAttachConfirmHoseiInformation(string originalText)
        {
            // Has the same contract as the price-table variant, but accepts exactly eleven
            // characters: a digit, a point, five digits, one of the three dashes and three digits.
            // For example, 1.05000-123 matches.
            bool IsMatchingFormat(string o)
            {
                if (o.Count() != 11)
                {
                    return false;
                }

                if (!(char.IsDigit(o[0])
                    && o[1] == '.'
                    && char.IsDigit(o[2])
                    && char.IsDigit(o[3])
                    && char.IsDigit(o[4])
                    && char.IsDigit(o[5])
                    && char.IsDigit(o[6])
                    && (o[7] == '-'
                        || o[7] == '―'
                        || o[7] == '－'))) return false;

                return char.IsDigit(o[8])
                    && char.IsDigit(o[9])
                    && char.IsDigit(o[10]);
            }

            if (string.IsNullOrEmpty(originalText) || string.IsNullOrWhiteSpace(originalText))
            {
                return new AttachConfirmHoseiInformation();
            }

            var text = originalText.ReplacePrivizoFormatStringEx();
            if (IsMatchingFormat(text))
            {
                // Only the integer digit, the point and the first three of the five decimals are
                // taken. 1.05000-123 gives 1.050, while 1.00040-123 gives 1.000 and so leaves the
                // coefficient unset.
                var hosysuC0 = text.Substring(0, 5);
                var confirmHosei = new AttachConfirmHoseiInformation();
                if (hosysuC0 != "1.000")
                {
                    confirmHosei.ConfirmHoseiInformationCoefficient = hosysuC0;
                }
                return confirmHosei;
            }
            else
            {
                return new AttachConfirmHoseiInformation();
            }
        }

        /// <summary>
        /// Decides whether a line counts as a breakdown. The checks run in order and the first one
        /// that holds returns true. They are: a level of zero or below; no non-blank summary; no
        /// parent line; or a summary holding OptionInputWord or a title-number word while no
        /// ancestor's summary holds a title-number word.
        /// </summary>
        internal static bool IsDataListUchiwake(IEnumerable<RentarixDobokuDataList> dataLists, RentarixDobokuDataList targetDataList, RentarixDobokuConverterConf conf)
        {
            if (targetDataList.Level <= 0)
            {
                return true;
            }

            if (!targetDataList.Summaries.Any() || targetDataList.Summaries.All(x => string.IsNullOrEmpty(x) || string.IsNullOrWhiteSpace(x)))
            {
                return true;
            }

            // Suppose a level-2 line has no earlier level-1 line. It then has no parent and counts
            // as a breakdown, even though its level is positive.
            if (GetParentDataList(dataLists, targetDataList) == null)
            {
                return true;
            }

            // string.Contains throws on a null argument, so OptionInputWord and both title-number
            // words must be set in conf.
            if (targetDataList.Summaries.Any(x => x.Contains(conf.OptionInputWord) || x.Contains(conf.TitleNumberCodeWord1) || x.Contains(conf.TitleNumberCodeWord2)))
            {
                // Ancestors are tested only for the title-number words, not for OptionInputWord. A
                // matching line whose ancestors carry only OptionInputWord is still a breakdown,
                // but one nested under a title-number line is not.
                if (!GetAncestorDataList(dataLists, targetDataList).Any(x => x.Summaries.Any(g => g.Contains(conf.TitleNumberCodeWord1) || g.Contains(conf.TitleNumberCodeWord2))))
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns the ancestors nearest first: the parent, then the grandparent, and so on. Each
        /// step looks one level lower than the last, so the walk ends once no earlier line has the
        /// next lower level.
        /// </summary>
        internal static IEnumerable<RentarixDobokuDataList> GetAncestorDataList(IEnumerable<RentarixDobokuDataList> dataLists, RentarixDobokuDataList targetDataList)
        {
            var resultList = new List<RentarixDobokuDataList>();
            RecursiveGetParent(dataLists, targetDataList, resultList);
            return resultList;

            void RecursiveGetParent(IEnumerable<RentarixDobokuDataList> m, RentarixDobokuDataList n, List<RentarixDobokuDataList> list)
            {
                var parentDataList = GetParentDataList(m, n);
                if (parentDataList != null)
                {
                    list.Add(parentDataList);
                    RecursiveGetParent(m, parentDataList, list);
                }
            }
        }
        internal static RentarixDobokuDataList GetParentDataList(IEnumerable<RentarixDobokuDataList> dataLists, RentarixDobokuDataList targetDataList)
        {
            // The query is deferred, and Any, Max and First each enumerate it again, so dataLists
            // must yield the same items on every read. If two candidates share the maximum number,
            // First picks the earlier one in dataLists.
            var parents = dataLists.Where(x => x.TotalLineNumber < targetDataList.TotalLineNumber && x.Level == targetDataList.Level - 1);

            if (!parents.Any())
            {
                return null;
            }

            var resultTotalLineNumber = parents.Max(x => x.TotalLineNumber);
            return parents.First(x => x.TotalLineNumber == resultTotalLineNumber);
        }

        /// <summary>
        /// Returns the lines exactly one level deeper that come after the target and before the
        /// next line at the target's level, or up to the end if no such line follows. With 10
        /// (level 1), 11 (level 2), 12 (level 3), 13 (level 2) and 14 (level 1), the children of 10
        /// are 11 and 13.
        /// </summary>
        internal static IEnumerable<RentarixDobokuDataList> GetChildrenDataList(IEnumerable<RentarixDobokuDataList> dataLists, RentarixDobokuDataList targetDataList)
        {
            var nextSameLevelDataLists = dataLists.Where(x => x.Level == targetDataList.Level && x.TotalLineNumber > targetDataList.TotalLineNumber);
            if (nextSameLevelDataLists.Any())
            {
                // The boundary number is computed now. The returned sequence, however, is a
                // deferred query that runs each time the caller enumerates it.
                var nextSameLevelTotalLineNumber = nextSameLevelDataLists.Min(x => x.TotalLineNumber);
                return dataLists.Where(x => x.TotalLineNumber > targetDataList.TotalLineNumber && x.TotalLineNumber < nextSameLevelTotalLineNumber && x.Level == targetDataList.Level + 1);
            }

            return dataLists.Where(x => x.TotalLineNumber > targetDataList.TotalLineNumber && x.Level == targetDataList.Level + 1);
        }

        /// <summary>
        /// Returns true if the line or any line below it has a summary that contains a title-number
        /// word, or a summary for which IsNotIncludeJapanese is true. After the self test it
        /// recurses depth-first through the children, and Any stops at the first subtree that
        /// matches. The recursion ends because every child lies after its parent.
        /// </summary>
        internal static bool IsSelfOrDescendantsLinkDataList(IEnumerable<RentarixDobokuDataList> dataLists, RentarixDobokuDataList targetDataList, RentarixDobokuConverterConf conf)
        {

            if (targetDataList.Summaries.Any(x => x.Contains(conf.TitleNumberCodeWord1) || x.Contains(conf.TitleNumberCodeWord2))
                || targetDataList.Summaries.Any(x => x.IsNotIncludeJapanese()))
            {
                return true;
            }

            // A line with no summaries passes the self test without a match and is judged only by
            // its children. A leaf with no match returns false.
            var childrenDateLists = GetChildrenDataList(dataLists, targetDataList);
            if (childrenDateLists.Any() && childrenDateLists.Any(x => IsSelfOrDescendantsLinkDataList(dataLists, x, conf)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the smallest TotalLineNumber among lines whose non-blank Name contains any of
        /// the ExpenseAreaNameWords. If no name matches, int.MaxValue is returned, so every line
        /// lies before the boundary.
        /// </summary>
        internal static int GetFirstExpenseAreaTotalLineNumber(IEnumerable<RentarixDobokuDataList> readTreeDocumentElements, RentarixDobokuConverterConf conf)
        {
            //経費区分情報で最初に出てくる文言を含むTOTAL_LINE_NUMBERを取得を試みる
            return readTreeDocumentElements
                .Where(x => !string.IsNullOrEmpty(x.Name) && !string.IsNullOrWhiteSpace(x.Name) && conf.ExpenseAreaNameWords.Any(y=> x.Name.Contains(y)))
                .Select(x=>x.TotalLineNumber).DefaultIfEmpty(int.MaxValue).Min();
        }

        /// <summary>
        /// Writes the first rounding keyword found in originalText onto tankaHosei. If no keyword
        /// is found, the entity is left untouched, including IsRoundSetting. The keywords are
        /// matched as ordinal substrings in a fixed order, so an earlier keyword wins if the text
        /// holds two or one keyword contains another. originalText must be non-null, and the
        /// IsYenStop, IsSignificantDigits, SignificantDigitsLength and RoundLength elements must
        /// already exist, because only their Value is assigned.
        /// </summary>
        internal static void SetTankaHoseiRoundSetting(AttachTankaHoseiInformationEntity tankaHosei,
            RentarixDobokuConverterConf conf,
            string originalText)
        {
            if (originalText.Contains(conf.TankaHoseiRoundSettingWordC3))
            {
                //四捨五入（３ケタ）する
                tankaHosei.IsRoundSetting = true;
                // The significant-digit branches turn yen-stop off and significant digits on, then
                // store a digit count of 3 or 4 and a new method element. RoundLength and
                // RoundMethod keep their previous values.
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = true;
                tankaHosei.SignificantDigitsLength.Value = 3;
                tankaHosei.SignificantDigitsMethod = new SignificantDigitsMethodElement(RoundMethodType.Rounding);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordC4))
            {
                //四捨五入（４ケタ）する
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = true;
                tankaHosei.SignificantDigitsLength.Value = 4;
                tankaHosei.SignificantDigitsMethod = new SignificantDigitsMethodElement(RoundMethodType.Rounding);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordU3))
            {
                //切り上げ（３ケタ）する
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = true;
                tankaHosei.SignificantDigitsLength.Value = 3;
                tankaHosei.SignificantDigitsMethod = new SignificantDigitsMethodElement(RoundMethodType.RoundUp);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordU4))
            {
                //切り上げ（４ケタ）する
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = true;
                tankaHosei.SignificantDigitsLength.Value = 4;
                tankaHosei.SignificantDigitsMethod = new SignificantDigitsMethodElement(RoundMethodType.RoundUp);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordP3))
            {
                //切り捨て（３ケタ）する
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = true;
                tankaHosei.SignificantDigitsLength.Value = 3;
                // In every family, the C, U and P letters in the keyword names map to
                // RoundMethodType.Rounding, RoundUp and TruncateFractions.
                tankaHosei.SignificantDigitsMethod = new SignificantDigitsMethodElement(RoundMethodType.TruncateFractions);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordP4))
            {
                //切り捨て（４ケタ）する
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = true;
                tankaHosei.SignificantDigitsLength.Value = 4;
                tankaHosei.SignificantDigitsMethod = new SignificantDigitsMethodElement(RoundMethodType.TruncateFractions);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordFC0))
            {
                //小数点第0位で四捨五入する
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                // The decimal-place branches turn off both yen-stop and significant digits and use
                // RoundLength and RoundMethod instead. The trailing digit 0 to 3 of the keyword
                // name is the RoundLength written.
                tankaHosei.IsSignificantDigits.Value = false;
                tankaHosei.RoundLength.Value = 0;
                tankaHosei.RoundMethod = new RoundMethodElement(RoundMethodType.Rounding);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordFC1))
            {
                //小数点第1位で四捨五入する
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = false;
                tankaHosei.RoundLength.Value = 1;
                tankaHosei.RoundMethod = new RoundMethodElement(RoundMethodType.Rounding);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordFC2))
            {
                //小数点第2位で四捨五入する
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = false;
                tankaHosei.RoundLength.Value = 2;
                tankaHosei.RoundMethod = new RoundMethodElement(RoundMethodType.Rounding);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordFC3))
            {
                //小数点第3位で四捨五入する
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = false;
                tankaHosei.RoundLength.Value = 3;
                tankaHosei.RoundMethod = new RoundMethodElement(RoundMethodType.Rounding);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordFU0))
            {
                //小数点第0位で切り上げ
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = false;
                tankaHosei.RoundLength.Value = 0;
                tankaHosei.RoundMethod = new RoundMethodElement(RoundMethodType.RoundUp);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordFU1))
            {
                //小数点第1位で切り上げ
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = false;
                tankaHosei.RoundLength.Value = 1;
                tankaHosei.RoundMethod = new RoundMethodElement(RoundMethodType.RoundUp);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordFU2))
            {
                //小数点第2位で切り上げ
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = false;
                tankaHosei.RoundLength.Value = 2;
                tankaHosei.RoundMethod = new RoundMethodElement(RoundMethodType.RoundUp);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordFU3))
            {
                //小数点第3位で切り上げ
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = false;
                tankaHosei.RoundLength.Value = 3;
                tankaHosei.RoundMethod = new RoundMethodElement(RoundMethodType.RoundUp);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordFP0))
            {
                //小数点第0位で切り捨て
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = false;
                tankaHosei.RoundLength.Value = 0;
                tankaHosei.RoundMethod = new RoundMethodElement(RoundMethodType.TruncateFractions);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordFP1))
            {
                //小数点第1位で切り捨て
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = false;
                tankaHosei.RoundLength.Value = 1;
                tankaHosei.RoundMethod = new RoundMethodElement(RoundMethodType.TruncateFractions);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordFP2))
            {
                //小数点第2位で切り捨て
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = false;
                tankaHosei.RoundLength.Value = 2;
                tankaHosei.RoundMethod = new RoundMethodElement(RoundMethodType.TruncateFractions);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordFP3))
            {
                //小数点第3位で切り捨て
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = false;
                tankaHosei.IsSignificantDigits.Value = false;
                tankaHosei.RoundLength.Value = 3;
                tankaHosei.RoundMethod = new RoundMethodElement(RoundMethodType.TruncateFractions);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordIC2))
            {
                //1円未満２ケタで四捨五入
                tankaHosei.IsRoundSetting = true;
                // The yen-stop branches set IsYenStop and replace YenStopLength and YenStopMethod.
                // They leave IsSignificantDigits, RoundLength and the significant-digit fields
                // holding whatever tankaHosei already had.
                tankaHosei.IsYenStop.Value = true;
                // The trailing digit of the keyword name selects the length member, so IC2, IU2
                // and IP2 give Length2, and 3 and 4 map to Length3 and Length4.
                tankaHosei.YenStopLength = new YenStopLengthElement(YenStopLengthType.Length2);
                tankaHosei.YenStopMethod = new YenStopMethodElement(RoundMethodType.Rounding);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordIC3))
            {
                //1円未満３ケタで四捨五入
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = true;
                tankaHosei.YenStopLength = new YenStopLengthElement(YenStopLengthType.Length3);
                tankaHosei.YenStopMethod = new YenStopMethodElement(RoundMethodType.Rounding);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordIC4))
            {
                //1円未満４ケタで四捨五入
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = true;
                tankaHosei.YenStopLength = new YenStopLengthElement(YenStopLengthType.Length4);
                tankaHosei.YenStopMethod = new YenStopMethodElement(RoundMethodType.Rounding);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordIU2))
            {
                //1円未満２ケタで切り上げ
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = true;
                tankaHosei.YenStopLength = new YenStopLengthElement(YenStopLengthType.Length2);
                tankaHosei.YenStopMethod = new YenStopMethodElement(RoundMethodType.RoundUp);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordIU3))
            {
                //1円未満３ケタで切り上げ
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = true;
                tankaHosei.YenStopLength = new YenStopLengthElement(YenStopLengthType.Length3);
                tankaHosei.YenStopMethod = new YenStopMethodElement(RoundMethodType.RoundUp);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordIU4))
            {
                //1円未満４ケタで切り上げ
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = true;
                tankaHosei.YenStopLength = new YenStopLengthElement(YenStopLengthType.Length4);
                tankaHosei.YenStopMethod = new YenStopMethodElement(RoundMethodType.RoundUp);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordIP2))
            {
                //1円未満２ケタで切り捨て
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = true;
                tankaHosei.YenStopLength = new YenStopLengthElement(YenStopLengthType.Length2);
                tankaHosei.YenStopMethod = new YenStopMethodElement(RoundMethodType.TruncateFractions);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordIP3))
            {
                //1円未満３ケタで切り捨て
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = true;
                tankaHosei.YenStopLength = new YenStopLengthElement(YenStopLengthType.Length3);
                tankaHosei.YenStopMethod = new YenStopMethodElement(RoundMethodType.TruncateFractions);
            }
            else if (originalText.Contains(conf.TankaHoseiRoundSettingWordIP4))
            {
                //1円未満４ケタで切り捨て
                tankaHosei.IsRoundSetting = true;
                tankaHosei.IsYenStop.Value = true;
                tankaHosei.YenStopLength = new YenStopLengthElement(YenStopLengthType.Length4);
                tankaHosei.YenStopMethod = new YenStopMethodElement(RoundMethodType.TruncateFractions);
            }
        }
    }
}
