// Stand-in for Xamarin.Forms: Element tree, resources, styles, VisualElement/View, behaviors, gesture recognizers, commands, animations
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms;

public abstract class Element : BindableObject
{
    Element _parent;
    ResourceDictionary _resources;
    string _styleId;

    public string AutomationId { get; set; }
    public string StyleId { get => _styleId; set { if (_styleId == value) return; OnPropertyChanging(); _styleId = value; OnPropertyChanged(); } }

    public Element Parent
    {
        get => _parent;
        set
        {
            if (_parent == value) return;
            OnPropertyChanging();
            _parent = value;
            OnParentSet();
            OnPropertyChanged();
        }
    }

    /// <summary>The elements below this one (Content, Children, cells, pages...); see Internals.VisualTree.</summary>
    internal virtual IEnumerable<Element> VisualChildren => Enumerable.Empty<Element>();
    /// <summary>Everything that inherits this element's BindingContext.</summary>
    internal virtual IEnumerable<BindableObject> ContextChildren => VisualChildren;

    /// <summary>
    /// A new list is built from VisualChildren on every read, so a collection already fetched is a
    /// snapshot that does not show children added later; Xamarin.Forms hands out a live read-only
    /// view.
    /// </summary>
    public ReadOnlyCollection<Element> LogicalChildren => new ReadOnlyCollection<Element>(VisualChildren.Where(c => c != null).ToList());

    protected virtual void OnParentSet()
    {
        SetInheritedBindingContext(this, _parent?.BindingContext);
        (this as VisualElement)?.ApplyImplicitStyle();
    }

    protected virtual void OnChildAdded(Element child)
    {
        child.Parent = this;
    }

    protected virtual void OnChildRemoved(Element child)
    {
        if (child.Parent == this) child.Parent = null;
    }

    internal void AddChild(Element child) { if (child != null) OnChildAdded(child); }
    internal void RemoveChild(Element child) { if (child != null) OnChildRemoved(child); }

    protected override void OnBindingContextChanged()
    {
        var ctx = BindingContext;
        foreach (var child in ContextChildren.ToList())
            if (child != null) SetInheritedBindingContext(child, ctx);
        base.OnBindingContextChanged();
    }

    internal ResourceDictionary ResourcesCore
    {
        get => _resources ??= new ResourceDictionary();
        set { OnPropertyChanging("Resources"); _resources = value; OnPropertyChanged("Resources"); }
    }

    /// <summary>Looks the key up in this element's resources, its parents' and then Application.Current.Resources.</summary>
    public bool TryGetResource(string key, out object value)
    {
        for (Element e = this; e != null; e = e.Parent)
            if (e._resources != null && e._resources.TryGetValue(key, out value)) return true;
        var app = Application.Current;
        if (app?._resources != null && app._resources.TryGetValue(key, out value)) return true;
        value = null;
        return false;
    }

    public object FindByName(string name)
    {
        for (Element e = this; e != null; e = e.Parent)
        {
            var scope = Internals.NameScope.GetNameScope(e);
            if (scope != null) return scope.FindByName(name);
        }
        return null;
    }

    public T FindByName<T>(string name) => (T)FindByName(name);
}

/// <summary>Children collection that parents what it holds.</summary>
public class ElementCollection<T> : ObservableCollection<T> where T : Element
{
    readonly Element _owner;
    internal ElementCollection(Element owner) { _owner = owner; }
    protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _owner.AddChild(item); }
    protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); _owner.RemoveChild(item); }
    protected override void SetItem(int index, T item) { var old = this[index]; base.SetItem(index, item); _owner.RemoveChild(old); _owner.AddChild(item); }
    protected override void ClearItems() { var old = this.ToList(); base.ClearItems(); foreach (var o in old) _owner.RemoveChild(o); }
}

/// <summary>Keyed resources; lookups fall back to the merged dictionaries.</summary>
public class ResourceDictionary : Dictionary<string, object>
{
    public ICollection<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();

    public new object this[string index]
    {
        get => TryGetValue(index, out var v) ? v : throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
        set => base[index] = value;
    }

    public new bool TryGetValue(string key, out object value)
    {
        if (base.TryGetValue(key, out value)) return true;
        foreach (var d in MergedDictionaries.Reverse())
            if (d.TryGetValue(key, out value)) return true;
        return false;
    }

