namespace Privizo.Common
{
    /// <summary>
    /// ドキュメント上に開くポップアップの種類
    /// </summary>
    public enum DocumentPopupType
    {
        None,
        Correction,
        DisplayCode,
        ExpanseKindAggregate,
        Icon,
        Memo,
        StackArea,
        SundryExpense,
        UnitSelect,
        Unknown,
    }

    /// <summary>
    /// ドキュメントの種類
    /// </summary>
    public enum DocumentType
    {
        Home,
        StackType,
        ClassificationType,
        HierarchicalType,
        ExpenseDetails,
        ReportExpenseDetails,
        ReportTemplate,
    }
}
