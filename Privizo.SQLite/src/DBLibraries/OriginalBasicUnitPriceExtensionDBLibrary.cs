/*
 * Reads extended basic unit price entries for the user-defined basic unit prices: by code, by
 * display code or name for candidate lists, or all together. It also reads the expense kind
 * aggregate settings and correction settings linked to a code. The connection is built on the
 * original basic unit price file. The four extension queries also hand their dao the path of the
 * basic unit price aggregate file, so both files are given to those queries.
 */
using System.Collections.Generic;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 基本単価表拡張テーブル
    /// </summary>
    public sealed class OriginalBasicUnitPriceExtensionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// Created once per library instance. Only its DatabaseFilePath is read, and that path is
        /// passed with every extension query.
        /// </summary>
        private BasicUnitPriceAggregateDBFile BasicUnitPriceAggregateDBFile { get; } = new BasicUnitPriceAggregateDBFile();

        public OriginalBasicUnitPriceExtensionDBLibrary() : base(OriginalBasicUnitPriceDBFile.DatabaseFilePath) { }

        /// <summary>
        /// 基本単価コードで検索
        /// </summary>
        /// <param name="basicUnitPriceCode"></param>
        /// <returns></returns>
        public BasicUnitPriceExtensionDBEntity Select(string basicUnitPriceCode)
        {
            var dao = new OriginalBasicUnitPriceExtensionDao(Connection);
            // The aggregate file path goes first and the key second, the same order used by the
            // display code, name and full list queries.
            return dao.Select(BasicUnitPriceAggregateDBFile.DatabaseFilePath, basicUnitPriceCode);
        }
        /// <summary>
        /// 表示コードを用いて表示候補リストを返します
        /// </summary>
        /// <param name="displayCode"></param>
        /// <returns></returns>
        public IEnumerable<BasicUnitPriceExtensionDBEntity> SelectFromDisplayCode(string displayCode)
        {
            var dao = new OriginalBasicUnitPriceExtensionDao(Connection);
            return dao.SelectFromDisplayCode(BasicUnitPriceAggregateDBFile.DatabaseFilePath, displayCode);
        }

        /// <summary>
        /// 工事件名を用いて表示候補リストを返します
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IEnumerable<BasicUnitPriceExtensionDBEntity> SelectFromName(string name)
        {
            var dao = new OriginalBasicUnitPriceExtensionDao(Connection);
            return dao.SelectFromName(BasicUnitPriceAggregateDBFile.DatabaseFilePath, name);
        }

        /// <summary>
        /// 指定の単価表のリストを返します
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BasicUnitPriceExtensionDBEntity> SelectAll()
        {
            var dao = new OriginalBasicUnitPriceExtensionDao(Connection);
            // No key is given, so the dao receives only the aggregate file path.
            return dao.SelectAll(BasicUnitPriceAggregateDBFile.DatabaseFilePath);
        }

        /// <summary>
        /// 基本単価費目集約設定
        /// </summary>
        /// <param name="basicUnitPriceCode"></param>
        /// <returns></returns>
        public IEnumerable<ExpenseKindAggregateSettingDBEntity> SelectAggregates(string basicUnitPriceCode)
        {
            var dao = new OriginalBasicUnitPriceToExpenseKindAggregateDao(Connection);
            // Aggregate settings and corrections use their own daos, which are given no aggregate
            // file path, only the Connection.
            return dao.Select(basicUnitPriceCode);
        }

        /// <summary>
        /// 物価補正設定(本来の補正とは関係ないもの)
        /// </summary>
        /// <param name="basicUnitPriceCode"></param>
        /// <returns></returns>
        public IEnumerable<BasicUnitPriceToCorrectionDBEntity> SelectCorrections(string basicUnitPriceCode)
        {
            var dao = new OriginalBasicUnitPriceToCorrectionDao(Connection);
            return dao.Select(basicUnitPriceCode);
        }
    }
}
