/*
 * Gathers, behind one object, the reads an estimation standard needs from a single yardstick
 * database file: the standard row itself and the tables keyed to it. The file is resolved once by
 * YardstickDBFile from year, month, revision, orderer category and standard category. Every method
 * takes the same yardstick code and builds its own DAO over the shared inherited Connection. The
 * same DAO calls back the single-table yardstick libraries, so results match theirs for the same
 * file and code.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 積算統一方式のDBライブラリです。
    /// </summary>
    public sealed class YardstickCommonDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 積算統一方式のDBライブラリのコンストラクタです。
        /// </summary>
        public YardstickCommonDBLibrary(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
            : base(new YardstickDBFile(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 積算統一方式テーブルから行を選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算統一方式テーブルの行</returns>
        public YardstickDBEntity SelectYardstick(string yardstickCode)
        {
            // This is the same DAO call as YardstickDBLibrary.Select and returns a single entity
            // for the code.
            var dao = new YardstickDao(Connection);
            return dao.Select(yardstickCode);
        }

        /// <summary>
        /// 価格表テーブルから行を選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>価格表テーブルの行</returns>
        public YardstickUnitPriceTableDBEntity SelectUnitPriceTable(string yardstickCode)
        {
            // The price table is read as one entity per call, unlike the remark and condition
            // reads below, which return collections.
            var dao = new YardstickUnitPriceTableDao(Connection);
            return dao.Select(yardstickCode);
        }

        /// <summary>
        /// 積算備考テーブルから行を選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算備考テーブルの行</returns>
        public IEnumerable<YardstickRemarksDBEntity> SelectRemarks(string yardstickCode)
        {
            // Remarks come back as a collection for the code, through the DAO's Select rather than
            // a SelectList method.
            var dao = new YardstickRemarksDao(Connection);
            return dao.Select(yardstickCode);
        }

        /// <summary>
        /// 積算-割合対象テーブルからリストを選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-割合対象テーブル</returns>
        public IEnumerable<ExpenseKindAggregateSettingDBEntity> SelectAggregates(string yardstickCode)
        {
            // The rows are typed as ExpenseKindAggregateSettingDBEntity rather than a
            // yardstick-prefixed entity, although the DAO is YardstickToExpenseKindAggregateDao.
            var dao = new YardstickToExpenseKindAggregateDao(Connection);
            return dao.SelectList(yardstickCode);
        }

        /// <summary>
        /// 積算-補正率テーブルからリストを選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-補正率テーブル</returns>
        public IEnumerable<YardstickToCorrectionDBEntity> SelectCorrections(string yardstickCode)
        {
            // Uses the DAO's SelectList, its list form, to get every correction row for the code.
            var dao = new YardstickToCorrectionDao(Connection);
            return dao.SelectList(yardstickCode);
        }

        /// <summary>
        /// 積算-条件拡張テーブルからリストを選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-条件拡張テーブル</returns>
        public IEnumerable<YardstickConditionExtensionDBEntity> SelectConditions(string yardstickCode)
        {
            // Reads through YardstickConditionExtensionAllDao, the DAO
            // YardstickConditionExtensionAllDBLibrary uses, not the one
            // YardstickConditionExtensionDBLibrary uses, so the result matches the former.
            var dao = new YardstickConditionExtensionAllDao(Connection);
            return dao.SelectList(yardstickCode);
        }

        /// <summary>
        /// 積算-条件親子関係テーブルからリストを選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-条件親子関係テーブル</returns>
        public IEnumerable<YardstickConditionInheritedConditionDBEntity> SelectInheritations(string yardstickCode)
        {
            // Parent-child links between conditions are returned as the DAO yields them, and no
            // tree is built here.
            var dao = new YardstickConditionInheritedConditionDao(Connection);
            return dao.Select(yardstickCode);
        }

        /// <summary>
        /// 積算-条件削除条件テーブルからリストを選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-条件削除条件テーブル</returns>
        public IEnumerable<YardstickConditionDisableConditionDBEntity> SelectDisables(string yardstickCode)
        {
            // Disabling conditions come from their own DAO, and nothing here joins them with the
            // rows from SelectConditions.
            var dao = new YardstickConditionDisableConditionDao(Connection);
            return dao.Select(yardstickCode);
        }

        /// <summary>
        /// 積算-補正率条件テーブルからリストを選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-補正率条件テーブル</returns>
        public IEnumerable<YardstickCorrectionConditionDBEntity> SelectCorrectionConditions(string yardstickCode)
        {
            // Correction conditions are a separate read from SelectCorrections and use a different
            // DAO and entity type.
            var dao = new YardstickCorrectionConditionDao(Connection);
            return dao.Select(yardstickCode);
        }

        /// <summary>
        /// 積算-条件資材選定テーブルからリストを選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-条件資材選定テーブル</returns>
        public IEnumerable<YardstickConditionMaterialSelectionDBEntity> SelectMaterials(string yardstickCode)
        {
            // This calls SelectAll on the DAO, the same call
            // YardstickConditionMaterialSelectionDBLibrary.SelectAll makes.
            var dao = new YardstickConditionMaterialSelectionDao(Connection);
            return dao.SelectAll(yardstickCode);
        }

        /// <summary>
        /// 積算-PDF条件テーブルから行を選択します。
        /// </summary>
        /// <param name="yardstickCode">積算コード</param>
        /// <returns>積算-PDF条件テーブルの行</returns>
        public YardstickPDFConditionDBEntity SelectPDFCondition(string yardstickCode)
        {
            // Returns a single entity for the code, the same call
            // YardstickPDFConditionDBLibrary.Select makes.
            var dao = new YardstickPDFConditionDao(Connection);
            return dao.Select(yardstickCode);
        }

        /// <summary>
        /// 積算-PDF条件詳細テーブルからリストを選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-PDF条件詳細テーブルのリスト</returns>
        public IEnumerable<YardstickPDFConditionDetailDBEntity> SelectPDFConditionDetails(string yardstickCode)
        {
            // The detail rows come from a separate DAO, and this class does not tie them to the
            // entity from SelectPDFCondition.
            var dao = new YardstickPDFConditionDetailDao(Connection);
            return dao.Select(yardstickCode);
        }

        /// <summary>
        /// 積算-条件配置テーブルからリストを選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-条件配置テーブル</returns>
        public IEnumerable<YardstickConditionDeploymentDBEntity> SelectConditionDeployments(string yardstickCode)
        {
            // Like every other read here, it creates a DAO that lives only for this call.
            var dao = new YardstickConditionDeploymentDao(Connection);
            return dao.Select(yardstickCode);
        }
    }
}
