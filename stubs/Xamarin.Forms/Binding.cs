// Stand-in for Xamarin.Forms: BindingBase and Binding (dotted paths, indexers, modes, converters, StringFormat, change tracking)
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms;

public abstract class BindingBase
{
    BindingMode _mode = BindingMode.Default;
    public BindingMode Mode
    {
        get => _mode;
        set
        {
            // This stub lets Mode, and likewise Path, StringFormat, Converter, Source and the
            // other settings, change while the binding is applied. Xamarin.Forms throws
            // InvalidOperationException in that case.
            if (value < BindingMode.Default || value > BindingMode.OneTime) throw new ArgumentException("mode is not a valid BindingMode", nameof(value));
            _mode = value;
        }
    }
    public string StringFormat { get; set; }
    public object TargetNullValue { get; set; }
    public object FallbackValue { get; set; }

    internal BindingMode GetRealizedMode(BindableProperty property) => Mode != BindingMode.Default ? Mode : property.DefaultBindingMode;

    internal virtual object GetSourceValue(object value, Type targetPropertyType)
    {
        if (value == null && TargetNullValue != null) return TargetNullValue;
        if (StringFormat != null) return string.Format(StringFormat, value);
        return value;
    }

    internal virtual object GetTargetValue(object value, Type sourcePropertyType) => value;
    internal abstract void Apply(object context, BindableObject target, BindableProperty property);
    internal abstract void ApplyToSource();
    internal abstract void Unapply();
}

public sealed class Binding : BindingBase
{
    string _path;
    List<Part> _parts = new List<Part>();
    BindableObject _target;
    BindableProperty _property;
    object _context;
    readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> _subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();

    public Binding() { }
    public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
    {
        if (path == null) throw new ArgumentNullException(nameof(path));
        if (string.IsNullOrWhiteSpace(path)) throw new ArgumentException("path can not be an empty string", nameof(path));
        Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
    }

    public string Path { get => _path; set { _path = value; _parts = Parse(value); } }
    public IValueConverter Converter { get; set; }
    public object ConverterParameter { get; set; }
    public object Source { get; set; }

    internal override object GetSourceValue(object value, Type targetPropertyType)
    {
        if (Converter != null) value = Converter.Convert(value, targetPropertyType, ConverterParameter, CultureInfo.CurrentUICulture);
        return base.GetSourceValue(value, targetPropertyType);
    }

    internal override object GetTargetValue(object value, Type sourcePropertyType)
    {
        if (Converter != null) value = Converter.ConvertBack(value, sourcePropertyType, ConverterParameter, CultureInfo.CurrentUICulture);
        return base.GetTargetValue(value, sourcePropertyType);
    }

    sealed class Part
    {
        public string Name;       // property name, or "Item" for an indexer
        public string Index;      // indexer argument, null for a property
        public bool Matches(string changed) => string.IsNullOrEmpty(changed) || changed == Name || (Index != null && (changed == "Item[]" || changed == $"Item[{Index}]"));
    }

    static List<Part> Parse(string path)
    {
        var parts = new List<Part>();
        foreach (var raw in (path ?? "").Trim().Split('.'))
        {
            var token = raw.Trim();
            if (token.Length == 0) continue;
            int lb = token.IndexOf('[');
            if (lb < 0) { parts.Add(new Part { Name = token }); continue; }
            if (lb > 0) parts.Add(new Part { Name = token.Substring(0, lb) });
            while (lb >= 0)
            {
                int rb = token.IndexOf(']', lb);
                parts.Add(new Part { Name = "Item", Index = token.Substring(lb + 1, rb - lb - 1).Trim() });
                lb = token.IndexOf('[', rb);
            }
        }
        return parts;
    }