    public new void Add(string key, object value)
    {
        if (ContainsKey(key)) throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
        base.Add(key, value);
    }

    /// <summary>An implicit style, keyed by its TargetType's full name.</summary>
    public void Add(Style style) => base[style.TargetType.FullName] = style;
    public void Add(ResourceDictionary mergedResourceDictionary) => MergedDictionaries.Add(mergedResourceDictionary);
}

[ContentProperty(nameof(Value))]
public sealed class Setter
{
    public BindableProperty Property { get; set; }
    public object Value { get; set; }
}

[ContentProperty(nameof(Setters))]
public sealed class Style
{
    public Style(Type targetType) { TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType)); }
    public Type TargetType { get; }
    public Style BasedOn { get; set; }
    public bool ApplyToDerivedTypes { get; set; }
    public IList<Setter> Setters { get; } = new List<Setter>();

    /// <summary>Setters of the BasedOn chain first, so that this style's own setters win.</summary>
    internal IEnumerable<Setter> AllSetters() => (BasedOn?.AllSetters() ?? Enumerable.Empty<Setter>()).Concat(Setters);

    internal void ApplyTo(BindableObject target)
    {
        foreach (var s in AllSetters())
        {
            if (s.Property == null) continue;
            if (s.Value is Binding b) { if (!target.IsSetLocally(s.Property)) target.SetBinding(s.Property, b.Clone()); }
            else target.SetStyleValue(s.Property, ConvertSetterValue(s));
        }
    }

    internal void UnApplyFrom(BindableObject target)
    {
        foreach (var s in AllSetters())
            if (s.Property != null && !(s.Value is Binding)) target.ClearStyleValue(s.Property);
    }

    static object ConvertSetterValue(Setter s)
    {
        var value = s.Value;
        if (value is string str && s.Property.ReturnType != typeof(string) && s.Property.ReturnType != typeof(object))
        {
            var member = (MemberInfo)s.Property.DeclaringType?.GetProperty(s.Property.PropertyName)
                ?? s.Property.DeclaringType?.GetMethod("Get" + s.Property.PropertyName);
            var conv = Internals.TypeConversion.GetConverter(s.Property.ReturnType, member);
            if (conv != null) return conv.ConvertFromInvariantString(str);
        }
        return value;
    }
}

public abstract class Behavior : BindableObject
{
    internal Behavior(Type associatedType) { AssociatedType = associatedType; }
    protected Type AssociatedType { get; }
    /// <summary>
    /// No check that bindable is of AssociatedType: Xamarin.Forms throws InvalidOperationException
    /// for that, while here a Behavior&lt;T&gt; fails with an InvalidCastException from its cast
    /// and other subclasses accept any object.
    /// </summary>
    internal void AttachTo(BindableObject bindable) => OnAttachedTo(bindable);
    internal void DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);
    protected virtual void OnAttachedTo(BindableObject bindable) { }
    protected virtual void OnDetachingFrom(BindableObject bindable) { }
}

public abstract class Behavior<T> : Behavior where T : BindableObject
{
    protected Behavior() : base(typeof(T)) { }
    protected override void OnAttachedTo(BindableObject bindable) { base.OnAttachedTo(bindable); OnAttachedTo((T)bindable); }
    protected virtual void OnAttachedTo(T bindable) { }
    protected override void OnDetachingFrom(BindableObject bindable) { OnDetachingFrom((T)bindable); base.OnDetachingFrom(bindable); }
    protected virtual void OnDetachingFrom(T bindable) { }
}

/// <summary>Attaches behaviors when added, detaches them when removed.</summary>
sealed class AttachedCollection<T> : ObservableCollection<T> where T : Behavior
{
    readonly BindableObject _owner;
    public AttachedCollection(BindableObject owner) { _owner = owner; }
    protected override void InsertItem(int index, T item) { base.InsertItem(index, item); item.AttachTo(_owner); }
    protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); item.DetachFrom(_owner); }
    protected override void ClearItems() { var old = this.ToList(); base.ClearItems(); foreach (var o in old) o.DetachFrom(_owner); }
}

