using Xamarin.Essentials;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// The application settings, kept in the device preferences.
    /// </summary>
    public static class Settings
    {
        #region Fields
        /// <summary>
        /// Session copy of the password. It is null until the first read, so the secure storage is
        /// read only once.
        /// </summary>
        private static string _password;
        #endregion

        #region Login
        /// <summary>
        /// The Lannevia login id of the user.
        /// </summary>
        public static string UserName
        {
            get => Preferences.Get(nameof(UserName), string.Empty);
            set => Preferences.Set(nameof(UserName), value);
        }

        /// <summary>
        /// The company code, which selects the Lannevia server (see <see cref="Connections"/>).
        /// </summary>
        public static string CompanyCode
        {
            get => Preferences.Get(nameof(CompanyCode), string.Empty);
            set => Preferences.Set(nameof(CompanyCode), value);
        }

        /// <summary>
        /// The password of the user. It is kept for the session and stored (in the secure storage) only when <see cref="RememberPassword"/> is set.
        /// </summary>
        public static string Password
        {
            // The first read blocks on the secure storage. A missing entry becomes an empty string
            // and is cached like any other value.
            get => _password ??= SecureStorage.GetAsync(nameof(Password)).Result ?? string.Empty;
            set
            {
                _password = value;
                // With RememberPassword off, any stored copy is removed, while the session copy
                // still holds the new value.
                StorePassword(RememberPassword ? value : string.Empty);
            }
        }

        /// <summary>
        /// Whether the password is stored on the device.
        /// </summary>
        public static bool RememberPassword
        {
            get => Preferences.Get(nameof(RememberPassword), false);
            set
            {
                Preferences.Set(nameof(RememberPassword), value);
                // Turning the option on stores the current session password; turning it off
                // removes the stored one.
                StorePassword(value ? Password : string.Empty);
            }
        }

        private static void StorePassword(string value)
        {
            // An empty value removes the entry instead of storing an empty string.
            if (string.IsNullOrEmpty(value)) SecureStorage.Remove(nameof(Password));
            else SecureStorage.SetAsync(nameof(Password), value).Wait();
        }

        public static bool AutoLogin
        {
            get => Preferences.Get(nameof(AutoLogin), false);
            set => Preferences.Set(nameof(AutoLogin), value);
        }

        public static bool OptIn
        {
            get => Preferences.Get(nameof(OptIn), false);
            set => Preferences.Set(nameof(OptIn), value);
        }
        #endregion

        #region Application
        /// <summary>
        /// The culture name of the chosen language.
        /// </summary>
        public static string Localization
        {
            // Defaults to en-US until a language is chosen.
            get => Preferences.Get(nameof(Localization), "en-US");
            set => Preferences.Set(nameof(Localization), value);
        }

        /// <summary>
        /// The date and time of the last synchronisation, as shown in the toolbar.
        /// </summary>
        public static string LastSynchronized
        {
            get => Preferences.Get(nameof(LastSynchronized), string.Empty);
            set => Preferences.Set(nameof(LastSynchronized), value);
        }
        #endregion
    }
}
