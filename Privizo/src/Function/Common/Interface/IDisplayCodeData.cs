/*
 * A code to show: the display code and its sub-code.
 */
namespace Privizo.Function.Common.Interface
{
    /// <summary>
    /// 表示コードデータ
    /// </summary>
    public interface IDisplayCodeData
    {
        string DisplayCode { get; }
        string DisplaySubCode { get; }
    }

    /// <summary>
    /// 呼称コード付き表示コードデータ
    /// </summary>
    public interface IDisplayCodeDataEx : IDisplayCodeData
    {
        string NotationCode { get; }
    }
}
