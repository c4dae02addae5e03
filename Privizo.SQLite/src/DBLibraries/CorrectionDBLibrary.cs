/*
 * Opens the correction master database for one year, month and revision and reads its correction
 * rows. The constructor turns the three keys into a file path through CorrectionDBFile and hands
 * that path to BaseDBLibrary, which owns the connection. Select then wraps that connection in a
 * fresh CorrectionDao on each call.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「補正」DBライブラリ
    /// Libraries to manipulate the 「Correction」 database.
    /// </summary>
    public sealed class CorrectionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        /// <param name="correctionYear">补正年份 补正 year.</param>
        /// <param name="correctionMonth">补正月账 补正 month.</param>
        /// <param name="correctionRevision">补正修正 补正 revision.</param>
        public CorrectionDBLibrary (string correctionYear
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
        public IEnumerable<CorrectionDBEntity> Select ()
        {
            // Each call builds a new DAO over the one connection the base class holds, so this
            // class caches nothing between calls.
            var dao = new CorrectionDao (this.Connection);
            return dao.SelectList ();
        }
    }
}
