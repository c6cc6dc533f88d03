// Stand-in for Xamarin.Forms: host API (DeviceHost, PendingDialog, VisualTree), value conversion, name scopes, Page.Navigation
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Internals;

/// <summary>The conversions XF applies when a value (from code, a binding or a style) meets a property type.</summary>
public static class TypeConversion
{
    public static bool TryConvert(ref object value, Type targetType)
    {
        if (value == null) return !targetType.IsValueType || Nullable.GetUnderlyingType(targetType) != null;
        var vt = value.GetType();
        if (targetType.IsAssignableFrom(vt)) return true;
        var t = Nullable.GetUnderlyingType(targetType) ?? targetType;
        if (t.IsAssignableFrom(vt)) return true;
        var op = FindOperator(vt, t);
        if (op != null) { value = op.Invoke(null, new[] { value }); return true; }
        try
        {
            if (value is string s)
            {
                var conv = GetConverter(t, null);
                if (conv != null) { value = conv.ConvertFromInvariantString(s); return true; }
                if (t.IsEnum) { value = Enum.Parse(t, s.Trim(), true); return true; }
            }
            if (t == typeof(string)) { value = value.ToString(); return true; }
            if (t.IsEnum) { value = Enum.ToObject(t, value); return true; }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) { value = Convert.ChangeType(value, t, CultureInfo.InvariantCulture); return true; }
        }
        catch (Exception) { }
        return false;
    }

    static MethodInfo FindOperator(Type from, Type to)
    {
        foreach (var owner in new[] { to, from })
            foreach (var m in owner.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if (m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters() is var ps && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(from)) return m;
        return null;
    }

    /// <summary>The Xamarin.Forms.TypeConverter named by [TypeConverter] on the member, else on the type.</summary>
    public static TypeConverter GetConverter(Type type, MemberInfo member)
    {
        var a = member?.GetCustomAttribute<TypeConverterAttribute>() ?? type.GetCustomAttribute<TypeConverterAttribute>();
        var ct = a == null ? null : Type.GetType(a.ConverterTypeName);
        return ct != null && typeof(TypeConverter).IsAssignableFrom(ct) ? (TypeConverter)Activator.CreateInstance(ct) : null;
    }
}

/// <summary>The phone's side: one UI thread with a SynchronizationContext, idle detection and the open dialogs.</summary>
public static class DeviceHost
{
    sealed class UiContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => DeviceHost.Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => RunOnUi(() => d(state));
        public override SynchronizationContext CreateCopy() => this;
    }

    static readonly BlockingCollection<Action> s_queue = new BlockingCollection<Action>();
    static readonly object s_startLock = new object();
    static readonly List<PendingDialog> s_dialogs = new List<PendingDialog>();
    static readonly HashSet<Timer> s_timers = new HashSet<Timer>();
    static Thread s_thread;
    static volatile bool s_busy;
    static long s_executed;

    internal static readonly SynchronizationContext Context = new UiContext();
    internal static bool Started => s_thread != null;
    public static bool IsUiThread => s_thread != null && Thread.CurrentThread == s_thread;
    public static IReadOnlyList<PendingDialog> Dialogs { get { lock (s_dialogs) return s_dialogs.ToList(); } }
    public static event Action<PendingDialog> DialogOpened;
    /// <summary>Exceptions escaping work on the UI thread (an app would crash); written to stderr when nobody listens.</summary>
    public static event Action<Exception> UnhandledException;

    static void EnsureStarted()
    {
        if (s_thread != null) return;
        lock (s_startLock)
        {
            if (s_thread != null) return;
            var t = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
            t.Start();
            s_thread = t;
        }
    }

    static void Loop()
    {
        SynchronizationContext.SetSynchronizationContext(Context);
        foreach (var action in s_queue.GetConsumingEnumerable())
        {
            s_busy = true;
            try { action(); }
            catch (Exception e) { Report(e); }
            finally { s_busy = false; Interlocked.Increment(ref s_executed); }
        }
    }

    static void Report(Exception e)
    {
        var h = UnhandledException;
        if (h != null) h(e);
        else Console.Error.WriteLine("Unhandled exception on the UI thread: " + e);
    }

    internal static void Post(Action action)
    {
        if (action == null) throw new ArgumentNullException(nameof(action));
        EnsureStarted();
        s_queue.Add(action);
    }

    /// <summary>Runs the action on the UI thread and waits for it; its exception is rethrown here.</summary>
    public static void RunOnUi(Action a)
    {
        EnsureStarted();
        if (IsUiThread) { a(); return; }
        ExceptionDispatchInfo error = null;
        using (var done = new ManualResetEventSlim())
        {
            s_queue.Add(() => { try { a(); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); } finally { done.Set(); } });
            done.Wait();
        }
        error?.Throw();
    }

    /// <summary>Returns once the UI queue is empty and the thread pool has had nothing running or queued for quietMs (or after timeoutMs).</summary>
    public static void WaitIdle(int quietMs = 300, int timeoutMs = 60000)
    {
        EnsureStarted();
        var sw = Stopwatch.StartNew();
        long completed = ThreadPool.CompletedWorkItemCount, executed = Interlocked.Read(ref s_executed), quietSince = 0;
        while (sw.ElapsedMilliseconds < timeoutMs)
        {
            Thread.Sleep(10);
            long c = ThreadPool.CompletedWorkItemCount, x = Interlocked.Read(ref s_executed);
            if (s_queue.Count > 0 || s_busy || ThreadPool.PendingWorkItemCount > 0 || BusyWorkers() > 0 || c != completed || x != executed)
            {
                completed = c; executed = x; quietSince = sw.ElapsedMilliseconds;
            }
            else if (sw.ElapsedMilliseconds - quietSince >= quietMs) return;
        }
    }

    /// <summary>Thread-pool threads running (or blocked in) work items, e.g. a synchronous wait on a web call.</summary>
    static int BusyWorkers()
    {
        ThreadPool.GetMaxThreads(out var max, out _);
        ThreadPool.GetAvailableThreads(out var available, out _);
        return max - available - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
    }

    /// <summary>What Android's back button does to the forms app: the top modal page or the main page handles it; false = not handled.</summary>
    public static bool SendBackButtonPressed()
    {
        var app = Application.Current;
        var root = app?.ModalStackInternal.LastOrDefault() ?? app?.MainPage;
        return root?.SendBackButtonPressed() ?? false;
    }

    internal static void StartTimer(TimeSpan interval, Func<bool> callback)
    {
        if (callback == null) throw new ArgumentNullException(nameof(callback));
        Timer timer = null;
        timer = new Timer(_ => Post(() =>
        {
            bool again = false;
            try { again = callback(); }
            finally
            {
                if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else { lock (s_timers) s_timers.Remove(timer); timer.Dispose(); }
            }
        }));
        lock (s_timers) s_timers.Add(timer);
        timer.Change(interval, Timeout.InfiniteTimeSpan);
    }

    internal static void Opened(PendingDialog d)
    {
        lock (s_dialogs) s_dialogs.Add(d);
        DialogOpened?.Invoke(d);
    }

    internal static void Closed(PendingDialog d) { lock (s_dialogs) s_dialogs.Remove(d); }
}

