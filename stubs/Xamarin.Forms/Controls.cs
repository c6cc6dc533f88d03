// Stand-in for Xamarin.Forms: controls (Label/Span, Entry, Editor, Button, ImageButton, Image, Picker, DatePicker, Switch, CheckBox, WebView) and ImageSource
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms;

#region event args
public class TextChangedEventArgs : EventArgs
{
    public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
    public string NewTextValue { get; }
    public string OldTextValue { get; }
}

public class CheckedChangedEventArgs : EventArgs
{
    public CheckedChangedEventArgs(bool value) { Value = value; }
    public bool Value { get; }
}

public class ToggledEventArgs : EventArgs
{
    public ToggledEventArgs(bool value) { Value = value; }
    public bool Value { get; }
}

public class DateChangedEventArgs : EventArgs
{
    public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
    public DateTime NewDate { get; }
    public DateTime OldDate { get; }
}
#endregion

/// <summary>Font properties shared by text controls (FontElement in XF).</summary>
static class FontElement
{
    /// <summary>
    /// Reading FontSize before it is set gives -1 in this stub. Xamarin.Forms instead supplies the
    /// platform's default named size, so a check for a positive size behaves differently here.
    /// </summary>
    public static BindableProperty Size<T>() => BindableProperty.C<T, double>("FontSize", -1d);
    public static BindableProperty Attributes<T>() => BindableProperty.C<T, FontAttributes>("FontAttributes");
    public static BindableProperty TextColor<T>() => BindableProperty.C<T, Color>("TextColor", Color.Default);
}

[ContentProperty(nameof(Text))]
public class Label : View
{
    public static readonly BindableProperty TextProperty = BindableProperty.C<Label, string>(nameof(Text));
    public static readonly BindableProperty FormattedTextProperty = BindableProperty.C<Label, FormattedString>(nameof(FormattedText), null, changed: (b, o, n) =>
    {
        ((Label)b).RemoveChild((Element)o);
        ((Label)b).AddChild((Element)n);
    });
    public static readonly BindableProperty TextColorProperty = FontElement.TextColor<Label>();
    public static readonly BindableProperty FontSizeProperty = FontElement.Size<Label>();
    public static readonly BindableProperty FontFamilyProperty = BindableProperty.C<Label, string>(nameof(FontFamily));
    public static readonly BindableProperty FontAttributesProperty = FontElement.Attributes<Label>();
    public static readonly BindableProperty FontProperty = BindableProperty.C<Label, Font>(nameof(Font), default, changed: (b, o, n) =>
    {
        var (f, l) = ((Font)n, (Label)b);
        l.FontFamily = f.FontFamily;
        l.FontSize = f.FontSize > 0 ? f.FontSize : Device.GetNamedSize(f.NamedSize, typeof(Label));
        l.FontAttributes = f.FontAttributes;
    });
    public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.C<Label, TextAlignment>(nameof(HorizontalTextAlignment));
    public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.C<Label, TextAlignment>(nameof(VerticalTextAlignment));
    public static readonly BindableProperty LineBreakModeProperty = BindableProperty.C<Label, LineBreakMode>(nameof(LineBreakMode), LineBreakMode.WordWrap);
    public static readonly BindableProperty TextDecorationsProperty = BindableProperty.C<Label, TextDecorations>(nameof(TextDecorations));
    public static readonly BindableProperty PaddingProperty = BindableProperty.C<Label, Thickness>(nameof(Padding));
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    [TypeConverter(typeof(FontSizeConverter))]
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
    [TypeConverter(typeof(FontAttributesConverter))]
    public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    [Obsolete("Font is obsolete as of version 1.3.0. Please use the Font attributes which are on the class itself.")]
    public Font Font { get => (Font)GetValue(FontProperty); set => SetValue(FontProperty, value); }
    public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
    public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
    public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
    [TypeConverter(typeof(TextDecorationConverter))]
    public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    internal override IEnumerable<BindableObject> ContextChildren => FormattedText == null ? base.ContextChildren : base.ContextChildren.Append(FormattedText);
}

