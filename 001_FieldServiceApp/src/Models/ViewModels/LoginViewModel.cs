/*
 * Holds the login screen state, mostly backed by persisted app settings. User name, company code,
 * password, opt-in, remember-password and auto-login read and write Settings directly, so their
 * values last across restarts with no extra save call. Message, IsBusy and IsPassword live only in
 * memory and notify the view when set. The other properties give platform-specific styling and the
 * choices for the language picker.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Swagger.Model;
using Xamarin.Forms;

namespace FieldServiceApp.Models.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        private bool _isBusy;
        private string _message;
        private bool _isPassword;

        public LoginViewModel()
        {
            // Starts with the password masked.
            IsPassword = true;
        }
        
        /// <summary>
        /// The settings-backed setters other than CompanyCode raise no change notification, so the
        /// view only shows what it set itself.
        /// </summary>
        public string UserName
        {
            get => Settings.UserName;
            set => Settings.UserName = value;
        }

        public string CompanyCode
        {
            get => Settings.CompanyCode;
            set
            {
                // Stores the code upper-cased ("abc1" becomes "ABC1"), then notifies so the entry
                // shows the converted text. The value must not be null, because ToUpper is called
                // on it.
                Settings.CompanyCode = value.ToUpper();
                OnPropertyChanged("CompanyCode");
            }
        }

        public string Password
        {
            get => Settings.Password;
            set => Settings.Password = value;
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        public bool OptIn
        {
            get => Settings.OptIn;
            set => Settings.OptIn = value;
        }

        public bool RememberPasswordChecked
        {
            get => Settings.RememberPassword;
            set => Settings.RememberPassword = value;
        }
        public bool AutoLogin
        {
            get => Settings.AutoLogin;
            set => Settings.AutoLogin = value;
        }

        /// <summary>
        /// Picker items are CultureInfo objects, shown by their NativeName.
        /// </summary>
        public Binding PickerNameBinding => new Binding("NativeName");
        
        /// <summary>
        /// Builds a new list of six cultures on every read.
        /// </summary>
        public ObservableCollection<CultureInfo> Localization => new ObservableCollection<CultureInfo>{new CultureInfo("en-US"), new CultureInfo("nl-NL"), new CultureInfo("de-DE"), new CultureInfo("es-ES"), new CultureInfo("it-IT"), new CultureInfo("pt-PT")};

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        public bool IsPassword
        {
            get => _isPassword;
            set
            {
                _isPassword = value;
                OnPropertyChanged("IsPassword");
            }
        }

        public double ButtonCornerRadius
        {
            get
            {
                // UWP gets a radius of 15. Every other platform, known or not, gets 22.
                switch (Device.RuntimePlatform)
                {
                    case "Android":
                        return 22;
                    case "iOS":
                        return 22;
                    case "UWP":
                        return 15;
                    default:
                        return 22;
                }
            }
        }

        public string PasswordVisibleImage => "resource://FieldServiceApp.Resources.Images.Login.password_visibility.svg";

        public bool DropDownImageVisible => Device.RuntimePlatform != "UWP";
        

        public CultureInfo SelectedLanguage
        {
            // Goes through the culture name both ways: choosing de-DE stores "de-DE", and the
            // getter rebuilds a CultureInfo from that name.
            get => new CultureInfo(Settings.Localization);
            set => Settings.Localization = value?.Name;
        }
    }
}
