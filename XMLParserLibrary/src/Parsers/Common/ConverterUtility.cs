/*
 * Pulls numeric markers out of estimate item names and note lines: an index held between two
 * marks, a rate after a mark with an optional unit mark, a unit-price correction written with a
 * multiply or divide mark, and the first number after a given word. Callers pass the marks in, so
 * each method finds the last occurrence of a mark, reads the run of digits and dots right after
 * it, and returns that value, in most cases together with the text left after stripping the marks
 * and digits. Every mark is treated as one character wide, since reading always starts at the mark
 * index plus one.
 */
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace XMLParserLibrary.Parsers.Common
{
    internal static class ConverterUtility
    {
        /// <summary>
        /// With marks "#" and "%", the name "Pipe#3%" gives index text "3" from between the two
        /// marks, which goes to Core.Utility.TakeOutInt, and the returned name is "Pipe%". The rate
        /// mark is left in the name.
        /// </summary>
        internal static (int? mark, string name) GetKeisanyoSyozappiSyuukeiMark_Name(string originalNameString, string syozappiGyouKakuteiMark, string syozappiRituMark)
        {
            if (string.IsNullOrEmpty(originalNameString))
            {
                return (null, string.Empty);
            }

            var syozappiGyouKakuteiMarkSelectedIndex = originalNameString.LastIndexOf(syozappiGyouKakuteiMark);
            var syozappiRituMarkSelectedIndex = originalNameString.LastIndexOf(syozappiRituMark);

            // Both marks must be present; otherwise the name comes back unchanged with a null
            // index.
            if (syozappiGyouKakuteiMarkSelectedIndex >= 0 && syozappiRituMarkSelectedIndex > syozappiGyouKakuteiMarkSelectedIndex)
            {
                var indexNameString = originalNameString.Substring(syozappiGyouKakuteiMarkSelectedIndex + 1, syozappiRituMarkSelectedIndex - syozappiGyouKakuteiMarkSelectedIndex - 1);

                // Replace strips every occurrence of the mark and of the index text anywhere in
                // the name, not only the pair read above.
                var syozappiRituNameString = indexNameString.Length > 0 ? originalNameString.Replace(syozappiGyouKakuteiMark, string.Empty).Replace(indexNameString, string.Empty) : originalNameString.Replace(syozappiGyouKakuteiMark, string.Empty);

                return (Core.Utility.TakeOutInt(indexNameString), syozappiRituNameString);
            }

            return (null, originalNameString);
        }

        internal static (double? ritu, string name) GetSyozappiRitu_Name(string originalName, string syozappiRituMark, string syozappiRituUnitMark)
        {
            if (string.IsNullOrEmpty(originalName))
            {
                return (null, string.Empty);
            }

            var syozappiRituMarkSelectedIndex = originalName.LastIndexOf(syozappiRituMark);

            if (syozappiRituMarkSelectedIndex >= 0)
            {
                var syozappiRituString = originalName.Substring(syozappiRituMarkSelectedIndex + 1);

                var numberOnlyStringBuilder = new StringBuilder();
                foreach (var s in syozappiRituString)
                {
                    if (!Regex.IsMatch(s.ToString(), "[0123456789.]"))
                    {
                        break;
                    }

                    numberOnlyStringBuilder.Append(s);
                }

                double? syozappiRitu = Core.Utility.TakeOutDouble(numberOnlyStringBuilder.ToString());

                if (syozappiRitu.HasValue && syozappiRituString.Contains(syozappiRituUnitMark))
                {
                    // Mark, unit and digit text are removed wherever they occur in the whole name.
                    return (syozappiRitu / 100, originalName.Replace(syozappiRituMark, string.Empty).Replace(syozappiRituUnitMark, string.Empty).Replace(numberOnlyStringBuilder.ToString(), string.Empty));
                }

                return (syozappiRitu, numberOnlyStringBuilder.Length > 0 ? originalName.Replace(syozappiRituMark, string.Empty).Replace(numberOnlyStringBuilder.ToString(), string.Empty) : originalName.Replace(syozappiRituMark, string.Empty));
            }

            return (null, originalName);
        }

        /// <summary>
        /// Returns a correction factor. After a multiply mark it is the number that follows,
        /// divided by 100 when the unit mark follows. After a divide mark it is the reciprocal of
        /// the number that follows. A name with both marks, or with neither, gives null.
        /// </summary>
        internal static double? GetTankaHosei(string originalName, string tankaHoseiMultiplicationMark, string tankaHoseiDivisionMark, string tankaHoseiRituUnitMark)
        {
            if (string.IsNullOrEmpty(originalName))
            {
                return null;
            }

            var tankaHoseiMultiplicationMarkSelectedIndex = originalName.LastIndexOf(tankaHoseiMultiplicationMark);
            var tankaHoseiDivisionMarkSelectedIndex = originalName.LastIndexOf(tankaHoseiDivisionMark);

            if (tankaHoseiMultiplicationMarkSelectedIndex >= 0 && tankaHoseiDivisionMarkSelectedIndex >= 0)
            {
                return null;
            }

            if (tankaHoseiMultiplicationMarkSelectedIndex >= 0)
            {
                var tankaHoseiString = originalName.Substring(tankaHoseiMultiplicationMarkSelectedIndex + 1);

                var numberOnlyStringBuilder = new StringBuilder();
                foreach (var s in tankaHoseiString)
                {
                    if (!Regex.IsMatch(s.ToString(), "[0123456789.]"))
                    {
                        break;
                    }

                    numberOnlyStringBuilder.Append(s);
                }

                double? tankahosei = Core.Utility.TakeOutDouble(numberOnlyStringBuilder.ToString());

                if (tankahosei.HasValue && tankaHoseiString.Contains(tankaHoseiRituUnitMark))
                {
                    return tankahosei / 100;
                }

                return tankahosei;
            }
            else if (tankaHoseiDivisionMarkSelectedIndex >= 0)
            {
                // The division branch ignores the unit mark: with "/" as the mark, "Steel/4" gives
                // 1 / 4 = 0.25.
                var tankaHoseiString = originalName.Substring(tankaHoseiDivisionMarkSelectedIndex + 1);

                var numberOnlyStringBuilder = new StringBuilder();
                foreach (var s in tankaHoseiString)
                {
                    if (!Regex.IsMatch(s.ToString(), "[0123456789.]"))
                    {
                        break;
                    }

                    numberOnlyStringBuilder.Append(s);
                }

                var denominator = Core.Utility.TakeOutDouble(numberOnlyStringBuilder.ToString());

                var moleculeTmp = 1.0;

                // When TakeOutDouble yields null, the lifted nullable division also gives null.
                return moleculeTmp / denominator;
            }

            return null;
        }

        /// <summary>
        /// Scans every note line. Each line holding both marks sets the returned index, so when
        /// several lines match, the last one wins. A matched line is kept with the mark and index
        /// text stripped, but only if text remains. Lines without both marks are kept unchanged,
        /// and empty lines are dropped.
        /// </summary>
        internal static (int? syozappiGyou, List<string> summaries) GetKeisanyoSyozappiSyuukeiMark_Summaries(IEnumerable<string> summaries, string syozappiGyouKakuteiMark, string syozappiRituMark)
        {
            int? keisanyoSyozappiSyuukeiMark = null;
            var newSummaries = new List<string>();

            foreach (var summary in summaries)
            {
                if (string.IsNullOrEmpty(summary))
                {
                    continue;
                }

                // Marks are located in the ReplacePrivizoFormatStringEx form of the line, but the
                // stripping below is applied to the original line.
                var summaryOfPrivizo = summary.ReplacePrivizoFormatStringEx();
                var syozappiGyouKakuteiMarkSelectedIndex = summaryOfPrivizo.LastIndexOf(syozappiGyouKakuteiMark);
                var syozappiRituMarkSelectedIndex = summaryOfPrivizo.LastIndexOf(syozappiRituMark);

                if (syozappiGyouKakuteiMarkSelectedIndex >= 0 && syozappiRituMarkSelectedIndex > syozappiGyouKakuteiMarkSelectedIndex)
                {
                    var indexNameString = summaryOfPrivizo.Substring(syozappiGyouKakuteiMarkSelectedIndex + 1, syozappiRituMarkSelectedIndex - syozappiGyouKakuteiMarkSelectedIndex - 1);
                    var summaryOfPrivizoRemoveIndexAndMark = indexNameString.Length > 0 ? summary.Replace(syozappiGyouKakuteiMark, string.Empty).Replace(indexNameString, string.Empty) : summary.Replace(syozappiGyouKakuteiMark, string.Empty);

                    keisanyoSyozappiSyuukeiMark = Core.Utility.TakeOutInt(indexNameString);

                    if (!string.IsNullOrEmpty(summaryOfPrivizoRemoveIndexAndMark))
                    {
                        newSummaries.Add(summaryOfPrivizoRemoveIndexAndMark);
                    }
                }
                else if (!string.IsNullOrEmpty(summary))
                {
                    newSummaries.Add(summary);
                }
            }

            return (keisanyoSyozappiSyuukeiMark, newSummaries);
        }

        /// <summary>
        /// Same scan for rates. Each line holding a rate mark overwrites the returned rate, even
        /// with null when no number follows the mark, so the last such line decides. The unit mark
        /// divides by 100 as in GetSyozappiRitu_Name.
        /// </summary>
        internal static (double? syozappiRitu, List<string> summaries) GetSyozappiRitu_Summaries(IEnumerable<string> summaries, string syozappiRituMark, string syozappiRituUnitMark)
        {
            double? syozappiRitu = null;
            var newSummaries = new List<string>();

            foreach (var summary in summaries)
            {
                if (string.IsNullOrEmpty(summary))
                {
                    continue;
                }

                var summaryOfPrivizo = summary.ReplacePrivizoFormatStringEx();
                var syozappiRituMarkSelectedIndex = summaryOfPrivizo.LastIndexOf(syozappiRituMark);

                if (syozappiRituMarkSelectedIndex >= 0)
                {
                    var syozappiRituString = summaryOfPrivizo.Substring(syozappiRituMarkSelectedIndex + 1);

                    var numberOnlyStringBuilder = new StringBuilder();
                    foreach (var s in syozappiRituString)
                    {
                        if (!Regex.IsMatch(s.ToString(), "[0123456789.]"))
                        {
                            break;
                        }

                        numberOnlyStringBuilder.Append(s);
                    }

                    double? syozappiRituTmp = Core.Utility.TakeOutDouble(numberOnlyStringBuilder.ToString());

                    if (syozappiRituTmp.HasValue && syozappiRituString.Contains(syozappiRituUnitMark))
                    {
                        syozappiRitu = syozappiRituTmp / 100;

                        var summaryOfPrivizoRemoveSyozappiRituAndMarkAndUnit = summary.Replace(syozappiRituMark, string.Empty).Replace(syozappiRituUnitMark, string.Empty).Replace(numberOnlyStringBuilder.ToString(), string.Empty);

                        if (!string.IsNullOrEmpty(summaryOfPrivizoRemoveSyozappiRituAndMarkAndUnit))
                        {
                            newSummaries.Add(summaryOfPrivizoRemoveSyozappiRituAndMarkAndUnit);
                        }
                    }
                    else
                    {
                        syozappiRitu = syozappiRituTmp;

                        var summaryOfPrivizoRemoveSyozappiRituAndMark = numberOnlyStringBuilder.Length > 0 ? summary.Replace(syozappiRituMark, string.Empty).Replace(numberOnlyStringBuilder.ToString(), string.Empty) : summary.Replace(syozappiRituMark, string.Empty);

                        if (!string.IsNullOrEmpty(summaryOfPrivizoRemoveSyozappiRituAndMark))
                        {
                            newSummaries.Add(summaryOfPrivizoRemoveSyozappiRituAndMark);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(summary))
                {
                    newSummaries.Add(summary);
                }
            }

            return (syozappiRitu, newSummaries);
        }

        /// <summary>
        /// Returns the first number after the last occurrence of specificWord. It gives null when
        /// the input is empty, when the word is absent, or when the collected text does not parse.
        /// </summary>
        internal static double? GetNumberAfterSpecificWord(string original, string specificWord)
        {
            if (string.IsNullOrEmpty(original))
            {
                return null;
            }

            var index = original.LastIndexOf(specificWord);

            if (index == -1)
            {
                return null;
            }

            // 1.12*1.18 のばあい1.12が取れないのでspecificWordのindexから次の文字スタートで取得してみる
            var subValue = original.Substring(index + 1);

            var numberOnlyStringBuilder = new StringBuilder();
            // Characters that are not digits or dots are skipped until the first digit or dot;
            // after that, the next such character ends the number. With "*", "1.12*x1.18m" skips
            // "x", collects "1.18", stops at "m" and returns 1.18.
            var isLoopOnlyFirstTime = true;
            foreach (var s in subValue)
            {
                // 特定文字後の文字が数値などではない場合（例:総価率の場合 105% のとき）は取得対象としない
                if (Regex.IsMatch(s.ToString(), "[0123456789.]"))
                {
                    numberOnlyStringBuilder.Append(s);
                    isLoopOnlyFirstTime = false;
                }
                else if (!isLoopOnlyFirstTime)
                {
                    break;
                }
            }

            // An empty builder, when no digit followed the word, fails to parse and gives null.
            if(double.TryParse(numberOnlyStringBuilder.ToString(), out double result))
            {
                return result;
            }

            return null;
        }
    }
}
