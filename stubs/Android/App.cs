// Stand-in for Mono.Android: Android.App (Activity, [Activity], AlertDialog, notification channels)
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    public class Activity : Context
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        /// <summary>True once Finish/FinishAffinity was called: the device stand-in then closes the app.</summary>
        public bool IsFinishing { get; private set; }

        /// <summary>Intents handed to StartActivityForResult, with their request codes.</summary>
        public IList<KeyValuePair<Intent, int>> StartedActivities { get; } = new List<KeyValuePair<Intent, int>>();

        /// <summary>What Android's activity thread calls to create the activity (hidden performCreate in Android).</summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        /// <summary>Android's default: the back button finishes the activity.</summary>
        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// In this stub, Finish only raises the flag; on Android, finishing also runs the
        /// activity's closing lifecycle callbacks.
        /// </summary>
        public void Finish() => IsFinishing = true;

        public void FinishAffinity() => IsFinishing = true;

        /// <summary>
        /// In this stub, the intent is only recorded. Unlike Android, no activity starts and no
        /// result ever comes back to the caller.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => StartedActivities.Add(new KeyValuePair<Intent, int>(intent, requestCode));
    }

    public class AlertDialog
    {
        readonly Dictionary<string, EventHandler<DialogClickEventArgs>> _buttons = new Dictionary<string, EventHandler<DialogClickEventArgs>>();

        AlertDialog(Context context) { Context = context; }

        public Context Context { get; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public int IconId { get; private set; }
        public IEnumerable<string> Buttons => _buttons.Keys;
        public bool IsShowing { get; private set; }

        public void SetTitle(string title) => Title = title;
        public void SetMessage(string message) => Message = message;
        public void SetIcon(int iconId) => IconId = iconId;
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => _buttons[text] = handler;
        /// <summary>
        /// In this stub, Show only sets a flag. Unlike Android, nothing is displayed and no button
        /// handler is called by a user's touch.
        /// </summary>
        public void Show() => IsShowing = true;

        public class Builder
        {
            readonly Context _context;
            public Builder(Context context) { _context = context; }
            public AlertDialog Create() => new AlertDialog(_context);
        }
    }

    public enum NotificationImportance { Unspecified = -1000, None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class NotificationManager
    {
        readonly List<NotificationChannel> _channels = new List<NotificationChannel>();

        public IList<NotificationChannel> NotificationChannels { get { lock (_channels) return _channels.ToArray(); } }

        /// <summary>As Android: creating a channel with an existing id keeps one channel with that id.</summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
            {
                // Android updates only some settings, such as the name and description, of an
                // existing channel. This stub swaps in the whole new object.
                _channels.RemoveAll(c => c.Id == channel.Id);
                _channels.Add(channel);
            }
        }
    }
}
