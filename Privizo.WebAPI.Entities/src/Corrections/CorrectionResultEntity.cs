using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.Corrections
{
    /// <summary>
    /// 補正関連一覧エンティティ
    /// </summary>
    public class CorrectionResultEntity
    {
        // 補正一覧
        public IList<CorrectionEntity> Corrections { get; set; }

        // 補正端数処理設定一覧
        public IList<CorrectionRoundSettingEntity> CorrectionRoundSettings { get; set; }

        // 補正定数値一覧
        public IList<CorrectionConstantValueEntity> CorrectionConstantValues { get; set; }

        // 補正入力値一覧
        public IList<CorrectionInputValueEntity> CorrectionInputValues { get; set; }

        // 補正選択値一覧
        public IList<CorrectionSelectionValueEntity> CorrectionSelectionValues { get; set; }

        // 補正テーブル選択値一覧
        public IList<CorrectionTableSelectionValueEntity> CorrectionTableSelectionValues { get; set; }

        // 補正紐付明細一覧
        public IList<DetailToCorrectionEntity> DetailsToCorrections { get; set; }

    }
}
