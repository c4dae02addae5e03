/*
 * Writes an aggregate sheet as a two-field CSV at CSVFilePath, replacing any earlier file. From
 * row index 3 of Rows on, every non-empty cell becomes a line that pairs its column's header from
 * row 0 with the cell value. Rows 1 and 2 are skipped, and Rows must be set before
 * ConvertExcelToCSV.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privizo.Elements;
using Privizo.Elements.Bases;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Excels.Bases
{
    public abstract class DetailToExpenseKindAggregateBaseExcel : ConvertCSVBaseExcel
    {
        public DetailToExpenseKindAggregateBaseExcel(FilePathElement value, BaseExcelVersion excelVersion)
            : base(value, excelVersion)
        {
        }

        protected IEnumerable<string> Rows { get; set; }

        protected void ConvertExcelToCSV()
        {
            var header = GetHeader();
            using (var writeStream = new StreamWriter(CSVFilePath.Value, false, System.Text.Encoding.GetEncoding("Shift_JIS")) { NewLine = "\r\n" })
            {
                var i = 0;
                foreach (var row in Rows)
                {
                    if (i <= 2)
                    {
                        i++;
                        continue;
                    }
                    var line = row.Split(',');
                    var j = 0;
                    foreach (var value in line)
                    {
                        // Unlike the correction layouts, every column counts, column 0 included.
                        // For a row k,,5 the lines are header0 with k and header2 with 5, and the
                        // empty column 1 writes nothing.
                        if (value != "")
                        {
                            writeStream.WriteLine(string.Format("\"{0}\",\"{1}\"", header.ElementAt(j), value));
                        }
                        j++;
                    }
                }
            }
        }

        /// <summary>
        /// Headers are matched to cells by index, so row 0 must have at least as many cells as the
        /// widest data row.
        /// </summary>
        private IEnumerable<string> GetHeader()
        {
            List<string> header = new List<string>();
            foreach (var item in Rows.ElementAt(0).Split(','))
            {
                header.Add(item);
            }
            return header;
        }
    }
}
