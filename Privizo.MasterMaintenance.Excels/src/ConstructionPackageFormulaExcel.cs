/*
 * Loads a construction-package formula workbook into memory. The constructor opens the file and
 * checks its four-sheet layout and header labels. It then reads one formula-type record from the
 * 基本情報 sheet and a list of formula rows from the 計算式 sheet. A layout problem throws before any
 * reading. Problems found while reading are collected in DataErrors and checked once the workbook
 * is closed. Callers get the results through the two public properties, which the constructor
 * fills.
 */
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels
{
    public class ConstructionPackageFormulaExcel : BaseExcel
    {
        #region プロパティ
        /// <summary>
        /// Filled from cells B1 to B4 of the 基本情報 sheet, the cells beside the labels in column A.
        /// </summary>
        public ConstructionPackageFormulaTypeStruct ConstructionPackageFormulaType { get; set; }

        /// <summary>
        /// One entry per row below the header of the 計算式 sheet, in sheet order.
        /// </summary>
        public List<ConstructionPackageFormulaStruct> ConstructionPackageFormulas { get; set; }
            = new List<ConstructionPackageFormulaStruct>();
        #endregion

        #region 構造体・列挙体
        public struct ConstructionPackageFormulaTypeStruct
        {
            public ConstructionPackageFormulaExcel.EnumFormulaType FormulaType;
            public string FormulaTypeName;
            public string DisplayFormula;
            public string Remarks;
        }

        public struct ConstructionPackageFormulaStruct
        {
            public long FormulaSequence;
            public string Formula;
            public string RoundInheritedType;
            public string RoundFormula;
        }

        /// <summary>
        /// Formula types recognised in cell B1. None is never assigned by this reader; NotSupported
        /// marks text that matched no known label.
        /// </summary>
        public enum EnumFormulaType
        {
            None,
            ConstructionPackage,
            ConstructionPackageSuppliedGoods,
            SuppliedGoods,
            SuppliedGoodsForExpense,
            FreeLoanMachineWithWearCost,
            FreeLoanMachine,
            NotSupported,
        }
        #endregion

        #region コンストラクタ
        public ConstructionPackageFormulaExcel(string filePath
            , ConstructionPackageFormulaExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            // The workbook is disposed at the end of this block, so every cell read must happen
            // inside it. The data check below runs afterwards on the already-filled properties.
            using (var workbook = new ClosedXML.Excel.XLWorkbook(ExcelFilePath.Value))
            {
                // A layout failure throws before any cell is read, so the readers can rely on the
                // sheet names and headers being in place.
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadBaseInformationSheet(workbook);
                ReadFormulaSheet(workbook);
            }

            // Runs after both readers, so errors gathered from both sheets, such as an unsupported
            // formula type, are checked together.
            if (!IsValidData())
            {
                throw new Exception(GetDataErrorString());
            }
        }
        #endregion

        #region Private
        private bool IsValidFormat(ClosedXML.Excel.XLWorkbook workbook)
        {
            //ワークシートの数が想定と違ったら、ここで返す
            if (!IsValidSheetCount(workbook, 4))
            {
                // Returning here keeps the positional Worksheet lookups below from asking for
                // sheets that a smaller workbook does not have.
                return false;
            }

            // 基本情報シート
            {
                var sheet = workbook.Worksheet(1);
                SheetNameChecker(sheet, "基本情報");

                FormatChecker(sheet.Cell("A1"), "計算式タイプ");
                FormatChecker(sheet.Cell("A2"), "計算式タイプ名称");
                FormatChecker(sheet.Cell("A3"), "表示用計算式");
                FormatChecker(sheet.Cell("A4"), "備考");
            }

            // 計算式シート
            {
                var sheet = workbook.Worksheet(2);
                SheetNameChecker(sheet, "計算式");

                FormatChecker(sheet.Cell("A1"), "計算式シーケンス");
                FormatChecker(sheet.Cell("B1"), "計算式");
                FormatChecker(sheet.Cell("C1"), "端数継承タイプ");
                FormatChecker(sheet.Cell("D1"), "端数処理 計算式");
            }

            // バージョンシート
            {
                var sheet = workbook.Worksheet(3);
                SheetNameChecker(sheet, "バージョン");

                FormatChecker(sheet.Cell("A1"), "名称");
                FormatChecker(sheet.Cell("A2"), "バージョン");
            }

            // Master
            {
                var sheet = workbook.Worksheet(4);
                // Only the name of the Master sheet is checked; its contents are never read.
                SheetNameChecker(sheet, "Master");
            }

            // フォーマットエラーが一件でもあったらfalseを返す
            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }

        private void ReadBaseInformationSheet(ClosedXML.Excel.XLWorkbook workbook)
        {
            {
                // Looked up by name, which IsValidFormat has already checked against the first
                // sheet.
                var worksheet = workbook.Worksheet("基本情報");
                var constructionPackageFormulaType = new ConstructionPackageFormulaTypeStruct();

                // Labels must match exactly, including the full-width parentheses. Anything else
                // becomes NotSupported, e.g. 支給品(経費) written with half-width brackets.
                constructionPackageFormulaType.FormulaType = worksheet.Cell(1, 2).Value.ToString() switch
                {
                    "施工パッケージ" => EnumFormulaType.ConstructionPackage,
                    "施工パッケージ（支給品）" => EnumFormulaType.ConstructionPackageSuppliedGoods,
                    "支給品" => EnumFormulaType.SuppliedGoods,
                    "支給品（経費）" => EnumFormulaType.SuppliedGoodsForExpense,
                    "無償貸付機械（経費・損耗費有り）" => EnumFormulaType.FreeLoanMachineWithWearCost,
                    "無償貸付機械（経費・損耗費無し）" => EnumFormulaType.FreeLoanMachine,
                    _ => EnumFormulaType.NotSupported,
                };

                if(constructionPackageFormulaType.FormulaType == EnumFormulaType.NotSupported)
                {
                    // Recording the error instead of throwing lets the remaining base-information
                    // cells still be read.
                    DataErrors.Add("計算式タイプ：" + worksheet.Cell(1, 2).Value.ToString() + " はサポートしていません");
                }

                constructionPackageFormulaType.FormulaTypeName = worksheet.Cell(2, 2).Value.ToString();
                constructionPackageFormulaType.DisplayFormula = worksheet.Cell(3, 2).Value.ToString();
                constructionPackageFormulaType.Remarks = worksheet.Cell(4, 2).Value.ToString();

                ConstructionPackageFormulaType = constructionPackageFormulaType;
            }
        }

        private void ReadFormulaSheet(ClosedXML.Excel.XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("計算式");
                // Row 1 holds the headers checked in IsValidFormat, so only rows 2 up to the last
                // used row become entries.
                for (var row = 1; row <= worksheet.LastRowUsed().RowNumber(); row++)
                {
                    if (row > 1)
                    {
                        // short.Parse throws for an empty, non-numeric or out-of-range sequence
                        // cell (outside -32768 to 32767). That exception leaves the constructor
                        // directly rather than becoming a data error. The parsed value is widened
                        // into the long field.
                        ConstructionPackageFormulas.Add(new ConstructionPackageFormulaStruct()
                        {
                            FormulaSequence = short.Parse(worksheet.Cell(row, 1).Value.ToString()),
                            Formula = worksheet.Cell(row, 2).Value.ToString(),
                            RoundInheritedType = worksheet.Cell(row, 3).Value.ToString(),
                            RoundFormula = worksheet.Cell(row, 4).Value.ToString()
                        });
                    }
                }
            }
        }
        #endregion
    }
}
