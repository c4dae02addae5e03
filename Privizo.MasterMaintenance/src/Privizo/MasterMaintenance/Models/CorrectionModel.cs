/*
 * Manages the version rows of the correction master, keyed by year, month and revision. It lists
 * them, reads the highest revision for a year and month, inserts one row and deletes one row.
 * Reads go through ModelHelper.Read and writes through ModelHelper.Write, each with a fresh
 * CorrectionYearsDao, and the class keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 補正のモデル
    /// </summary>
    public class CorrectionModel
    {
        public List<CorrectionYearsDBEntity> GetCorrectionYears()
        {
            return ModelHelper.Read(connection => new CorrectionYearsDao(connection).Select());
        }

        public short GetCorrectionYearsMaxRevision(string year, string month)
        {
            return ModelHelper.Read(connection => new CorrectionYearsDao(connection).SelectMaxRevision(year, month));
        }

        public void EntryCorrectionYears(CorrectionYearsDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new CorrectionYearsDao(connection).Insert(entity);
            });
        }

        public void DeleteCorrectionYears(string year, string month, short revision)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new CorrectionYearsDao(connection).Delete(year, month, revision);
            });
        }
    }
}
