/*
 * Closes the popup that logically encloses the element this trigger action is attached to by
 * setting IsOpen to false, and throws when no enclosing popup is found.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using Privizo.Common;

namespace Privizo.Common
{
public class PopupCloseAction : TriggerAction<DependencyObject>
{
    protected override void Invoke(Object parameter)
    {
        var popup = UIHelpers.TryFindLogicalParent<Popup>(AssociatedObject);
        if (popup == null)
            throw new ApplicationException($"{AssociatedObject}の親にPopupが見つかりません。");

        popup.IsOpen = false;
    }
}
}
