// Stand-in for Xamarin.Forms: BindableProperty, BindableObject (values, styles, bindings, inherited BindingContext) and value conversion
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms;

public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

public interface IValueConverter
{
    object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
}

public sealed class BindableProperty
{
    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate object CoerceValueDelegate(BindableObject bindable, object value);
    public delegate object CreateDefaultValueDelegate(BindableObject bindable);
    public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
    public static readonly object UnsetValue = new object();

    BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode, ValidateValueDelegate validateValue,
        BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging, CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator, bool isReadOnly)
    {
        // Unlike Xamarin.Forms, which throws ArgumentNullException for a null declaringType and
        // ArgumentException for a defaultBindingMode outside the enum, this stub accepts both. A
        // null declaringType only shows up as a missing name in later error messages.
        if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));
        if (returnType == null) throw new ArgumentNullException(nameof(returnType));
        if (defaultBindingMode == BindingMode.Default) defaultBindingMode = BindingMode.OneWay;
        if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null) defaultValue = Activator.CreateInstance(returnType);
        else if (defaultValue != null && !Internals.TypeConversion.TryConvert(ref defaultValue, returnType))
            throw new ArgumentException($"Default value did not match return type. Property: {returnType} {declaringType?.Name}.{propertyName} Default value type: {defaultValue.GetType().Name}", nameof(defaultValue));
        PropertyName = propertyName; ReturnType = returnType; DeclaringType = declaringType; DefaultValue = defaultValue; DefaultBindingMode = defaultBindingMode;
        ValidateValue = validateValue; PropertyChanged = propertyChanged; PropertyChanging = propertyChanging; CoerceValue = coerceValue; DefaultValueCreator = defaultValueCreator; IsReadOnly = isReadOnly;
    }

    public string PropertyName { get; }
    public Type ReturnType { get; }
    public Type DeclaringType { get; }
    public object DefaultValue { get; }
    public BindingMode DefaultBindingMode { get; }
    public bool IsReadOnly { get; }
    internal ValidateValueDelegate ValidateValue { get; }
    internal BindingPropertyChangedDelegate PropertyChanged { get; }
    internal BindingPropertyChangingDelegate PropertyChanging { get; }
    internal CoerceValueDelegate CoerceValue { get; }
    internal CreateDefaultValueDelegate DefaultValueCreator { get; }
    public override string ToString() => PropertyName;

    public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
        ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
        CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false);

    public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode = BindingMode.OneWay,
        ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
        CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false);

    public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode = BindingMode.OneWayToSource,
        ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
        CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        => new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true));

    /// <summary>Shorthand used by the stand-in's own controls.</summary>
    internal static BindableProperty C<TOwner, T>(string name, T defaultValue = default, BindingMode mode = BindingMode.OneWay, BindingPropertyChangedDelegate changed = null, CoerceValueDelegate coerce = null)
        => Create(name, typeof(T), typeof(TOwner), defaultValue, mode, propertyChanged: changed, coerceValue: coerce);
}

public sealed class BindablePropertyKey
{
    internal BindablePropertyKey(BindableProperty property) { BindableProperty = property; }
    public BindableProperty BindableProperty { get; }
}

