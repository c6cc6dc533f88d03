// Stand-in for Xamarin.Forms: pages (Page, ContentPage, NavigationPage, MasterDetailPage, Shell), Application and INavigation
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms;

public interface INavigation
{
    IReadOnlyList<Page> ModalStack { get; }
    IReadOnlyList<Page> NavigationStack { get; }
    void InsertPageBefore(Page page, Page before);
    Task<Page> PopAsync();
    Task<Page> PopAsync(bool animated);
    Task<Page> PopModalAsync();
    Task<Page> PopModalAsync(bool animated);
    Task PopToRootAsync();
    Task PopToRootAsync(bool animated);
    Task PushAsync(Page page);
    Task PushAsync(Page page, bool animated);
    Task PushModalAsync(Page page);
    Task PushModalAsync(Page page, bool animated);
    void RemovePage(Page page);
}

public class Page : VisualElement
{
    public static readonly BindableProperty TitleProperty = BindableProperty.C<Page, string>(nameof(Title));
    public static readonly BindableProperty IconImageSourceProperty = BindableProperty.C<Page, ImageSource>(nameof(IconImageSource));
    bool _hasAppeared;

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
    /// <summary>True between SendAppearing and SendDisappearing: the page is (part of) what is shown.</summary>
    public bool IsAppeared => _hasAppeared;

    public event EventHandler Appearing;
    public event EventHandler Disappearing;

    /// <summary>The pages shown together with this one (NavigationPage: current page; MasterDetailPage: master and detail).</summary>
    internal virtual IEnumerable<Page> ShownChildren => Enumerable.Empty<Page>();

    protected virtual void OnAppearing() { }
    protected virtual void OnDisappearing() { }
    protected virtual bool OnBackButtonPressed()
    {
        // a modal page closes itself; the root page leaves the back press to the activity
        var app = Application.Current;
        if (app == null || Parent != app || app.MainPage == this || !app.ModalStackInternal.Contains(this)) return false;
        app.PopModal();
        return true;
    }

    public bool SendBackButtonPressed() => OnBackButtonPressed();

    public void SendAppearing()
    {
        if (_hasAppeared) return;
        _hasAppeared = true;
        OnAppearing();
        Appearing?.Invoke(this, EventArgs.Empty);
        foreach (var p in ShownChildren.ToList()) p?.SendAppearing();
    }

    public void SendDisappearing()
    {
        if (!_hasAppeared) return;
        foreach (var p in ShownChildren.ToList()) p?.SendDisappearing();
        _hasAppeared = false;
        OnDisappearing();
        Disappearing?.Invoke(this, EventArgs.Empty);
    }

    internal void SwapShown(Page old, Page now)
    {
        if (!_hasAppeared) return;
        old?.SendDisappearing();
        now?.SendAppearing();
    }

    public Task DisplayAlert(string title, string message, string cancel) => PendingDialog.Open("alert", title, message, null, cancel, null, new[] { cancel });

    public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
    {
        if (string.IsNullOrEmpty(cancel)) throw new ArgumentNullException(nameof(cancel));
        return await PendingDialog.Open("alert", title, message, accept, cancel, null, new[] { accept, cancel }).ConfigureAwait(false) == accept;
    }

    public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        => PendingDialog.Open("actionsheet", title, null, null, cancel, destruction, (buttons ?? new string[0]).Concat(new[] { destruction, cancel }));

    public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null, int maxLength = -1, Keyboard keyboard = default, string initialValue = "")
        => PendingDialog.OpenPrompt(title, message, accept, cancel, placeholder, maxLength, keyboard ?? Keyboard.Default, initialValue);

}

[ContentProperty(nameof(Content))]
public class ContentPage : Page
{
    public static readonly BindableProperty ContentProperty = BindableProperty.C<ContentPage, View>(nameof(Content), null, changed: (b, o, n) =>
    {
        var self = (Element)b;
        self.RemoveChild((Element)o);
        self.AddChild((Element)n);
    });
    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    internal override IEnumerable<Element> VisualChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
}

public class NavigationPage : Page
{
    public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
    public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
    static readonly BindablePropertyKey CurrentPagePropertyKey = BindableProperty.CreateReadOnly(nameof(CurrentPage), typeof(Page), typeof(NavigationPage), null);
    public static readonly BindableProperty CurrentPageProperty = CurrentPagePropertyKey.BindableProperty;
    static readonly BindablePropertyKey RootPagePropertyKey = BindableProperty.CreateReadOnly(nameof(RootPage), typeof(Page), typeof(NavigationPage), null);
    public static readonly BindableProperty RootPageProperty = RootPagePropertyKey.BindableProperty;
    readonly List<Page> _stack = new List<Page>();

