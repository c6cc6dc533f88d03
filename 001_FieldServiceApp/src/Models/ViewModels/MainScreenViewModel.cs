/*
 * Holds the main list screen state. Column headers come from the item type chosen in the master
 * page menu. The item list, the time-event text and colour, and the download and refresh flags are
 * settable properties that notify the view when they change. Size and visibility values differ
 * between phones and larger idioms.
 */
using FieldServiceApp.Helpers;
using FieldServiceApp.Views.Incidents;
using FFImageLoading.Svg.Forms;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Swagger.Model;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace FieldServiceApp.Models.ViewModels
{
    public class MainScreenViewModel : ViewModelBase
    {
        /// <summary>
        /// Headers are read through the shared SelectedObject singleton on each access, so they
        /// follow whichever menu item type is selected at the time.
        /// </summary>
        public string Label1 => SelectedObject.Instance.MasterPageItemType.Label1;
        public string Label2 => SelectedObject.Instance.MasterPageItemType.Label2;
        public string Label3 => SelectedObject.Instance.MasterPageItemType.Label3;
        public string Label4 => SelectedObject.Instance.MasterPageItemType.Label4;
        public string Label5 => SelectedObject.Instance.MasterPageItemType.Label5;
        public string Label6 => SelectedObject.Instance.MasterPageItemType.Label6;
        
        private ObservableCollection<MainScreenItemModel> _itemsListView;
        private string _timeEventText;
        private Color _timeEventColor;

        public string TimeEventText
        {
            get => _timeEventText;
            set
            {
                _timeEventText = value;
                OnPropertyChanged("TimeEventText");
            }
        }

        public Color TimeEventColor
        {
            get => _timeEventColor;
            set
            {
                _timeEventColor = value;
                OnPropertyChanged("TimeEventColor");
            }
        }

        public ObservableCollection<MainScreenItemModel> ItemsListView
        {
            get => _itemsListView;
            set
            {
                _itemsListView = value;
                OnPropertyChanged("ItemsListView");
            }
        }

        private bool _isDownloading;

        public bool IsDownloading
        {
            get => _isDownloading;
            set
            {
                _isDownloading = value;
                // RefreshAvailable is derived from this flag, so it is notified here as well.
                // Without this, views bound to RefreshAvailable would keep showing the old state.
                OnPropertyChanged("RefreshAvailable");
                OnPropertyChanged("IsDownloading");
            }
        }

        /// <summary>
        /// True whenever no download is running.
        /// </summary>
        public bool RefreshAvailable => IsDownloading == false;

        public bool PhoneVisibility => Device.Idiom != TargetIdiom.Phone;

        public double ImageSize => Device.Idiom == TargetIdiom.Phone ? 30 : 45;
        public double StatusIconWidth => Device.Idiom == TargetIdiom.Phone ? 40 : 50;
        /// <summary>
        /// Phones use a fixed 9-point font.
        /// </summary>
        public double ColumnFontSize => Device.Idiom != TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : 9.0;

        private bool _isRefreshing;
        /// <summary>
        /// Separate from IsDownloading, and raises only its own notification.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }
    }
}
