using System;

namespace Privizo.Types
{
    /// <summary>
    /// 工事条件
    /// </summary>
    public enum ConstructionType
    {
        /// <summary>
        /// 単独
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "単独")]
        Single = 0,

        /// <summary>
        /// 合併
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "合併")]
        Merger = 1,
    }
}
