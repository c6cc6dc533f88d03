// Stand-in for Xamarin.Forms: DataTemplate, cells and ListView (a cell per item, grouping, selection, collection changes)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms;

public class DataTemplate
{
    public DataTemplate() { }
    public DataTemplate(Type type) { if (type == null) throw new ArgumentNullException(nameof(type)); LoadTemplate = () => Activator.CreateInstance(type); }
    public DataTemplate(Func<object> loadTemplate) { LoadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate)); }
    /// <summary>Creates the content (the XAML loader sets this for inline templates).</summary>
    public Func<object> LoadTemplate { get; set; }
    public object CreateContent() => (LoadTemplate ?? throw new InvalidOperationException("LoadTemplate should not be null"))();
}

public abstract class Cell : Element
{
    public static readonly BindableProperty IsEnabledProperty = BindableProperty.C<Cell, bool>(nameof(IsEnabled), true);
    public double Height { get; set; } = -1;
    public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
    public event EventHandler Appearing;
    public event EventHandler Disappearing;
    public event EventHandler Tapped;
    protected virtual void OnAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
    protected virtual void OnDisappearing() => Disappearing?.Invoke(this, EventArgs.Empty);
    protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);
    public void SendAppearing() => OnAppearing();
    public void SendDisappearing() => OnDisappearing();
    internal void SendTapped() => OnTapped();
}

[ContentProperty(nameof(View))]
public class ViewCell : Cell
{
    View _view;
    public View View
    {
        get => _view;
        set
        {
            if (_view == value) return;
            OnPropertyChanging();
            RemoveChild(_view);
            _view = value;
            AddChild(value);
            OnPropertyChanged();
        }
    }
    internal override IEnumerable<Element> VisualChildren => _view == null ? Enumerable.Empty<Element>() : new Element[] { _view };
}

public class TextCell : Cell
{
    public static readonly BindableProperty TextProperty = BindableProperty.C<TextCell, string>(nameof(Text));
    public static readonly BindableProperty DetailProperty = BindableProperty.C<TextCell, string>(nameof(Detail));
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
}

public class SelectedItemChangedEventArgs : EventArgs
{
    public SelectedItemChangedEventArgs(object selectedItem) : this(selectedItem, -1) { }
    public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
    public object SelectedItem { get; }
    public int SelectedItemIndex { get; }
}

public class ItemTappedEventArgs : EventArgs
{
    public ItemTappedEventArgs(object group, object item) : this(group, item, -1) { }
    public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
    public object Group { get; }
    public object Item { get; }
    public int ItemIndex { get; }
}

