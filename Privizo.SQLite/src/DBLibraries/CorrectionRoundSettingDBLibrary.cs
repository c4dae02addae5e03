/*
 * Reads the rounding settings held in the correction database file for a given year, month and
 * revision. CorrectionDBFile maps the three keys to a path and BaseDBLibrary opens it. Each Select
 * builds a CorrectionRoundSettingDao over that connection and returns its full list.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「補正端数設定」DBライブラリ
    /// Libraries to manipulate the 「Correction Round Setting」 database.
    /// </summary>
    public sealed class CorrectionRoundSettingDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        /// <param name="correctionYear">补正年份 补正 year.</param>
        /// <param name="correctionMonth">补正月账 补正 month.</param>
        /// <param name="correctionRevision">补正修正 补正 revision.</param>
        public CorrectionRoundSettingDBLibrary (string correctionYear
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
        public IEnumerable<CorrectionRoundSettingDBEntity> Select ()
        {
            // The DAO shares only this.Connection with the library and the library holds no other
            // state, so Select can be called repeatedly while the library is open.
            var dao = new CorrectionRoundSettingDao (this.Connection);
            return dao.SelectList ();
        }
    }
}