    public NavigationPage() { }
    public NavigationPage(Page root) { PushPage(root); }

    public Page CurrentPage => (Page)GetValue(CurrentPageProperty);
    public Page RootPage => (Page)GetValue(RootPageProperty);
    internal IReadOnlyList<Page> Stack => _stack.ToList();
    internal override IEnumerable<Element> VisualChildren => CurrentPage == null ? Enumerable.Empty<Element>() : new Element[] { CurrentPage };
    internal override IEnumerable<BindableObject> ContextChildren => _stack.ToList();
    internal override IEnumerable<Page> ShownChildren => CurrentPage == null ? Enumerable.Empty<Page>() : new[] { CurrentPage };


    public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
    public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
    public static bool GetHasBackButton(Page page) => (bool)page.GetValue(HasBackButtonProperty);
    public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);

    void SetCurrent()
    {
        var old = CurrentPage;
        var now = _stack.LastOrDefault();
        SetValue(RootPagePropertyKey, _stack.FirstOrDefault());
        SetValue(CurrentPagePropertyKey, now);
        if (old != now) SwapShown(old, now);
    }

    void PushPage(Page page)
    {
        if (page == null) throw new ArgumentNullException(nameof(page));
        // Only this page's own stack is checked. Xamarin.Forms throws this same exception for any
        // page that already has a parent, wherever that parent is.
        if (_stack.Contains(page)) throw new InvalidOperationException("Page must not already have a parent.");
        _stack.Add(page);
        AddChild(page);
        SetCurrent();
    }

    public Task PushAsync(Page page) => PushAsync(page, true);
    /// <summary>
    /// The animated flag is ignored, and the returned task is already complete. Xamarin.Forms
    /// passes the flag to the platform to animate the transition.
    /// </summary>
    public Task PushAsync(Page page, bool animated)
    {
        PushPage(page);
        return Task.CompletedTask;
    }

    public Task<Page> PopAsync() => PopAsync(true);
    public Task<Page> PopAsync(bool animated)
    {
        if (_stack.Count <= 1) return Task.FromResult<Page>(null);
        var page = _stack[_stack.Count - 1];
        _stack.RemoveAt(_stack.Count - 1);
        SetCurrent();
        RemoveChild(page);
        return Task.FromResult(page);
    }

    public Task PopToRootAsync() => PopToRootAsync(true);
    public Task PopToRootAsync(bool animated)
    {
        if (_stack.Count <= 1) return Task.CompletedTask;
        var removed = _stack.Skip(1).ToList();
        _stack.RemoveRange(1, _stack.Count - 1);
        SetCurrent();
        foreach (var p in removed) RemoveChild(p);
        return Task.CompletedTask;
    }

    internal void InsertPageBefore(Page page, Page before)
    {
        int i = _stack.IndexOf(before);
        if (i < 0) throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
        _stack.Insert(i, page);
        AddChild(page);
        SetCurrent();
    }

    internal void RemovePage(Page page)
    {
        // When the current page is the only page, this removes it and leaves the stack empty.
        // Xamarin.Forms throws InvalidOperationException when asked to remove a root page that is
        // also the current page.
        if (page == CurrentPage && _stack.Count > 1) { PopAsync(false); return; }
        if (!_stack.Remove(page)) throw new ArgumentException("Page to remove must be contained on this Navigation Page");
        RemoveChild(page);
        SetCurrent();
    }

    protected override bool OnBackButtonPressed()
    {
        if (CurrentPage?.SendBackButtonPressed() == true) return true;
        if (_stack.Count > 1) { PopAsync(); return true; }
        return base.OnBackButtonPressed();
    }
}

public class MasterDetailPage : Page
{
    public static readonly BindableProperty IsGestureEnabledProperty = BindableProperty.C<MasterDetailPage, bool>(nameof(IsGestureEnabled), true);
    public static readonly BindableProperty IsPresentedProperty = BindableProperty.C<MasterDetailPage, bool>(nameof(IsPresented), false, BindingMode.TwoWay, (b, o, n) => ((MasterDetailPage)b).IsPresentedChanged?.Invoke(b, EventArgs.Empty));
    public static readonly BindableProperty MasterBehaviorProperty = BindableProperty.C<MasterDetailPage, MasterBehavior>(nameof(MasterBehavior));
    Page _master, _detail;

