/*
 * Reads the rows that link details to corrections from the correction database for one year, month
 * and revision. The path comes from CorrectionDBFile, the same file type the other correction
 * libraries use. Select hands the connection owned by BaseDBLibrary to a new DetailToCorrectionDao
 * and returns all of its rows.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「内訳から補正」DBライブラリ
    /// Libraries to manipulate the 「Detail to Correction」 database.
    /// </summary>
    public sealed class DetailToCorrectionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        /// <param name="correctionYear">补正年份 补正 year.</param>
        /// <param name="correctionMonth">补正月账 补正 month.</param>
        /// <param name="correctionRevision">补正修正 补正 revision.</param>
        public DetailToCorrectionDBLibrary (string correctionYear
            , string correctionMonth
            , short correctionRevision
            )
            : base (new CorrectionDBFile (
                correctionYear: correctionYear, correctionMonth: correctionMonth
                , correctionRevision: correctionRevision
                ).DatabaseFilePath
                )
        { }

        /// <summary>
        /// リストの取得.
        /// Select list.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<DetailToCorrectionDBEntity> Select ()
        {
            // Creating a fresh DAO per call keeps the library free of any state other than the
            // inherited connection.
            var dao = new DetailToCorrectionDao (this.Connection);
            return dao.SelectList ();
        }
    }
}