[ContentProperty(nameof(Spans))]
public class FormattedString : Element
{
    readonly ElementCollection<Span> _spans;
    public FormattedString() { _spans = new ElementCollection<Span>(this); }
    public IList<Span> Spans => _spans;
    internal override IEnumerable<BindableObject> ContextChildren => _spans;
    public override string ToString() => string.Concat(_spans.Select(s => s.Text));
    public static implicit operator FormattedString(string text) => new FormattedString { Spans = { new Span { Text = text } } };
    public static explicit operator string(FormattedString formatted) => formatted.ToString();
}

[ContentProperty(nameof(Text))]
public class Span : Element
{
    public static readonly BindableProperty TextProperty = BindableProperty.C<Span, string>(nameof(Text), "");
    public static readonly BindableProperty TextColorProperty = FontElement.TextColor<Span>();
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
}

public class InputView : View
{
    public static readonly BindableProperty TextProperty = BindableProperty.C<InputView, string>(nameof(Text), null, BindingMode.TwoWay, (b, o, n) => ((InputView)b).OnTextChanged((string)o, (string)n));
    /// <summary>
    /// Setting Keyboard to null keeps null in this stub, because no coercion is passed.
    /// Xamarin.Forms coerces a null keyboard back to Keyboard.Default.
    /// </summary>
    public static readonly BindableProperty KeyboardProperty = BindableProperty.C<InputView, Keyboard>(nameof(Keyboard), Keyboard.Default);
    public static readonly BindableProperty IsSpellCheckEnabledProperty = BindableProperty.C<InputView, bool>(nameof(IsSpellCheckEnabled), true);
    public static readonly BindableProperty MaxLengthProperty = BindableProperty.C<InputView, int>(nameof(MaxLength), int.MaxValue);
    public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.C<InputView, bool>(nameof(IsReadOnly));
    public static readonly BindableProperty PlaceholderProperty = BindableProperty.C<InputView, string>(nameof(Placeholder));
    public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.C<InputView, Color>(nameof(PlaceholderColor), Color.Default);
    public static readonly BindableProperty TextColorProperty = FontElement.TextColor<InputView>();
    public static readonly BindableProperty FontSizeProperty = FontElement.Size<InputView>();
    public static readonly BindableProperty FontAttributesProperty = FontElement.Attributes<InputView>();
    public static readonly BindableProperty IsTextPredictionEnabledProperty = BindableProperty.C<InputView, bool>(nameof(IsTextPredictionEnabled), true);
    internal InputView() { }
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
    public bool IsSpellCheckEnabled { get => (bool)GetValue(IsSpellCheckEnabledProperty); set => SetValue(IsSpellCheckEnabledProperty, value); }
    public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
    public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
    public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
    public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    [TypeConverter(typeof(FontSizeConverter))]
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    [TypeConverter(typeof(FontAttributesConverter))]
    public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    public bool IsTextPredictionEnabled { get => (bool)GetValue(IsTextPredictionEnabledProperty); set => SetValue(IsTextPredictionEnabledProperty, value); }
    public event EventHandler<TextChangedEventArgs> TextChanged;
    public event EventHandler Completed;
    protected virtual void OnTextChanged(string oldValue, string newValue) => TextChanged?.Invoke(this, new TextChangedEventArgs(oldValue, newValue));
    /// <summary>What the keyboard's return key (Entry) or leaving the editor (Editor) does.</summary>
    public void SendCompleted() { if (IsEnabled) Completed?.Invoke(this, EventArgs.Empty); }
}

public class Entry : InputView
{
    public static readonly BindableProperty IsPasswordProperty = BindableProperty.C<Entry, bool>(nameof(IsPassword));
    public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.C<Entry, TextAlignment>(nameof(HorizontalTextAlignment));
    public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.C<Entry, TextAlignment>(nameof(VerticalTextAlignment), TextAlignment.Center);
    public static readonly BindableProperty ClearButtonVisibilityProperty = BindableProperty.C<Entry, ClearButtonVisibility>(nameof(ClearButtonVisibility));
    public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
    public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
    public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
    public ClearButtonVisibility ClearButtonVisibility { get => (ClearButtonVisibility)GetValue(ClearButtonVisibilityProperty); set => SetValue(ClearButtonVisibilityProperty, value); }
}

