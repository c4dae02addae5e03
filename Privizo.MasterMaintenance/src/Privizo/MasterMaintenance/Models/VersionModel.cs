/*
 * Reads the version rows from any server by name and updates a version row through the standard
 * ModelHelper write path. Reads and writes therefore do not have to target the same server.
 */
using System.Collections.Generic;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// データ・お知らせのバージョンのモデル
    /// </summary>
    public class VersionModel
    {
        /// <summary>
        /// 指定のサーバー（接続文字列のほかの値は共通）のバージョンを取得します。
        /// </summary>
        public List<VersionDBEntity> Get(string server)
        {
            // ModelHelper.Open is given only the server. The connection is disposed when the using
            // block ends.
            using (var connection = ModelHelper.Open(server))
            {
                return new VersionDao(connection).Select();
            }
        }

        /// <summary>
        /// 接続先のバージョンを更新します。
        /// </summary>
        public void Update(VersionDBEntity entity)
        {
            // The write goes to whatever connection ModelHelper.Write uses, not to a server that
            // the caller chooses.
            ModelHelper.Write((connection, transaction) => new VersionDao(connection).Update(entity));
        }
    }
}
