namespace Privizo.Common
{
    /// <summary>
    /// 型付きの複製インターフェースです。
    /// </summary>
    public interface ICloneable<T>
    {
        T Clone();
    }
}