public class Editor : InputView
{
    public static readonly BindableProperty AutoSizeProperty = BindableProperty.C<Editor, EditorAutoSizeOption>(nameof(AutoSize));
    public EditorAutoSizeOption AutoSize { get => (EditorAutoSizeOption)GetValue(AutoSizeProperty); set => SetValue(AutoSizeProperty, value); }
    internal override void OnUnfocused() => SendCompleted();
}

/// <summary>Command/CommandParameter handling shared by Button and ImageButton: CanExecute drives IsEnabled.</summary>
static class CommandElement
{
    public static BindableProperty Command<T>() where T : VisualElement => BindableProperty.C<T, ICommand>("Command", null, changed: (b, o, n) =>
    {
        var v = (VisualElement)b; var handler = (EventHandler)((s, e) => v.CoerceValue(VisualElement.IsEnabledProperty));
        if (o is ICommand oc) oc.CanExecuteChanged -= Handlers.GetValue(v, k => handler);
        if (n is ICommand nc) nc.CanExecuteChanged += Handlers.GetValue(v, k => handler);
        v.CoerceValue(VisualElement.IsEnabledProperty);
    });
    public static BindableProperty Parameter<T>() => BindableProperty.C<T, object>("CommandParameter", null, changed: (b, o, n) => b.CoerceValue(VisualElement.IsEnabledProperty));
    static readonly ConditionalWeakTable<VisualElement, EventHandler> Handlers = new ConditionalWeakTable<VisualElement, EventHandler>();
    public static bool CanExecute(ICommand command, object parameter) => command == null || command.CanExecute(parameter);
    public static void Execute(ICommand command, object parameter) { if (command != null && command.CanExecute(parameter)) command.Execute(parameter); }
}

public class Button : View
{
    public static readonly BindableProperty TextProperty = BindableProperty.C<Button, string>(nameof(Text));
    public static readonly BindableProperty CommandProperty = CommandElement.Command<Button>();
    public static readonly BindableProperty CommandParameterProperty = CommandElement.Parameter<Button>();
    public static readonly BindableProperty TextColorProperty = FontElement.TextColor<Button>();
    public static readonly BindableProperty FontSizeProperty = FontElement.Size<Button>();
    public static readonly BindableProperty FontAttributesProperty = FontElement.Attributes<Button>();
    public static readonly BindableProperty BorderColorProperty = BindableProperty.C<Button, Color>(nameof(BorderColor), Color.Default);
    public static readonly BindableProperty BorderWidthProperty = BindableProperty.C<Button, double>(nameof(BorderWidth), -1d);
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.C<Button, int>(nameof(CornerRadius), -1);
    public static readonly BindableProperty PaddingProperty = BindableProperty.C<Button, Thickness>(nameof(Padding));
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    [TypeConverter(typeof(FontSizeConverter))]
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    [TypeConverter(typeof(FontAttributesConverter))]
    public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
    public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    protected override bool IsEnabledCore => CommandElement.CanExecute(Command, CommandParameter);
    public event EventHandler Clicked;
    /// <summary>A tap: runs the command and raises Clicked (only when it and its parents are enabled).</summary>
    public void SendClicked()
    {
        if (!VisualElement.TakesTaps(this)) return;
        CommandElement.Execute(Command, CommandParameter);
        Clicked?.Invoke(this, EventArgs.Empty);
    }
}