/// <summary>An open DisplayAlert / DisplayActionSheet / DisplayPromptAsync, waiting for the device to answer.</summary>
public class PendingDialog
{
    readonly TaskCompletionSource<string> _result = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
    PendingDialog() { }

    /// <summary>"alert", "actionsheet" or "prompt".</summary>
    public string Kind { get; private set; }
    public string Title { get; private set; }
    public string Message { get; private set; }
    /// <summary>The buttons in display order (alert: accept, cancel; action sheet: buttons, destruction, cancel; prompt: accept, cancel).</summary>
    public IReadOnlyList<string> Buttons { get; private set; }
    public string Accept { get; private set; }
    public string Cancel { get; private set; }
    public string Destruction { get; private set; }
    public string Placeholder { get; private set; }
    public string InitialValue { get; private set; }
    public int MaxLength { get; private set; } = -1;
    public Keyboard Keyboard { get; private set; }

    internal static Task<string> Open(string kind, string title, string message, string accept, string cancel, string destruction, IEnumerable<string> buttons)
    {
        var d = new PendingDialog { Kind = kind, Title = title, Message = message, Accept = accept, Cancel = cancel, Destruction = destruction, Buttons = buttons.Where(b => b != null).ToList() };
        DeviceHost.Opened(d);
        return d._result.Task;
    }

    internal static Task<string> OpenPrompt(string title, string message, string accept, string cancel, string placeholder, int maxLength, Keyboard keyboard, string initialValue)
    {
        var d = new PendingDialog
        {
            Kind = "prompt", Title = title, Message = message, Accept = accept, Cancel = cancel, Placeholder = placeholder, MaxLength = maxLength,
            Keyboard = keyboard, InitialValue = initialValue, Buttons = new[] { accept, cancel }.Where(b => b != null).ToList()
        };
        DeviceHost.Opened(d);
        return d._result.Task;
    }

