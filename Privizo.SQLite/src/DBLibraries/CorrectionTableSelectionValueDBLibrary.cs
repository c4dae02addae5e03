/*
 * Reads the table selection values of corrections from the correction database file keyed by year,
 * month and revision. CorrectionDBFile supplies the path to BaseDBLibrary. Select passes the
 * inherited connection to a new CorrectionTableSelectionValueDao and returns its list untouched.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「補正テーブル選択肢値」DBライブラリ
    /// Libraries to manipulate the 「Correction Table Selection Value」 database.
    /// </summary>
    public sealed class CorrectionTableSelectionValueDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        /// <param name="correctionYear">补正年份 补正 year.</param>
        /// <param name="correctionMonth">补正月账 补正 month.</param>
        /// <param name="correctionRevision">补正修正 补正 revision.</param>
        public CorrectionTableSelectionValueDBLibrary (string correctionYear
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
        public IEnumerable<CorrectionTableSelectionValueDBEntity> Select ()
        {
            // A new DAO is built for each call, so no rows are held by the library between calls.
            var dao = new CorrectionTableSelectionValueDao (this.Connection);
            // No filter, order or copy is applied here; the caller gets exactly the DAO's
            // SelectList result for this file.
            return dao.SelectList ();
        }
    }
}
