// Stand-in for Xamarin.Forms: Device (platform, UI thread, timers, named sizes), DependencyService, MessagingCenter
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms;

public static class Device
{
    public const string iOS = "iOS";
    public const string Android = "Android";
    public const string UWP = "UWP";

    /// <summary>
    /// Fixed to Android whatever machine runs the stub, so code that branches on iOS or UWP never
    /// takes those branches here; Xamarin.Forms reports the platform it actually runs on.
    /// </summary>
    public static string RuntimePlatform => Android;
    /// <summary>A phone, unless the device stand-in is started as another (env FSA_IDIOM, e.g. Tablet).</summary>
    public static TargetIdiom Idiom { get; } = System.Enum.TryParse<TargetIdiom>(System.Environment.GetEnvironmentVariable("FSA_IDIOM"), out var idiom) ? idiom : TargetIdiom.Phone;
    public static bool IsInvokeRequired => !DeviceHost.IsUiThread;

    public static void BeginInvokeOnMainThread(Action action) => DeviceHost.Post(action);

    public static Task InvokeOnMainThreadAsync(Action action) => InvokeOnMainThreadAsync(() => { action(); return Task.CompletedTask; });
    public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
    {
        var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        BeginInvokeOnMainThread(async () => { try { await funcTask(); tcs.SetResult(true); } catch (Exception e) { tcs.SetException(e); } });
        return tcs.Task;
    }

    /// <summary>Calls back on the UI thread after each interval for as long as the callback returns true.</summary>
    public static void StartTimer(TimeSpan interval, Func<bool> callback) => DeviceHost.StartTimer(interval, callback);

    /// <summary>Android sizes (sp) of the named font sizes.</summary>
    public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
    {
        // useOldSizes is never read and the sizes are fixed numbers; Xamarin.Forms on Android uses
        // that flag to choose between older and newer sizes.
        switch (size)
        {
            case NamedSize.Default: return typeof(Button).IsAssignableFrom(targetElementType) ? 14 : typeof(Label).IsAssignableFrom(targetElementType) ? 14 : 18;
            case NamedSize.Micro: return 10;
            case NamedSize.Small: return 14;
            case NamedSize.Medium: return 17;
            case NamedSize.Large: return 22;
            case NamedSize.Body: return 16;
            case NamedSize.Caption: return 12;
            case NamedSize.Header: return 96;
            case NamedSize.Subtitle: return 16;
            case NamedSize.Title: return 24;
        }
        throw new ArgumentOutOfRangeException(nameof(size));
    }
    public static double GetNamedSize(NamedSize size, Type targetElementType) => GetNamedSize(size, targetElementType, false);
    public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement.GetType());

}

public static class DependencyService
{
    sealed class DependencyData { public object GlobalInstance; public Type ImplementorType; }
    static readonly object s_lock = new object();
    static readonly Dictionary<Type, DependencyData> s_impls = new Dictionary<Type, DependencyData>();
    static readonly List<Type> s_types = new List<Type>();
    static readonly HashSet<Assembly> s_scanned = new HashSet<Assembly>();

    /// <summary>[assembly: Dependency(typeof(X))] of every loaded assembly not yet looked at.</summary>
    static void Scan()
    {
        foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (!s_scanned.Add(a) || a.IsDynamic) continue;
            try { foreach (var d in a.GetCustomAttributes<DependencyAttribute>()) if (!s_types.Contains(d.Implementor)) s_types.Add(d.Implementor); }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Implementors come from the Dependency attributes of every loaded assembly, rescanning any
    /// assembly loaded since the last lookup whenever a type not yet resolved is asked for, and the
    /// first registered type that fits wins; Xamarin.Forms takes them from the assemblies it was
    /// initialised with.
    /// </summary>
    public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
    {
        DependencyData data;
        lock (s_lock)
        {
            if (!s_impls.TryGetValue(typeof(T), out data))
            {
                Scan();
                var implementor = s_types.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                if (implementor == null) return null;
                s_impls[typeof(T)] = data = new DependencyData { ImplementorType = implementor };
            }
            if (fetchTarget == DependencyFetchTarget.GlobalInstance)
                return (T)(data.GlobalInstance ??= Activator.CreateInstance(data.ImplementorType));
        }
        return (T)Activator.CreateInstance(data.ImplementorType);
    }

    public static void Register<T>() where T : class
    {
        lock (s_lock) { if (!s_types.Contains(typeof(T))) s_types.Add(typeof(T)); s_impls[typeof(T)] = new DependencyData { ImplementorType = typeof(T) }; }
    }

}

/// <summary>Publish/subscribe keyed by message, sender type and argument type; callbacks run on the sender's thread.</summary>
public class MessagingCenter
{
    /// <summary>
    /// Subscriber, source and callback are held by strong references, so a subscriber stays
    /// reachable until it unsubscribes; Xamarin.Forms holds them weakly and also exposes an
    /// IMessagingCenter Instance, which this static-only stub lacks.
    /// </summary>
    sealed class Subscription { public object Subscriber; public object Source; public Action<object, object> Callback; }
    static readonly Dictionary<(string, Type, Type), List<Subscription>> _subs = new Dictionary<(string, Type, Type), List<Subscription>>();

    public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class => InnerSend(message, typeof(TSender), typeof(TArgs), sender, args);
    public static void Send<TSender>(TSender sender, string message) where TSender : class => InnerSend(message, typeof(TSender), null, sender, null);
    public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
    {
        if (callback == null) throw new ArgumentNullException(nameof(callback));
        InnerSubscribe(subscriber, message, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));
    }
    public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
    {
        if (callback == null) throw new ArgumentNullException(nameof(callback));
        InnerSubscribe(subscriber, message, typeof(TSender), null, source, (s, a) => callback((TSender)s));
    }
    public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class => InnerUnsubscribe(message, typeof(TSender), typeof(TArgs), subscriber);
    public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class => InnerUnsubscribe(message, typeof(TSender), null, subscriber);

    static void InnerSend(string message, Type senderType, Type argType, object sender, object args)
    {
        if (message == null) throw new ArgumentNullException(nameof(message));
        List<Subscription> list;
        lock (_subs)
        {
            if (!_subs.TryGetValue((message, senderType, argType), out list)) return;
            list = list.ToList();
        }
        foreach (var sub in list)
        {
            lock (_subs) if (!_subs.TryGetValue((message, senderType, argType), out var now) || !now.Contains(sub)) continue;
            if (sub.Source == null || ReferenceEquals(sub.Source, sender)) sub.Callback(sender, args);
        }
    }

    static void InnerSubscribe(object subscriber, string message, Type senderType, Type argType, object source, Action<object, object> callback)
    {
        if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
        if (message == null) throw new ArgumentNullException(nameof(message));
        lock (_subs)
        {
            if (!_subs.TryGetValue((message, senderType, argType), out var list)) _subs[(message, senderType, argType)] = list = new List<Subscription>();
            list.Add(new Subscription { Subscriber = subscriber, Source = source, Callback = callback });
        }
    }

    static void InnerUnsubscribe(string message, Type senderType, Type argType, object subscriber)
    {
        if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
        if (message == null) throw new ArgumentNullException(nameof(message));
        lock (_subs)
        {
            if (!_subs.TryGetValue((message, senderType, argType), out var list)) return;
            list.RemoveAll(s => ReferenceEquals(s.Subscriber, subscriber));
            if (list.Count == 0) _subs.Remove((message, senderType, argType));
        }
    }
}
