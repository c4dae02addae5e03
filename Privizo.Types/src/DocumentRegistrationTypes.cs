namespace Privizo.Types
{
    /// <summary>
    /// 帳票登録まわりの種類をまとめる入れ物です。
    /// </summary>
    /// <remarks>
    /// Callers import it with <c>using static</c>; the enum they reach through it,
    /// <see cref="ReWriteSummaryType"/>, stands at the top level of Privizo.Types, so it is also
    /// written as <c>Types.ReWriteSummaryType</c>.
    /// </remarks>
    public static class DocumentRegistrationTypes
    {
    }
}
