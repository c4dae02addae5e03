// Stand-in for System.Windows.Interactivity (the library is not served here): triggers that run
// their actions, EventTrigger on a WPF or CLR event of the element (or of SourceObject), trigger
// actions, InvokeCommandAction, and behaviours.
using System;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Markup;

namespace System.Windows.Interactivity
{
    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachedObjectBase
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        protected TriggerBase(Type associatedType)
            : base(associatedType)
        {
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        public override void Attach(DependencyObject dependencyObject)
        {
            base.Attach(dependencyObject);
            Actions.Attach(dependencyObject);
        }

        public override void Detach()
        {
            Actions.Detach();
            base.Detach();
        }

        /// <summary>Runs every enabled action with the parameter.</summary>
        protected void InvokeActions(object parameter)
        {
            // Unlike the library's TriggerBase, no PreviewInvoke event is raised first, so nothing
            // can cancel the actions.
            foreach (var action in Actions)
            {
                action.CallInvoke(parameter);
            }
        }
    }

    /// <summary>Runs its actions, with the event's arguments, whenever the named event of the source is raised.</summary>
    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register(nameof(EventName), typeof(string), typeof(EventTrigger),
                new PropertyMetadata("Loaded", (d, e) => ((EventTrigger)d).Rehook()));

        /// <summary>
        /// The library can also name the source through SourceName; this stub takes SourceObject
        /// only.
        /// </summary>
        public static readonly DependencyProperty SourceObjectProperty =
            DependencyProperty.Register(nameof(SourceObject), typeof(object), typeof(EventTrigger),
                new PropertyMetadata(null, (d, e) => ((EventTrigger)d).Rehook()));

        private object hookedSource;
        private EventInfo hookedEvent;
        private Delegate handler;

        public EventTrigger()
            : base(typeof(DependencyObject))
        {
        }

        public EventTrigger(string eventName)
            : this()
        {
            EventName = eventName;
        }

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        /// <summary>The object whose event is heard; the element the trigger is attached to when not set.</summary>
        public object SourceObject
        {
            get => GetValue(SourceObjectProperty);
            set => SetValue(SourceObjectProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            Rehook();
        }

        protected override void OnDetaching()
        {
            Unhook();
            base.OnDetaching();
        }

        protected virtual void OnEvent(EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }

        private void Rehook()
        {
            Unhook();
            // A SourceObject that is set (a binding that has no value yet included) is the source, not the element.
            var source = ReadLocalValue(SourceObjectProperty) == DependencyProperty.UnsetValue ? AssociatedObject : SourceObject;
            if (AssociatedObject == null || source == null || string.IsNullOrEmpty(EventName))
            {
                return;
            }
            // Here a source without the event always throws, while the library throws only when
            // SourceObject is set and otherwise hooks nothing.
            var eventInfo = source.GetType().GetEvent(EventName)
                ?? throw new ArgumentException($"{source.GetType()} has no public event named '{EventName}'.");
            var method = typeof(EventTrigger).GetMethod(nameof(OnSourceEvent), BindingFlags.Instance | BindingFlags.NonPublic);
            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, method);
            eventInfo.AddEventHandler(source, handler);
            hookedSource = source;
            hookedEvent = eventInfo;
        }

        private void Unhook()
        {
            hookedEvent?.RemoveEventHandler(hookedSource, handler);
            hookedSource = null;
            hookedEvent = null;
            handler = null;
        }

        private void OnSourceEvent(object sender, EventArgs eventArgs)
        {
            OnEvent(eventArgs);
        }
    }

    public abstract class TriggerAction : AttachedObjectBase
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register(nameof(IsEnabled), typeof(bool), typeof(TriggerAction), new PropertyMetadata(true));

        protected TriggerAction(Type associatedType)
            : base(associatedType)
        {
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        internal void CallInvoke(object parameter)
        {
            if (IsEnabled)
            {
                Invoke(parameter);
            }
        }

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction
        where T : DependencyObject
    {
        protected TriggerAction()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>Executes Command with CommandParameter when it can execute.</summary>
    public sealed class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            var command = Command;
            // This runs even while the action is not attached, where the library returns when
            // AssociatedObject is null; there is also no CommandName to find the command by.
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }
    }

    public abstract class Behavior : AttachedObjectBase
    {
        protected Behavior(Type associatedType)
            : base(associatedType)
        {
        }
    }

    public abstract class Behavior<T> : Behavior
        where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
