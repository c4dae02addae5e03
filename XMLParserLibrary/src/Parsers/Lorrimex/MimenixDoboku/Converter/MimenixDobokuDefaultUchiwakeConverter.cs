/*
 * Turns estimate lines into UchiwakeEntity rows entirely inside the constructor, and exposes the
 * rows and how many were added through two properties. The constructor first narrows the reader's
 * lines. It then gets the expense-zone line numbers from a shared utility and, from those, keeps
 * only the lines grouped under a common temporary-cost total via
 * GetKyoutsukasetsuhiKeiGroupLineNumbers. Every remaining line gets area names from itself or its
 * nearest level-0 heading, a memo flag, a numeric code, parsed amounts and a chapter name.
 * Expense-zone lines outside such a group produce no row, and grouped rows are shifted one level
 * up.
 */
using Privizo.Common.Format;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Converter
{
  internal class MimenixDobokuDefaultUchiwakeConverter : IDefaultDataConverter
  {
    /// <summary>
    /// Supplies the keyword lists and regex patterns used throughout; each converter instance
    /// creates its own.
    /// </summary>
    private MimenixDobokuConverterConf ConverterConf { get; } = new MimenixDobokuConverterConf();

    /// <summary>
    /// All conversion happens here, so both properties are final once construction returns and no
    /// further call is needed.
    /// </summary>
    internal MimenixDobokuDefaultUchiwakeConverter(string originalPath, AHPDFXMLMimenixDobokuReader beforeData)
    {
      // With no lines the constructor returns before any assignment, leaving UchiwakeElementDatas
      // null and SuccessConvertPoint at 0, so callers must handle a null row list.
      if (beforeData.TreeDocumentElements == null)
      {
        return;
      }

      List<UchiwakeEntity> uchiwakeElementDatas = new List<UchiwakeEntity>();
      // Nameless lines and lines flagged IsGappei are dropped first. The query is deferred, so
      // every later Where and FirstOrDefault re-runs this filter, and a dropped line also counts
      // as absent when the memo check looks up TotalLineNumber + 1.
      IEnumerable<MimenixDobokuTreeDocumentEntity> treeDocumentElements = beforeData.TreeDocumentElements.Where(n => !string.IsNullOrEmpty(n.Name) && !n.IsGappei);

      // If even one line is flagged IsSekoukasyobetu, every unflagged line is discarded, so a
      // document mixing both kinds keeps only the flagged ones.
      if (treeDocumentElements.Any(x => x.IsSekoukasyobetu))
      {
        treeDocumentElements = treeDocumentElements.Where(x => x.IsSekoukasyobetu);
      }

      IEnumerable<int> keihiZoneTotalLineNumbers = MimenixDobokuConverterUtility.GetKeihiZoneTotalLineNumbers(treeDocumentElements, ConverterConf.KeihiZoneWords);

      // Only expense-zone lines are passed in, so every group line number is also a zone line
      // number; a zone line missing from the group list is later skipped without a row.
      IEnumerable<int> kyoutsukasetsuhiKeiGroupTotalLineNumbers = GetKyoutsukasetsuhiKeiGroupLineNumbers(treeDocumentElements.Where(x => keihiZoneTotalLineNumbers.Any(y => y == x.TotalLineNumber)));

      foreach (MimenixDobokuTreeDocumentEntity treeDocument in treeDocumentElements)
      {
        List<string> matchs = new List<string>();
        // Area names for a level-0 line come from the line itself, for deeper lines from its
        // parent heading. The order is name, then summary, then the alias match, and the code
        // lookup below takes the first numeric entry.
        if (treeDocument.Level == 0)
        {
          matchs.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Name));

          if (!string.IsNullOrEmpty(treeDocument.Summary))
          {
            matchs.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Summary));
            // The summary is added whole and, when it matches the alias pattern, the matched
            // substring is added again as a separate area name.
            if (Regex.IsMatch(PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Summary), ConverterConf.NameOrSummaryExpenseAreaNameAliasWord))
            {
              matchs.Add(Regex.Match(PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Summary), ConverterConf.NameOrSummaryExpenseAreaNameAliasWord).Value);
            }
          }
        }
        else
        {
          // Parent candidates are earlier level-0 lines whose formatted name contains none of the
          // expense-zone words, so an expense heading never becomes a parent.
          IEnumerable<MimenixDobokuTreeDocumentEntity> candidates = treeDocumentElements.Where(x => x.Level == 0 && x.TotalLineNumber < treeDocument.TotalLineNumber && !ConverterConf.KeihiZoneWords.Any(y => PrivizoFormating.ReplacePrivizoFormatStringEx(x.Name).Contains(y)));

          MimenixDobokuTreeDocumentEntity parentTreeDocument = candidates.FirstOrDefault(x => x.TotalLineNumber == candidates.Max(g => g.TotalLineNumber));
          if (parentTreeDocument != null)
          {
            matchs.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(parentTreeDocument.Name));
          }
          if (parentTreeDocument != null && !string.IsNullOrEmpty(parentTreeDocument.Summary))
          {
            matchs.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(parentTreeDocument.Summary));
            if (Regex.IsMatch(PrivizoFormating.ReplacePrivizoFormatStringEx(parentTreeDocument.Summary), ConverterConf.NameOrSummaryExpenseAreaNameAliasWord))
            {
              matchs.Add(Regex.Match(PrivizoFormating.ReplacePrivizoFormatStringEx(parentTreeDocument.Summary), ConverterConf.NameOrSummaryExpenseAreaNameAliasWord).Value);
            }
          }
        }

        // Expense-zone lines produce a row only when they belong to a common temporary-cost group;
        // the rest fall through with no row and no count.
        if (keihiZoneTotalLineNumbers.Any(x => x == treeDocument.TotalLineNumber))
        {
          if (kyoutsukasetsuhiKeiGroupTotalLineNumbers.Any(n => n == treeDocument.TotalLineNumber))
          {
            string workName = PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Name);
            // A name containing the group total word is replaced by a fixed area name from the
            // settings, so both the memo test below and UchiwakeName see the replacement, not the
            // original text.
            if (workName.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(ConverterConf.KyoutsukasetsuhiKei)))
            {
              workName = ConverterConf.KyoutsukasetsuhiKei_StackAreaName;
            }

            LineInformationEntity lineInformation;
            // A line is a memo candidate only when its name matches the memo pattern and it has no
            // unit, quantity or unit price; price is not checked.
            if (Regex.IsMatch(workName, ConverterConf.MemogyoWord)
              && string.IsNullOrEmpty(treeDocument.QuantityUnit)
              && string.IsNullOrEmpty(treeDocument.Quantity)
              && string.IsNullOrEmpty(treeDocument.UnitPrice))
            {
              MimenixDobokuTreeDocumentEntity nextTreeDocumentElement = treeDocumentElements.FirstOrDefault(x => x.TotalLineNumber == treeDocument.TotalLineNumber + 1);
              // A candidate stays an ordinary row when the very next line number exists at a
              // different level, because it then heads other lines; a missing next line or a
              // same-level neighbour marks it SummaryOrMemo.
              if (nextTreeDocumentElement == null || nextTreeDocumentElement.Level == treeDocument.Level)
              {
                lineInformation = new LineInformationEntity(LineInformationType.SummaryOrMemo);
              }
              else
              {
                lineInformation = new LineInformationEntity(default(LineInformationType));
              }
            }
            else
            {
              lineInformation = new LineInformationEntity(default(LineInformationType));
            }

            // -1 means no code. The first area-name entry that parses as an int wins: names ["Area
            // A", "12"] give 12, and a purely numeric heading name takes precedence over its
            // summary.
            int baseUchiwakeCode = -1;
            IEnumerable<string> matchBaseUchiwakeCodeStrings = matchs.Where(x => int.TryParse(x, out _));
            if (matchBaseUchiwakeCodeStrings.Any())
            {
              baseUchiwakeCode = int.Parse(matchBaseUchiwakeCodeStrings.First());
            }

            // Each amount ends up in one of three states: empty text sets IsBlank, text that fails
            // double.TryParse after VBReplaceNarrow becomes 0 without IsBlank, and parsable text
            // keeps its value. For example, an empty quantity is blank while "abc" becomes 0.
            ApproximateDoubleElemnt quantity = new ApproximateDoubleElemnt();
            if (!string.IsNullOrEmpty(treeDocument.Quantity))
            {
              if (double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Quantity), out double quantityValue))
              {
                quantity.Value = quantityValue;
              }
              else
              {
                quantity.Value = 0;
              }
            }
            else
            {
              quantity.IsBlank = true;
            }

            ApproximateDoubleElemnt unitPrice = new ApproximateDoubleElemnt();
            if (!string.IsNullOrEmpty(treeDocument.UnitPrice))
            {
              if (double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.UnitPrice), out double unitPriceValue))
              {
                unitPrice.Value = unitPriceValue;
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

            ApproximateDoubleElemnt price = new ApproximateDoubleElemnt();
            if (!string.IsNullOrEmpty(treeDocument.Price))
            {
              if (double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Price), out double priceValue))
              {
                price.Value = priceValue;
              }
              else
              {
                price.Value = 0;
              }
            }
            else
            {
              price.IsBlank = true;
            }

            // Grouped rows carry workName, which may be the replacement, and share the matchs list
            // as AreaName. ChapterName is empty at levels 0 and 1 and is otherwise the line's own
            // formatted summary.
            uchiwakeElementDatas.Add(
              new UchiwakeEntity(
                pdfSourcePath: originalPath,
                page: treeDocument.Page,
                totalLineNumber: treeDocument.TotalLineNumber,
                pageLineNumber: treeDocument.PageLineNumber,
                lineInformation: lineInformation,
                // 階層のカウント開始が0だが、Jion時に見出し行の影響を受けないように1を引いて調整する
                level: treeDocument.Level - 1,
                keihitaisyouryouiki: baseUchiwakeCode,
                attachConfirmHoseiInformation: new AttachConfirmHoseiInformation(),
                attachKanrikuInformations: System.Linq.Enumerable.Empty<AttachKanrikuInformationEntity>(),
                name: workName,
                surveyUnitPrice: null,
                standard: string.Empty,
                totalPrice: null,
                surveyQuantity: null,
                quantity: quantity,
                unitPrice: unitPrice,
                price: price,
                quantityUnit: PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.QuantityUnit),
                expenseAreaInformations: matchs,
                summary: treeDocument.Level == 0 || treeDocument.Level == 1 ? string.Empty : PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Summary)));

            // Incremented once per added row, so SuccessConvertPoint always equals the number of
            // rows.
            ++SuccessConvertPoint;
          }
        }
        else
        {
          LineInformationEntity lineInformation;
          // Same memo test as the grouped branch, but applied to the raw Name rather than a
          // formatted one.
          if (Regex.IsMatch(treeDocument.Name, ConverterConf.MemogyoWord)
            && string.IsNullOrEmpty(treeDocument.QuantityUnit)
            && string.IsNullOrEmpty(treeDocument.Quantity)
            && string.IsNullOrEmpty(treeDocument.UnitPrice))
          {
            MimenixDobokuTreeDocumentEntity nextTreeDocumentElement = treeDocumentElements.FirstOrDefault(x => x.TotalLineNumber == treeDocument.TotalLineNumber + 1);
            if (nextTreeDocumentElement == null || nextTreeDocumentElement.Level == treeDocument.Level)
            {
              lineInformation = new LineInformationEntity(LineInformationType.SummaryOrMemo);
            }
            else
            {
              lineInformation = new LineInformationEntity(default(LineInformationType));
            }
          }
          else
          {
            lineInformation = new LineInformationEntity(default(LineInformationType));
          }

          // Same code lookup as above: the first int-parsable area name, or -1.
          int baseUchiwakeCode = -1;
          IEnumerable<string> matchBaseUchiwakeCodeStrings = matchs.Where(x => int.TryParse(x, out _));
          if (matchBaseUchiwakeCodeStrings.Any())
          {
            baseUchiwakeCode = int.Parse(matchBaseUchiwakeCodeStrings.First());
          }

          // Same blank-versus-zero parsing of quantity, unit price and price as in the grouped
          // branch.
          ApproximateDoubleElemnt quantity = new ApproximateDoubleElemnt();
          if (!string.IsNullOrEmpty(treeDocument.Quantity))
          {
            if (double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Quantity), out double quantityValue))
            {
              quantity.Value = quantityValue;
            }
            else
            {
              quantity.Value = 0;
            }
          }
          else
          {
            quantity.IsBlank = true;
          }

          ApproximateDoubleElemnt unitPrice = new ApproximateDoubleElemnt();
          if (!string.IsNullOrEmpty(treeDocument.UnitPrice))
          {
            if (double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.UnitPrice), out double unitPriceValue))
            {
              unitPrice.Value = unitPriceValue;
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

          ApproximateDoubleElemnt price = new ApproximateDoubleElemnt();
          if (!string.IsNullOrEmpty(treeDocument.Price))
          {
            if (double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Price), out double priceValue))
            {
              price.Value = priceValue;
            }
            else
            {
              price.Value = 0;
            }
          }
          else
          {
            price.IsBlank = true;
          }

          // Outside expense groups the level is kept as read, without the one-level shift applied
          // to grouped rows.
          uchiwakeElementDatas.Add(
            new UchiwakeEntity(
              pdfSourcePath: originalPath,
              page: treeDocument.Page,
              totalLineNumber: treeDocument.TotalLineNumber,
              pageLineNumber: treeDocument.PageLineNumber,
              lineInformation: lineInformation,
              level: treeDocument.Level,
              keihitaisyouryouiki: baseUchiwakeCode,
              attachConfirmHoseiInformation: new AttachConfirmHoseiInformation(),
              attachKanrikuInformations: System.Linq.Enumerable.Empty<AttachKanrikuInformationEntity>(),
              name: PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Name),
              surveyUnitPrice: null,
              standard: string.Empty,
              totalPrice: null,
              surveyQuantity: null,
              quantityUnit: PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.QuantityUnit),
              quantity: quantity,
              unitPrice: unitPrice,
              price: price,
              summary: treeDocument.Level == 0 || treeDocument.Level == 1 ? string.Empty : PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Summary),
              expenseAreaInformations: matchs));

          ++SuccessConvertPoint;
        }

      }

      // Assigned once after the loop, so the property is either null after the early return or
      // holds the complete list.
      UchiwakeElementDatas = uchiwakeElementDatas;

    }

    /// <summary>
    /// 共通仮設費計の範囲に含まれる経費行の行番号を取得する
    /// </summary>
    private IEnumerable<int> GetKyoutsukasetsuhiKeiGroupLineNumbers(IEnumerable<MimenixDobokuTreeDocumentEntity> treeDocumentElements)
    {
      // Collects the line numbers of each common temporary-cost total line and of the lines under
      // it; the caller passes only expense-zone lines.
      List<int> result = new List<int>();

      // A line opens a group when its raw Name contains the formatted total word; with none, the
      // empty list is returned and no zone line becomes a row.
      if (treeDocumentElements.Any(n => n.Name.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(ConverterConf.KyoutsukasetsuhiKei))))
      {
        IEnumerable<MimenixDobokuTreeDocumentEntity> kyoutsukasetsuhiKeiArea = treeDocumentElements.Where(n => n.Name.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(ConverterConf.KyoutsukasetsuhiKei)));

        foreach (MimenixDobokuTreeDocumentEntity KyoutsukasetsuhiKeiLine in kyoutsukasetsuhiKeiArea)
        {
          //共通仮設費行より後にある次の共通仮設費行の行番号を検出
          IEnumerable<MimenixDobokuTreeDocumentEntity> nextKyoutsukasetsuhis = kyoutsukasetsuhiKeiArea.Where(x => x.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber);

          IEnumerable<MimenixDobokuTreeDocumentEntity> areaTreeDocuments;
          if (nextKyoutsukasetsuhis != null && nextKyoutsukasetsuhis.Any())
          {
            // A group runs from its total line up to, but not including, the next total line; the
            // last group runs to the end of the input, so groups never overlap.
            int nextKyoutsukasetsuhiTotalLineNumber = nextKyoutsukasetsuhis.Min(x => x.TotalLineNumber);
            areaTreeDocuments = treeDocumentElements.Where(n => n.Level > KyoutsukasetsuhiKeiLine.Level
                        && n.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber
                        && n.TotalLineNumber < nextKyoutsukasetsuhiTotalLineNumber);
          }
          else
          {
            areaTreeDocuments = treeDocumentElements.Where(n => n.Level > KyoutsukasetsuhiKeiLine.Level
                        && n.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber);
          }

          if (areaTreeDocuments != null && areaTreeDocuments.Any())
          {
            // Lines whose name contains any formatted skip word are left out of the group.
            IEnumerable<MimenixDobokuTreeDocumentEntity> targetAreaTreeDocuments = areaTreeDocuments.Where(x => !ConverterConf.SkipWord.Select(m => PrivizoFormating.ReplacePrivizoFormatStringEx(m)).Any(n => x.Name.Contains(n)));

            // The total line itself is recorded only when at least one non-skipped line remains
            // under it, so a total with nothing qualifying produces no row.
            if (targetAreaTreeDocuments != null && targetAreaTreeDocuments.Any())
            {
              // 共通仮設費の内訳行
              result.Add(KyoutsukasetsuhiKeiLine.TotalLineNumber);
              // 共通仮設費範囲内の帳票行
              result.AddRange(targetAreaTreeDocuments.Select(n => n.TotalLineNumber));
            }
          }
        }
      }

      // Returns a List, so the caller's repeated Any checks run over fixed values instead of
      // re-running these queries.
      return result;
    }

    /// <summary>
    /// 変換に成功した数
    /// </summary>
    public int SuccessConvertPoint { get; private set; }

    /// <summary>
    /// 内訳行
    /// </summary>
    public IEnumerable<UchiwakeEntity> UchiwakeElementDatas { get; private set; }
  }
}
