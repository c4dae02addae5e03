using Privizo.Types;

namespace Privizo.WebAPI.Entities.Corrections
{
    /// <summary>
    /// 補正対象単価種別エンティティ
    /// </summary>
    public class CorrectionTargetBasicUnitPriceTypeEntity : CommonColumnEntity
    {
        // 補正コード
        public string CorrectionCode { get; set; }

        // 補正対象単価種別順番
        public int TargetBasicUnitPriceTypeSequence { get; set; }

        // 補正対象単価種別
        public BasicUnitPriceType TargetBasicUnitPriceType { get; set; }
    }
}
