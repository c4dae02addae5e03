/*
 * Reads and resets file version records in the database file that VersionDBFile supplies. Select
 * fetches the record for a file name, and ResetVersion writes version 0 for that name through the
 * DAO's Upsert.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// バージョンのDBライブラリです。
    /// </summary>
    public sealed class VersionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// バージョンのDBライブラリのコンストラクタです。
        /// </summary>
        public VersionDBLibrary()
            : base(new VersionDBFile().DatabaseFilePath)
        {
        }

        /// <summary>
        /// バージョンテーブルから行を選択します。
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>バージョンテーブルの行</returns>
        public VersionDBEntity Select(string fileName)
        {
            var dao = new VersionDao(Connection);
            return dao.Select(fileName);
        }

        /// <summary>
        /// バージョンテーブルにファイルを指定して、バージョンをリセットします。
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        public void ResetVersion(string fileName)
        {
            // The entity carries only the file name and version 0.
            var dbEntity = new VersionDBEntity
            {
                FileName = fileName,
                Version = 0
            };

            var dao = new VersionDao(Connection);

            // It is handed to Upsert, so an unknown file name takes the same path as a known one.
            dao.Upsert(dbEntity);
        }
    }
}