public abstract class BindableObject : INotifyPropertyChanged
{
    public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null,
        propertyChanged: (b, o, n) => b.BindingContextWasChanged());

    /// <summary>Layers of one property: local (SetValue or binding) over style over default; BindingContext also has the inherited layer.</summary>
    sealed class Slot
    {
        public bool IsSet, HasStyle, HasDefault, HasCoerced;
        public object Value, StyleValue, Default, Inherited, Coerced;
        public BindingBase Binding;
        public Slot Clone() => (Slot)MemberwiseClone();
    }

    readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
    bool _applying;

    public event PropertyChangedEventHandler PropertyChanged;
    public event PropertyChangingEventHandler PropertyChanging;
    public event EventHandler BindingContextChanged;

    public object BindingContext { get => GetValue(BindingContextProperty); set => SetValue(BindingContextProperty, value); }

    Slot GetSlot(BindableProperty p, bool create)
    {
        lock (_slots)
        {
            if (_slots.TryGetValue(p, out var s) || !create) return s;
            return _slots[p] = new Slot();
        }
    }

    object Base(BindableProperty p, Slot s)
    {
        if (s.IsSet) return s.Value;
        if (p == BindingContextProperty) return s.Inherited;
        if (s.HasStyle) return s.StyleValue;
        if (p.DefaultValueCreator != null && !s.HasDefault) { s.Default = p.DefaultValueCreator(this); s.HasDefault = true; }
        return s.HasDefault ? s.Default : p.DefaultValue;
    }

    /// <summary>coerceValue runs when the value is set (or CoerceValue is called) and its result is kept.</summary>
    object Effective(BindableProperty p, Slot s)
    {
        if (p.CoerceValue == null) return Base(p, s);
        if (!s.HasCoerced) { s.Coerced = p.CoerceValue(this, Base(p, s)); s.HasCoerced = true; }
        return s.Coerced;
    }

    public object GetValue(BindableProperty property)
    {
        if (property == null) throw new ArgumentNullException(nameof(property));
        var s = GetSlot(property, property.DefaultValueCreator != null || property.CoerceValue != null);
        return s == null ? property.DefaultValue : Effective(property, s);
    }

    /// <summary>Applies a change to a copy of the slot, raising changing/changed (and the TwoWay push) if the effective value changes.</summary>
    void Mutate(BindableProperty p, Action<Slot> change, bool fromBinding = false)
    {
        var cur = GetSlot(p, true);
        var next = cur.Clone();
        change(next);
        next.HasCoerced = false;
        object old = Effective(p, cur), value = Effective(p, next);
        bool changed = !Equals(old, value);
        if (changed)
        {
            p.PropertyChanging?.Invoke(this, old, value);
            OnPropertyChanging(p.PropertyName);
        }
        lock (_slots) _slots[p] = next;
        if (!changed) return;
        var binding = next.Binding;
        if (binding != null && !fromBinding && !_applying && p != BindingContextProperty)
        {
            _applying = true;
            try { binding.ApplyToSource(); } finally { _applying = false; }
        }
        OnPropertyChanged(p.PropertyName);
        p.PropertyChanged?.Invoke(this, old, value);
    }

    object Checked(BindableProperty p, object value)
    {
        // A value that cannot be converted to ReturnType throws ArgumentException here, for local
        // and style values alike. Xamarin.Forms instead logs a warning and leaves the property
        // unchanged.
        if (!Internals.TypeConversion.TryConvert(ref value, p.ReturnType))
            throw new ArgumentException($"Value is not assignable to {p.ReturnType} for {p.DeclaringType?.Name}.{p.PropertyName}: {value}");
        if (p.ValidateValue != null && !p.ValidateValue(this, value)) throw new ArgumentException($"Value was an invalid value for {p.PropertyName}", nameof(value));
        return value;
    }

    public void SetValue(BindableProperty property, object value)
    {
        if (property == null) throw new ArgumentNullException(nameof(property));
        if (property.IsReadOnly) throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
        SetLocal(property, value);
    }

    /// <summary>
    /// A null key gives a NullReferenceException in this stub, where Xamarin.Forms throws
    /// ArgumentNullException. ClearValue with a key behaves the same way.
    /// </summary>
    public void SetValue(BindablePropertyKey propertyKey, object value) => SetLocal(propertyKey.BindableProperty, value);

    void SetLocal(BindableProperty p, object value)
    {
        value = Checked(p, value);
        var s = GetSlot(p, true);
        // a local value replaces a OneWay/OneTime binding, TwoWay and OneWayToSource bindings stay and receive it
        if (s.Binding != null && !_applying && p != BindingContextProperty)
        {
            var mode = s.Binding.GetRealizedMode(p);
            if (mode == BindingMode.OneWay || mode == BindingMode.OneTime) RemoveBinding(p);
        }
        Mutate(p, n => { n.IsSet = true; n.Value = value; });
    }

    internal void SetValueFromBinding(BindableProperty p, object value)
    {
        bool was = _applying;
        _applying = true;
        try { Mutate(p, n => { n.IsSet = true; n.Value = value; }, true); }
        finally { _applying = was; }
    }

    public void ClearValue(BindableProperty property)
    {
        // A null property fails here with NullReferenceException on the IsReadOnly check, whereas
        // Xamarin.Forms throws ArgumentNullException.
        if (property.IsReadOnly) throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
        Mutate(property, n => { n.IsSet = false; n.Value = null; });
    }

    public void ClearValue(BindablePropertyKey propertyKey) => Mutate(propertyKey.BindableProperty, n => { n.IsSet = false; n.Value = null; });

    public bool IsSet(BindableProperty targetProperty) { var s = GetSlot(targetProperty, false); return s != null && (s.IsSet || s.HasStyle); }

    public void CoerceValue(BindableProperty property) => Mutate(property, n => { });
    public void CoerceValue(BindablePropertyKey propertyKey) => Mutate(propertyKey.BindableProperty, n => { });

    internal void SetStyleValue(BindableProperty p, object value)
    {
        value = Checked(p, value);
        Mutate(p, n => { n.HasStyle = true; n.StyleValue = value; });
    }

    internal void ClearStyleValue(BindableProperty p) => Mutate(p, n => { n.HasStyle = false; n.StyleValue = null; });

    internal bool IsSetLocally(BindableProperty p) { var s = GetSlot(p, false); return s != null && (s.IsSet || s.Binding != null); }

    public void SetBinding(BindableProperty targetProperty, BindingBase binding)
    {
        if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
        if (binding == null) throw new ArgumentNullException(nameof(binding));
        if (targetProperty.IsReadOnly && binding.Mode == BindingMode.OneWay) throw new InvalidOperationException("Cannot set the BindableProperty \"" + targetProperty.PropertyName + "\" because it is readonly.");
        var s = GetSlot(targetProperty, true);
        s.Binding?.Unapply();
        s.Binding = binding;
        binding.Apply(ContextFor(targetProperty), this, targetProperty);
    }

    public void RemoveBinding(BindableProperty property)
    {
        var s = GetSlot(property, false);
        if (s?.Binding == null) return;
        s.Binding.Unapply();
        s.Binding = null;
    }

    /// <summary>The binding on BindingContext itself reads the inherited (parent's) context.</summary>
    object ContextFor(BindableProperty p) => p == BindingContextProperty ? GetSlot(p, true).Inherited : BindingContext;

    public static void SetInheritedBindingContext(BindableObject bindable, object value)
    {
        var s = bindable.GetSlot(BindingContextProperty, true);
        if (s.Binding != null)
        {
            s.Inherited = value;
            s.Binding.Apply(value, bindable, BindingContextProperty);
            return;
        }
        if (s.IsSet) return;
        bindable.Mutate(BindingContextProperty, n => n.Inherited = value);
    }

    void BindingContextWasChanged()
    {
        ApplyBindings();
        OnBindingContextChanged();
    }

    protected void ApplyBindings()
    {
        KeyValuePair<BindableProperty, Slot>[] slots;
        lock (_slots) slots = _slots.Where(kv => kv.Value.Binding != null && kv.Key != BindingContextProperty).ToArray();
        var ctx = BindingContext;
        foreach (var kv in slots) kv.Value.Binding.Apply(ctx, this, kv.Key);
    }

    protected void UnapplyBindings()
    {
        Slot[] slots;
        lock (_slots) slots = _slots.Values.Where(v => v.Binding != null).ToArray();
        foreach (var s in slots) s.Binding.Unapply();
    }

    protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null) => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
}

public static class BindableObjectExtensions
{
    public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
        => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
}
