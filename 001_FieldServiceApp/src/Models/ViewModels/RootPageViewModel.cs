/*
 * One shared view model for the root page. It holds the main content, a popup and its overlay, an
 * information screen, activity, message and progress indicators, and the floating action button
 * that menu entries set. Every setter raises its change event even when the value is unchanged.
 */
using FieldServiceApp.Helpers;
using FieldServiceApp.Views;
using Xamarin.Forms;

namespace FieldServiceApp.Models.ViewModels
{
    public class RootPageViewModel : ViewModelBase
    {
        
        ContentView _parentScreen;
        bool _popupVisible;
        bool _overlayVisible;
        bool _activityVisible;
        bool _messageVisible;
        string _messageValue;
        bool _progressVisible;
        string _progressValue;

        ContentView _popupScreen,
                    _informationScreen;

        bool _informationScreenVisible;

        static RootPageViewModel _instance;
        /// <summary>
        /// Lazily created on first read. It can also be replaced, and code that then reads Instance
        /// gets the new object.
        /// </summary>
        public static RootPageViewModel Instance
        {
            get => _instance ?? (_instance = new RootPageViewModel());
            set => _instance = value;
        }

        public ContentView ParentPage
        {
            // The first read with nothing set creates a MainScreen.
            get => _parentScreen ?? (_parentScreen = new MainScreen());
            set
            {
                _parentScreen = value;
                OnPropertyChanged("ParentPage");
            }
        }

        public ContentView PopupScreen
        {
            // Never returns null: an empty ContentView is created if nothing was set.
            get { return _popupScreen ?? (_popupScreen = new ContentView()); }
            set
            {
                _popupScreen = value;
                OnPropertyChanged("PopupScreen");
            }
        }

        public ContentView InformationScreen
        {
            // Unlike PopupScreen, this has no default and can be null.
            get { return _informationScreen; }
            set
            {
                _informationScreen = value;
                OnPropertyChanged("InformationScreen");
            }
        }

        public bool InformationScreenVisible
        {
            get { return _informationScreenVisible; }
            set
            {
                _informationScreenVisible = value;
                OnPropertyChanged("InformationScreenVisible");
            }
        }

        public bool PopupVisible
        {
            get { return _popupVisible; }
            set
            {
                // The popup and its overlay share one state. The OverlayVisible event fires before
                // the PopupVisible event.
                _popupVisible = OverlayVisible = value;
                OnPropertyChanged("PopupVisible");
            }
        }

        public bool OverlayVisible
        {
            get { return _overlayVisible; }
            set
            {
                _overlayVisible = value;
                OnPropertyChanged("OverlayVisible");
            }
        }

        public bool ActivityVisible
        {
            get { return _activityVisible; }
            set
            {
                _activityVisible = value;
                OnPropertyChanged("ActivityVisible");
            }
        }

        public bool MessageVisible
        {
            get { return _messageVisible; }
            set
            {
                _messageVisible = value;
                OnPropertyChanged("MessageVisible");
            }
        }

        public string MessageValue
        {
            get { return _messageValue; }
            set
            {
                _messageValue = value;
                OnPropertyChanged("MessageValue");
            }
        }

        public bool ProgressVisible
        {
            get { return _progressVisible; }
            set
            {
                _progressVisible = value;
                OnPropertyChanged("ProgressVisible");
            }
        }

        public string ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }

        ContentView _buttonContent;
        /// <summary>
        /// Set by the menu entries' TargetType getters together with ButtonContentVisible. They set
        /// it to null when they hide it.
        /// </summary>
        public ContentView ButtonContent
        {
            get { return _buttonContent; }
            set
            {
                _buttonContent = value;
                OnPropertyChanged("ButtonContent");
            }
        }

        bool _buttonContentVisible;
        public bool ButtonContentVisible
        {
            get { return _buttonContentVisible; }
            set
            {
                _buttonContentVisible = value;
                OnPropertyChanged("ButtonContentVisible");
            }
        }
    }
}
