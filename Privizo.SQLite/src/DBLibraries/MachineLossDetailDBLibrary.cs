/*
 * Reads one machine loss detail row from the machine loss database, which MachineLossDBFile
 * locates by year, month, revision and category code. Select needs both the loss code and its
 * sequence number. It passes them, with the connection owned by BaseDBLibrary, to a new
 * MachineLossDetailDao.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「機械損料内訳」DBライブラリ
    /// Libraries to manipulate the 「Machine Loss Detail」 database.
    /// </summary>
    public sealed class MachineLossDetailDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public MachineLossDetailDBLibrary (string machineLossYear
            , string machineLossMonth
            , short machineLossRevision
            , string machineLossCategoryCode
            )
            : base (new MachineLossDBFile (
                machineLossYear: machineLossYear, machineLossMonth: machineLossMonth
                , machineLossRevision: machineLossRevision
                , machineLossCategoryCode: machineLossCategoryCode
                ).DatabaseFilePath
                )
        { }

        /// <summary>
        /// 取得.
        /// Select.
        /// </summary>
        /// <param name="machineLossCode">損料コード. Loss code.</param>
        /// <param name="machineLossSequence">損料順番. Loss sequence.</param>
        /// <returns></returns>
        public MachineLossDetailDBEntity Select (string machineLossCode, short machineLossSequence)
        {
            // Both keys are forwarded unchanged, and a single entity comes back instead of a
            // sequence.
            var dao = new MachineLossDetailDao (this.Connection);
            return dao.Select (machineLossCode, machineLossSequence);
        }
    }
}
