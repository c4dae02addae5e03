/*
 * Loads construction package formulas, one workbook per formula type, into the key set given by
 * year, month, revision, orderer category and standard category. For each workbook the formula
 * type row is upserted, then every formula of that type is deleted and reinserted from the
 * workbook. All of this happens in one ModelHelper.Write callback, and formula types that no
 * workbook names are left untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 施工パッケージ計算式読み込みのモデル
    /// </summary>
    public class LoadConstructionPackageFormulaModel
    {
        /// <summary>
        /// 計算式タイプごとのExcel（複数）を読み込み、そのタイプの計算式を置き換えます。
        /// </summary>
        public void Load(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, List<string> paths, ConstructionPackageFormulaExcelVersion excelVersion, int userCode)
        {
            // Workbooks are built eagerly by ToList, and one now value is shared by every row
            // written.
            var excels = paths.Select(path => new ConstructionPackageFormulaExcel(path, excelVersion)).ToList();
            var now = DateTime.Now;

            ModelHelper.Write((connection, transaction) =>
            {
                var typeDao = new ConstructionPackageFormulaTypeDao(connection);
                var formulaDao = new ConstructionPackageFormulaDao(connection);
                foreach (var excel in excels)
                {
                    // The workbook's formula type is cast to short, the type used both for the key
                    // column and for the display order below.
                    var formulaType = (short)excel.ConstructionPackageFormulaType.FormulaType;
                    // The type row is upserted rather than deleted and reinserted, unlike the
                    // formulas below.
                    typeDao.InsertOnDuplicateKeyUpdate(new ConstructionPackageFormulaTypeDBEntity
                    {
                        ConstructionPackageYear = year,
                        ConstructionPackageMonth = month,
                        ConstructionPackageRevision = revision,
                        ConstructionPackageOrdererCategoryCode = ordererCategoryCode,
                        ConstructionPackageStandardCategoryCode = standardCategoryCode,
                        FormulaType = formulaType,
                        FormulaTypeName = excel.ConstructionPackageFormulaType.FormulaTypeName,
                        DisplayFormula = excel.ConstructionPackageFormulaType.DisplayFormula,
                        Remarks = excel.ConstructionPackageFormulaType.Remarks,
                        DisplayOrder = formulaType,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                    // Deleting by formula type first removes formulas the new workbook no longer
                    // has. Two workbooks of the same type leave only the second one's formulas.
                    formulaDao.Delete(year, month, revision, ordererCategoryCode, standardCategoryCode, formulaType);
                    foreach (var formula in excel.ConstructionPackageFormulas)
                    {
                        // FormulaSequence is taken from the workbook rather than from a counter.
                        formulaDao.Insert(new ConstructionPackageFormulaDBEntity
                        {
                            ConstructionPackageYear = year,
                            ConstructionPackageMonth = month,
                            ConstructionPackageRevision = revision,
                            ConstructionPackageOrdererCategoryCode = ordererCategoryCode,
                            ConstructionPackageStandardCategoryCode = standardCategoryCode,
                            FormulaType = formulaType,
                            FormulaSequence = formula.FormulaSequence,
                            Formula = formula.Formula,
                            RoundInheritedType = formula.RoundInheritedType,
                            RoundFormula = formula.RoundFormula,
                            Enabled = true,
                            UpdateUserCode = userCode,
                            UpdateTimestamp = now,
                        });
                    }
                }
            });
        }
    }
}
