/*
 * Reads two lists that have no version key: the correction codes, and the basic unit price types
 * that corrections can target. Each list comes from its own DAO on a connection from
 * ModelHelper.Read, and nothing here writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 補正コードのモデル
    /// </summary>
    public class CorrectionCodeModel
    {
        public List<CorrectionCodeDBEntity> GetCorrectionCodes()
        {
            return ModelHelper.Read(connection => new CorrectionCodeDao(connection).Select());
        }

        public List<CorrectionTargetBasicUnitPriceTypeDBEntity> GetCorrectionTargetBasicUnitPriceTypes()
        {
            return ModelHelper.Read(connection => new CorrectionTargetBasicUnitPriceTypeDao(connection).Select());
        }
    }
}