    public Page Master
    {
        get => _master;
        // No Title is required in this stub. The Xamarin.Forms setter throws
        // InvalidOperationException when the master page's Title is null.
        set
        {
            if (_master == value) return;
            if (value == null) throw new ArgumentNullException(nameof(value));
            OnPropertyChanging();
            var old = _master;
            RemoveChild(old);
            _master = value;
            AddChild(value);
            SwapShown(old, value);
            OnPropertyChanged();
        }
    }

    public Page Detail
    {
        get => _detail;
        set
        {
            if (_detail == value) return;
            if (value == null) throw new ArgumentNullException(nameof(value));
            OnPropertyChanging();
            var old = _detail;
            RemoveChild(old);
            _detail = value;
            AddChild(value);
            SwapShown(old, value);
            OnPropertyChanged();
        }
    }

    public bool IsGestureEnabled { get => (bool)GetValue(IsGestureEnabledProperty); set => SetValue(IsGestureEnabledProperty, value); }
    public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }
    public MasterBehavior MasterBehavior { get => (MasterBehavior)GetValue(MasterBehaviorProperty); set => SetValue(MasterBehaviorProperty, value); }
    public event EventHandler IsPresentedChanged;
    internal override IEnumerable<Element> VisualChildren => new Element[] { _master, _detail }.Where(p => p != null);
    internal override IEnumerable<Page> ShownChildren => new[] { _master, _detail }.Where(p => p != null);

    protected override bool OnBackButtonPressed()
    {
        if (IsPresented)
        {
            if (_master?.SendBackButtonPressed() == true) return true;
            IsPresented = false;
            return true;
        }
        if (_detail?.SendBackButtonPressed() == true) return true;
        return base.OnBackButtonPressed();
    }
}

/// <summary>Only what the Android renderers of the app name.</summary>
public class Shell : Page { }

public class Application : Element
{
    static Application s_current;
    Page _mainPage;
    readonly List<Page> _modalStack = new List<Page>();

    public Application()
    {
        s_current = this;
    }

    public static Application Current { get => s_current; set => s_current = value; }
    public static void SetCurrentApplication(Application value) => Current = value;

    public Page MainPage
    {
        get => _mainPage;
        // This setter empties the modal stack itself and raises Disappearing on the old pages and
        // Appearing on the new one. In Xamarin.Forms the setter only swaps the parented page, and
        // the platform raises those events.
        set
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            if (_mainPage == value) return;
            OnPropertyChanging();
            var old = _mainPage;
            foreach (var m in _modalStack.ToList()) { m.SendDisappearing(); RemoveChild(m); }
            _modalStack.Clear();
            old?.SendDisappearing();
            RemoveChild(old);
            _mainPage = value;
            AddChild(value);
            OnPropertyChanged();
            value.SendAppearing();
        }
    }

    public ResourceDictionary Resources { get => ResourcesCore; set => ResourcesCore = value; }
    /// <summary>
    /// A plain in-memory dictionary that starts empty. Xamarin.Forms loads these values from the
    /// app's storage.
    /// </summary>
    public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

    internal List<Page> ModalStackInternal => _modalStack;
    internal override IEnumerable<Element> VisualChildren => new Element[] { _mainPage }.Concat(_modalStack).Where(p => p != null);

    internal void PushModal(Page page)
    {
        var top = _modalStack.LastOrDefault() ?? _mainPage;
        _modalStack.Add(page);
        AddChild(page);
        top?.SendDisappearing();
        page.SendAppearing();
    }

    internal Page PopModal()
    {
        if (_modalStack.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
        var page = _modalStack[_modalStack.Count - 1];
        _modalStack.RemoveAt(_modalStack.Count - 1);
        page.SendDisappearing();
        RemoveChild(page);
        (_modalStack.LastOrDefault() ?? _mainPage)?.SendAppearing();
        return page;
    }

    protected virtual void OnStart() { }
    protected virtual void OnSleep() { }
    protected virtual void OnResume() { }

    /// <summary>Called by the platform (FormsAppCompatActivity): application start, sleep and resume.</summary>
    public void SendStart() => OnStart();
    /// <summary>
    /// Only calls OnSleep. Xamarin.Forms also saves Properties to storage at this point.
    /// </summary>
    public void SendSleep() => OnSleep();
    public void SendResume() => OnResume();
}