public class ImageButton : View
{
    public static readonly BindableProperty SourceProperty = BindableProperty.C<ImageButton, ImageSource>(nameof(Source));
    public static readonly BindableProperty AspectProperty = BindableProperty.C<ImageButton, Aspect>(nameof(Aspect));
    public static readonly BindableProperty CommandProperty = CommandElement.Command<ImageButton>();
    public static readonly BindableProperty CommandParameterProperty = CommandElement.Parameter<ImageButton>();
    public static readonly BindableProperty BorderColorProperty = BindableProperty.C<ImageButton, Color>(nameof(BorderColor), Color.Default);
    public static readonly BindableProperty BorderWidthProperty = BindableProperty.C<ImageButton, double>(nameof(BorderWidth), -1d);
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.C<ImageButton, int>(nameof(CornerRadius), -1);
    public static readonly BindableProperty PaddingProperty = BindableProperty.C<ImageButton, Thickness>(nameof(Padding));
    public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
    public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    /// <summary>
    /// This is always false in this stub, with no bindable property behind it. Xamarin.Forms'
    /// ImageButton reports true while its source is loading.
    /// </summary>
    public bool IsLoading => false;
    protected override bool IsEnabledCore => CommandElement.CanExecute(Command, CommandParameter);
    public event EventHandler Clicked;
    public void SendClicked()
    {
        if (!VisualElement.TakesTaps(this)) return;
        CommandElement.Execute(Command, CommandParameter);
        Clicked?.Invoke(this, EventArgs.Empty);
    }
}

public class Image : View
{
    public static readonly BindableProperty SourceProperty = BindableProperty.C<Image, ImageSource>(nameof(Source));
    public static readonly BindableProperty AspectProperty = BindableProperty.C<Image, Aspect>(nameof(Aspect));
    public static readonly BindableProperty IsAnimationPlayingProperty = BindableProperty.C<Image, bool>(nameof(IsAnimationPlaying));
    public static readonly BindableProperty IsLoadingProperty = BindableProperty.C<Image, bool>(nameof(IsLoading));
    [TypeConverter(typeof(ImageSourceConverter))]
    public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    public bool IsAnimationPlaying { get => (bool)GetValue(IsAnimationPlayingProperty); set => SetValue(IsAnimationPlayingProperty, value); }
    public bool IsLoading => (bool)GetValue(IsLoadingProperty);
}

public class Picker : View
{
    public static readonly BindableProperty TitleProperty = BindableProperty.C<Picker, string>(nameof(Title));
    public static readonly BindableProperty TitleColorProperty = BindableProperty.C<Picker, Color>(nameof(TitleColor), Color.Default);
    public static readonly BindableProperty TextColorProperty = FontElement.TextColor<Picker>();
    public static readonly BindableProperty FontSizeProperty = FontElement.Size<Picker>();
    public static readonly BindableProperty FontAttributesProperty = FontElement.Attributes<Picker>();
    public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.C<Picker, TextAlignment>(nameof(HorizontalTextAlignment));
    public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.C<Picker, TextAlignment>(nameof(VerticalTextAlignment), TextAlignment.Center);
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.C<Picker, IList>(nameof(ItemsSource), null, changed: (b, o, n) => ((Picker)b).OnItemsSourceChanged((IList)o, (IList)n));
    public static readonly BindableProperty SelectedIndexProperty = BindableProperty.C<Picker, int>(nameof(SelectedIndex), -1, BindingMode.TwoWay,
        (b, o, n) => ((Picker)b).OnSelectedIndexChanged(), (b, v) => Math.Min(Math.Max(-1, (int)v), ((Picker)b).Items.Count - 1));
    public static readonly BindableProperty SelectedItemProperty = BindableProperty.C<Picker, object>(nameof(SelectedItem), null, BindingMode.TwoWay, (b, o, n) => ((Picker)b).OnSelectedItemChanged(n));
    readonly ObservableCollection<string> _items = new ObservableCollection<string>();
    BindingBase _itemDisplayBinding;
    bool _filling;

