// Stand-in for ActiproSoftware's docking controls (not served here): a dock site that lays its tool
// windows out along its edges around the workspace, a tabbed MDI area for document windows, and
// the events the project handles. Windows can't be dragged or floated here; a window's close
// button asks WindowsClosing first, as the real control does.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Docking
{
    [Flags]
    public enum DockGuideKinds
    {
        None = 0,
        OuterLeft = 1,
        OuterTop = 2,
        OuterRight = 4,
        OuterBottom = 8,
        Center = 16,
    }

    /// <summary>Something a docking window can be docked into.</summary>
    public interface IDockTarget
    {
    }

    public class DockingWindowEventArgs : RoutedEventArgs
    {
        public DockingWindowEventArgs(DockingWindow window)
        {
            Window = window;
        }

        public DockingWindow Window { get; }
    }

    public class DockingWindowsEventArgs : RoutedEventArgs
    {
        public DockingWindowsEventArgs(IEnumerable<DockingWindow> windows)
        {
            Windows = windows.ToList().AsReadOnly();
        }

        public IList<DockingWindow> Windows { get; }

        /// <summary>Set by a handler of WindowsClosing to keep the windows open.</summary>
        public bool Cancel { get; set; }
    }

    public class DockingWindowsDragOverEventArgs : RoutedEventArgs
    {
        public DockingWindowsDragOverEventArgs(IEnumerable<DockingWindow> windows)
        {
            Windows = windows.ToList().AsReadOnly();
        }

        public IList<DockingWindow> Windows { get; }

        public DockGuideKinds AllowedDockGuideKinds { get; set; } = DockGuideKinds.OuterLeft | DockGuideKinds.OuterTop | DockGuideKinds.OuterRight | DockGuideKinds.OuterBottom | DockGuideKinds.Center;
    }

    /// <summary>
    /// A DockPanel: its last child (the Workspace) fills the middle, and each open tool window that
    /// is not in a tabbed MDI container is docked along its side before it.
    /// </summary>
    public class DockSite : DockPanel, IDockTarget
    {
        public static readonly DependencyProperty ActiveWindowProperty =
            DependencyProperty.Register(nameof(ActiveWindow), typeof(DockingWindow), typeof(DockSite),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DockSite()
        {
            LastChildFill = true;
        }

        public ObservableCollection<ToolWindow> ToolWindows { get; } = new ObservableCollection<ToolWindow>();

        public DockingWindow ActiveWindow
        {
            get => (DockingWindow)GetValue(ActiveWindowProperty);
            set => SetValue(ActiveWindowProperty, value);
        }

        public event EventHandler<DockingWindowsEventArgs> WindowsClosing;

        /// <summary>Raised while windows are dragged over the site; this stand-in has no window dragging, so it is never raised.</summary>
        public event EventHandler<DockingWindowsDragOverEventArgs> WindowsDragOver;

        /// <summary>Raised when windows start being dragged; never raised here (no window dragging).</summary>
        public event EventHandler<DockingWindowsEventArgs> WindowsDragging;

        public event EventHandler<DockingWindowEventArgs> WindowActivated;

        /// <summary>Raised when a window's menu opens; never raised here (the windows have no menu).</summary>
        public event EventHandler<DockingWindowEventArgs> MenuOpening;

        internal void OnWindowActivated(DockingWindow window)
        {
            ActiveWindow = window;
            WindowActivated?.Invoke(this, new DockingWindowEventArgs(window));
        }

        /// <summary>Closes the window unless a WindowsClosing handler cancels.</summary>
        internal void RequestClose(DockingWindow window)
        {
            var args = new DockingWindowsEventArgs(new[] { window });
            WindowsClosing?.Invoke(this, args);
            if (!args.Cancel)
            {
                window.Close();
            }
        }

        /// <summary>Docks the window along the side, sized by its ContainerDockedSize.</summary>
        internal void DockAtSide(ToolWindow window, Side side)
        {
            Detach(window);
            SetDock(window, side == Side.Left ? System.Windows.Controls.Dock.Left
                : side == Side.Top ? System.Windows.Controls.Dock.Top
                : side == Side.Bottom ? System.Windows.Controls.Dock.Bottom
                : System.Windows.Controls.Dock.Right);
            if (side == Side.Left || side == Side.Right)
            {
                window.Width = window.ContainerDockedSize.Width;
            }
            else
            {
                window.Height = window.ContainerDockedSize.Height;
            }
            Children.Insert(0, window);
        }

        /// <summary>Takes the window out of the site's sides or out of its tabbed MDI container.</summary>
        internal void Detach(DockingWindow window)
        {
            Children.Remove(window);
            window.Container?.Remove(window);
            if (ActiveWindow == window)
            {
                ActiveWindow = null;
            }
        }
    }

    public class Workspace : ContentControl
    {
    }

    /// <summary>The place of the tabbed MDI area; its Child is the TabbedMdiContainer.</summary>
    public class TabbedMdiHost : Decorator
    {
    }

    /// <summary>Shows its Windows as tabs; adding a window to Windows docks it here.</summary>
    public class TabbedMdiContainer : TabControl, IDockTarget
    {
        public TabbedMdiContainer()
        {
            Windows.CollectionChanged += (s, e) =>
            {
                foreach (DockingWindow window in e.OldItems ?? Array.Empty<DockingWindow>())
                {
                    var tab = Items.OfType<TabItem>().FirstOrDefault(x => x.Content == window);
                    if (tab != null)
                    {
                        tab.Content = null;
                        Items.Remove(tab);
                    }
                    window.Container = null;
                    window.IsOpen = false;
                }
                foreach (DockingWindow window in e.NewItems ?? Array.Empty<DockingWindow>())
                {
                    window.DockSite?.Detach(window);
                    window.Container = this;
                    window.IsOpen = true;
                    Items.Add(new TabItem { Header = DockingWindow.CreateHeader(window), Content = window });
                }
            };
        }

        public ObservableCollection<DockingWindow> Windows { get; } = new ObservableCollection<DockingWindow>();

        internal void Remove(DockingWindow window) => Windows.Remove(window);

        internal void Select(DockingWindow window)
        {
            SelectedItem = Items.OfType<TabItem>().FirstOrDefault(x => x.Content == window);
        }
    }

    /// <summary>A window of a dock site: a title bar (with a close button when CanClose) over its content.</summary>
    public class DockingWindow : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(DockingWindow), new PropertyMetadata(null));

        static DockingWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DockingWindow), new FrameworkPropertyMetadata(typeof(DockingWindow)));
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(DockPanel.DockProperty, System.Windows.Controls.Dock.Top);
            header.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding(nameof(Header)) { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
            panel.AppendChild(header);
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            panel.AppendChild(content);
            TemplateProperty.OverrideMetadata(typeof(DockingWindow), new FrameworkPropertyMetadata(new ControlTemplate(typeof(DockingWindow)) { VisualTree = panel }));
        }

        internal DockSite DockSite { get; set; }

        internal TabbedMdiContainer Container { get; set; }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>The title bar shown above the content (none inside a tab, whose header shows the title).</summary>
        public object Header => Container == null && HasTitleBar ? CreateHeader(this) : null;

        public bool IsOpen { get; internal set; }

        public bool CanAttach { get; set; } = true;

        public bool CanAutoHide { get; set; } = true;

        public bool CanBecomeDocument { get; set; } = true;

        public bool CanClose { get; set; } = true;

        public bool CanDock { get; set; } = true;

        public bool CanDragTab { get; set; } = true;

        public bool CanDragToLinkedDockSites { get; set; } = true;

        public bool HasOptionsButton { get; set; } = true;

        public bool HasTitleBar { get; set; } = true;

        public virtual void Open()
        {
            IsOpen = true;
        }

        /// <summary>Opens the window, brings it to the front and makes it the site's active window.</summary>
        public void Activate()
        {
            if (!IsOpen)
            {
                Open();
            }
            Container?.Select(this);
            DockSite?.OnWindowActivated(this);
            Focus();
        }

        /// <summary>Takes the window off the screen; it keeps its content and can be opened again.</summary>
        public void Close()
        {
            DockSite?.Detach(this);
            IsOpen = false;
        }

        /// <summary>Closes the window for good and drops its content.</summary>
        public void Destroy()
        {
            Close();
            (DockSite?.ToolWindows)?.Remove(this as ToolWindow);
            Content = null;
            DockSite = null;
        }

        /// <summary>The title with a close button (when CanClose) that asks the site's WindowsClosing first.</summary>
        internal static UIElement CreateHeader(DockingWindow window)
        {
            var bar = new DockPanel { Background = SystemColors.ControlBrush };
            if (window.CanClose)
            {
                var close = new Button { Content = "×", Padding = new Thickness(4, 0, 4, 0), Focusable = false };
                close.Click += (s, e) =>
                {
                    if (window.DockSite != null)
                    {
                        window.DockSite.RequestClose(window);
                    }
                    else
                    {
                        window.Close();
                    }
                };
                SetDock(close, System.Windows.Controls.Dock.Right);
                bar.Children.Add(close);
            }
            bar.Children.Add(new TextBlock { Text = window.Title, Margin = new Thickness(4, 2, 4, 2) });
            return bar;
        }

        private static void SetDock(UIElement element, System.Windows.Controls.Dock dock) => DockPanel.SetDock(element, dock);
    }

    public class ToolWindow : DockingWindow
    {
        /// <summary>Creates the window in the dock site (among its ToolWindows), closed.</summary>
        public ToolWindow(DockSite dockSite)
        {
            DockSite = dockSite ?? throw new ArgumentNullException(nameof(dockSite));
            dockSite.ToolWindows.Add(this);
        }

        /// <summary>The width (docked left or right) or height (docked top or bottom) of the docked window.</summary>
        public Size ContainerDockedSize { get; set; } = new Size(200, 200);

        public Side DefaultDockSide { get; set; } = Side.Right;

        /// <summary>Opens the window where it was last docked: its tabbed container, else DefaultDockSide.</summary>
        public override void Open()
        {
            if (!IsOpen && Container == null)
            {
                DockSite?.DockAtSide(this, DefaultDockSide);
            }
            base.Open();
        }

        /// <summary>Docks the window into the target: a tabbed MDI container as a tab, the dock site along the side.</summary>
        public void Dock(IDockTarget target, Side side)
        {
            if (target is TabbedMdiContainer container)
            {
                if (!container.Windows.Contains(this))
                {
                    container.Windows.Add(this);
                }
            }
            else if (target is DockSite site && site == DockSite)
            {
                DefaultDockSide = side;
                DockSite.DockAtSide(this, side);
                IsOpen = true;
            }
            else
            {
                throw new ArgumentException("A tool window can only dock into its own dock site or a tabbed MDI container.", nameof(target));
            }
        }
    }
}