    /// <summary>Alert / action sheet: the text of a button (false if there is no such button). Prompt: the cancel button (result null),
    /// the accept button (keeps the initial value) or the typed text (cut to MaxLength).</summary>
    public bool Answer(string buttonTextOrPromptInput)
    {
        string result;
        if (Kind == "prompt")
        {
            if (buttonTextOrPromptInput == Cancel) result = null;
            else if (buttonTextOrPromptInput == Accept) result = InitialValue ?? "";
            else result = MaxLength >= 0 && buttonTextOrPromptInput != null && buttonTextOrPromptInput.Length > MaxLength ? buttonTextOrPromptInput.Substring(0, MaxLength) : buttonTextOrPromptInput ?? "";
        }
        else
        {
            result = Buttons.FirstOrDefault(b => b == buttonTextOrPromptInput) ?? Buttons.FirstOrDefault(b => string.Equals(b, buttonTextOrPromptInput, StringComparison.OrdinalIgnoreCase));
            if (result == null) return false;
        }
        if (!_result.TrySetResult(result)) return false;
        DeviceHost.Closed(this);
        return true;
    }

    public override string ToString() => $"[{Kind}] {Title}: {Message} ({string.Join(" | ", Buttons)})";
}

/// <summary>Walks what is on screen: the children of any element (Content, Children, cells, pages...).</summary>
public static class VisualTree
{
    /// <summary>Application: main page then modal pages; NavigationPage: current page; MasterDetailPage: master, detail; ContentPage/ContentView/Frame/ScrollView: content;
    /// layouts: children; ListView: header, cells (BindingContext = item or group), footer; ViewCell: its view.</summary>
    public static IEnumerable<Element> GetChildren(Element element) => element?.VisualChildren.Where(c => c != null).ToList() ?? new List<Element>();

    public static IEnumerable<Element> Descendants(Element element)
    {
        foreach (var c in GetChildren(element))
        {
            yield return c;
            foreach (var d in Descendants(c)) yield return d;
        }
    }
}

public interface INameScope
{
    object FindByName(string name);
    void RegisterName(string name, object scopedElement);
}

/// <summary>x:Name scope of a XAML root (the loader registers names here).</summary>
public class NameScope : INameScope
{
    public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), default(INameScope));
    readonly Dictionary<string, object> _names = new Dictionary<string, object>();
    public object FindByName(string name) => _names.TryGetValue(name, out var o) ? o : null;
    public void RegisterName(string name, object scopedElement)
    {
        if (_names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
        _names[name] = scopedElement;
    }
    public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
    public static void SetNameScope(BindableObject bindable, INameScope value) { if (bindable.GetValue(NameScopeProperty) == null) bindable.SetValue(NameScopeProperty, value); }
}

/// <summary>Page.Navigation: pushes go to the NavigationPage holding the element; modal pushes go to the application.</summary>
public sealed class NavigationImpl : INavigation
{
    readonly Element _owner;
    public NavigationImpl(Element owner) { _owner = owner; }

    NavigationPage Nav
    {
        get
        {
            for (var e = _owner; e != null; e = e.Parent)
                if (e is NavigationPage np) return np;
            return null;
        }
    }

    NavigationPage Required(string op) => Nav ?? throw new InvalidOperationException($"{op} is not supported globally on Android, please use a NavigationPage.");
    static Application App => Application.Current ?? throw new InvalidOperationException("No Application");

    public IReadOnlyList<Page> ModalStack => Application.Current?.ModalStackInternal.ToList() ?? new List<Page>();
    public IReadOnlyList<Page> NavigationStack
    {
        get
        {
            var nav = Nav;
            if (nav != null) return nav.Stack;
            var app = Application.Current;
            var root = app?.ModalStackInternal.LastOrDefault() ?? app?.MainPage;
            return root == null ? new List<Page>() : new List<Page> { root };
        }
    }

    public void InsertPageBefore(Page page, Page before) => Required("InsertPageBefore").InsertPageBefore(page, before);
    public Task<Page> PopAsync() => PopAsync(true);
    public Task<Page> PopAsync(bool animated) => Required("PopAsync").PopAsync(animated);
    public Task<Page> PopModalAsync() => PopModalAsync(true);
    /// <summary>
    /// The animated flag is ignored and the page is removed at once; in Xamarin.Forms it chooses
    /// whether the modal dismissal is animated.
    /// </summary>
    public Task<Page> PopModalAsync(bool animated) => Task.FromResult(App.PopModal());
    public Task PopToRootAsync() => PopToRootAsync(true);
    public Task PopToRootAsync(bool animated) => Required("PopToRootAsync").PopToRootAsync(animated);
    public Task PushAsync(Page page) => PushAsync(page, true);
    public Task PushAsync(Page page, bool animated) => Required("PushAsync").PushAsync(page, animated);
    public Task PushModalAsync(Page page) => PushModalAsync(page, true);
    /// <summary>
    /// The animated flag is ignored and the returned task is already complete; in Xamarin.Forms the
    /// flag chooses an animated modal transition.
    /// </summary>
    public Task PushModalAsync(Page page, bool animated) { App.PushModal(page); return Task.CompletedTask; }
    public void RemovePage(Page page) => Required("RemovePage").RemovePage(page);
}
