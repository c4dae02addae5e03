/*
 * Loads a list of basic unit prices from a file that is either an Excel workbook or a Shift_JIS
 * CSV, and can write the known category names into the second sheet of an Excel template. The
 * constructor builds a name-to-code table of categories from master data and the database, plus an
 * empty-name entry for the default code. LoadOriginalBasicUnitPriceFile first tries Excel and
 * falls back to CSV when the workbook cannot be opened. Both readers pass each row's seven string
 * values to TryCreateOriginalBasicUnitPriceDBEntity. That method uses the shared LineCount and
 * DisplayOrder to tag errors and number entities.
 */
using Microsoft.VisualBasic.FileIO;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using Privizo.Core.Entities;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Privizo.Core.Managers
{
    /// <summary>
    /// 独自の基礎単価ファイルを取り込む
    /// </summary>
    public sealed class OriginalDataCaptureManager : BaseManager
    {
        /// <summary>
        /// Every data row, and the CSV header, must have exactly this many fields; Excel rows are
        /// always read as this many cells, with missing cells left empty.
        /// </summary>
        private const int TemplateFormatColomnNum = 7;

        //CSVパースに用いる文字列
        private const string CSVSepalater = ",";

        //エラー表示
        private const string EmptyFileErrorMessage = " 指定したファイルにデータがありません。";

        /// <summary>
        /// 行番号を管理する
        /// </summary>
        private int LineCount { get; set; }

        /// <summary>
        /// 現在列挙している行の表示順
        /// </summary>
        private int DisplayOrder { get; set; }

        /// <summary>
        /// 分類名 - 分類コード対応表
        /// </summary>
        private Dictionary<string, string> CategoryNameToAggregateCodeDic { get; } = new Dictionary<string, string>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OriginalDataCaptureManager()
        {
            //項目、DBから取得した分類名-コードの対応を取得し、集約する
            var newPair = new List<(string, string)>();

            // Category code and name pairs from master data come first, then those from the
            // database, and all of them go into one lookup table.
            var xmlPair = CoreContext.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.OriginalBasicUnitPriceAggregates.Select(x => (x.BasicUnitPriceAggregateCategoryCode, x.BasicUnitPriceAggregateCategoryName));
            newPair.AddRange(xmlPair);

            using (var dbLib = new OriginalBasicUnitPriceCategoryDBLibrary())
            {
                var dbPair = dbLib.SelectOriginal().Select(x => (x.BasicUnitPriceAggregateCategoryCode, x.BasicUnitPriceAggregateCategoryName));
                newPair.AddRange(dbPair);

                foreach ((string, string) item in newPair)
                {
                    // The table maps name to code, and Dictionary.Add throws on a repeated key, so
                    // two categories with the same name make the constructor fail.
                    CategoryNameToAggregateCodeDic.Add(item.Item2, item.Item1);
                }

                // The empty-name key lets a row with a blank category column pass the category
                // check and receive the default code.
                CategoryNameToAggregateCodeDic.Add(string.Empty, CoreContext.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.DefaultOriginalBasicUnitPriceAggregateCategoryCode);
            }
        }

        /// <summary>
        /// 独自の基準単価ファイルを探索し、結果を返す
        /// </summary>
        public async Task<(IEnumerable<OriginalBasicUnitPriceDBEntity> originalBasicUnitPriceEntities, IEnumerable<(int, string)> errorMessages)> LoadOriginalBasicUnitPriceFile(string filePath, int displayOrder)
        {
            // Entities created by either reader are numbered upward from this value, one per
            // accepted row.
            DisplayOrder = displayOrder;
            var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                // A failure to open the workbook surfaces as NotOLE2FileException, which sends the
                // stream, rewound, to the CSV reader below.
                return await LoadOriginalBasicUnitPriceExcel(fileStream);
            }
            catch (NotOLE2FileException)
            {
                // The workbook reader has already read from the stream; the CSV reader starts over.
                fileStream.Seek(0, SeekOrigin.Begin);
                return await LoadOriginalBasicUnitPriceCSV(fileStream);
            }
            finally
            {
                // The stream is disposed here, after whichever reader ran has finished with it.
                fileStream?.Dispose();
            }
        }

        private async Task<(IEnumerable<OriginalBasicUnitPriceDBEntity> originalBasicUnitPriceEntities, IEnumerable<(int, string)> errorMessages)> LoadOriginalBasicUnitPriceExcel(FileStream fileStream)
        {
            //コのワークテーブルを作成する
            IWorkbook excel;
            try
            {
                excel = await Task.Run(async () =>
                {

                    await Task.Yield();
                    return WorkbookFactory.Create(fileStream);
                });
            }
            catch (Exception ex)
            {
                // Any error while opening the workbook is rethrown as NotOLE2FileException so that
                // the caller treats the file as CSV.
                throw new NotOLE2FileException(ex.Message);
            }
            var entities = new List<OriginalBasicUnitPriceDBEntity>();
            var errorMessages = new List<(int, string)>();

            //最初の行から順に値を変換していく
            var sheet = excel.GetSheetAt(0);
            for (LineCount = 1; LineCount <= sheet.LastRowNum;)
            {

                var currentRow = sheet.GetRow(LineCount++);
                // Rows that were never created in the sheet return null and are skipped without an
                // error.
                if (currentRow == null)
                {
                    continue;
                }
                var values = new string[TemplateFormatColomnNum];
                for (var col = 0; col < values.Length; col++)
                {
                    var cell = currentRow.GetCell(col);
                    if (cell == null)
                    {
                        values[col] = string.Empty;
                        continue;
                    }

                    // A formula cell is read by the type of the result the workbook saved with it.
                    switch (cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType)
                    {
                        // A numeric cell such as 1500 becomes the text "1500", so the price check
                        // later parses it the same way as CSV text.
                        case CellType.Numeric:
                            //金額部が数値型になっている可能性が高い為Cast
                            values[col] = cell.NumericCellValue.ToString();
                            continue;
                        case CellType.String:
                            values[col] = cell.StringCellValue;
                            continue;
                        default:
                            values[col] = cell.ToString();
                            continue;
                    }
                }

                //変換した値を元に基礎単価dbエンティティを作成
                if (TryCreateOriginalBasicUnitPriceDBEntity(values, errorMessages, out var entity))
                {
                    entities.Add(entity);
                    // DisplayOrder advances only for accepted rows, so the numbering has no gaps
                    // where rows were rejected.
                    DisplayOrder++;
                }
            }

            if (errorMessages.Count == 0 && entities.Count == 0)
            {
                errorMessages.Add((0, EmptyFileErrorMessage));
            }

            return (entities.ToArray(), errorMessages.ToArray());
        }

        private async Task<(IEnumerable<OriginalBasicUnitPriceDBEntity> originalBasicUnitPriceEntities, IEnumerable<(int, string)> errorMessages)> LoadOriginalBasicUnitPriceCSV(FileStream fileStream)
        {

            var entities = new List<OriginalBasicUnitPriceDBEntity>();
            var errorMessages = new List<(int, string)>();

            using (var parser = new TextFieldParser(fileStream, Encoding.GetEncoding("Shift_JIS")))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(CSVSepalater);

                //ダブルクオートで囲まれているか
                parser.HasFieldsEnclosedInQuotes = true;

                //値の両端のスペースを削除する形式で読み込まない
                parser.TrimWhiteSpace = false;

                // The first record is the header. It is used only to reject an empty file or one
                // whose column count does not match; a file with no record gives null.
                var values = await Task.Run(parser.ReadFields);
                LineCount++;
                if (values == null || string.IsNullOrEmpty(string.Join(string.Empty, values)))
                {
                    return (entities.ToArray(), new[] { (0, EmptyFileErrorMessage) });
                }

                if (values.Length != TemplateFormatColomnNum)
                {
                    return (entities.ToArray(), new[] { (0, " 不適切な形式のファイルです") });
                }

                while (!parser.EndOfData)
                {
                    // Each data record advances LineCount by one before validation, so any error
                    // refers to that record.
                    values = await Task.Run(parser.ReadFields);
                    LineCount++;

                    //変換した値を元に基礎単価dbエンティティを作成
                    if (TryCreateOriginalBasicUnitPriceDBEntity(values, errorMessages, out var entity))
                    {
                        entities.Add(entity);
                        DisplayOrder++;
                    }
                }
            }

            // A file whose data records were all blank ends with the same empty-file message as
            // the Excel path.
            if (errorMessages.Count == 0 && entities.Count == 0)
            {
                errorMessages.Add((0, EmptyFileErrorMessage));
            }

            return (entities.ToArray(), errorMessages.ToArray());
        }

        private bool TryCreateOriginalBasicUnitPriceDBEntity(string[] values, List<(int, string)> errorList, out OriginalBasicUnitPriceDBEntity entity)
        {
            entity = null;

            //元々の数
            int preErrorCount = errorList.Count;

            //空の場合、処理しない
            if (string.IsNullOrEmpty(string.Join(string.Empty, values)))
            {
                return false;
            }

            //フォーマットの列数に達しない
            if (values.Length != TemplateFormatColomnNum)
            {
                errorList.Add((LineCount, " 列数が既定のフォーマットと異なります。"));
                return false;
            }

            //項目の部分が空
            if (string.IsNullOrEmpty(values[1]))
            {
                errorList.Add((LineCount, " <名称> を入力してください。"));
            }

            //単位の部分が空
            if (string.IsNullOrEmpty(values[3]))
            {
                errorList.Add((LineCount, " <単位> を入力してください。"));
            }

            //金額の部分が空。または、値が有効ではない可能性が高い
            if (!decimal.TryParse(values[4], out var price))
            {
                if (string.IsNullOrEmpty(values[4]))
                {
                    errorList.Add((LineCount, " <金額> を入力してください。"));
                }
                else
                {
                    errorList.Add((LineCount, " <金額 : " + values[4] + "> を整数に変換できません。"));
                }
            }

            //分類名が存在しないなら、エラーを返す
            if (!CategoryNameToAggregateCodeDic.ContainsKey(values[5]))
            {
                errorList.Add((LineCount, " <基礎単価分類 : " + values[5] + "> は存在しないカテゴリ名です。"));
            }

            //上記の検索でエラーが増えていないなら、基礎単価エンティティを作成して返す
            if (preErrorCount == errorList.Count)
            {
                entity = new OriginalBasicUnitPriceDBEntity();
                // Columns 0, 1, 2, 3 and 6 are passed through as text, the price is the parsed
                // decimal, and the category name is replaced by its code. Each entity gets a
                // freshly generated code, today's date and the current DisplayOrder.
                entity.SetOriginalBasicUnitPriceDBEntityProperties(UniqueCode.Generate(), values[0], values[1], values[2], values[3], price, CategoryNameToAggregateCodeDic[values[5]], false, DateTime.Today, values[6], DisplayOrder);
                return true;
            }

            return false;

        }

        public async Task WriteOriginalBasicUnitPriceExcelCategory(string fileName, Stream stream)
        {
            IWorkbook workBook;
            try
            {
                workBook = await Task.Run(async () =>
                {
                    //非同期/並列処理所要
                    await Task.Yield();
                    // Opening the template runs on a pool thread; any failure is rethrown as
                    // NotOLE2FileException, as in the Excel reader.
                    return NPOI.SS.UserModel.WorkbookFactory.Create(stream);
                });
            }
            catch (Exception ex)
            {
                throw new NotOLE2FileException(ex.Message);
            }

            // Category names go on the second sheet, index 1, of the template.
            var sheet = workBook.GetSheetAt(1);

            for (var i = 0; i <= sheet.LastRowNum; i++)
            {
                var currentRow = sheet.GetRow(i);
                if (currentRow == null)
                {
                    continue;
                }
                // Column A of every existing row is replaced with an empty cell, so names from an
                // earlier run do not remain below the new list.
                currentRow.RemoveCell(currentRow.GetCell(0));
                currentRow.CreateCell(0);
            }

            // LineCount is reused here as the target row index, starting at the top row.
            LineCount = 0;
            foreach (var item in CategoryNameToAggregateCodeDic.Keys)
            {
                // The empty-name default entry is not written, so only real category names appear
                // in the list.
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }

                var currentRow = sheet.GetRow(LineCount);
                if (currentRow == null)
                {
                    // Rows beyond the existing ones are created with a cell in column A. Existing
                    // rows already got that cell in the clearing loop above.
                    currentRow = sheet.CreateRow(LineCount);
                    currentRow.CreateCell(0);
                }

                currentRow.GetCell(0).SetCellValue(item);
                LineCount++;
            }

            // FileMode.Create overwrites any existing file at fileName with the filled workbook.
            var file = new FileStream(fileName, FileMode.Create);
            try
            {
                workBook.Write(file);

            }
            finally
            {
                file?.Dispose();
            }
        }
    }
}
