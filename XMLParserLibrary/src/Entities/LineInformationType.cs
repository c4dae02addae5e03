namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// 明細行の種類（率・丸め・メモ行など）
    /// </summary>
    public enum LineInformationType
    {
        Default,
        None,
        Normal,
        Ritu,
        RituMarume,
        RituOrRituMarume,
        RituSentaku,
        Marume,
        Memogyo,
        /// <summary>Memogyo as MimenixDoboku's statement names it: a MemogyoWord row without figures or rows below, which MimenixDobokuItaku writes as Memogyo by the same rule.</summary>
        SummaryOrMemo = Memogyo,
        KoujitankaUchiwakeKoushu,
        TokubetuKisotanka,
        Jigyosonsitu,
        Kasetuhi,
        /// <summary>Default under the name the 008 import reads: the parsers write Default for an ordinary line.</summary>
        Kumiawase = Default,
    }
}