    static PropertyInfo FindProperty(Type t, Part part, out object[] index)
    {
        index = null;
        if (part.Index == null)
            return t.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == part.Name && p.GetIndexParameters().Length == 0);
        foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            var ps = p.GetIndexParameters();
            if (ps.Length != 1) continue;
            object arg = part.Index;
            if (!Internals.TypeConversion.TryConvert(ref arg, ps[0].ParameterType)) continue;
            index = new[] { arg };
            return p;
        }
        return null;
    }

    static bool TryGet(object obj, Part part, out object value)
    {
        value = null;
        if (obj == null) return false;
        if (part.Index != null && obj is IList list && int.TryParse(part.Index, out var i))
        {
            if (i < 0 || i >= list.Count) return false;
            value = list[i];
            return true;
        }
        var p = FindProperty(obj.GetType(), part, out var index);
        if (p == null || !p.CanRead) return false;
        try { value = p.GetValue(obj, index); }
        catch (TargetInvocationException) { return false; }
        return true;
    }

    /// <summary>Walks the path from the source; the last object and the value are returned. Subscribes to every INotifyPropertyChanged on the way if asked.</summary>
    bool Walk(object source, bool subscribe, out object owner, out object value)
    {
        owner = null; value = source;
        for (int i = 0; i < _parts.Count; i++)
        {
            owner = value;
            if (owner == null) return false;
            if (subscribe && owner is INotifyPropertyChanged npc)
            {
                var part = _parts[i];
                PropertyChangedEventHandler h = (s, e) => { if (part.Matches(e.PropertyName)) OnSourceChanged(); };
                npc.PropertyChanged += h;
                _subscriptions.Add((npc, h));
            }
            if (!TryGet(owner, _parts[i], out value)) return false;
        }
        return true;
    }

    void Unsubscribe()
    {
        foreach (var (npc, h) in _subscriptions) npc.PropertyChanged -= h;
        _subscriptions.Clear();
    }

    void OnSourceChanged()
    {
        if (_target == null) return;
        if (Internals.DeviceHost.IsUiThread || !Internals.DeviceHost.Started) SourceToTarget();
        else Device.BeginInvokeOnMainThread(SourceToTarget);
    }

    internal override void Apply(object context, BindableObject target, BindableProperty property)
    {
        _target = target; _property = property; _context = Source ?? context;
        var mode = GetRealizedMode(property);
        if (mode == BindingMode.OneWayToSource) { Unsubscribe(); ApplyToSource(); }
        else SourceToTarget();
    }

    void SourceToTarget()
    {
        var target = _target;
        if (target == null) return;
        var mode = GetRealizedMode(_property);
        Unsubscribe();
        object value;
        // When the path cannot be walked, the value falls back to FallbackValue or else the
        // property's static DefaultValue. A defaultValueCreator on the property is not used here,
        // unlike Xamarin.Forms, whose fallback uses the value that creator makes for the target.
        if (Walk(_context, mode == BindingMode.OneWay || mode == BindingMode.TwoWay, out _, out value))
            value = GetSourceValue(value, _property.ReturnType);
        else
            value = FallbackValue ?? _property.DefaultValue;
        if (mode == BindingMode.OneWayToSource) return;
        if (!Internals.TypeConversion.TryConvert(ref value, _property.ReturnType))
        {
            System.Diagnostics.Debug.WriteLine($"Binding: '{value}' can not be converted to type '{_property.ReturnType}' ({Path} -> {_property.PropertyName})");
            return;
        }
        target.SetValueFromBinding(_property, value);
    }

    internal override void ApplyToSource()
    {
        var target = _target;
        if (target == null || _parts.Count == 0) return;
        var mode = GetRealizedMode(_property);
        if (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource) return;
        object owner = _context;
        for (int i = 0; i < _parts.Count - 1 && owner != null; i++)
            if (!TryGet(owner, _parts[i], out owner)) return;
        if (owner == null) return;
        var last = _parts[_parts.Count - 1];
        var value = target.GetValue(_property);
        if (last.Index != null && owner is IList list && int.TryParse(last.Index, out var i2))
        {
            list[i2] = GetTargetValue(value, typeof(object));
            return;
        }
        var p = FindProperty(owner.GetType(), last, out var index);
        if (p == null || !p.CanWrite || p.SetMethod == null || !p.SetMethod.IsPublic) return;
        value = GetTargetValue(value, p.PropertyType);
        if (!Internals.TypeConversion.TryConvert(ref value, p.PropertyType)) return;
        p.SetValue(owner, value, index);
    }

    internal override void Unapply()
    {
        Unsubscribe();
        _target = null; _context = null;
    }

    /// <summary>A fresh binding with the same settings (a style applies one per element).</summary>
    internal Binding Clone() => new Binding { Path = Path, Mode = Mode, Converter = Converter, ConverterParameter = ConverterParameter, StringFormat = StringFormat, Source = Source, TargetNullValue = TargetNullValue, FallbackValue = FallbackValue };

    /// <summary>Evaluates the binding once against a source, as Picker.ItemDisplayBinding and ListView.GroupDisplayBinding do.</summary>
    internal object Evaluate(object source, Type targetType)
    {
        object value = Source ?? source;
        for (int i = 0; i < _parts.Count; i++)
            if (!TryGet(value, _parts[i], out value)) return FallbackValue;
        return GetSourceValue(value, targetType);
    }
}
