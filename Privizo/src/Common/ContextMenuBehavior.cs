/*
 * Keeps track of the context menu that is open on a row. A menu's view model is a snapshot of the
 * row it was opened on, so after a navigation the menu left open is closed before it can act on a
 * row that is no longer shown.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Common
{
    public static class ContextMenuBehavior
    {
        private static ContextMenu openedContextMenu;

        static ContextMenuBehavior()
        {
            EventManager.RegisterClassHandler(typeof(ContextMenu), ContextMenu.OpenedEvent, new RoutedEventHandler((s, e) => openedContextMenu = (ContextMenu)s), true);
            EventManager.RegisterClassHandler(typeof(ContextMenu), ContextMenu.ClosedEvent, new RoutedEventHandler((s, e) => openedContextMenu = null), true);
        }

        public static void PrepareContextMenu()
        {
            if (openedContextMenu is not null)
            {
                openedContextMenu.IsOpen = false;
            }
        }
    }
}