public abstract class Brush : Element
{
    public static Brush Default => new SolidColorBrush(Color.Default);
    public abstract bool IsEmpty { get; }
}

public class SolidColorBrush : Brush
{
    public static readonly BindableProperty ColorProperty = BindableProperty.C<SolidColorBrush, Color>(nameof(Color), Color.Default);
    public SolidColorBrush() { }
    public SolidColorBrush(Color color) { Color = color; }
    public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    public override bool IsEmpty => Color.IsDefault;
}

public class FocusEventArgs : EventArgs
{
    public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
    public bool IsFocused { get; }
    public VisualElement VisualElement { get; }
}

public class VisualElement : Element
{
    public static readonly BindableProperty IsVisibleProperty = BindableProperty.C<VisualElement, bool>(nameof(IsVisible), true);
    public static readonly BindableProperty IsEnabledProperty = BindableProperty.C<VisualElement, bool>(nameof(IsEnabled), true, coerce: (b, v) => (bool)v && ((VisualElement)b).IsEnabledCore);
    public static readonly BindableProperty OpacityProperty = BindableProperty.C<VisualElement, double>(nameof(Opacity), 1d);
    public static readonly BindableProperty BackgroundColorProperty = BindableProperty.C<VisualElement, Color>(nameof(BackgroundColor), Color.Default);
    public static readonly BindableProperty BackgroundProperty = BindableProperty.C<VisualElement, Brush>(nameof(Background), Brush.Default);
    public static readonly BindableProperty WidthRequestProperty = BindableProperty.C<VisualElement, double>(nameof(WidthRequest), -1d);
    public static readonly BindableProperty HeightRequestProperty = BindableProperty.C<VisualElement, double>(nameof(HeightRequest), -1d);
    public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.C<VisualElement, double>(nameof(MinimumWidthRequest), -1d);
    public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.C<VisualElement, double>(nameof(MinimumHeightRequest), -1d);
    public static readonly BindableProperty ScaleProperty = BindableProperty.C<VisualElement, double>(nameof(Scale), 1d);
    public static readonly BindableProperty RotationProperty = BindableProperty.C<VisualElement, double>(nameof(Rotation));
    public static readonly BindableProperty RotationYProperty = BindableProperty.C<VisualElement, double>(nameof(RotationY));
    public static readonly BindableProperty InputTransparentProperty = BindableProperty.C<VisualElement, bool>(nameof(InputTransparent));
    public static readonly BindableProperty IsTabStopProperty = BindableProperty.C<VisualElement, bool>(nameof(IsTabStop), true);
    public static readonly BindableProperty StyleProperty = BindableProperty.C<VisualElement, Style>(nameof(Style), null, changed: (b, o, n) =>
    {
        ((Style)o)?.UnApplyFrom(b);
        ((Style)n)?.ApplyTo(b);
    });
    static readonly BindablePropertyKey IsFocusedPropertyKey = BindableProperty.CreateReadOnly(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);
    public static readonly BindableProperty IsFocusedProperty = IsFocusedPropertyKey.BindableProperty;
    static readonly BindablePropertyKey WidthPropertyKey = BindableProperty.CreateReadOnly(nameof(Width), typeof(double), typeof(VisualElement), -1d);
    public static readonly BindableProperty WidthProperty = WidthPropertyKey.BindableProperty;
    static readonly BindablePropertyKey HeightPropertyKey = BindableProperty.CreateReadOnly(nameof(Height), typeof(double), typeof(VisualElement), -1d);
    public static readonly BindableProperty HeightProperty = HeightPropertyKey.BindableProperty;

    Style _implicitStyle;
    IList<Behavior> _behaviors;

