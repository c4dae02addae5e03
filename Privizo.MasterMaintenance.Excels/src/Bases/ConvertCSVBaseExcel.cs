/*
 * Gives each master-data workbook a CSV path in its folder, named after it, and lets callers
 * delete that CSV. The subclasses below write their output to this same path, so DeleteCSVFile
 * removes exactly what they produced.
 */
using System.IO;
using Privizo.Elements;
using Privizo.Elements.Bases;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Excels.Bases
{
    public abstract class ConvertCSVBaseExcel : BaseExcel
    {
        public ConvertCSVBaseExcel(FilePathElement value, BaseExcelVersion excelVersion)
            : base(value, excelVersion)
        {
        }

        public FilePathElement CSVFilePath
        {
            get
            {
                // Appends .csv to the workbook path without its extension, so a workbook
                // Items.xlsx maps to Items.csv beside it.
                return new FilePathElement(ExcelFilePath.WithoutExtension + ".csv");
            }
        }

        /// <summary>
        /// Returns true only when a CSV existed at that path and was deleted. False means there was
        /// nothing to remove.
        /// </summary>
        public bool DeleteCSVFile()
        {
            if (File.Exists(CSVFilePath.Value))
            {
                File.Delete(CSVFilePath.Value);
                return true;
            }
            return false;
        }
    }
}
