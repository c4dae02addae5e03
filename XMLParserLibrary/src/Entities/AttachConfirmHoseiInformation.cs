/*
 * Holds confirmed correction text, its coefficient and a list of correction entries; IsExist
 * reports whether any of the three has content.
 */
using System.Collections.Generic;
using System.Linq;

namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// 確認補正情報エンティティクラス
    /// </summary>
    public class AttachConfirmHoseiInformation
    {
        /// <summary>
        /// 確認補正情報
        /// </summary>
        public string ConfirmHoseiInformation { get; set; } = string.Empty;

        /// <summary>
        /// 確認補正情報係数
        /// </summary>
        public string ConfirmHoseiInformationCoefficient { get; set; } = string.Empty;

        /// <summary>
        /// 補正情報リスト
        /// </summary>
        public List<HoseiInformation> HoseiInformations { get; set; } = new List<HoseiInformation>();

        /// <summary>
        /// A new instance has empty strings and an empty list, so IsExist starts as false.
        /// </summary>
        public AttachConfirmHoseiInformation() { }

        /// <summary>
        /// いずれかの補正情報がある場合のみ true
        /// </summary>
        public bool IsExist => !string.IsNullOrEmpty(ConfirmHoseiInformation) || !string.IsNullOrEmpty(ConfirmHoseiInformationCoefficient) || HoseiInformations.Any();
    }
}
