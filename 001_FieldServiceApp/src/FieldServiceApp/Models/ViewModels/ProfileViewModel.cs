using System.Linq;
using FFImageLoading.Svg.Forms;
using FieldServiceApp.Models.LanneviaBusinessObjects;
using FieldServiceApp.Views.PopupViews;
using Xamarin.Forms;

namespace FieldServiceApp.Models.ViewModels
{
    public class ProfileViewModel : ViewModelBase
    {
        public ImageSource ImgUserImage
        {
            get
            {
                return (StaticData.ActiveUser.Avatar == null || StaticData.ActiveUser.Avatar.Length == 0)
                    ? SvgImageSource.FromResource("FieldServiceApp.Resources.Images.General.no_profile_picture.svg")
                    : ImageSource.FromStream(() => new System.IO.MemoryStream(StaticData.ActiveUser.Avatar));
            }
            set
            {
                OnPropertyChanged("ImgUserImage");
            }
        }

        public string LblCellNumber
        {
            get { return StaticData.ActiveUser.Fields.SingleOrDefault(x => x.Name == "CellPhone")?.Value; }
            set
            {
                OnPropertyChanged("LblCellNumber");
            }
        }

        public string LblCompany
        {
            get { return StaticData.ActiveUser.Fields.SingleOrDefault(x => x.Name == "Company")?.Value; }
            set
            {
                OnPropertyChanged("LblCompany");
            }
        }

        public string LblEmail
        {
            get { return StaticData.ActiveUser.Fields.SingleOrDefault(x => x.Name == "Email")?.Value; }
            set
            {
                OnPropertyChanged("LblEmail");
            }
        }

        public string LblFullName
        {
            get { return StaticData.ActiveUser.Fields.SingleOrDefault(x => x.Name == "FullName")?.Value; }
            set
            {
                OnPropertyChanged("LblFullName");
            }
        }

        public string LblLocation
        {
            get { return StaticData.ActiveUser.Fields.SingleOrDefault(x => x.Name == "Office")?.Value; }
            set
            {
                OnPropertyChanged("LblLocation");
            }
        }

        public string LblSpecialtySkill
        {
            get { return StaticData.ActiveUser.Fields.SingleOrDefault(x => x.Name == "Specialty")?.Value; }
            set
            {
                OnPropertyChanged("LblSpecialtySkill");
            }
        }

        public bool StatsButtonVisible
        {
            get { return (Device.Idiom == TargetIdiom.Phone); }
        }

        public bool StatsVisible
        {
            get
            {
                return !(Device.Idiom == TargetIdiom.Phone);
            }
        }

        public double ImageSize
        {
            get
            {
                return Device.Idiom == TargetIdiom.Phone ? 150 : 190;
            }
        }

        public double CornerRadius
        {
            get
            {
                return (Device.RuntimePlatform == "Android") ? 22.5 : 17;
            }
        }

        public Command OpenPasswordPopupCommand
        {
            get
            {
                return new Command(() =>
                {
                    RootPageViewModel.Instance.PopupVisible = true;
                    RootPageViewModel.Instance.PopupScreen = new ChangePassword(); 
                });
            }
        }

        public Command OpenPicturePopupCommand
        {
            get
            {
                return new Command(() =>
                {
                    RootPageViewModel.Instance.PopupVisible = true;
                    RootPageViewModel.Instance.PopupScreen = new ProfilePicturePopup(this);
                });
            }
        }

        public Command OpenStatsPopupCommand
        {
            get
            {
                return new Command(() =>
                {
                    RootPageViewModel.Instance.PopupVisible = true;
                    RootPageViewModel.Instance.PopupScreen = new MyStats();
                });
            }
        }
		
	}
}
