// Stand-in for Xamarin.Forms: layouts (Layout<T>, StackLayout, Grid, AbsoluteLayout, ScrollView, ContentView, Frame, BoxView)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms;

public abstract class Layout : View
{
    public static readonly BindableProperty PaddingProperty = BindableProperty.C<Layout, Thickness>(nameof(Padding));
    public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.C<Layout, bool>(nameof(IsClippedToBounds));
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
}

[ContentProperty(nameof(Children))]
public abstract class Layout<T> : Layout where T : View
{
    readonly ElementCollection<T> _children;
    protected Layout() { _children = CreateChildren(); _children.CollectionChanged += (s, e) => { foreach (T v in e.NewItems ?? new T[0]) OnAdded(v); foreach (T v in e.OldItems ?? new T[0]) OnRemoved(v); }; }
    internal virtual ElementCollection<T> CreateChildren() => new ElementCollection<T>(this);
    public IList<T> Children => _children;
    internal ElementCollection<T> ChildCollection => _children;
    internal override IEnumerable<Element> VisualChildren => _children;
    protected virtual void OnAdded(T view) { }
    protected virtual void OnRemoved(T view) { }
}

public class StackLayout : Layout<View>
{
    public static readonly BindableProperty OrientationProperty = BindableProperty.C<StackLayout, StackOrientation>(nameof(Orientation));
    public static readonly BindableProperty SpacingProperty = BindableProperty.C<StackLayout, double>(nameof(Spacing), 6d);
    public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
    public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
}

public sealed class RowDefinition : BindableObject
{
    public static readonly BindableProperty HeightProperty = BindableProperty.C<RowDefinition, GridLength>(nameof(Height), GridLength.Star);
    public RowDefinition() { }
    public RowDefinition(GridLength height) { Height = height; }
    public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
}

public sealed class ColumnDefinition : BindableObject
{
    public static readonly BindableProperty WidthProperty = BindableProperty.C<ColumnDefinition, GridLength>(nameof(Width), GridLength.Star);
    public ColumnDefinition() { }
    public ColumnDefinition(GridLength width) { Width = width; }
    public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
}

public class DefinitionCollection<T> : ObservableCollection<T> where T : BindableObject { }
public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition> { }
public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition> { }

public class Grid : Layout<View>
{
    public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0, validateValue: (b, v) => (int)v >= 0);
    public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1, validateValue: (b, v) => (int)v >= 1);
    public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0, validateValue: (b, v) => (int)v >= 0);
    public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1, validateValue: (b, v) => (int)v >= 1);
    public static readonly BindableProperty RowSpacingProperty = BindableProperty.C<Grid, double>(nameof(RowSpacing), 6d);
    public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.C<Grid, double>(nameof(ColumnSpacing), 6d);
    public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid), null,
        propertyChanged: (b, o, n) => ((Grid)b).Track((RowDefinitionCollection)n), defaultValueCreator: b => ((Grid)b).Track(new RowDefinitionCollection()));
    public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions), typeof(ColumnDefinitionCollection), typeof(Grid), null,
        propertyChanged: (b, o, n) => ((Grid)b).Track((ColumnDefinitionCollection)n), defaultValueCreator: b => ((Grid)b).Track(new ColumnDefinitionCollection()));

    public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
    public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }
    public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
    public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }
    public new IGridList<View> Children => (IGridList<View>)ChildCollection;
    internal override ElementCollection<View> CreateChildren() => new GridElementCollection(this);

    /// <summary>Row and column definitions inherit the grid's BindingContext (their sizes may be bound).</summary>
    T Track<T>(T definitions) where T : class, IList, System.Collections.Specialized.INotifyCollectionChanged
    {
        if (definitions == null) return definitions;
        foreach (BindableObject d in definitions) SetInheritedBindingContext(d, BindingContext);
        definitions.CollectionChanged += (s, e) => { foreach (BindableObject d in e.NewItems ?? new object[0]) SetInheritedBindingContext(d, BindingContext); };
        return definitions;
    }

    internal override IEnumerable<BindableObject> ContextChildren => base.ContextChildren.Concat(RowDefinitions).Concat<BindableObject>(ColumnDefinitions);

    public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
    public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
    public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
    public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
    public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
    public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
    public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
    public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

    public interface IGridList<T> : IList<T> where T : View
    {
        void Add(View view, int left, int top);
        void Add(View view, int left, int right, int top, int bottom);
    }

    sealed class GridElementCollection : ElementCollection<View>, IGridList<View>
    {
        readonly Grid _grid;
        public GridElementCollection(Grid grid) : base(grid) { _grid = grid; }
        public void Add(View view, int left, int top)
        {
            if (left < 0) throw new ArgumentOutOfRangeException(nameof(left));
            if (top < 0) throw new ArgumentOutOfRangeException(nameof(top));
            Add(view, left, left + 1, top, top + 1);
        }
        public void Add(View view, int left, int right, int top, int bottom)
        {
            // Unlike Xamarin.Forms, whose Grid throws ArgumentOutOfRangeException here for a
            // negative left or top and ArgumentNullException for a null view, this stub checks
            // only that right is greater than left and bottom greater than top.
            if (right <= left) throw new ArgumentOutOfRangeException(nameof(right));
            if (bottom <= top) throw new ArgumentOutOfRangeException(nameof(bottom));
            SetRow(view, top); SetRowSpan(view, bottom - top); SetColumn(view, left); SetColumnSpan(view, right - left);
            Add(view);
        }
    }
}

