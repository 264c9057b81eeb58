// Replacement for the XAML Behaviors library (Microsoft.Xaml.Interactivity, not served by any
// registry here): attached behaviors, the event and data triggers and the change-property action
// that the program's XAML uses, working on WinUI. Only those members.
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Markup;

namespace Microsoft.Xaml.Interactivity
{
    public interface IBehavior
    {
        DependencyObject AssociatedObject { get; }
        void Attach(DependencyObject associatedObject);
        void Detach();
    }

    public interface IAction
    {
        object Execute(object sender, object parameter);
    }

    /// <summary>The behaviors of one element; they attach to it when the element is set.</summary>
    public sealed class BehaviorCollection : DependencyObjectCollection
    {
        public DependencyObject AssociatedObject { get; private set; }

        public BehaviorCollection()
        {
            VectorChanged += (sender, args) =>
            {
                // Only inserts are handled: a behavior that is removed, replaced or reset away
                // stays attached here, where the library detaches it.
                if (AssociatedObject != null && args.CollectionChange == global::Windows.Foundation.Collections.CollectionChange.ItemInserted)
                    ((IBehavior)this[(int)args.Index]).Attach(AssociatedObject);
            };
        }

        public void Attach(DependencyObject associatedObject)
        {
            if (AssociatedObject == associatedObject)
                return;
            // Attaching to a second element detaches the behaviors and moves them here; the
            // library's collection throws InvalidOperationException instead.
            Detach();
            AssociatedObject = associatedObject;
            foreach (IBehavior behavior in this.OfType<IBehavior>())
                behavior.Attach(associatedObject);
        }

        public void Detach()
        {
            foreach (IBehavior behavior in this.OfType<IBehavior>())
                behavior.Detach();
            AssociatedObject = null;
        }
    }

    /// <summary>
    /// Items that are not actions are accepted here and skipped when the actions run; the library's
    /// collection throws InvalidOperationException when one is added.
    /// </summary>
    public sealed class ActionCollection : DependencyObjectCollection
    {
    }

    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "Behaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null, OnBehaviorsChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        public static void SetBehaviors(DependencyObject obj, BehaviorCollection value) => obj.SetValue(BehaviorsProperty, value);

        private static void OnBehaviorsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (args.OldValue as BehaviorCollection)?.Detach();
            (args.NewValue as BehaviorCollection)?.Attach(sender);
        }

        /// <summary>Runs every action with the sender and parameter, and returns their results.</summary>
        public static IEnumerable<object> ExecuteActions(object sender, ActionCollection actions, object parameter)
        {
            return actions.OfType<IAction>().Select(action => action.Execute(sender, parameter)).ToList();
        }
    }

    /// <summary>A behavior whose actions run when its condition is met.</summary>
    [ContentProperty(Name = nameof(Actions))]
    public abstract class Trigger : DependencyObject, IBehavior
    {
        public static readonly DependencyProperty ActionsProperty = DependencyProperty.Register(
            nameof(Actions), typeof(ActionCollection), typeof(Trigger), new PropertyMetadata(null));

        public ActionCollection Actions
        {
            get
            {
                var actions = (ActionCollection)GetValue(ActionsProperty);
                if (actions == null)
                {
                    actions = new ActionCollection();
                    SetValue(ActionsProperty, actions);
                }
                return actions;
            }
        }

        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject associatedObject)
        {
            // Attach has no guard here, so OnAttached runs again on each call; the library's
            // behavior returns at once for the same element and throws InvalidOperationException
            // for another one.
            AssociatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected void Invoke(object parameter) => Interaction.ExecuteActions(AssociatedObject, Actions, parameter);
    }
}

namespace Microsoft.Xaml.Interactions.Core
{
    using Microsoft.Xaml.Interactivity;

    /// <summary>Runs its actions when the named event of the associated element is raised.</summary>
    public sealed class EventTriggerBehavior : Trigger
    {
        public static readonly DependencyProperty EventNameProperty = DependencyProperty.Register(
            nameof(EventName), typeof(string), typeof(EventTriggerBehavior), new PropertyMetadata("Loaded", (d, e) => ((EventTriggerBehavior)d).Resubscribe()));

        private object _source;
        private EventInfo _event;
        private Delegate _handler;

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }

        protected override void OnAttached() => Resubscribe();

