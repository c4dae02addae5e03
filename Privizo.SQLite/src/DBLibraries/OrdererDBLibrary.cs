/*
 * Reads orderers from the license database file. It can return every orderer, the orderers for one
 * license district code, or a single orderer by code, each through a new OrdererDao on the shared
 * Connection.
 */
using Privizo.SQLite.Dao;
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{

    public sealed class OrdererDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// The path comes from LicenseDBFile, so orderers are read from the license file rather
        /// than from a unit price table file.
        /// </summary>
        public OrdererDBLibrary() : base(new LicenseDBFile().DatabaseFilePath) { }

        /// <summary>
        /// 発注者テーブルから、すべてのレコードをリストで返す
        /// </summary>
        /// <returns></returns>
        public IEnumerable<OrdererDBEntity> Select()
        {
            var dao = new OrdererDao(Connection);
            return dao.Select();
        }

        /// <summary>
        /// 実行ファイルでの対象単価表年月の発注者をリストで返す
        /// </summary>
        /// <param name="licenseDistrictCode"></param>
        /// <returns></returns>
        public IEnumerable<OrdererDBEntity> SelectList(string licenseDistrictCode)
        {
            var dao = new OrdererDao(Connection);
            return dao.SelectList(licenseDistrictCode);
        }

        /// <summary>
        /// 発注者を検索
        /// </summary>
        /// <param name="ordererCode"></param>
        /// <returns></returns>
        public OrdererDBEntity Select(string ordererCode)
        {
            // Returns one entity, and the Select overloads differ only in whether an orderer code
            // is given.
            var dao = new OrdererDao(Connection);
            return dao.Select(ordererCode);
        }
    }
}