public class AbsoluteLayout : Layout<View>
{
    public static double AutoSize => -1;
    public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), new Rectangle(0, 0, AutoSize, AutoSize));
    public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);
    [TypeConverter(typeof(BoundsTypeConverter))]
    public static Rectangle GetLayoutBounds(BindableObject bindable) => (Rectangle)bindable.GetValue(LayoutBoundsProperty);
    public static AbsoluteLayoutFlags GetLayoutFlags(BindableObject bindable) => (AbsoluteLayoutFlags)bindable.GetValue(LayoutFlagsProperty);
    public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) => bindable.SetValue(LayoutBoundsProperty, bounds);
    public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) => bindable.SetValue(LayoutFlagsProperty, flags);
}

[ContentProperty(nameof(Content))]
public class ContentView : Layout
{
    public static readonly BindableProperty ContentProperty = BindableProperty.C<ContentView, View>(nameof(Content), null, changed: (b, o, n) =>
    {
        var self = (Element)b;
        self.RemoveChild((Element)o);
        self.AddChild((Element)n);
    });
    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    internal override IEnumerable<Element> VisualChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
}

public class Frame : ContentView
{
    public static readonly BindableProperty BorderColorProperty = BindableProperty.C<Frame, Color>(nameof(BorderColor), Color.Default);
    public static readonly BindableProperty HasShadowProperty = BindableProperty.C<Frame, bool>(nameof(HasShadow), true);
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.C<Frame, float>(nameof(CornerRadius), -1f);
    public Frame() { Padding = new Thickness(20); }
    public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
    public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
}

[ContentProperty(nameof(Content))]
public class ScrollView : Layout
{
    /// <summary>
    /// This stub keeps no scroll position: it lacks the ScrollX, ScrollY, ContentSize,
    /// HorizontalScrollBarVisibility and ScrollToAsync members of the Xamarin.Forms ScrollView, so
    /// it only holds Content, Orientation and VerticalScrollBarVisibility.
    /// </summary>
    public static readonly BindableProperty ContentProperty = BindableProperty.C<ScrollView, View>(nameof(Content), null, changed: (b, o, n) =>
    {
        var self = (Element)b;
        self.RemoveChild((Element)o);
        self.AddChild((Element)n);
    });
    public static readonly BindableProperty OrientationProperty = BindableProperty.C<ScrollView, ScrollOrientation>(nameof(Orientation));
    public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.C<ScrollView, ScrollBarVisibility>(nameof(VerticalScrollBarVisibility));
    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
    public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
    internal override IEnumerable<Element> VisualChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
}

public class BoxView : View
{
    public static readonly BindableProperty ColorProperty = BindableProperty.C<BoxView, Color>(nameof(Color), Color.Default);
    public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
}
