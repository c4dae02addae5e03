// Stand-in for ActiproSoftware's shared WPF types (not served here): Side, the embedded text box and
// element chrome primitives, the pointer event arguments of item adapters, the predicate filter, and
// the namespaces that the project imports without using anything from them.
using System;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls
{
    public enum Side
    {
        Left,
        Top,
        Right,
        Bottom,
    }
}

namespace ActiproSoftware.Windows.Controls.Primitives
{
    /// <summary>The text box inside an edit box (its template part "PART_TextBox").</summary>
    public class EmbeddedTextBox : TextBox
    {
    }

    /// <summary>A decorating element inside Actipro controls' templates.</summary>
    public class ElementChrome : Decorator
    {
    }
}

namespace ActiproSoftware.Windows.Input
{
    /// <summary>The pointer event that starts or ends an item drag in a tree (no member is read).</summary>
    public class InputPointerEventArgs : EventArgs
    {
    }
}

namespace ActiproSoftware.Windows.Data.Filtering
{
    /// <summary>A filter that keeps the items the predicate accepts.</summary>
    public class PredicateFilter
    {
        public Predicate<object> Predicate { get; set; }
    }
}

namespace ActiproSoftware.Windows.Controls.Navigation
{
    // Imported by the project with nothing used from it; a namespace only exists once it holds a type.
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Windows.Controls.General
{
    // Imported by the project with nothing used from it.
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Windows.Controls.Grids.Editors
{
    // Imported by the project with nothing used from it.
    internal static class NamespaceMarker
    {
    }
}
