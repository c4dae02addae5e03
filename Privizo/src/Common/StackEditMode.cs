namespace Privizo.Common
{
    /// <summary>
    /// 積上の編集モード (stored as int in Settings.StackEditMode)
    /// </summary>
    public enum StackEditMode
    {
        None,
        Add,
        Overwrite,
    }
}

namespace Privizo.Common
{
    /// <summary>
    /// 追加する空の積上の種類
    /// </summary>
    public enum CreateStackType
    {
        Classification,
    }
}