    public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
    public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
    /// <summary>False while a Command says it can't execute (Button, ImageButton).</summary>
    protected virtual bool IsEnabledCore => true;
    protected void RefreshIsEnabledProperty() => CoerceValue(IsEnabledProperty);
    /// <summary>Whether a tap reaches the element: it and every element that holds it are enabled.</summary>
    internal static bool TakesTaps(Element e)
    {
        for (; e != null; e = e.Parent)
            if (e is VisualElement { IsEnabled: false } || e is Cell { IsEnabled: false }) return false;
        return true;
    }
    public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
    public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
    public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
    public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
    public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
    public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
    public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
    public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
    public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
    public double RotationY { get => (double)GetValue(RotationYProperty); set => SetValue(RotationYProperty, value); }
    public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
    public bool IsTabStop { get => (bool)GetValue(IsTabStopProperty); set => SetValue(IsTabStopProperty, value); }
    public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
    public bool IsFocused => (bool)GetValue(IsFocusedProperty);
    public double Width => (double)GetValue(WidthProperty);
    public double Height => (double)GetValue(HeightProperty);
    public ResourceDictionary Resources { get => ResourcesCore; set => ResourcesCore = value; }
    public IList<Behavior> Behaviors => _behaviors ??= new AttachedCollection<Behavior>(this);
    public INavigation Navigation => new Internals.NavigationImpl(this);

    public event EventHandler<FocusEventArgs> Focused;
    public event EventHandler<FocusEventArgs> Unfocused;
    public event EventHandler SizeChanged;

    /// <summary>No keyboard here: focusing just marks the element focused.</summary>
    public bool Focus()
    {
        if (IsFocused) return true;
        if (!IsEnabled || !IsVisible) return false;
        SetValue(IsFocusedPropertyKey, true);
        Focused?.Invoke(this, new FocusEventArgs(this, true));
        return true;
    }

    public void Unfocus()
    {
        if (!IsFocused) return;
        SetValue(IsFocusedPropertyKey, false);
        Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        OnUnfocused();
    }

    internal virtual void OnUnfocused() { }

    /// <summary>Gives the element a size (nothing is measured here); raises SizeChanged.</summary>
    public void Layout(Rectangle bounds)
    {
        // Only the size of bounds is kept, so X and Y are lost, and a call with the current width
        // and height changes nothing and raises no event; Xamarin.Forms also stores the position
        // in the element's bounds.
        if (Width == bounds.Width && Height == bounds.Height) return;
        SetValue(WidthPropertyKey, bounds.Width);
        SetValue(HeightPropertyKey, bounds.Height);
        OnSizeAllocated(bounds.Width, bounds.Height);
        SizeChanged?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void OnSizeAllocated(double width, double height) { }

    internal void ApplyImplicitStyle()
    {
        if (IsSetLocally(StyleProperty)) return;
        Style found = null;
        for (var t = GetType(); t != null && t != typeof(Element) && found == null; t = t.BaseType)
            if (TryGetResource(t.FullName, out var v) && v is Style s && (t == GetType() || s.ApplyToDerivedTypes)) found = s;
        if (found == _implicitStyle) return;
        _implicitStyle?.UnApplyFrom(this);
        _implicitStyle = found;
        found?.ApplyTo(this);
    }
}

public interface IGestureRecognizer : System.ComponentModel.INotifyPropertyChanged { }

public class GestureRecognizer : Element, IGestureRecognizer { }

public class View : VisualElement
{
    public static readonly BindableProperty MarginProperty = BindableProperty.C<View, Thickness>(nameof(Margin));
    public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.C<View, LayoutOptions>(nameof(HorizontalOptions), LayoutOptions.Fill);
    public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.C<View, LayoutOptions>(nameof(VerticalOptions), LayoutOptions.Fill);
    readonly ObservableCollection<IGestureRecognizer> _gestures = new ObservableCollection<IGestureRecognizer>();

    public View()
    {
        _gestures.CollectionChanged += (s, e) =>
        {
            foreach (var o in e.OldItems?.OfType<Element>() ?? Enumerable.Empty<Element>()) if (o.Parent == this) o.Parent = null;
            foreach (var n in e.NewItems?.OfType<Element>() ?? Enumerable.Empty<Element>()) n.Parent = this;
        };
    }

    public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
    public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
    public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
    public IList<IGestureRecognizer> GestureRecognizers => _gestures;
    internal override IEnumerable<BindableObject> ContextChildren => base.ContextChildren.Concat(_gestures.OfType<BindableObject>());
}

public sealed class TappedEventArgs : EventArgs
{
    public TappedEventArgs(object parameter) { Parameter = parameter; }
    public object Parameter { get; }
}

public sealed class TapGestureRecognizer : GestureRecognizer
{
    public static readonly BindableProperty CommandProperty = BindableProperty.C<TapGestureRecognizer, ICommand>(nameof(Command));
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.C<TapGestureRecognizer, object>(nameof(CommandParameter));
    public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.C<TapGestureRecognizer, int>(nameof(NumberOfTapsRequired), 1);
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }
    public event EventHandler Tapped;

