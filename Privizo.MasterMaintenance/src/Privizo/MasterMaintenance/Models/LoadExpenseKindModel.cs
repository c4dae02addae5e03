/*
 * Loads expense kinds, one per workbook, into one year, month, revision and category. For each
 * workbook, the kind's code fixes a key set and every related table row for that code is deleted.
 * Then the kind, remarks, conditions with their input and selection values, disable conditions,
 * constitutions, aggregate links, application types, random coefficients and the optional limit
 * price rounding formula are inserted. Most rows become entities through PriceTableDataHelper.Map
 * with the shared keys, the user code and one timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.DBEntities.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 経費区分読み込みのモデル（1ファイル1経費区分）
    /// </summary>
    public class LoadExpenseKindModel
    {
        /// <summary>
        /// 経費区分ごとに、備考・条件・構成・集計・適用工種・ランダム係数・最低制限価格端数処理を置き換えます（一つのトランザクション）。
        /// </summary>
        public void Load(string year, string month, short revision, string categoryCode, List<string> paths, ExpenseKindExcelVersion excelVersion, int userCode)
        {
            // All workbooks are built before ModelHelper.Write, so a bad path throws before any
            // delete.
            var excels = paths.Select(path => new ExpenseKindExcel(path, excelVersion)).ToList();
            var now = DateTime.Now;

            ModelHelper.Write((connection, transaction) =>
            {
                foreach (var excel in excels)
                {
                    var code = excel.ExpenseKind.ExpenseKindCode;
                    // Five key columns shared by every row written for this expense kind.
                    var keys = new Dictionary<string, object>
                    {
                        ["ExpenseKindYear"] = year,
                        ["ExpenseKindMonth"] = month,
                        ["ExpenseKindRevision"] = revision,
                        ["ExpenseKindCategoryCode"] = categoryCode,
                        ["ExpenseKindCode"] = code,
                    };
                    // Returns a copy of keys with one extra column, so a sequence added for one
                    // row never leaks into keys or later rows; for example With("DisplayOrder", 2)
                    // yields the five keys plus DisplayOrder = 2.
                    Dictionary<string, object> With(string name, object value) => new Dictionary<string, object>(keys) { [name] = value };
                    // Hands the workbook item, the column values (keys when none are given), the
                    // user code and the timestamp to PriceTableDataHelper.Map to build the entity.
                    T Map<T>(object item, Dictionary<string, object> values = null) where T : CommonColumnDBEntity, new() => PriceTableDataHelper.Map<T>(item, values ?? keys, userCode, now);

                    var remarksDao = new ExpenseKindRemarksDao(connection);
                    var conditionDao = new ExpenseKindConditionDao(connection);
                    var inputDao = new ExpenseKindConditionInputValueDao(connection);
                    var selectionDao = new ExpenseKindConditionSelectionValueDao(connection);
                    var disableDao = new ExpenseKindConditionDisableConditionDao(connection);
                    var constitutionDao = new ExpenseKindConstitutionDao(connection);
                    var aggregateDao = new ExpenseKindToExpenseKindAggregateDao(connection);
                    var applicationDao = new ExpenseKindApplicationTypeDao(connection);
                    var coefficientDao = new ExpenseKindRandomCoefficientDao(connection);
                    var limitDao = new ExpenseKindLimitPriceRoundFormulaDao(connection);
                    // All eleven tables are cleared for this code before any insert, so rows
                    // absent from the workbook do not survive the load.
                    new ExpenseKindDao(connection).Delete(year, month, revision, categoryCode, code);
                    remarksDao.Delete(year, month, revision, categoryCode, code);
                    conditionDao.Delete(year, month, revision, categoryCode, code);
                    inputDao.Delete(year, month, revision, categoryCode, code);
                    selectionDao.Delete(year, month, revision, categoryCode, code);
                    disableDao.Delete(year, month, revision, categoryCode, code);
                    constitutionDao.Delete(year, month, revision, categoryCode, code);
                    aggregateDao.Delete(year, month, revision, categoryCode, code);
                    applicationDao.Delete(year, month, revision, categoryCode, code);
                    coefficientDao.Delete(year, month, revision, categoryCode, code);
                    limitDao.Delete(year, month, revision, categoryCode, code);

                    new ExpenseKindDao(connection).InsertOnDuplicateKeyUpdate(Map<ExpenseKindDBEntity>(excel.ExpenseKind));
                    // sequence is reused for remarks, disable conditions, application types and
                    // coefficients and reset to 0 before each list, so each is numbered from 1.
                    short sequence = 0;
                    foreach (var remarks in excel.ExpenseKindRemarks)
                    {
                        remarksDao.Insert(Map<ExpenseKindRemarksDBEntity>(remarks, With("ExpenseKindRemarksSequence", ++sequence)));
                    }
                    long order = 0;
                    // Each condition yields a condition row with DisplayOrder, an input value row
                    // keyed only by keys, and a selection value row only when SelectionValue is
                    // not null or empty.
                    foreach (var condition in excel.ExpenseKindConditions)
                    {
                        conditionDao.Insert(Map<ExpenseKindConditionDBEntity>(condition, With("DisplayOrder", ++order)));
                        inputDao.Insert(Map<ExpenseKindConditionInputValueDBEntity>(condition));
                        if (!string.IsNullOrEmpty(condition.SelectionValue))
                        {
                            selectionDao.Insert(Map<ExpenseKindConditionSelectionValueDBEntity>(condition));
                        }
                    }
                    sequence = 0;
                    foreach (var disable in excel.ExpenseKindConditionDisableConditions)
                    {
                        disableDao.Insert(Map<ExpenseKindConditionDisableConditionDBEntity>(disable, With("DisableConditionSequence", ++sequence)));
                    }
                    order = 0;
                    foreach (var constitution in excel.ExpenseKindConstitutions)
                    {
                        constitutionDao.Insert(Map<ExpenseKindConstitutionDBEntity>(constitution, With("DisplayOrder", ++order)));
                    }
                    // Aggregate links are built directly rather than through Map, setting only the
                    // five keys and the aggregate code.
                    foreach (var aggregate in excel.ExpenseKindAggregates)
                    {
                        aggregateDao.Insert(new ExpenseKindToExpenseKindAggregateDBEntity { ExpenseKindYear = year, ExpenseKindMonth = month, ExpenseKindRevision = revision, ExpenseKindCategoryCode = categoryCode, ExpenseKindCode = code, ExpenseKindAggregateCode = aggregate.ExpenseKindAggregateCode });
                    }
                    sequence = 0;
                    foreach (var application in excel.ExpenseKindApplicationTypes)
                    {
                        applicationDao.Insert(Map<ExpenseKindApplicationTypeDBEntity>(application, With("Sequence", ++sequence)));
                    }
                    sequence = 0;
                    foreach (var coefficient in excel.ExpenseKindRandomCoefficients)
                    {
                        coefficientDao.Insert(Map<ExpenseKindRandomCoefficientDBEntity>(coefficient, With("CoefficientSequence", ++sequence)));
                    }
                    // The rounding formula is a nullable value; at most one row is written, and
                    // none when the workbook has no formula.
                    if (excel.ExpenseKindLimitPriceRoundFormula.HasValue)
                    {
                        limitDao.Insert(Map<ExpenseKindLimitPriceRoundFormulaDBEntity>(excel.ExpenseKindLimitPriceRoundFormula.Value));
                    }
                }
            });
        }
    }
}