public class ListView : View
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.C<ListView, IEnumerable>(nameof(ItemsSource), null, changed: (b, o, n) => ((ListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
    public static readonly BindableProperty ItemTemplateProperty = BindableProperty.C<ListView, DataTemplate>(nameof(ItemTemplate), null, changed: (b, o, n) => ((ListView)b).Rebuild());
    public static readonly BindableProperty SelectedItemProperty = BindableProperty.C<ListView, object>(nameof(SelectedItem), null, BindingMode.OneWayToSource, (b, o, n) => ((ListView)b).OnSelectedItemChanged(n));
    public static readonly BindableProperty IsGroupingEnabledProperty = BindableProperty.C<ListView, bool>(nameof(IsGroupingEnabled), false, changed: (b, o, n) => ((ListView)b).Rebuild());
    public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.C<ListView, DataTemplate>(nameof(GroupHeaderTemplate), null, changed: (b, o, n) => ((ListView)b).Rebuild());
    public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.C<ListView, bool>(nameof(HasUnevenRows));
    public static readonly BindableProperty RowHeightProperty = BindableProperty.C<ListView, int>(nameof(RowHeight), -1);
    public static readonly BindableProperty SeparatorColorProperty = BindableProperty.C<ListView, Color>(nameof(SeparatorColor), Color.Default);
    public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.C<ListView, SeparatorVisibility>(nameof(SeparatorVisibility));
    public static readonly BindableProperty HeaderProperty = BindableProperty.C<ListView, object>(nameof(Header), null, changed: (b, o, n) => ((ListView)b).OnHeaderChanged());
    public static readonly BindableProperty IsRefreshingProperty = BindableProperty.C<ListView, bool>(nameof(IsRefreshing), false, BindingMode.TwoWay);
    public static readonly BindableProperty RefreshControlColorProperty = BindableProperty.C<ListView, Color>(nameof(RefreshControlColor), Color.Default);
    public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.C<ListView, ScrollBarVisibility>(nameof(VerticalScrollBarVisibility));

    readonly List<Cell> _cells = new List<Cell>();
    readonly List<INotifyCollectionChanged> _watched = new List<INotifyCollectionChanged>();
    BindingBase _groupDisplayBinding;
    Element _headerElement;

    public ListView() { }
    public ListView(ListViewCachingStrategy cachingStrategy) { CachingStrategy = cachingStrategy; }

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
    public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
    public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
    public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
    public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }
    public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
    public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
    public Color RefreshControlColor { get => (Color)GetValue(RefreshControlColorProperty); set => SetValue(RefreshControlColorProperty, value); }
    public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
    /// <summary>
    /// Only stored here: this stub creates and rebuilds cells the same way for every strategy,
    /// while Xamarin.Forms uses the caching strategy to decide whether cells are recycled.
    /// </summary>
    public ListViewCachingStrategy CachingStrategy { get; set; }
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool RefreshAllowed { get; set; } = true;
    public BindingBase GroupDisplayBinding { get => _groupDisplayBinding; set { _groupDisplayBinding = value; Rebuild(); } }

    public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
    public event EventHandler<ItemTappedEventArgs> ItemTapped;

    /// <summary>The rows in order: group header cells (grouping) and item cells; a cell's BindingContext is its item or group.</summary>
    public IReadOnlyList<Cell> Cells => _cells.ToList();

    internal override IEnumerable<Element> VisualChildren
    {
        get
        {
            if (_headerElement != null) yield return _headerElement;
            foreach (var c in _cells.ToList()) yield return c;
        }
    }

    /// <summary>Items are bound to their own cells, so only header and footer inherit the list's context.</summary>
    internal override IEnumerable<BindableObject> ContextChildren => GestureRecognizers.OfType<BindableObject>().Concat(new Element[] { _headerElement }.Where(e => e != null));

    void OnHeaderChanged()
    {
        var e = Header as Element;
        if (e == _headerElement) return;
        RemoveChild(_headerElement);
        AddChild(_headerElement = e);
    }

    void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue) => Rebuild();

    void Watch(object collection)
    {
        if (collection is INotifyCollectionChanged ncc) { ncc.CollectionChanged += OnCollectionChanged; _watched.Add(ncc); }
    }

    /// <summary>
    /// Any change notification rebuilds every cell from scratch, whatever its action. Existing
    /// cells are thrown away and new ones are made. Xamarin.Forms instead applies each add, remove,
    /// move or replace to its cell list one at a time and keeps the other cells.
    /// </summary>
    void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (Internals.DeviceHost.IsUiThread || !Internals.DeviceHost.Started) Rebuild();
        else Device.BeginInvokeOnMainThread(Rebuild);
    }

    /// <summary>Creates a cell per item (and per group header) from the templates.</summary>
    void Rebuild()
    {
        foreach (var w in _watched) w.CollectionChanged -= OnCollectionChanged;
        _watched.Clear();
        foreach (var c in _cells) { c.SendDisappearing(); RemoveChild(c); }
        _cells.Clear();
        var source = ItemsSource;
        if (source == null) return;
        Watch(source);
        if (IsGroupingEnabled)
        {
            foreach (var group in source.Cast<object>().ToList())
            {
                var header = CreateHeaderCell(group);
                if (header != null) AddCell(header, group);
                if (group is IEnumerable items && !(group is string))
                {
                    Watch(group);
                    foreach (var item in items.Cast<object>().ToList()) AddCell(CreateCell(item), item);
                }
            }
        }
        else
            foreach (var item in source.Cast<object>().ToList()) AddCell(CreateCell(item), item);
    }

    /// <summary>
    /// A cell is made for every item up front and gets Appearing as soon as it is added. It gets
    /// Disappearing only when the list is rebuilt. In Xamarin.Forms, cells are made as the platform
    /// list needs them, and these events follow what is actually on screen.
    /// </summary>
    void AddCell(Cell cell, object context)
    {
        cell.BindingContext = context;
        AddChild(cell);
        _cells.Add(cell);
        cell.SendAppearing();
    }

    Cell CreateHeaderCell(object group)
    {
        var template = GroupHeaderTemplate;
        if (template != null) return AsCell(template.CreateContent());
        if (GroupDisplayBinding is Binding b) return new TextCell { Text = b.Evaluate(group, typeof(string))?.ToString() };
        return null;
    }

    protected virtual Cell CreateDefault(object item) => new TextCell { Text = item?.ToString() };

    Cell CreateCell(object item)
    {
        var template = ItemTemplate;
        return template == null ? CreateDefault(item) : AsCell(template.CreateContent());
    }

    static Cell AsCell(object content) => content as Cell ?? new ViewCell { View = (View)content };

    void OnSelectedItemChanged(object item)
    {
        int index = -1, i = 0;
        foreach (var c in _cells) { if (Equals(c.BindingContext, item) && !IsHeader(c)) { index = i; break; } if (!IsHeader(c)) i++; }
        ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item, index));
    }

    bool IsHeader(Cell c) => IsGroupingEnabled && ItemsSource != null && ItemsSource.Cast<object>().Contains(c.BindingContext) && (GroupHeaderTemplate != null || GroupDisplayBinding != null);

    /// <summary>A tap on a row: selects its item, raises ItemTapped and the cell's Tapped.</summary>
    public void NotifyRowTapped(int groupIndex, int inGroupIndex, Cell cell = null)
    {
        var source = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
        object group = null, item;
        if (IsGroupingEnabled)
        {
            group = source[groupIndex];
            item = ((IEnumerable)group).Cast<object>().ElementAt(inGroupIndex);
        }
        else item = source[inGroupIndex];
        cell ??= _cells.FirstOrDefault(c => ReferenceEquals(c.BindingContext, item) && !IsHeader(c));
        SelectedItem = item;
        ItemTapped?.Invoke(this, new ItemTappedEventArgs(group, item, inGroupIndex));
        cell?.SendTapped();
    }

    public void NotifyRowTapped(int index, Cell cell = null)
    {
        if (!IsGroupingEnabled) { NotifyRowTapped(0, index, cell); return; }
        int g = 0;
        foreach (var group in ItemsSource.Cast<object>())
        {
            int count = ((IEnumerable)group).Cast<object>().Count();
            if (index < count) { NotifyRowTapped(g, index, cell); return; }
            index -= count; g++;
        }
        throw new ArgumentOutOfRangeException(nameof(index));
    }

    /// <summary>Taps the row showing this cell (what the device's "select" does).</summary>
    public void NotifyRowTapped(Cell cell)
    {
        var item = cell.BindingContext;
        if (!IsGroupingEnabled) { NotifyRowTapped(0, ItemsSource.Cast<object>().ToList().IndexOf(item), cell); return; }
        int g = 0;
        foreach (var group in ItemsSource.Cast<object>())
        {
            int i = ((IEnumerable)group).Cast<object>().ToList().IndexOf(item);
            if (i >= 0) { NotifyRowTapped(g, i, cell); return; }
            g++;
        }
    }

}