    /// <summary>What the platform does on a tap: runs the command (if it can execute) and raises Tapped; nothing on a disabled element or inside a disabled parent.</summary>
    public void SendTapped(View sender)
    {
        // One call counts as a whole gesture whatever NumberOfTapsRequired holds; on a device
        // Xamarin.Forms waits for that many taps before it recognises one.
        if (!VisualElement.TakesTaps(sender)) return;
        var cmd = Command;
        if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
        Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
    }
}

public class SwipedEventArgs : EventArgs
{
    public SwipedEventArgs(object parameter, SwipeDirection direction) { Parameter = parameter; Direction = direction; }
    public object Parameter { get; }
    public SwipeDirection Direction { get; }
}

public sealed class SwipeGestureRecognizer : GestureRecognizer
{
    public static readonly BindableProperty CommandProperty = BindableProperty.C<SwipeGestureRecognizer, ICommand>(nameof(Command));
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.C<SwipeGestureRecognizer, object>(nameof(CommandParameter));
    public static readonly BindableProperty DirectionProperty = BindableProperty.C<SwipeGestureRecognizer, SwipeDirection>(nameof(Direction));
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    public SwipeDirection Direction { get => (SwipeDirection)GetValue(DirectionProperty); set => SetValue(DirectionProperty, value); }
    public event EventHandler<SwipedEventArgs> Swiped;

    /// <summary>A swipe in the given direction: if this recognizer listens for it, runs the command and raises Swiped.</summary>
    public void SendSwiped(View sender, SwipeDirection direction)
    {
        if ((Direction & direction) == 0) return;
        var cmd = Command;
        if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
        Swiped?.Invoke(sender, new SwipedEventArgs(CommandParameter, direction));
    }
}

public class Command : ICommand
{
    readonly Func<object, bool> _canExecute;
    readonly Action<object> _execute;

    public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
    public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
    public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute)); }
    public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); if (canExecute == null) throw new ArgumentNullException(nameof(canExecute)); }

    public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
    public event EventHandler CanExecuteChanged;
    public void Execute(object parameter) => _execute(parameter);
    public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}

public sealed class Command<T> : Command
{
    public Command(Action<T> execute) : base(o => { if (IsValidParameter(o)) execute((T)o); }) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
    public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => { if (IsValidParameter(o)) execute((T)o); }, o => IsValidParameter(o) && canExecute((T)o))
    {
        if (execute == null) throw new ArgumentNullException(nameof(execute));
        if (canExecute == null) throw new ArgumentNullException(nameof(canExecute));
    }
    static bool IsValidParameter(object o) => o != null ? o is T : !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
}

public class Easing
{
    readonly Func<double, double> _f;
    public Easing(Func<double, double> easingFunc) { _f = easingFunc; }
    public double Ease(double v) => _f(v);
    /// <summary>
    /// Linear is the only ready-made curve here; Xamarin.Forms also offers sine, cubic, bounce and
    /// spring easings.
    /// </summary>
    public static readonly Easing Linear = new Easing(x => x);
    public static implicit operator Easing(Func<double, double> func) => new Easing(func);
}

/// <summary>Animations finish at once with the final values set.</summary>
public static class ViewExtensions
{
    /// <summary>
    /// length and easing are never read, and the returned task is already done with false, the
    /// result Xamarin.Forms gives for an animation that ran to its end rather than being cancelled.
    /// </summary>
    static Task<bool> Done(VisualElement view, Action set) { set(); return Task.FromResult(false); }
    public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) => Done(view, () => view.Opacity = opacity);
    public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) => Done(view, () => view.Scale = scale);
    public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) => Done(view, () => view.Rotation = rotation);
    public static Task<bool> LayoutTo(this VisualElement view, Rectangle bounds, uint length = 250, Easing easing = null) => Done(view, () => view.Layout(bounds));
    /// <summary>
    /// Does nothing, since no animation is ever left running in this stub.
    /// </summary>
    public static void CancelAnimations(this VisualElement view) { }
}
