/*
 * Holds the name and value of one correction coefficient as text, both fixed at construction.
 */
namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// 詳細補正情報エンティティクラス
    /// </summary>
    public class DetailHoseiInformation
    {
        /// <summary>
        /// 係数名称
        /// </summary>
        public string CoefficientName { get; private set; } = string.Empty;

        /// <summary>
        /// 係数
        /// </summary>
        public string Coefficient { get; private set; } = string.Empty;

        /// <summary>
        /// The coefficient is stored as a string and never parsed, so the source's number format
        /// passes through unchanged.
        /// </summary>
        public DetailHoseiInformation(string coefficientName, string coefficient)
        {
            CoefficientName = coefficientName;
            Coefficient = coefficient;
        }
    }
}
