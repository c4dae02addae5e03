/*
 * Lets a view run a main-window command from a keyboard shortcut of its own, as the menu would.
 */
using System;

namespace Privizo.Common
{
    public enum ShortcutCommandType
    {
        Remove,
    }

    public sealed class ShortcutCommandSingleton
    {
        static readonly Lazy<ShortcutCommandSingleton> _instance = new Lazy<ShortcutCommandSingleton>(() => new ShortcutCommandSingleton());
        public static ShortcutCommandSingleton Instance => _instance.Value;

        ShortcutCommandSingleton()
        {
        }

        public void Execute(ShortcutCommandType type)
        {
            switch (type)
            {
                case ShortcutCommandType.Remove:
                    App.PrivizoMainWindowViewModel.RcRemove.Execute();
                    break;
            }
        }
    }
}