        protected override void OnDetaching() => Unsubscribe();

        private void Resubscribe()
        {
            Unsubscribe();
            _source = AssociatedObject;
            if (_source == null || string.IsNullOrEmpty(EventName))
                return;
            _event = _source.GetType().GetEvent(EventName)
                ?? throw new ArgumentException($"{_source.GetType().Name} has no event {EventName}.");
            // A handler of the event's own delegate type that forwards (sender, args) to OnEvent.
            ParameterInfo[] parameters = _event.EventHandlerType.GetMethod("Invoke").GetParameters();
            ParameterExpression[] arguments = parameters.Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression call = Expression.Call(Expression.Constant(this), typeof(EventTriggerBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance),
                Expression.Convert(arguments.Length > 1 ? arguments[1] : Expression.Constant(null), typeof(object)));
            _handler = Expression.Lambda(_event.EventHandlerType, call, arguments).Compile();
            _event.AddEventHandler(_source, _handler);
        }

        private void Unsubscribe()
        {
            if (_event != null)
                _event.RemoveEventHandler(_source, _handler);
            _event = null;
            _handler = null;
            _source = null;
        }

        private void OnEvent(object args) => Invoke(args);
    }

    /// <summary>Sets a property of the target (or of the element the trigger is on) to the value.</summary>
    public sealed class ChangePropertyAction : DependencyObject, IAction
    {
        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register(
            nameof(PropertyName), typeof(string), typeof(ChangePropertyAction), new PropertyMetadata(null));

        public static readonly DependencyProperty TargetObjectProperty = DependencyProperty.Register(
            nameof(TargetObject), typeof(object), typeof(ChangePropertyAction), new PropertyMetadata(null));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(object), typeof(ChangePropertyAction), new PropertyMetadata(null));

        public string PropertyName { get => (string)GetValue(PropertyNameProperty); set => SetValue(PropertyNameProperty, value); }

        public object TargetObject { get => GetValue(TargetObjectProperty); set => SetValue(TargetObjectProperty, value); }

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public object Execute(object sender, object parameter)
        {
            object target = TargetObject ?? sender;
            PropertyInfo property = target?.GetType().GetProperty(PropertyName ?? "");
            // A missing or read-only property returns false here, where the library's action
            // throws ArgumentException.
            if (property == null || !property.CanWrite)
                return false;
            object value = Value;
            if (value != null && !property.PropertyType.IsInstanceOfType(value))
                value = XamlBindingHelper.ConvertValue(property.PropertyType, value);
            property.SetValue(target, value);
            return true;
        }
    }

    public enum ComparisonConditionType
    {
        Equal,
    }

    /// <summary>Runs its actions when the bound value equals Value (the one condition the program uses).</summary>
    public sealed class DataTriggerBehavior : Trigger
    {
        public static readonly DependencyProperty BindingProperty = DependencyProperty.Register(
            nameof(Binding), typeof(object), typeof(DataTriggerBehavior), new PropertyMetadata(null, OnConditionChanged));

        public static readonly DependencyProperty ComparisonConditionProperty = DependencyProperty.Register(
            nameof(ComparisonCondition), typeof(ComparisonConditionType), typeof(DataTriggerBehavior), new PropertyMetadata(ComparisonConditionType.Equal, OnConditionChanged));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(object), typeof(DataTriggerBehavior), new PropertyMetadata(null, OnConditionChanged));

        public object Binding { get => GetValue(BindingProperty); set => SetValue(BindingProperty, value); }

        public ComparisonConditionType ComparisonCondition { get => (ComparisonConditionType)GetValue(ComparisonConditionProperty); set => SetValue(ComparisonConditionProperty, value); }

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        protected override void OnAttached() => Evaluate();

        private static void OnConditionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((DataTriggerBehavior)d).Evaluate();

        private void Evaluate()
        {
            if (AssociatedObject != null && AreEqual(Binding, Value))
                Invoke(null);
        }

        /// <summary>A XAML Value ("1") is converted to the bound value's type before they are compared.</summary>
        private static bool AreEqual(object left, object right)
        {
            if (left is IComparable comparable && right != null)
                return comparable.CompareTo(right.GetType() == left.GetType() ? right : XamlBindingHelper.ConvertValue(left.GetType(), right)) == 0;
            return Equals(left?.ToString(), right?.ToString());
        }
    }
}
