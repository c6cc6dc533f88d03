// Stand-in for Mono.Android: Android.Content (Context, Intent), Android.Content.PM and Android.Content.Res
using System;
using System.Collections.Generic;
using Android.App;

namespace Android.Content
{
    public abstract class Context
    {
        public const string NotificationService = "notification";
        public const string InputMethodService = "input_method";

        static readonly NotificationManager Notifications = new NotificationManager();
        static readonly Android.Views.InputMethods.InputMethodManager InputMethods = new Android.Views.InputMethods.InputMethodManager();

        /// <summary>The system services this device has: notifications and the keyboard.</summary>
        public object GetSystemService(string name) => name switch
        {
            NotificationService => Notifications,
            InputMethodService => InputMethods,
            _ => null
        };
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class Intent
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public string Action { get; private set; }
        public string Type { get; private set; }
        /// <summary>
        /// In this stub, the extras are always an empty dictionary at first. On Android, the extras
        /// are a Bundle, and an intent without extras gives null.
        /// </summary>
        public IDictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetAction(string action) { Action = action; return this; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent().SetAction(ActionChooser);
            chooser.Extras[ExtraIntent] = target;
            chooser.Extras[ExtraTitle] = title;
            return chooser;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Keyboard = 16, KeyboardHidden = 32, Orientation = 128, ScreenSize = 1024 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2, Square = 3 }

    public class Configuration
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    public class Resources
    {
        /// <summary>The system resources; the stand-in phone is held in portrait.</summary>
        public static Resources System { get; } = new Resources();

        public Configuration Configuration { get; } = new Configuration();
    }
}
