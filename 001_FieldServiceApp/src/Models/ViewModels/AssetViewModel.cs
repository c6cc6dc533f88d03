using System.Collections.ObjectModel;
using FieldServiceApp.Helpers.Swagger.Model;
using Xamarin.Forms;

namespace FieldServiceApp.Models.ViewModels
{
    /// <summary>
    /// View model of the asset list of an incident.
    /// </summary>
    public class AssetViewModel : ViewModelBase
    {
        private ObservableCollection<AssetListItem> _assets;

        /// <param name="readResponse">The incident.</param>
        /// <param name="viewModelBase">The view model of the incident screen.</param>
        /// <param name="busObRecId">The record id of the incident.</param>
        public AssetViewModel(ReadResponse readResponse, ViewModelBase viewModelBase, string busObRecId)
        {
        }

        public string Label1 => "Name";
        public string Label2 => "Type";
        public string Label3 => "Barcode";
        public string Label4 => "Asset Tag";

        public ObservableCollection<AssetListItem> Assets
        {
            get => _assets;
            set
            {
                _assets = value;
                OnPropertyChanged("Assets");
            }
        }

        /// <summary>
        /// Everything but phones gets the larger sizes.
        /// </summary>
        public double HeaderFontSize => Device.Idiom != TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label));
        public double ImageSize => Device.Idiom != TargetIdiom.Phone ? 35 : 30;
        /// <summary>
        /// On phones, the column text is fixed at 9.0 instead of a named size.
        /// </summary>
        public double ColumnFontSize => Device.Idiom != TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : 9.0;
        /// <summary>
        /// True on tablets, desktops and every other idiom except phones.
        /// </summary>
        public bool PhoneVisibility => Device.Idiom != TargetIdiom.Phone;
    }
}
