/*
 * Checks each reader class through Book. A workbook in its layout must yield every value marked in
 * layouts.txt, and a changed workbook must throw a message naming the wrong sheet, row or cell. A
 * header holding CR LF must be read without the file being rewritten, CSV output must be Shift_JIS
 * with CR LF lines, and a version must be read from its template file.
 */
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Privizo.MasterMaintenance.Excels.Tests
{
    public class ExcelReaderTests
    {
        /// <summary>
        /// Exposes Book.Readers on the test class for MemberData.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<object[]> Readers => Book.Readers;

        [Theory]
        [MemberData(nameof(Readers))]
        public void ReaderGivesTheDataOfAWellFormedWorkbook(string reader)
        {
            var dump = Book.Dump(Book.Read(reader, Book.Write(reader)));

            // Each expected value only has to appear somewhere in the dump, not at a given place.
            Assert.All(Book.Expected(reader), value => Assert.Contains(value, dump));
        }

        /// <summary>
        /// Each case changes the UnitExcel layout. B2=2 raises the version number, a leading minus
        /// drops a sheet, and 単位 | A3= | A4=t empties row 3 while row 4 keeps a value.
        /// </summary>
        [Theory]
        [InlineData("バージョン | B2=2", "実際のテンプレート：0001_単位 ver.2")]
        [InlineData("-バージョン", "バージョンシートがありません。")]
        [InlineData("-Master", "シートの数は3です。")]
        [InlineData("単位 | A1=単価", "シート「単位」のセルA1は「単位」です。")]
        [InlineData("単位 | A3= | A4=t", "3行目が空です。")]
        public void ReaderRejectsAWorkbookOutOfItsLayout(string change, string error)
        {
            // ThrowsAny accepts any exception type, and Book.Read rethrows the reader's own
            // exception.
            var ex = Assert.ThrowsAny<Exception>(() => Book.Read("UnitExcel", Book.Write("UnitExcel", change)));

            Assert.Contains(error, ex.Message);
        }

        [Fact]
        public void HeaderWithWindowsLineBreakIsAcceptedAndTheWorkbookIsNotSaved()
        {
            // A header cell as Excel writes "\r\n" (ClosedXML itself writes "\n" alone).
            var path = Book.Write("ExpenseKindExcel");
            // Editing through the OpenXml SDK rewrites the shared strings, where _x000D_ is the
            // OOXML escape for a carriage return. Disposing the document saves the change.
            using (var document = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(path, true))
            {
                foreach (var text in document.WorkbookPart.SharedStringTablePart.SharedStringTable.Descendants<DocumentFormat.OpenXml.Spreadsheet.Text>())
                {
                    text.Text = text.Text.Replace("経費区分集計\nコード", "経費区分集計_x000D_\nコード");
                }
            }
            // The bytes before reading, so the assertion below fails if the reader saves the
            // workbook.
            var before = File.ReadAllBytes(path);

            Book.Read("ExpenseKindExcel", path);

            Assert.Equal(before, File.ReadAllBytes(path));
        }

        [Theory]
        [InlineData("YardstickPDFConditionExcel", "基本情報 | B2=明日", "更新日の値が不正です：基本情報 B2")]
        [InlineData("YardstickPDFConditionExcel", "PDF条件 | C2=(", "条件タイトル正規表現が不正です：PDF条件 C2")]
        [InlineData("BasicUnitPriceExcel", "加算率 | A2=B500 | B2=AD1 | C2=加算 | D2=多め", "加算率シート2行目 入力された加算率が数値ではありません。 (多め)")]
        [InlineData("SiteClosingCorrectionExcel", "現場閉所補正 | I7=高め", "補正率の入力値が不正です。 シート：現場閉所補正, 行：7, 列：9, 入力値：高め")]
        [InlineData("SiteClosingCorrectionExcel", "現場閉所補正 | B6= | I7=高め", "補正率の入力値が不正です。 シート：現場閉所補正, 行：7, 列：9, 入力値：高め")]
        [InlineData("BasicUnitPriceExcel", "基礎単価 | I2=高い", "基礎単価シート2行目 入力された単価が数値ではありません。 (高い)")]
        [InlineData("OrdererExcel", "発注元 | D4=深い", "4行目：階層形式のレベル固定・初期値の値が正しくありません。")]
        [InlineData("ExpenseKindAggregateExcel", "PDF照合正規表現 | A2=[", "照合正規表現エラー：[  PDF照合正規表現シート 2行目")]
        public void ReaderNamesTheCellOfAWrongValue(string reader, string change, string error)
        {
            var ex = Assert.ThrowsAny<Exception>(() => Book.Read(reader, Book.Write(reader, change)));

            Assert.Contains(error, ex.Message);
        }

        [Fact]
        public void RoundSettingWithoutSplitLevelsIsRead()
        {
            // Passes when Read throws nothing while B3 and B4 are empty.
            Book.Read("RoundSettingExcel", Book.Write("RoundSettingExcel", "内訳 | B2=無 | B3= | B4="));
        }

        [Theory]
        [InlineData("BasicUnitPriceToCorrectionExcel")]
        [InlineData("BasicUnitPriceToExpenseKindAggregateExcel")]
        [InlineData("DetailToCorrectionExcel")]
        [InlineData("DetailToExpenseKindAggregateExcel")]
        public void CsvForTheLoaderIsShiftJisWithCrLf(string reader)
        {
            var excel = (ConvertCSVBaseExcel)Book.Read(reader, Book.Write(reader));

            var bytes = File.ReadAllBytes(excel.CSVFilePath.Value);
            var text = Encoding.GetEncoding("Shift_JIS").GetString(bytes);
            // Decoding and re-encoding must give the same bytes, which fails if the file holds
            // bytes that Shift_JIS cannot decode.
            Assert.Equal(bytes, Encoding.GetEncoding("Shift_JIS").GetBytes(text));
            Assert.Contains("\r\n", text);
            // Removing every CR LF leaves no LF, so each line break is CR LF.
            Assert.DoesNotContain("\n", text.Replace("\r\n", ""));
        }

        [Fact]
        public void VersionIsReadFromItsTemplate()
        {
            var name = new UnitExcelVersion().Name;
            // A template whose version is x must make a new version object report an error.
            Book.WriteTemplate(name, "x");
            try
            {
                Assert.True(new UnitExcelVersion().HasError);
            }
            finally
            {
                // The template is restored to version 1 even if the assertion fails, since other
                // tests read it.
                Book.WriteTemplate(name, "1");
            }

            var version = new UnitExcelVersion();
            Assert.False(version.HasError);
            Assert.Equal("0001_単位 ver.1", version.DisplayString);
        }
    }
}
