/*
 * Turns the sheet rows in Rows, each a comma-joined string, into CSV lines of key, header and
 * value. A derived class must fill Rows before calling ConvertExcelToCSV, since the first row is
 * split by GetHeader into headers that are looked up by column index.
 */
using Privizo.Elements;
using Privizo.MasterMaintenance.ExcelVersions;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Privizo.MasterMaintenance.Excels.Bases
{
    public abstract class ExpenseKindAggregateBaseExcel : ConvertCSVBaseExcel
    {
        public ExpenseKindAggregateBaseExcel(FilePathElement value, BaseExcelVersion excelVersion) 
            : base(value, excelVersion) { }

        protected IEnumerable<string> Rows { get; set; } = default!;

        protected void ConvertExcelToCSV()
        {
            var headers = GetHeader();
            // Passing false overwrites any existing CSV file instead of appending.
            using (var writer = new StreamWriter(CSVFilePath.Value, false, Encoding.GetEncoding("Shift_JIS")) { NewLine = "\r\n" })
            {
                var count = 0;
                foreach (var item in Rows)
                {
                    // The rows at index 0, 1 and 2 are skipped, so the header row is never written
                    // as data.
                    if (count <= 2)
                    {
                        count++;
                        continue;
                    }

                    var columns = item.Split(',');
                    var countColumn = 0;
                    foreach (var column in columns)
                    {
                        //４列目以降の取扱いは、同一列にあることは想定していない。データ編集の時間がかかり処理より優先しているため。
                        if (countColumn >= 4)
                        {
                            var firstColumn = columns.ElementAt(0);
                            // For example, row "A,x,y,z,5" under header "K,a,b,c,Amt" writes
                            // "A","Amt","5".
                            if (firstColumn != "" && column != "")
                            {
                                writer.WriteLine($@"""{firstColumn}"",""{headers.ElementAt(countColumn)}"",""{column}""");
                            }
                        }
                        countColumn++;
                    }
                }
            }
        }
        private IEnumerable<string> GetHeader()
        {
            var list = new List<string>();
            // Headers keep their column positions, so index 4 names the fifth column.
            foreach (var item in Rows.ElementAt(0).Split(','))
            {
                list.Add(item);
            }
            return list;
        }
    }
}
