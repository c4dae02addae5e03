/*
 * Writes a detail sheet as a correction CSV, streaming straight into CSVFilePath and replacing any
 * earlier file. Row 0 of Rows gives the headers, and rows 1 and 2 are skipped. From row 3 on,
 * every filled even-numbered column becomes a line holding its header, its value and the cell to
 * its right. Rows must be set before ConvertExcelToCSV runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privizo.Elements;
using Privizo.Elements.Bases;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Excels.Bases
{
    public abstract class DetailToCorrectionBaseExcel : ConvertCSVBaseExcel
    {
        public DetailToCorrectionBaseExcel(FilePathElement value, BaseExcelVersion excelVersion)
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
                    // The counter i only counts rows 0 to 2 and stops rising once the data starts.
                    if (i <= 2)
                    {
                        i++;
                        continue;
                    }
                    var line = row.Split(',');
                    var j = 0;
                    foreach (var value in line)
                    {
                        // Even columns hold values and the odd column after each holds the paired
                        // cell. For cells a,r,,x one line is written for column 0 with a and r,
                        // while the empty column 2 is skipped.
                        if (j % 2 == 0 && value != "")
                        {
                            writeStream.WriteLine(string.Format("\"{0}\",\"{1}\",\"{2}\"", header.ElementAt(j), value, j + 1 < line.Length ? line[j + 1] : ""));
                        }
                        j++;
                    }
                }
            }
        }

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
