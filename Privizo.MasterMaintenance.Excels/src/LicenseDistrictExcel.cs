/*
 * Reads a workbook of license districts into a list, one entry per data row of its first sheet,
 * taking the business kind, district code and district name from columns A to C as text. The
 * constructor checks the three-sheet layout and headers first and throws with the format errors on
 * any mismatch. It then reads the rows and throws if IsValidData fails. Unlike the other readers
 * here, that data check runs while the workbook is still open.
 */
using ClosedXML.Excel;
using Privizo.Common;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

/**
 *  ソースファイル :  LicenseDistrictExcel.cs
 *  バージョン　　 :  1.0.0
 *  概要　　　　　 :  ライセンス地域ワークブッククラス
 *  作成日　　　　 :  R07/05/09
 */
namespace Privizo.MasterMaintenance.Excels
{
    /// <summary>
    /// ライセンス地域ExcelBook
    /// </summary>
    public class LicenseDistrictExcel : BaseExcel
    {
        /// <summary>
        /// All three values are stored as the text that ToString gives for each cell value, so
        /// numeric codes arrive in that form.
        /// </summary>
        public struct LicenseDistrictStruct {
            public string ProjectKindName;
            public string LicenseDistrictCode;
            public string LicenseDistrictName;
        }

        /// <summary>
        /// ライセンス地域
        /// </summary>
        public List<LicenseDistrictStruct> LicenseDistricts { get; private set; } = new List<LicenseDistrictStruct>();


        public LicenseDistrictExcel(FilePathElement excelFilePath, LicenseDistrictExcelVersion excelVersion) : base(excelFilePath, excelVersion)
        {
            using (XLWorkbook workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadLicenseDistrictSheet(workbook);
                if (!IsValidData())
                {
                    throw new Exception(GetDataErrorString());
                }
            }
        }

        #region Format Check
        private bool IsValidFormat(XLWorkbook workbook)
        {
            // A wrong sheet count returns at once; otherwise every name and header check runs, and
            // the outcome depends only on whether FormatErrors holds any entry.
            if (!IsValidSheetCount(workbook, 3))
            {
                return false;
            }

            {
                IXLWorksheet machineLossCategorySheet = workbook.Worksheet(1);
                SheetNameChecker(machineLossCategorySheet, "ライセンス地域");

                FormatChecker(machineLossCategorySheet.Cell("A1"), "事業区分");
                FormatChecker(machineLossCategorySheet.Cell("B1"), "ライセンス地域コード");
                FormatChecker(machineLossCategorySheet.Cell("C1"), "ライセンス地域名称");
            }

            {
                IXLWorksheet versionSheet = workbook.Worksheet(2);
                SheetNameChecker(versionSheet, "バージョン");
                FormatChecker(versionSheet.Cell("A1"), "名称");
                FormatChecker(versionSheet.Cell("A2"), "バージョン");
            }

            {
                // Only the name of the third sheet is checked; its contents are never read.
                IXLWorksheet masterSheet = workbook.Worksheet(3);
                SheetNameChecker(masterSheet, "Master");
            }

            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Read Sheet
        private void ReadLicenseDistrictSheet(XLWorkbook workbook)
        {
            {
                IXLWorksheet sheet = workbook.Worksheet("ライセンス地域");
                // Row 1 holds the headers checked above, so entries start at row 2 and run to the
                // last used row, with no check here for empty cells.
                for (int rowNumber = 1; rowNumber <= sheet.LastRowUsed().RowNumber(); rowNumber++)
                {
                    if (rowNumber > 1)
                    {
                        LicenseDistrictStruct licenseDistrict;
                        licenseDistrict.ProjectKindName = sheet.Cell(rowNumber, 1).Value.ToString();
                        licenseDistrict.LicenseDistrictCode = sheet.Cell(rowNumber, 2).Value.ToString();
                        licenseDistrict.LicenseDistrictName = sheet.Cell(rowNumber, 3).Value.ToString();
                        LicenseDistricts.Add(licenseDistrict);
                    }
                }
            }
        }
        #endregion

    }
}
