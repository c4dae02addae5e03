/*
 * Creates one of each popup wrapper at construction, each around its own new WPF Popup, and keeps
 * them as read-only properties so callers reuse the same instances. CloseAll calls Close on all
 * nine wrappers, whichever of them are open.
 */
using System.Windows.Controls.Primitives;
using Privizo.Common;
using Privizo.Function.Popup.Wrapper;
using Privizo.Types;

namespace Privizo.Common
{
public class PopupInstanceHolder
{
    public IconPopup IconPopup { get; }

    public StackAreaPopup StackAreaPopup { get; }

    public ExpenseKindAggregatePopup ExpenseKindAggregatePopup { get; }

    public CorrectionPopup CorrectionPopup { get; }

    public SundryExpenseKindPopup SundryExpensePopup { get; }

    public MemoPopup MemoPopup { get; }

    public UnknownPopup UnknownPopup { get; }

    public KeywordComplementPopup KeywordPopup { get; }

    public UnitSelectPopup UnitSelectPopup { get; }

    public PopupInstanceHolder()
    {
        // CreatePopup is called once per wrapper, so no two wrappers share a Popup.
        IconPopup = new IconPopup(CreatePopup());
        StackAreaPopup = new StackAreaPopup(CreatePopup());
        ExpenseKindAggregatePopup = new ExpenseKindAggregatePopup(CreatePopup());
        CorrectionPopup = new CorrectionPopup(CreatePopup());
        SundryExpensePopup = new SundryExpenseKindPopup(CreatePopup());
        MemoPopup = new MemoPopup(CreatePopup());
        UnknownPopup = new UnknownPopup(CreatePopup());
        KeywordPopup = new KeywordComplementPopup(CreatePopup());
        UnitSelectPopup = new UnitSelectPopup(CreatePopup());
    }

    public void CloseAll()
    {
        IconPopup.Close();
        StackAreaPopup.Close();
        ExpenseKindAggregatePopup.Close();
        CorrectionPopup.Close();
        SundryExpensePopup.Close();
        MemoPopup.Close();
        KeywordPopup.Close();
        UnknownPopup.Close();
        UnitSelectPopup.Close();
    }

    /// <summary>
    /// Each popup starts closed and opens at the mouse pointer. With StaysOpen false it closes when
    /// the user clicks outside it, and AllowsTransparency lets its content draw transparent or
    /// non-rectangular backgrounds.
    /// </summary>
    private static Popup CreatePopup()
    {
        return new Popup
               {
                       AllowsTransparency = true,
                       IsOpen = false,
                       Placement = PlacementMode.Mouse,
                       StaysOpen = false
               };
    }
}
}
