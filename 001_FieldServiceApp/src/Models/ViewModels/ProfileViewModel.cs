/*
 * Backs the profile screen. Contact labels read named fields of StaticData.ActiveUser. The
 * statistics come from one server search for the user's resolved and closed service calls, cached
 * on first read. Commands open popups through the shared RootPageViewModel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FFImageLoading.Svg.Forms;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Swagger.Model;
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
                // A missing or empty avatar falls back to the bundled placeholder. Otherwise the
                // factory builds a new MemoryStream over the bytes each time the image is loaded.
                return (StaticData.ActiveUser.Avatar == null || StaticData.ActiveUser.Avatar.Length == 0)
                    ? SvgImageSource.FromResource("FieldServiceApp.Resources.Images.General.no_profile_picture.svg")
                    : ImageSource.FromStream(() => new System.IO.MemoryStream(StaticData.ActiveUser.Avatar));
            }
            // The setter ignores its value and only raises the change event, so a binding re-reads
            // the getter after the avatar has changed elsewhere.
            set
            {
                OnPropertyChanged("ImgUserImage");
            }
        }

        public string LblCellNumber
        {
            // SingleOrDefault allows at most one field with a given name, and a duplicate throws.
            // If there is no such field, the label gets null.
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

        /// <summary>
        /// Filled on the first read of CompletedCalls and never refreshed for the life of this view
        /// model. An empty list is cached too.
        /// </summary>
        private List<ReadResponse> _completedCalls;

        /// <summary>
        /// The user's resolved and closed service calls; the local database holds only the open ones, so the server is asked.
        /// </summary>
        private List<ReadResponse> CompletedCalls
        {
            get
            {
                if (_completedCalls != null) return _completedCalls;

                var incidentSummary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("Incident", false);
                // If the Incident summary is not found, the schema lookup is skipped, and both
                // nulls end in the cached empty list.
                var schema = incidentSummary == null ? null : LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(incidentSummary.BusObId, false, false);
                if (schema == null) return _completedCalls = new List<ReadResponse>();

                // If a field name is missing from the schema, its FieldId is null rather than an
                // error.
                var filters = new List<FilterInfo>
                {
                    new FilterInfo { FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "AssignedToID")?.FieldId, Operator = "eq", Value = StaticData.ActiveUser.RecordId },
                    new FilterInfo { FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "Status")?.FieldId, Operator = "eq", Value = "Resolved" },
                    new FilterInfo { FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "Status")?.FieldId, Operator = "eq", Value = "Closed" }
                };
                // Passing the summary's BusObId ties the search to the Incident business object.
                var calls = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(LanneviaSearchesApi.CreateNewDataRequest(incidentSummary.BusObId, filters, true, false), false);

                // A null response or a null object list becomes an empty list, so every statistic
                // below can count or aggregate without null checks.
                return _completedCalls = calls?.BusinessObjects?.ToList() ?? new List<ReadResponse>();
            }
        }

        private static DateTime? ReadTime(ReadResponse call, string fieldName)
        {
            // The time stamps are parsed with the service's culture. Text that is missing or
            // cannot be parsed gives null instead of throwing.
            return DateTime.TryParse(call.ReadFieldInformation(fieldName), CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture), DateTimeStyles.None, out var time) ? time : null;
        }

        /// <summary>
        /// From accepting a call (on site or remote) to resolving it, for the calls that carry both time stamps.
        /// </summary>
        private List<TimeSpan> CallTimes => CompletedCalls
            .Select(x => ReadTime(x, "Stat_DateTimeResolved") - (ReadTime(x, "Stat_DateTimeAcceptOnSite") ?? ReadTime(x, "Stat_DateTimeAcceptRemote")))
            .Where(x => x.HasValue).Select(x => x.Value).ToList();

        private static string TimeText(TimeSpan time)
        {
            // Whole hours are not capped at 24, so 26 hours and 5 minutes shows "26:05".
            return $"{(int)time.TotalHours}:{time.Minutes:00}";
        }

        public string LblTaskCompleted => CompletedCalls.Count.ToString("N0");

        /// <summary>
        /// With no timed calls, DefaultIfEmpty supplies TimeSpan.Zero, so this and the longest time
        /// show "0:00" instead of throwing.
        /// </summary>
        public string LblFastestCompleted => TimeText(CallTimes.DefaultIfEmpty().Min());

        public string LblLongestTime => TimeText(CallTimes.DefaultIfEmpty().Max());

        /// <summary>
        /// Ticks are averaged as a double and cut to whole ticks. An empty list averages its single
        /// default 0 to "0:00".
        /// </summary>
        public string LblAverageTime => TimeText(TimeSpan.FromTicks((long)CallTimes.Select(x => x.Ticks).DefaultIfEmpty().Average()));

        /// <summary>
        /// Counts the resolved calls per calendar day and takes the busiest day. Calls resolved 2,
        /// 1 on two days give "2". No dated calls gives "0".
        /// </summary>
        public string LblMostTasks => CompletedCalls.Select(x => ReadTime(x, "Stat_DateTimeResolved")?.Date).Where(x => x.HasValue)
            .GroupBy(x => x).Select(x => x.Count()).DefaultIfEmpty().Max().ToString("N0");

        /// <summary>
        /// Calls without a customer ID are skipped, and repeat customers count once.
        /// </summary>
        public string LblClientServiced => CompletedCalls.Select(x => x.ReadFieldInformation("CustomerRecID")).Where(x => !string.IsNullOrEmpty(x)).Distinct().Count().ToString("N0");

        // No record of the app holds the distance driven, the events attended or the customers' reviews
        public string LblKmDriven => "0";

        public string LblEventsAttended => "0";

        public string LblStarReviews => "0";

        /// <summary>
        /// Exactly one of this flag and StatsVisible is true for any device idiom.
        /// </summary>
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

        /// <summary>
        /// Each read builds a new Command. Setting PopupVisible first also shows the overlay, then
        /// the popup content is swapped in.
        /// </summary>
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
                    // The popup receives this view model instance.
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
