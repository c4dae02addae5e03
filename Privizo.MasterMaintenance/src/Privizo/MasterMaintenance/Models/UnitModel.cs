/*
 * Rebuilds the unit master from one or more unit Excel files, all read with the same format
 * version. Every file is opened and parsed before the database is changed. Inside one
 * ModelHelper.Write callback, all existing units are deleted and each unit from each file is
 * inserted.
 */
using System.Collections.Generic;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 単位のモデル
    /// </summary>
    public class UnitModel
    {
        /// <summary>
        /// 単位のExcel（複数）を読み込み、単位マスタを置き換えます。
        /// </summary>
        public void Load(List<string> paths, UnitExcelVersion excelVersion, int userCode)
        {
            // All files are parsed here, outside the write. A file that cannot be read throws
            // before the master is deleted.
            var excels = new List<UnitExcel>();
            foreach (var path in paths)
            {
                excels.Add(new UnitExcel(path, excelVersion));
            }

            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new UnitDao(connection);
                // All rows are cleared first. With an empty paths list, the master is left empty.
                dao.Delete();
                foreach (var excel in excels)
                {
                    // Files are inserted in the order of paths. A unit that appears in two files
                    // is inserted twice, and whatever happens then is up to the DAO.
                    foreach (var unit in excel.Units)
                    {
                        dao.Insert(new UnitDBEntity { Unit = unit.Unit, Enabled = true, UpdateUserCode = userCode });
                    }
                }
            });
        }
    }
}
