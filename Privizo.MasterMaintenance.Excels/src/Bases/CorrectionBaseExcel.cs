/*
 * Flattens a correction sheet, held as comma-joined text rows in Rows, into a CSV at CSVFilePath,
 * replacing any earlier file. Row 0 supplies headers and rows 1 and 2 are skipped. From row 3 on,
 * each row with a first cell yields one line per three-column group, always led by that first
 * cell. Subclasses must fill Rows before calling ConvertExcelToCSV.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Privizo.Elements;
using Privizo.Elements.Bases;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Excels.Bases
{
    public abstract class CorrectionBaseExcel : ConvertCSVBaseExcel
    {
        public CorrectionBaseExcel(FilePathElement value, BaseExcelVersion excelVersion)
            : base(value, excelVersion)
        {
        }

        /// <summary>
        /// Each entry is one sheet row with its cells joined by commas, as Split(',') reads them
        /// back.
        /// </summary>
        protected IEnumerable<string> Rows { get; set; }

        protected void ConvertExcelToCSV()
        {
            var header = GetHeader();
            var text = new StringBuilder();
            for (var i = 3; i < Rows.Count(); i++)
            {
                var line = Rows.ElementAt(i).Split(',');
                var total = line.ElementAt(0);
                // A row whose first cell is empty produces no lines at all.
                if (string.IsNullOrEmpty(total))
                {
                    continue;
                }
                // Groups start at column 3 and step by 3. For example, with 9 cells j is 3 and
                // then 6. The first group reads cells 4, 5 and 6, and the second reads 7, 8 and a
                // missing cell 9.
                for (var j = 3; j <= line.Length - 3; j += 3)
                {
                    var official = header.ElementAt(j + 1);
                    var fixValue = line.ElementAt(j + 1);
                    var remarks = line.ElementAt(j + 2);
                    // ElementAtOrDefault lets the last group lack its logical cell. A missing or
                    // empty one is written as 0, like an empty fix value.
                    var logical = line.ElementAtOrDefault(j + 3);
                    var value = string.Format
                    (
                        "\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\"",
                        total,
                        official,
                        string.IsNullOrEmpty(fixValue) ? "0" : fixValue,
                        remarks,
                        string.IsNullOrEmpty(logical) ? "0" : logical
                    );
                    text.Append(value).Append("\r\n");
                }
            }
            using (var writeStream = new StreamWriter(CSVFilePath.Value, false, Encoding.GetEncoding("Shift_JIS")))
            {
                // Trim drops the line break that the last line leaves, so the file does not
                // end with an empty line.
                writeStream.Write(text.ToString().Trim());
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
