using System;
using Dapper;
using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///DBバージョンDBEntity
    /// </summary>
    public sealed class VersionDBEntity : CommonColumnDBEntity {
        /// <summary>
        ///バージョンファイル名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        ///バージョン
        /// </summary>
        public long Version { get; set; }
    }
}
