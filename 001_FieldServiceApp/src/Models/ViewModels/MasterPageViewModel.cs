/*
 * Holds the side menu state for the signed-in user. Name, company and avatar are read from the
 * static active user. The menu entries are a fixed list of six items, and the rest are layout
 * values that depend on idiom or platform, plus a version line. The user properties have setters
 * that ignore the value and only raise change notification, so assigning any value makes bindings
 * read the active user again after it changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FieldServiceApp.Helpers;
using FieldServiceApp.Models.MasterPageMenuItems;
using FFImageLoading.Svg.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using ImageResourceExtension = FieldServiceApp.Helpers.ImageResourceExtension;

namespace FieldServiceApp.Models.ViewModels
{
    public class MasterPageViewModel : ViewModelBase
    {
        public string LblFullName
        {
            // Null when there is no active user or no FullName field. SingleOrDefault throws if
            // the user has more than one field with that name.
            get => StaticData.ActiveUser?
                .Fields.SingleOrDefault(x => x.Name == "FullName")?.Value;
            // The assigned value is thrown away; setting this only refreshes the binding.
            set => OnPropertyChanged("LblFullName");
        }

        public ImageSource Hamburger => SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Menu.menu.svg");

        public string LblCompany
        {
            get => StaticData.ActiveUser?
                .Fields.SingleOrDefault(x => x.Name == "Company")?.Value;
            set => OnPropertyChanged("LblCompany");
        }
        
        public ImageSource ImgUserImage
        {
            get
            {
                // A missing or zero-length avatar falls back to a bundled placeholder image.
                if (StaticData.ActiveUser?.Avatar is null || StaticData.ActiveUser?.Avatar.Length == 0) return SvgImageSource.FromResource("FieldServiceApp.Resources.Images.General.no_profile_picture.svg");
                
                // The factory opens a new stream over the avatar bytes each time the image loads,
                // so a stream that has already been read is never reused.
                return ImageSource.FromStream(() => new MemoryStream(StaticData.ActiveUser.Avatar));
            }
            set => OnPropertyChanged("ImgUserImage");
        }

        /// <summary>
        /// Builds a new list on each read, with the menu items in this order.
        /// </summary>
        public List<MasterPageItem> ItemsList => new List<MasterPageItem>
        {
            new Incidents(),
            new Assets(),
            new MasterPageMenuItems.Events(),

            new MyProfile(),
            new DbMaintenance(),
            new TimeSheets(),
        };

        /// <summary>
        /// iOS gets a 40-unit top margin; other platforms get 20.
        /// </summary>
        public Thickness MainLayoutMargin => Device.RuntimePlatform == "iOS" ? new Thickness(0, 40, 0, 0) : new Thickness(0, 20, 0, 0);

        public double CloseSize => Device.Idiom != TargetIdiom.Phone ? 40 : 30;
        public FontAttributes LabelNameFontAttributes => Device.Idiom == TargetIdiom.Phone ? FontAttributes.None : FontAttributes.Bold;
        
        public double LabelNameFontSize => Device.Idiom != TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label));
        
        public double SmallLabelNameFontSize => Device.Idiom != TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label));
        
        public Thickness LabelNameMargin => Device.Idiom != TargetIdiom.Phone ? new Thickness(5,20, 0, 0) : new Thickness(30, 0, 0, 0);

        public StackOrientation UserLayoutOrientation => Device.Idiom != TargetIdiom.Phone ? StackOrientation.Horizontal : StackOrientation.Vertical;

        public Thickness UserImgMargin => Device.Idiom != TargetIdiom.Phone ? new Thickness(30,0,0,10) : new Thickness(30,0,0,5);
        public Thickness LblCompanyMargin => Device.Idiom != TargetIdiom.Phone ? new Thickness(5,0,0,10) : new Thickness(30,0,0,10);
      
        /// <summary>
        /// If there is no service info, the API version part is empty. The app part combines the
        /// platform name with the build and version from Xamarin.Essentials version tracking.
        /// </summary>
        public string Version => "API Version: " + StaticData.ActiveServiceInfo?.ApiVersion + "\nApp Version: " + Device.RuntimePlatform + " Build: " + Xamarin.Essentials.VersionTracking.CurrentBuild + " Version:" + Xamarin.Essentials.VersionTracking.CurrentVersion;

        /// <summary>
        /// UWP gets a larger bottom margin, 60 instead of 30.
        /// </summary>
        public Thickness LogoffMargin => Device.RuntimePlatform == "UWP"? new Thickness(30, 0, 0, 60) : new Thickness(30, 0, 0, 30);

        public double HeightRequest => Device.Idiom != TargetIdiom.Phone ? 40 : 30;
        public double RowHeight => Device.Idiom != TargetIdiom.Phone ? 55 : 50;
    }
}
