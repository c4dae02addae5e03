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

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        [System.ComponentModel.DataAnnotations.Display(Name = "通常")]
        Normal = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "委託")]
        Outsource = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "単価表")]
        TankaHyo = 4,
    }
}