    public Picker()
    {
        _items.CollectionChanged += (s, e) => { if (!_filling) ItemsChanged(); };
    }

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public Color TitleColor { get => (Color)GetValue(TitleColorProperty); set => SetValue(TitleColorProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    [TypeConverter(typeof(FontSizeConverter))]
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    [TypeConverter(typeof(FontAttributesConverter))]
    public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
    public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
    public IList<string> Items => _items;
    public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    public BindingBase ItemDisplayBinding
    {
        get => _itemDisplayBinding;
        set { if (_itemDisplayBinding == value) return; OnPropertyChanging(); _itemDisplayBinding = value; ResetItems(); OnPropertyChanged(); }
    }
    public event EventHandler SelectedIndexChanged;

    string GetDisplayMember(object item)
    {
        if (ItemDisplayBinding is Binding b) return b.Evaluate(item, typeof(string))?.ToString() ?? "";
        return item?.ToString() ?? "";
    }

    void OnItemsSourceChanged(IList oldValue, IList newValue)
    {
        if (oldValue is INotifyCollectionChanged oc) oc.CollectionChanged -= OnCollectionChanged;
        if (newValue is INotifyCollectionChanged nc) nc.CollectionChanged += OnCollectionChanged;
        ResetItems();
    }

    void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ResetItems();

    void ResetItems()
    {
        // Setting ItemsSource to null returns here and leaves the previous display strings in
        // Items, where Xamarin.Forms clears them. This stub also never locks Items while an
        // ItemsSource is set, whereas Xamarin.Forms throws on direct edits to Items in that state.
        if (ItemsSource == null) return;
        _filling = true;
        try { _items.Clear(); foreach (var item in ItemsSource) _items.Add(GetDisplayMember(item)); }
        finally { _filling = false; }
        ItemsChanged();
    }

    void ItemsChanged()
    {
        // a SelectedItem set before the items came keeps its selection
        int keep = SelectedIndex == -1 && SelectedItem != null ? (ItemsSource != null ? ItemsSource.IndexOf(SelectedItem) : SelectedItem is string s ? _items.IndexOf(s) : -1) : -1;
        if (keep >= 0) { SelectedIndex = keep; return; }
        CoerceValue(SelectedIndexProperty);
        UpdateSelectedItem();
    }

    void OnSelectedIndexChanged()
    {
        UpdateSelectedItem();
        SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
    }

    void UpdateSelectedItem()
    {
        int index = SelectedIndex;
        if (index == -1) { SelectedItem = null; return; }
        SelectedItem = ItemsSource != null ? (index < ItemsSource.Count ? ItemsSource[index] : null) : (index < _items.Count ? _items[index] : null);
    }

    void OnSelectedItemChanged(object item)
    {
        SelectedIndex = ItemsSource != null ? ItemsSource.IndexOf(item) : item is string s ? _items.IndexOf(s) : -1;
    }
}

public class DatePicker : View
{
    public static readonly BindableProperty DateProperty = BindableProperty.C<DatePicker, DateTime>(nameof(Date), DateTime.Today, BindingMode.TwoWay,
        (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)),
        (b, v) => { var d = ((DateTime)v).Date; var p = (DatePicker)b; return d > p.MaximumDate ? p.MaximumDate : d < p.MinimumDate ? p.MinimumDate : d; });
    public static readonly BindableProperty MinimumDateProperty = BindableProperty.C<DatePicker, DateTime>(nameof(MinimumDate), new DateTime(1900, 1, 1), changed: (b, o, n) => b.CoerceValue(DateProperty));
    public static readonly BindableProperty MaximumDateProperty = BindableProperty.C<DatePicker, DateTime>(nameof(MaximumDate), new DateTime(2100, 12, 31), changed: (b, o, n) => b.CoerceValue(DateProperty));
    public static readonly BindableProperty FormatProperty = BindableProperty.C<DatePicker, string>(nameof(Format), "d");
    public static readonly BindableProperty TextColorProperty = FontElement.TextColor<DatePicker>();
    public static readonly BindableProperty FontSizeProperty = FontElement.Size<DatePicker>();
    public static readonly BindableProperty FontAttributesProperty = FontElement.Attributes<DatePicker>();
    public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
    public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
    public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
    public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    [TypeConverter(typeof(FontSizeConverter))]
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    [TypeConverter(typeof(FontAttributesConverter))]
    public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    public event EventHandler<DateChangedEventArgs> DateSelected;
}

public class Switch : View
{
    public static readonly BindableProperty IsToggledProperty = BindableProperty.C<Switch, bool>(nameof(IsToggled), false, BindingMode.TwoWay, (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
    public static readonly BindableProperty OnColorProperty = BindableProperty.C<Switch, Color>(nameof(OnColor), Color.Default);
    public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
    public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
    public event EventHandler<ToggledEventArgs> Toggled;
}

public class CheckBox : View
{
    public static readonly BindableProperty IsCheckedProperty = BindableProperty.C<CheckBox, bool>(nameof(IsChecked), false, BindingMode.TwoWay, (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
    public static readonly BindableProperty ColorProperty = BindableProperty.C<CheckBox, Color>(nameof(Color), Color.Default);
    public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
}

public abstract class WebViewSource : BindableObject
{
}

public class HtmlWebViewSource : WebViewSource
{
    public static readonly BindableProperty HtmlProperty = BindableProperty.C<HtmlWebViewSource, string>(nameof(Html));
    public string Html { get => (string)GetValue(HtmlProperty); set => SetValue(HtmlProperty, value); }
}

public class WebView : View
{
    public static readonly BindableProperty SourceProperty = BindableProperty.C<WebView, WebViewSource>(nameof(Source));
    public WebViewSource Source { get => (WebViewSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
}

#region ImageSource
[TypeConverter(typeof(ImageSourceConverter))]
public abstract class ImageSource : Element
{
    public virtual bool IsEmpty => false;
    public virtual Task<bool> Cancel() => Task.FromResult(false);

    public static ImageSource FromFile(string file) => new FileImageSource { File = file };

    /// <summary>An embedded resource of the given (or the calling) assembly; the stream is opened when the image is read.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ImageSource FromResource(string resource, Assembly sourceAssembly = null)
    {
        sourceAssembly ??= Assembly.GetCallingAssembly();
        // The cancellation token is ignored, and the resource stream is opened synchronously when
        // GetStreamAsync runs. Xamarin.Forms builds this through FromStream, which opens the
        // stream with Task.Run and passes the token.
        return new StreamImageSource { ResourceName = resource, ResourceAssembly = sourceAssembly, Stream = token => Task.FromResult(sourceAssembly.GetManifestResourceStream(resource)) };
    }

    public static ImageSource FromResource(string resource, Type resolvingType) => FromResource(resource, resolvingType.Assembly);
    public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = token => Task.Run(stream, token) };

    public static ImageSource FromUri(Uri uri)
    {
        if (!uri.IsAbsoluteUri) throw new ArgumentException("uri is relative");
        return new UriImageSource { Uri = uri };
    }

    public static implicit operator ImageSource(string source) => source == null ? null
        : Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);
    public static implicit operator ImageSource(Uri uri) => uri == null ? null : FromUri(uri);
}

public interface IStreamImageSource { Task<Stream> GetStreamAsync(CancellationToken userToken = default); }

public sealed class StreamImageSource : ImageSource, IStreamImageSource
{
    public static readonly BindableProperty StreamProperty = BindableProperty.C<StreamImageSource, Func<CancellationToken, Task<Stream>>>(nameof(Stream));
    public Func<CancellationToken, Task<Stream>> Stream { get => (Func<CancellationToken, Task<Stream>>)GetValue(StreamProperty); set => SetValue(StreamProperty, value); }
    public override bool IsEmpty => Stream == null;
    /// <summary>For FromResource: the manifest resource name and its assembly (null otherwise).</summary>
    public string ResourceName { get; internal set; }
    public Assembly ResourceAssembly { get; internal set; }
    public Task<Stream> GetStreamAsync(CancellationToken userToken = default) => Stream == null ? Task.FromResult<Stream>(null) : Stream(userToken);
    public override string ToString() => ResourceName != null ? "resource:" + ResourceName : "stream";
}

public sealed class FileImageSource : ImageSource
{
    public static readonly BindableProperty FileProperty = BindableProperty.C<FileImageSource, string>(nameof(File));
    public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }
    public override bool IsEmpty => string.IsNullOrEmpty(File);
    public static implicit operator FileImageSource(string file) => (FileImageSource)FromFile(file);
    public static implicit operator string(FileImageSource file) => file?.File;
    public override string ToString() => "file:" + File;
}

public sealed class UriImageSource : ImageSource
{
    public static readonly BindableProperty UriProperty = BindableProperty.C<UriImageSource, Uri>(nameof(Uri));
    public Uri Uri { get => (Uri)GetValue(UriProperty); set => SetValue(UriProperty, value); }
    public override bool IsEmpty => Uri == null;
    public override string ToString() => "uri:" + Uri;
}
#endregion
