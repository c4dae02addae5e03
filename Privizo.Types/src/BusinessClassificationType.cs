namespace Privizo.Types
{
    /// <summary>
    /// 業務分類
    /// </summary>
    public enum BusinessClassificationType
    {
        /// <summary>
        /// 土木
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "土木")]
        CivilEngineeringWork,

        /// <summary>
        /// 建築
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "建築")]
        ConstructionWork,
    }
}
