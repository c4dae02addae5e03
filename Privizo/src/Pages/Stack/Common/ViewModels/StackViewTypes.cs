/*
 * Shared stack page types: the view showing the stack, the stages of add and remove events, two
 * row border thickness kinds, and an empty marker interface for construction package nodes.
 */
namespace Privizo.Pages.Stack.Common.ViewModels
{
    /// <summary>
    /// 積上を表示しているビュー
    /// </summary>
    public enum TargetViewType
    {
        None,
        Home,
        Hierarchical,
        Classification,
    }

    public enum StackEventType
    {
        BeforeAdd,
        Added,
        BeforeRemove,
        Removed,
    }

    /// <summary>
    /// 行の枠線の太さ
    /// </summary>
    public enum BorderThicknessKind
    {
        Item1,
        Item2,
    }

    /// <summary>
    /// 施工パッケージの積上ノード
    /// </summary>
    public interface IConstructionPackageViewModel
    {
    }
}
