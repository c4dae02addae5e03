using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック用共通テーブル関連一覧エンティティ
    /// </summary>
    public class ConstructionPackageCommonTableResultEntity
    {
        // 工種パック用共通テーブル一覧
        public IList<ConstructionPackageCommonTableEntity> ConstructionPackageCommonTables { get; set; }

        // 工種パック用共通テーブルセル一覧
        public IList<ConstructionPackageCommonTableCellEntity> ConstructionPackageCommonTableCells { get; set; }

        // 工種パック用共通テーブル備考一覧
        public IList<ConstructionPackageCommonTableRemarksEntity> ConstructionPackageCommonTableRemarks { get; set; }
    }
}
