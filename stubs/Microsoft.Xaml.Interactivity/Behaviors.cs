// Stands in for Microsoft.Xaml.Behaviors.WinUI.Managed (namespace Microsoft.Xaml.Interactivity), which NuGet does
// not serve here: behaviours attached through Interaction.Behaviors, and the event trigger with its command action.
using System;
using System.Reflection;
using System.Windows.Input;
using Microsoft.UI.Xaml;
using Windows.Foundation.Collections;

namespace Microsoft.Xaml.Interactivity;

public interface IBehavior
{
    DependencyObject? AssociatedObject { get; }

    void Attach(DependencyObject associatedObject);

    void Detach();
}

public interface IAction
{
    object Execute(object sender, object parameter);
}

/// <summary>A behaviour: OnAttached when put on an object, OnDetaching when taken off.</summary>
public abstract class Behavior : DependencyObject, IBehavior
{
    public DependencyObject? AssociatedObject { get; private set; }

    protected virtual Type AssociatedType => typeof(DependencyObject);

    public void Attach(DependencyObject associatedObject)
    {
        if (associatedObject == AssociatedObject) return;
        if (AssociatedObject != null)
            throw new InvalidOperationException("A behavior can be attached to one object only.");
        if (associatedObject != null && !AssociatedType.IsInstanceOfType(associatedObject))
            throw new InvalidOperationException($"{GetType().Name} cannot be attached to a {associatedObject.GetType().Name}.");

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
}

public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    public new T AssociatedObject => (T)base.AssociatedObject!;

    protected override Type AssociatedType => typeof(T);
}

/// <summary>The behaviours of one object; attaches each one added while the collection is attached.</summary>
public sealed class BehaviorCollection : DependencyObjectCollection
{
    public BehaviorCollection()
    {
        VectorChanged += OnVectorChanged;
    }

    public DependencyObject? AssociatedObject { get; private set; }

    public void Attach(DependencyObject associatedObject)
    {
        if (associatedObject == AssociatedObject) return;
        AssociatedObject = associatedObject;
        foreach (var item in this)
        {
            ((IBehavior)item).Attach(associatedObject);
        }
    }

    public void Detach()
    {
        foreach (var item in this)
        {
            ((IBehavior)item).Detach();
        }

        AssociatedObject = null;
    }

    private void OnVectorChanged(IObservableVector<DependencyObject> sender, IVectorChangedEventArgs args)
    {
        if (AssociatedObject == null) return;
        if (args.CollectionChange is CollectionChange.ItemInserted or CollectionChange.ItemChanged)
        {
            ((IBehavior)this[(int)args.Index]).Attach(AssociatedObject);
        }
    }
}

public sealed class ActionCollection : DependencyObjectCollection
{
}

public static class Interaction
{
    public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
        "Behaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null, OnBehaviorsChanged));

    public static BehaviorCollection GetBehaviors(DependencyObject obj)
    {
        var behaviors = (BehaviorCollection?)obj.GetValue(BehaviorsProperty);
        if (behaviors == null)
        {
            behaviors = new BehaviorCollection();
            obj.SetValue(BehaviorsProperty, behaviors);
        }

        return behaviors;
    }

    public static void SetBehaviors(DependencyObject obj, BehaviorCollection value) => obj.SetValue(BehaviorsProperty, value);

    /// <summary>Executes every action of the collection and gives their results.</summary>
    public static object[] ExecuteActions(object sender, ActionCollection actions, object parameter)
    {
        var results = new object[actions.Count];
        for (var i = 0; i < actions.Count; i++)
        {
            results[i] = ((IAction)actions[i]).Execute(sender, parameter);
        }

        return results;
    }

    private static void OnBehaviorsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        (args.OldValue as BehaviorCollection)?.Detach();
        (args.NewValue as BehaviorCollection)?.Attach(sender);
    }
}

/// <summary>A behaviour that runs its Actions.</summary>
public abstract class Trigger : Behavior
{
    public static readonly DependencyProperty ActionsProperty =
        DependencyProperty.Register(nameof(Actions), typeof(ActionCollection), typeof(Trigger), null);

    public ActionCollection Actions
    {
        get
        {
            var actions = (ActionCollection?)GetValue(ActionsProperty);
            if (actions == null)
            {
                actions = new ActionCollection();
                SetValue(ActionsProperty, actions);
            }

            return actions;
        }
    }
}

/// <summary>Runs its Actions when the associated object raises the event named EventName.</summary>
[Microsoft.UI.Xaml.Markup.ContentProperty(Name = nameof(Actions))]
public sealed class EventTriggerBehavior : Trigger
{
    public static readonly DependencyProperty EventNameProperty =
        DependencyProperty.Register(nameof(EventName), typeof(string), typeof(EventTriggerBehavior), new PropertyMetadata("Loaded"));

    private EventInfo? _event;
    private Delegate? _handler;

    public string EventName
    {
        get => (string)GetValue(EventNameProperty);
        set => SetValue(EventNameProperty, value);
    }

    protected override void OnAttached()
    {
        var source = base.AssociatedObject!;
        _event = source.GetType().GetEvent(EventName)
                 ?? throw new ArgumentException($"Cannot find an event named {EventName} on type {source.GetType().Name}.");
        _handler = Delegate.CreateDelegate(_event.EventHandlerType!, this,
            typeof(EventTriggerBehavior).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic)!);
        _event.AddEventHandler(source, _handler);
    }

    protected override void OnDetaching()
    {
        if (_event != null && _handler != null && base.AssociatedObject != null)
        {
            _event.RemoveEventHandler(base.AssociatedObject, _handler);
        }

        _event = null;
        _handler = null;
    }

    private void OnEvent(object sender, object eventArgs) => Interaction.ExecuteActions(base.AssociatedObject!, Actions, eventArgs);
}

/// <summary>Executes Command (with CommandParameter, or else the event's arguments) when it can execute.</summary>
public sealed class InvokeCommandAction : DependencyObject, IAction
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction), null);
    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction), null);

    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object? CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public object Execute(object sender, object parameter)
    {
        var command = Command;
        if (command == null) return false;

        var commandParameter = CommandParameter ?? parameter;
        if (!command.CanExecute(commandParameter)) return false;

        command.Execute(commandParameter);
        return true;
    }
}
