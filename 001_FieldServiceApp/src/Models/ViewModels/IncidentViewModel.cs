/*
 * Binds one incident record to the incident screen. Field-backed properties read and write named
 * fields of the record. Each of seven status buttons gets an enabled flag, an SVG image and a
 * background colour. SetStatus maps the record's Status text to a layout method that sets all
 * seven buttons and picks the side panel, and the constructor runs it once. A tap goes through
 * StatusTapped: it checks today's timesheet and stores the device position, then on a worker task
 * checks ownership and other active incidents, writes the new Status with timestamps, refreshes
 * the layout on the main thread and saves and uploads the record. Pend and resolve taps only
 * switch to the pending or resolve layout.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Major;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.Enum;
using FieldServiceApp.Views.Incidents;
using FieldServiceApp.Views.PopupViews;

namespace FieldServiceApp.Models.ViewModels
{
    /// <summary>
    /// Every setter here calls OnPropertyChanged with its own name so bound views re-read the
    /// value. The layout methods replace SidePanel only when it is missing or of a different type.
    /// </summary>
    public class IncidentViewModel : ViewModelBase
    {
        #region Constructor and Members

        /// <summary>
        /// Incident is assigned before SetStatus because SetStatus reads the Status field from it.
        /// The layout for the current status is therefore applied during construction, including
        /// the Drive layout's navigation prompt when the record is already in "Drive to Site".
        /// </summary>
        public IncidentViewModel(ReadResponse incident)
        {
            Incident = incident;
            SetStatus();
        }

        #endregion

        #region Open popups

        /// <summary>
        /// Expression-bodied, so every read of the property builds a new Command. The tap makes the
        /// shared root popup visible and puts a PicturePopup for this incident in it.
        /// </summary>
        public Command OpenPicturePopupCommand => new Command(() =>
        {
            RootPageViewModel.Instance.PopupVisible = true;
            RootPageViewModel.Instance.PopupScreen =
                new PicturePopup(Incident);
        });

        /// <summary>
        /// Follows the picture popup pattern, but shows the SignaturePopup through
        /// InformationScreenVisible and InformationScreen instead of the popup slot.
        /// </summary>
        public Command OpenSignaturePopupCommand => new Command(() =>
        {
            var signature = new SignaturePopup(Incident);
            RootPageViewModel.Instance.InformationScreenVisible = true;
            RootPageViewModel.Instance.InformationScreen = signature;
        });

        /// <summary>
        /// The command parameter is a button id, passed as a string to StatusTapped. Ids handled
        /// there are acceptSite, acceptRemote, driving, arrived, commenced, pending and resolved.
        /// Any other id still runs the timesheet check, the location write and the ownership and
        /// open-incident checks before the switch ignores it.
        /// </summary>
        public Command TappedCommand => new Command<string>(StatusTapped);

        #endregion

        #region checks conflicts

        /// <summary>
        /// Shows a message and returns false at the first of today's AutomatedTimesheet rows whose
        /// clock-time span covers the current moment. Returns true when no row overlaps, including
        /// when there are no rows for today.
        /// </summary>
        private bool CheckConflicts()
        {
            // Equality with DateTime.Today matches only rows whose Date is stored as exactly
            // today's midnight; a row stored with a time part is not picked up.
            var records = SqlDbBase.Instance.DatabaseConnection.Table<AutomatedTimesheet>()
                .Where(x => x.Date == DateTime.Today).ToList();
            if (records != null)
                foreach (var record in records)
                {
                    // new DateTime() is midnight of year 1, so adding TimeOfDay keeps only the
                    // clock time and the comparison ignores the calendar date. For a row from
                    // 09:00 to 11:00 and a current time of 10:15, 09:00 < 10:15 and 11:00 > 10:15,
                    // so it overlaps. A row whose end clock is earlier than its start, such as
                    // 22:00 to 02:00, can never match, because begin is later than end.
                    var beginDate = new DateTime().Add(record.StartTime.TimeOfDay);
                    var endDate = new DateTime().Add(record.EndTime.TimeOfDay);
                    // startTime and endTime both take the current time of day, read one after the
                    // other, so the second window is effectively a single instant rather than a
                    // span.
                    var startTime = new DateTime().Add(DateTime.Now.TimeOfDay);
                    var endTime = new DateTime().Add(DateTime.Now.TimeOfDay);

                    if (HasOverlap(beginDate, endDate, startTime, endTime))
                    {
                        Display.DisplayMessage("Cannot log training",
                                               "There is already an time sheet entry logged\n" +
                                               "on the selected date and time.\n" +
                                               "Please correct any conflicts or select different day and/or time",
                                               "OK");
                        return false;
                    }
                }
            return true;
        }

        /// <summary>
        /// Strict comparisons treat intervals that only touch as not overlapping: 09:00–10:00
        /// against 10:00–11:00 gives 09:00 &lt; 11:00 true but 10:00 &gt; 10:00 false. In
        /// CheckConflicts the second interval is one instant, so a current time exactly at a row's
        /// start or end is not a conflict.
        /// </summary>
        private static bool HasOverlap(DateTime start1, DateTime end1, DateTime start2, DateTime end2)
        {
            return start1 < end2 && end1 > start2;
        }

        #endregion

        #region properties

        /// <summary>
        /// Every field-backed property reads and writes this record. StoreAndUploadIncident
        /// replaces it with the object returned by ReadResponseReset.UpdateFields after each save.
        /// </summary>
        public ReadResponse Incident { get; private set; }

        /// <summary>
        /// Builds a new IncidentsTaskBar bound to this view model on every read.
        /// </summary>
        public ContentView IncidentTaskBar => new IncidentsTaskBar(this);

        /// <summary>
        /// Each status button (accept remote, accept site, driving, arrived, commenced, pending,
        /// resolved) has a hex background string, an SvgImageSource and an enabled flag, all backed
        /// by private fields. The layout methods set all three for every button. They pair #142846
        /// with the _selected images and use #ffffff with the plain or disabled ones.
        /// </summary>
        public string AcceptRemoteBackground
        {
            get => _acceptRemoteBackground;
            set
            {
                _acceptRemoteBackground = value;
                OnPropertyChanged(nameof(AcceptRemoteBackground));
            }
        }

        public SvgImageSource AcceptRemoteImage
        {
            get => _acceptRemoteImage;
            set
            {
                _acceptRemoteImage = value;
                OnPropertyChanged(nameof(AcceptRemoteImage));
            }
        }

        public bool AcceptRemoteIsEnabled
        {
            get => _acceptRemoteEnabled;
            set
            {
                _acceptRemoteEnabled = value;
                OnPropertyChanged(nameof(AcceptRemoteIsEnabled));
            }
        }

        public string AcceptSiteBackground
        {
            get => _acceptSiteBackground;
            set
            {
                _acceptSiteBackground = value;
                OnPropertyChanged(nameof(AcceptSiteBackground));
            }
        }

        public SvgImageSource AcceptSiteImage
        {
            get => _acceptSiteImage;
            set
            {
                _acceptSiteImage = value;
                OnPropertyChanged(nameof(AcceptSiteImage));
            }
        }

        public bool AcceptSiteIsEnabled
        {
            get => _acceptSiteEnabled;
            set
            {
                _acceptSiteEnabled = value;
                OnPropertyChanged(nameof(AcceptSiteIsEnabled));
            }
        }

        public string ArrivedBackground
        {
            get => _arrivedBackground;
            set
            {
                _arrivedBackground = value;
                OnPropertyChanged(nameof(ArrivedBackground));
            }
        }

        public bool ArrivedEnabled
        {
            get => _arriveEnabled;
            set
            {
                _arriveEnabled = value;
                OnPropertyChanged(nameof(ArrivedEnabled));
            }
        }

        public SvgImageSource ArrivedImage
        {
            get => _arrivedImage;
            set
            {
                _arrivedImage = value;
                OnPropertyChanged(nameof(ArrivedImage));
            }
        }

        /// <summary>
        /// False when the Billable field is missing or empty. Otherwise Convert.ToBoolean parses
        /// it, accepting True or False in any letter case and throwing FormatException on other
        /// text. The setter stores bool.ToString, which is True or False, so values it writes
        /// always parse back.
        /// </summary>
        public bool Billable
        {
            get => !string.IsNullOrEmpty(Incident.ReadFieldInformation("Billable")) &&
                   Convert.ToBoolean(Incident.ReadFieldInformation("Billable"));
            set
            {
                Incident.SetFieldInformation(value.ToString(), "Billable");
                OnPropertyChanged(nameof(Billable));
            }
        }

        public string CommencedBackground
        {
            get => _commencedBackground;
            set
            {
                _commencedBackground = value;
                OnPropertyChanged(nameof(CommencedBackground));
            }
        }

        public bool CommencedEnabled
        {
            get => _commencedEnabled;
            set
            {
                _commencedEnabled = value;
                OnPropertyChanged(nameof(CommencedEnabled));
            }
        }

        public SvgImageSource CommencedImage
        {
            get => _commencedImage;
            set
            {
                _commencedImage = value;
                OnPropertyChanged(nameof(CommencedImage));
            }
        }

        /// <summary>
        /// Parses CreatedDateTime with the current thread culture, unlike ResolvedBy, which uses
        /// the service culture. An empty or unparsable value gives DateTime.MinValue instead of
        /// throwing.
        /// </summary>
        public DateTime CreatedOn
        {
            get
            {
                var value = Incident.ReadFieldInformation("CreatedDateTime");
                if (!string.IsNullOrEmpty(value))
                {
                    if (DateTime.TryParse(value, out DateTime createdOn))
                        return createdOn;
                    else
                        return DateTime.MinValue;
                }
                else
                    return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Plain flag with change notification. StoreAndUploadIncident sets it to false before
        /// building the save request.
        /// </summary>
        public bool DataChanged
        {
            get => _dataChanged;
            set
            {
                _dataChanged = value;
                OnPropertyChanged(nameof(DataChanged));
            }
        }

        /// <summary>
        /// Prefers the Html of the field named Description and falls back to its plain Value,
        /// HTML-encoded with each Environment.NewLine turned into &lt;br&gt;. For example, a Value
        /// of a&lt;b, then Environment.NewLine, then c becomes a&amp;lt;b&lt;br&gt;c. If neither
        /// exists, Html is null. SingleOrDefault throws InvalidOperationException when two fields
        /// share the name Description.
        /// </summary>
        public HtmlWebViewSource Description
        {
            get
            {
                var html = Incident?.Fields?.SingleOrDefault(x => x.Name == "Description")?.Html;
                if (string.IsNullOrEmpty(html))
                {
                    var text = Incident?.Fields?.SingleOrDefault(x => x.Name == "Description")?.Value;
                    if (text != null)
                        html = WebUtility.HtmlEncode(text).Replace(Environment.NewLine, "<br>");
                }
                return new HtmlWebViewSource { Html = html };
            }
        }

        public string DrivingBackground
        {
            get => _drivingBackground;
            set
            {
                _drivingBackground = value;
                OnPropertyChanged(nameof(DrivingBackground));
            }
        }

        public SvgImageSource DrivingImage
        {
            get => _drivingImage;
            set
            {
                _drivingImage = value;
                OnPropertyChanged(nameof(DrivingImage));
            }
        }

        public bool DrivingIsEnabled
        {
            get => _driveEnabled;
            set
            {
                _driveEnabled = value;
                OnPropertyChanged(nameof(DrivingIsEnabled));
            }
        }

        /// <summary>
        /// Same value as the BusObPublicId shown in the CheckForOpenIncidents messages for this
        /// record.
        /// </summary>
        public string IncidentID => Incident.BusObPublicId;

        /// <summary>
        /// Falls back to "Service Request" when the IncidentType field is missing or empty.
        /// </summary>
        public string IncidentType
        {
            get
            {
                if (!string.IsNullOrEmpty(Incident.ReadFieldInformation("IncidentType")))
                    return Incident.ReadFieldInformation("IncidentType");
                return "Service Request";
            }
        }

        /// <summary>
        /// Both rules are identical: true only while Status is exactly "In Progress" and the
        /// assignee id equals the active user's RecordId. They have no backing field, so the Status
        /// setter raises change events for both.
        /// </summary>
        public bool CanPend => Status == "In Progress" && OwnedByID == StaticData.ActiveUser.RecordId;

        public bool CanResolve => Status == "In Progress" && OwnedByID == StaticData.ActiveUser.RecordId;

        /// <summary>
        /// This and the string properties that follow pass through to a named field of Incident.
        /// Each setter writes the field, then raises its own change event.
        /// </summary>
        public string JobcardNumber
        {
            get => Incident.ReadFieldInformation("JobcardNumber");
            set
            {
                Incident.SetFieldInformation(value, "JobcardNumber");
                OnPropertyChanged(nameof(JobcardNumber));
            }
        }

        public string RalletecPriority
        {
            get => Incident.ReadFieldInformation("RalletecPriority");
            set
            {
                Incident.SetFieldInformation(value, "RalletecPriority");
                OnPropertyChanged(nameof(RalletecPriority));
            }
        }

        /// <summary>
        /// Property names here differ from the fields they use: OwnedBy maps to AssignedTo,
        /// OwnedByID to AssignedToID and OwnedByTeamID to AssignedTeamID.
        /// </summary>
        public string OwnedBy
        {
            get => Incident.ReadFieldInformation("AssignedTo");
            set
            {
                Incident.SetFieldInformation(value, "AssignedTo");
                OnPropertyChanged(nameof(OwnedBy));
            }
        }

        public string OwnedByEmail
        {
            get => Incident.ReadFieldInformation("OwnedByEmail");
            set
            {
                Incident.SetFieldInformation(value, "OwnedByEmail");
                OnPropertyChanged(nameof(OwnedByEmail));
            }
        }

        public string OwnedByID
        {
            // This is the value that CheckOwnership, CanPend and CanResolve compare with the
            // active user's RecordId.
            get => Incident.ReadFieldInformation("AssignedToID");
            set
            {
                Incident.SetFieldInformation(value, "AssignedToID");
                OnPropertyChanged(nameof(OwnedByID));
            }
        }

        public string OwnedByTeam
        {
            get => Incident.ReadFieldInformation("OwnedByTeam");
            set
            {
                Incident.SetFieldInformation(value, "OwnedByTeam");
                OnPropertyChanged(nameof(OwnedByTeam));
            }
        }

        public string OwnedByTeamID
        {
            get => Incident.ReadFieldInformation("AssignedTeamID");
            set
            {
                Incident.SetFieldInformation(value, "AssignedTeamID");
                OnPropertyChanged(nameof(OwnedByTeamID));
            }
        }

        /// <summary>
        /// Values of 256 characters or more are not stored, yet PropertyChanged still fires, so
        /// bindings are told to re-read the unchanged field. For example, a 300-character entry
        /// leaves the earlier Parts text in place. A null value throws at the Length check.
        /// </summary>
        public string Parts
        {
            get => Incident.ReadFieldInformation("Parts");
            set
            {
                if (value.Length < 256)
                {
                    Incident.SetFieldInformation(value, "Parts");
                }

                OnPropertyChanged(nameof(Parts));
            }
        }

        /// <summary>
        /// Same parsing as Billable: missing or empty means false, and only text that
        /// Convert.ToBoolean accepts is read as a value.
        /// </summary>
        public bool PartsUsed
        {
            get => !string.IsNullOrEmpty(Incident.ReadFieldInformation("PartsUsed")) &&
                   Convert.ToBoolean(Incident.ReadFieldInformation("PartsUsed"));
            set
            {
                Incident.SetFieldInformation(value.ToString(), "PartsUsed");
                OnPropertyChanged(nameof(PartsUsed));
            }
        }

        public string PendingBackground
        {
            get => _pendingBackground;
            set
            {
                _pendingBackground = value;
                OnPropertyChanged(nameof(PendingBackground));
            }
        }

        public bool PendingEnabled
        {
            get => _pendingEnabled;
            set
            {
                _pendingEnabled = value;
                OnPropertyChanged(nameof(PendingEnabled));
            }
        }

        public SvgImageSource PendingImage
        {
            get => _pendingImage;
            set
            {
                _pendingImage = value;
                OnPropertyChanged(nameof(PendingImage));
            }
        }

        /// <summary>
        /// ClearPendAndClosure empties this together with PendingDescription. That happens whenever
        /// the OnSite, Remote, Drive, Arrive or Commence layout is applied.
        /// </summary>
        public string PendingReason
        {
            get => Incident.ReadFieldInformation("PendingReason");
            set
            {
                Incident.SetFieldInformation(value, "PendingReason");
                OnPropertyChanged(nameof(PendingReason));
            }
        }

        public string ResolutionCode01
        {
            get => Incident.ReadFieldInformation("ResolutionCode01");
            set
            {
                Incident.SetFieldInformation(value, "ResolutionCode01");
                OnPropertyChanged(nameof(ResolutionCode01));
            }
        }

        public string ResolutionCode02
        {
            get => Incident.ReadFieldInformation("ResolutionCode02");
            set
            {
                Incident.SetFieldInformation(value, "ResolutionCode02");
                OnPropertyChanged(nameof(ResolutionCode02));
            }
        }

        public string ResolutionCode03
        {
            get => Incident.ReadFieldInformation("ResolutionCode03");
            set
            {
                Incident.SetFieldInformation(value, "ResolutionCode03");
                OnPropertyChanged(nameof(ResolutionCode03));
            }
        }

        public string ResolutionCode04
        {
            get => Incident.ReadFieldInformation("ResolutionCode04");
            set
            {
                Incident.SetFieldInformation(value, "ResolutionCode04");
                OnPropertyChanged(nameof(ResolutionCode04));
            }
        }

        public string ResolutionCode05
        {
            get => Incident.ReadFieldInformation("ResolutionCode05");
            set
            {
                Incident.SetFieldInformation(value, "ResolutionCode05");
                OnPropertyChanged(nameof(ResolutionCode05));
            }
        }

        public string ResolvedBackground
        {
            get => _resolvedBackground;
            set
            {
                _resolvedBackground = value;
                OnPropertyChanged(nameof(ResolvedBackground));
            }
        }

        /// <summary>
        /// Reads and writes SLAResolveByDeadline in the service's CsmCulture, so a value written by
        /// the setter parses back in that culture. An empty or unparsable field gives
        /// DateTime.MinValue. GetCultureInfo throws when CsmCulture names no known culture.
        /// </summary>
        public DateTime ResolvedBy
        {
            get
            {
                var value = Incident.ReadFieldInformation("SLAResolveByDeadline");
                if (!string.IsNullOrEmpty(value))
                {
                    if (DateTime.TryParse(value, CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture), DateTimeStyles.None, out DateTime resolveByDeadline))
                        return resolveByDeadline;
                    else
                        return DateTime.MinValue;
                }
                else
                    return DateTime.MinValue;
            }
            set
            {
                // DateTime.ToString with only a culture uses that culture's general pattern, short
                // date plus long time.
                Incident.SetFieldInformation(value.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "SLAResolveByDeadline");
                OnPropertyChanged(nameof(ResolvedBy));
            }
        }

        public bool ResolvedEnabled
        {
            get => _resolvedEnabled;
            set
            {
                _resolvedEnabled = value;
                OnPropertyChanged(nameof(ResolvedEnabled));
            }
        }

        public SvgImageSource ResolvedImage
        {
            get => _resolvedImage;
            set
            {
                _resolvedImage = value;
                OnPropertyChanged(nameof(ResolvedImage));
            }
        }

        /// <summary>
        /// Every status change in StatusTapped goes through this setter, which also notifies
        /// CanPend and CanResolve because both depend on Status. It does not rerun SetStatus, so
        /// the buttons change only when SetStatus is called.
        /// </summary>
        public string Status
        {
            get => Incident.ReadFieldInformation("Status");
            set
            {
                Incident.SetFieldInformation(value, "Status");
                OnPropertyChanged(nameof(Status));
                OnPropertyChanged(nameof(CanPend));
                OnPropertyChanged(nameof(CanResolve));
            }
        }

        /// <summary>
        /// Subtracts CreatedOn from the current local time and formats the TimeSpan with single
        /// custom specifiers. An age of 2 days, 3 hours, 5 minutes and 9 seconds gives "2 days, 3
        /// hours, 5 minutes, 9 seconds". Hours, minutes and seconds are the parts within the day,
        /// not totals. When CreatedOn fell back to MinValue, the day count is the number of days
        /// since year 1.
        /// </summary>
        public string TotalTime => string.Format("{0:%d} days, {0:%h} hours, {0:%m} minutes, {0:%s} seconds", DateTime.Now - CreatedOn);

        public string PendingDescription
        {
            get => Incident.ReadFieldInformation("PendingDescription");
            set
            {
                Incident.SetFieldInformation(value, "PendingDescription");
                OnPropertyChanged(nameof(PendingDescription));
            }
        }

        public string SpecialNote
        {
            get => Incident.ReadFieldInformation("SpecialNote");
            set
            {
                OnPropertyChanged(nameof(SpecialNote));
            }
        }

        public string CloseDescription
        {
            get => Incident.ReadFieldInformation("CloseDescription");
            set
            {
                Incident.SetFieldInformation(value, "CloseDescription");
                OnPropertyChanged(nameof(CloseDescription));
            }
        }

        /// <summary>
        /// Read-only and computed on each read from whether the SpecialNote field has text; it
        /// raises no change event of its own.
        /// </summary>
        public bool SpecialNoteVisible
        {
            get => !string.IsNullOrEmpty(Incident.ReadFieldInformation("SpecialNote"));
        }

        #endregion

        #region Actions

        /// <summary>
        /// Initial layout: only the two accept buttons are enabled, and every button is white with
        /// its plain or disabled image. Unlike OnSite, Remote, Drive, Arrive and Commence, it
        /// leaves the pending fields alone, so a Pending record keeps its reason. The side panel is
        /// rebuilt only when it is missing or of another type, so repeated calls keep the existing
        /// panel instance.
        /// </summary>
        public void New()
        {
            AcceptSiteIsEnabled = true;
            AcceptSiteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_site.svg");
            AcceptSiteBackground = "#ffffff";

            AcceptRemoteIsEnabled = true;
            AcceptRemoteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_remote.svg");
            AcceptRemoteBackground = "#ffffff";

            DrivingIsEnabled = false;
            DrivingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.drive_to_site_disabled.svg");
            DrivingBackground = "#ffffff";

            ArrivedEnabled = false;
            ArrivedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.arrived_on_site_disabled.svg");
            ArrivedBackground = "#ffffff";

            CommencedEnabled = false;
            CommencedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.in_progress_disabled.svg");
            CommencedBackground = "#ffffff";

            PendingEnabled = false;
            PendingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.pend_call_disabled.svg");
            PendingBackground = "#ffffff";

            ResolvedEnabled = false;
            ResolvedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.resolve_call_disabled.svg");
            ResolvedBackground = "#ffffff";

            if (SidePanel == null || SidePanel.GetType() != typeof(IncidentDetailsInitial))
                SidePanel = new IncidentDetailsInitial(this);
        }

        /// <summary>
        /// Maps the exact, case-sensitive Status text to a layout. New, Assigned, Pending, Reopened
        /// and any other value, null included, use New. Resolved and Closed share the Resolved
        /// layout, and the four progress statuses each have their own. A Pending record therefore
        /// shows the accept buttons again.
        /// </summary>
        public void SetStatus()
        {
            switch (Status)
            {
                case "New":
                    New();
                    break;
                
                case "Assigned":
                    New();
                    break;

                case "Accept on Site":
                    OnSite();
                    break;

                case "Accept Remote":
                    Remote();
                    break;

                case "Drive to Site":
                    Drive();
                    break;

                case "Arrive on Site":
                    Arrive();
                    break;

                case "In Progress":
                    Commence();
                    break;

                case "Pending":
                    New();
                    break;

                case "Resolved":
                    Resolved();
                    break;

                case "Reopened":
                    New();
                    break;

                case "Closed":
                    Resolved();
                    break;

                default:
                    New();
                    break;
            }
        }

        /// <summary>
        /// First, an active time event stops the tap with a message naming that event's StartEvent.
        /// Then all stored records of the Incident business object are loaded. With exactly one
        /// stored, or none, the check passes. Otherwise it fails at the first record that is
        /// assigned to the active user, differs from this one by BusObRecId, and has a status other
        /// than New, Assigned, Pending, Resolved or Closed. For example, a second owned incident in
        /// "Reopened" or "Drive to Site" blocks this one.
        /// </summary>
        private bool CheckForOpenIncidents()
        {
            if (StaticData.ActiveTimeEvents != null)
            {
                Display.DisplayMessage("Attention!!!",
                                       "You cannot continue with Service call " + Incident.BusObPublicId +
                                       " until you update the Time Event " + StaticData.ActiveTimeEvents.StartEvent,
                                       "OK");
                return false;
            }
            // The summary's BusObId selects the incident rows among the ReadResponse rows in the
            // local table.
            var incidentSummary = new SqlSummaries().GetLanneviaSummaryByName("Incident");
            var incidents = SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>().Where(x => x.BusObId == incidentSummary.BusObId).ToList();
            if (incidents.Count == 1)
            {
                return true;
            }
            else
            {
                foreach (var incident in incidents)
                {
                    if (incident.ReadFieldInformation("AssignedToID") == StaticData.ActiveUser.RecordId)
                    {
                        var status = incident.ReadFieldInformation("Status");
                        if (status != "New" && status != "Assigned" && status != "Pending" && status != "Resolved" &&
                            status != "Closed" && incident.BusObRecId != Incident.BusObRecId)
                        {
                            Display.DisplayMessage("Attention!!!",
                                                   "Incident (" + incident.BusObPublicId + ") is already progress and\n" +
                                                   "has the status of " + status + ".\nBefore commencing with this incident please\n" +
                                                   "complete or pend incident " + incident.BusObPublicId + ".",
                                                   "OK");
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Handles a status button tap; it is async void, so the caller cannot await it. The
        /// timesheet check runs on the calling thread. After the location await,
        /// ConfigureAwait(false) lets the rest continue on a pool thread, and the status work
        /// itself runs inside Task.Run.
        /// </summary>
        public async void StatusTapped(string id)
        {
            if (!CheckConflicts())
                return;
            using (CancellationTokenSource tokenSource = new CancellationTokenSource())
            {
                // The null-conditional reads below tolerate a null result, writing null into both
                // activity coordinates.
                var location = await GeoLocations.GetGeoLocation(true).ConfigureAwait(false);

                // The position is set on the record before the ownership and open-incident checks,
                // so it is present even when the tap is later refused. The number is formatted in
                // CsmCulture, so the decimal separator follows that culture.
                Incident.SetFieldInformation(
                    location?.Longitude.ToString(CultureInfo.GetCultureInfo(
                                                    StaticData.ActiveServiceInfo.CsmCulture)),
                    "ActivityLongitude", true);
                Incident.SetFieldInformation(location?.Latitude.ToString(CultureInfo.GetCultureInfo(
                                                                            StaticData.ActiveServiceInfo.CsmCulture))
                                             , "ActivityLatitude", true);

                // Ownership is checked before other incidents, and either failure ends the tap
                // after its message without touching Status. Each progress case sets Status first,
                // then stamps its timestamp fields with DateTime.Now formatted in CsmCulture.
                var task = Task.Run(() =>
                {
                    if (!CheckOwnership())
                        return;
                    if (!CheckForOpenIncidents())
                        return;
                    switch (id)
                    {
                        case "acceptSite":
                            Status = "Accept on Site";
                            Incident.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "Stat_DateTimeAcceptOnSite", true);
                            break;

                        case "acceptRemote":
                            Status = "Accept Remote";
                            Incident.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "Stat_DateTimeAcceptRemote", true);
                            break;

                        // Entering Drive to Site stamps the drive start and also the end of the
                        // accept period.
                        case "driving":
                            Status = "Drive to Site";
                            Incident.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "Stat_DateTimeDriveToSite", true);
                            Incident.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "Stat_DateTimeAcceptEnd", true);
                            break;

                        // Arriving stamps the arrival and the end of the drive period.
                        case "arrived":
                            Status = "Arrive on Site";
                            Incident.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "Stat_DateTimeArriveOnSite", true);
                            Incident.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "Stat_DateTimeDriveEnd", true);
                            break;

                        case "commenced":
                            // The previous Status is tested before it is overwritten below, so
                            // Stat_DateTimeArrived is stamped only when commencing straight from
                            // Arrive on Site. Commencing from Accept Remote skips it.
                            if (Status == "Arrive on Site")
                            {
                                Incident.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)),
                                    "Stat_DateTimeArrived", true);
                            }
                            Status = "In Progress";
                            Incident.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)),
                                "Stat_DateTimeInProgress", true);
                            break;

                        // Pend and resolve only post PrePend or PreResolve to the main thread and
                        // return. Neither Status nor storage changes here, and the save below is
                        // skipped.
                        case "pending":
                            Device.BeginInvokeOnMainThread(PrePend);
                            return;

                        case "resolved":
                            Device.BeginInvokeOnMainThread(PreResolve);
                            return;

                        default:
                            return;
                    }
                    // Applies the new layout on the main thread and blocks this worker until it
                    // finishes, so the record is saved only after SetStatus has run. For Drive to
                    // Site, that run includes posting the navigation prompt.
                    Device.InvokeOnMainThreadAsync(SetStatus).Wait();
                    StoreAndUploadIncident();
                }, tokenSource.Token);

                // Task.WhenAny over this single task completes when the task does and yields that
                // same task, so the method returns once the worker ends. A fault inside the worker
                // is not rethrown by WhenAny.
                if (task == await Task.WhenAny(task).ConfigureAwait(false))
                {
                    return;
                }
                else
                {
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
        }

        /// <summary>
        /// Clears DataChanged, builds a save request from Incident, and uploads it as an Update. It
        /// then replaces Incident with the ReadResponseReset result, stores that in the local
        /// database, and finally calls ServiceLogoutUserV1(false). The request is built from the
        /// record as it stands before the replacement, while the local copy written is the replaced
        /// one. StatusTapped calls this from its worker thread.
        /// </summary>
        public void StoreAndUploadIncident()
        {
            DataChanged = false;
            var saveRequest = LanneviaBusinessObjectApi.CreateSaveRequest(Incident, null, null, true);

            new LanneviaUpload().ManualBusinessObjectUpload(UploadType.Update, saveRequest);
            Incident = new ReadResponseReset(Incident)
                       .UpdateFields();
            new SqlBusinessObject().StoreOrUpdateLanneviaObject(Incident);
            LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
        }

        /// <summary>
        /// Arrive on Site layout: accept, drive and arrive show selected and disabled. Commence is
        /// the only enabled button, and the pending fields are cleared first.
        /// </summary>
        private void Arrive()
        {
            ClearPendAndClosure();
            AcceptSiteIsEnabled = false;
            AcceptSiteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_site_selected.svg");
            AcceptSiteBackground = "#142846";

            AcceptRemoteIsEnabled = false;
            AcceptRemoteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_remote_selected.svg");
            AcceptRemoteBackground = "#142846";

            DrivingIsEnabled = false;
            DrivingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.drive_to_site_selected.svg");
            DrivingBackground = "#142846";

            ArrivedEnabled = false;
            ArrivedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.arrived_on_site_selected.svg");
            ArrivedBackground = "#142846";

            CommencedEnabled = true;
            CommencedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.in_progress.svg");
            CommencedBackground = "#ffffff";

            PendingEnabled = false;
            PendingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.pend_call_disabled.svg");
            PendingBackground = "#ffffff";

            ResolvedEnabled = false;
            ResolvedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.resolve_call_disabled.svg");
            ResolvedBackground = "#ffffff";

            if (SidePanel == null || SidePanel.GetType() != typeof(IncidentDetailsInitial))
                SidePanel = new IncidentDetailsInitial(this);
        }

        /// <summary>
        /// Passes only when AssignedToID equals the active user's RecordId by exact, case-sensitive
        /// string comparison. Otherwise it shows a message and returns false.
        /// </summary>
        private bool CheckOwnership()
        {
            if (OwnedByID == StaticData.ActiveUser.RecordId)
            {
                return true;
            }
            else
            {
                Display.DisplayMessage("Attention",
                                       "You are not the owner of this incident\nPlease contact your RC if you\nneed this ticket to be reassigned",
                                       "OK");
                return false;
            }
        }

        /// <summary>
        /// Chained assignment: PendingDescription is set to empty first, then PendingReason
        /// receives the same empty string. Each setter writes its field and raises its own change
        /// event.
        /// </summary>
        private void ClearPendAndClosure()
        {
            PendingReason =
                PendingDescription = string.Empty;
        }

        /// <summary>
        /// In Progress layout: every step up to commenced shows selected. Only Pend and Resolve are
        /// enabled, the same condition on Status that CanPend and CanResolve require.
        /// </summary>
        private void Commence()
        {
            ClearPendAndClosure();
            AcceptSiteIsEnabled = false;
            AcceptSiteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_site_selected.svg");
            AcceptSiteBackground = "#142846";

            AcceptRemoteIsEnabled = false;
            AcceptRemoteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_remote_selected.svg");
            AcceptRemoteBackground = "#142846";

            DrivingIsEnabled = false;
            DrivingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.drive_to_site_selected.svg");
            DrivingBackground = "#142846";

            ArrivedEnabled = false;
            ArrivedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.arrived_on_site_selected.svg");
            ArrivedBackground = "#142846";

            CommencedEnabled = false;
            CommencedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.in_progress_selected.svg");
            CommencedBackground = "#142846";

            PendingEnabled = true;
            PendingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.pend_call.svg");
            PendingBackground = "#ffffff";

            ResolvedEnabled = true;
            ResolvedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.resolve_call.svg");
            ResolvedBackground = "#ffffff";

            if (SidePanel == null || SidePanel.GetType() != typeof(IncidentDetailsInitial))
                SidePanel = new IncidentDetailsInitial(this);
        }

        /// <summary>
        /// Drive to Site layout: only Arrive is enabled. It ends with Navigate, so the navigation
        /// prompt appears whenever SetStatus applies this layout, including at construction for a
        /// record already in Drive to Site.
        /// </summary>
        private void Drive()
        {
            ClearPendAndClosure();
            AcceptSiteIsEnabled = false;
            AcceptSiteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_site_selected.svg");
            AcceptSiteBackground = "#142846";

            AcceptRemoteIsEnabled = false;
            AcceptRemoteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_remote_selected.svg");
            AcceptRemoteBackground = "#142846";

            DrivingIsEnabled = false;
            DrivingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.drive_to_site_selected.svg");
            DrivingBackground = "#142846";

            ArrivedEnabled = true;
            ArrivedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.arrived_on_site.svg");
            ArrivedBackground = "#ffffff";

            CommencedEnabled = false;
            CommencedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.in_progress_disabled.svg");
            CommencedBackground = "#ffffff";

            PendingEnabled = false;
            PendingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.pend_call_disabled.svg");
            PendingBackground = "#ffffff";

            ResolvedEnabled = false;
            ResolvedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.resolve_call_disabled.svg");
            ResolvedBackground = "#ffffff";

            if (SidePanel == null || SidePanel.GetType() != typeof(IncidentDetailsInitial))
                SidePanel = new IncidentDetailsInitial(this);

            Navigate();
        }

        /// <summary>
        /// Posts a Yes/No prompt to the main thread and returns at once. On Yes, it reads Longitude
        /// and Latitude as stored strings and passes them, with a Placemark built from Address and
        /// City, to Navigation.StartNavigation. ConfigureAwait(false) after the alert lets that
        /// work continue off the main thread.
        /// </summary>
        private void Navigate()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await Application.Current.MainPage.DisplayAlert("Navigate?",
                                                                    "Would you like to start navigating to customers address",
                                                                    "Yes", "No").ConfigureAwait(false))
                {
                    var longitude = Incident.ReadFieldInformation("Longitude");
                    var latitude = Incident.ReadFieldInformation("Latitude");

                    var loc = new Placemark
                    {
                        Thoroughfare = Incident.ReadFieldInformation("Address"),
                        Locality = Incident.ReadFieldInformation("City")
                    };
                    await new Navigation(longitude, latitude, loc).StartNavigation();
                }
            });
        }

        /// <summary>
        /// Accept on Site layout: site shows selected and Drive is enabled. Remote stays enabled,
        /// so acceptRemote can still be tapped. Arrive, commence, pend and resolve are disabled.
        /// </summary>
        private void OnSite()
        {
            ClearPendAndClosure();
            AcceptSiteIsEnabled = false;
            AcceptSiteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_site_selected.svg");
            AcceptSiteBackground = "#142846";

            AcceptRemoteIsEnabled = true;
            AcceptRemoteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_remote.svg");
            AcceptRemoteBackground = "#ffffff";

            DrivingIsEnabled = true;
            DrivingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.drive_to_site.svg");
            DrivingBackground = "#ffffff";

            ArrivedEnabled = false;
            ArrivedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.arrived_on_site_disabled.svg");
            ArrivedBackground = "#ffffff";

            CommencedEnabled = false;
            CommencedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.in_progress_disabled.svg");
            CommencedBackground = "#ffffff";

            PendingEnabled = false;
            PendingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.pend_call_disabled.svg");
            PendingBackground = "#ffffff";

            ResolvedEnabled = false;
            // This one load passes the assembly that contains ImageResourceExtension as the
            // resource source. The other loads use the overload without an assembly.
            ResolvedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.resolve_call_disabled.svg",
                                                        typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            ResolvedBackground = "#ffffff";

            if (SidePanel == null || SidePanel.GetType() != typeof(IncidentDetailsInitial))
                SidePanel = new IncidentDetailsInitial(this);
        }

        /// <summary>
        /// Reached only from a pending tap; it leaves Status and the pending fields unchanged. Pend
        /// shows selected, while Commence and Resolve stay enabled, so either can still be tapped.
        /// The side panel becomes IncidentDetailsPending unless it already is one.
        /// </summary>
        private void PrePend()
        {
            AcceptSiteIsEnabled = false;
            AcceptSiteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_site_selected.svg");
            AcceptSiteBackground = "#142846";

            AcceptRemoteIsEnabled = false;
            AcceptRemoteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_remote_selected.svg");
            AcceptRemoteBackground = "#142846";

            DrivingIsEnabled = false;
            DrivingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.drive_to_site_selected.svg");
            DrivingBackground = "#142846";

            ArrivedEnabled = false;
            ArrivedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.arrived_on_site_selected.svg");
            ArrivedBackground = "#142846";

            CommencedEnabled = true;
            CommencedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.in_progress.svg");
            CommencedBackground = "#ffffff";

            PendingEnabled = false;
            PendingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.pend_call_selected.svg");
            PendingBackground = "#142846";

            ResolvedEnabled = true;
            ResolvedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.resolve_call.svg");
            ResolvedBackground = "#ffffff";

            if (SidePanel == null || SidePanel.GetType() != typeof(IncidentDetailsPending))
                SidePanel = new IncidentDetailsPending(this);
        }

        /// <summary>
        /// Resolve counterpart of PrePend: Resolve shows selected, while Commence and Pend stay
        /// enabled. The side panel becomes IncidentDetailsResolve unless it already is one, and
        /// Status is not changed here.
        /// </summary>
        private void PreResolve()
        {
            AcceptSiteIsEnabled = false;
            AcceptSiteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_site_selected.svg");
            AcceptSiteBackground = "#142846";

            AcceptRemoteIsEnabled = false;
            AcceptRemoteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_remote_selected.svg");
            AcceptRemoteBackground = "#142846";

            DrivingIsEnabled = false;
            DrivingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.drive_to_site_selected.svg");
            DrivingBackground = "#142846";

            ArrivedEnabled = false;
            ArrivedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.arrived_on_site_selected.svg");
            ArrivedBackground = "#142846";

            CommencedEnabled = true;
            CommencedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.in_progress.svg");
            CommencedBackground = "#ffffff";

            PendingEnabled = true;
            PendingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.pend_call.svg");
            PendingBackground = "#ffffff";

            ResolvedEnabled = false;
            ResolvedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.resolve_call_selected.svg");
            ResolvedBackground = "#142846";

            if (SidePanel == null || SidePanel.GetType() != typeof(IncidentDetailsResolve))
                SidePanel = new IncidentDetailsResolve(this);
        }

        /// <summary>
        /// Accept Remote layout: remote shows selected and site stays enabled. Drive and arrive are
        /// disabled, and Commence is enabled directly, so this path leaves out the travel steps.
        /// </summary>
        private void Remote()
        {
            ClearPendAndClosure();
            AcceptSiteIsEnabled = true;
            AcceptSiteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_site.svg");
            AcceptSiteBackground = "#ffffff";

            AcceptRemoteIsEnabled = false;
            AcceptRemoteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_remote_selected.svg");
            AcceptRemoteBackground = "#142846";

            DrivingIsEnabled = false;
            DrivingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.drive_to_site_disabled.svg");
            DrivingBackground = "#ffffff";

            ArrivedEnabled = false;
            ArrivedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.arrived_on_site_disabled.svg");
            ArrivedBackground = "#ffffff";

            CommencedEnabled = true;
            CommencedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.in_progress.svg");
            CommencedBackground = "#ffffff";

            PendingEnabled = false;
            PendingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.pend_call_disabled.svg");
            PendingBackground = "#ffffff";

            ResolvedEnabled = false;
            ResolvedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.resolve_call_disabled.svg");
            ResolvedBackground = "#ffffff";

            if (SidePanel == null || SidePanel.GetType() != typeof(IncidentDetailsInitial))
                SidePanel = new IncidentDetailsInitial(this);
        }

        /// <summary>
        /// Layout for both Resolved and Closed: every button shows its selected image on #142846,
        /// and every enabled flag is false. The side panel is IncidentDetailsResolve.
        /// </summary>
        private void Resolved()
        {
            AcceptSiteIsEnabled = false;
            AcceptSiteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_site_selected.svg");
            AcceptSiteBackground = "#142846";

            AcceptRemoteIsEnabled = false;
            AcceptRemoteImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.accept_remote_selected.svg");
            AcceptRemoteBackground = "#142846";

            DrivingIsEnabled = false;
            DrivingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.drive_to_site_selected.svg");
            DrivingBackground = "#142846";

            ArrivedEnabled = false;
            ArrivedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.arrived_on_site_selected.svg");
            ArrivedBackground = "#142846";

            CommencedEnabled = false;
            CommencedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.in_progress_selected.svg");
            CommencedBackground = "#142846";

            PendingEnabled = false;
            PendingImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.pend_call_selected.svg");
            PendingBackground = "#142846";

            ResolvedEnabled = false;
            ResolvedImage = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Incident.resolve_call_selected.svg");
            ResolvedBackground = "#142846";

            if (SidePanel == null || SidePanel.GetType() != typeof(IncidentDetailsResolve))
                SidePanel = new IncidentDetailsResolve(this);
        }

        #endregion

        #region private members

        /// <summary>
        /// Backing fields for the button state. Every layout method reached from SetStatus assigns
        /// all twenty-one button fields, so after the constructor none is left at its default.
        /// _dataChanged is written only through DataChanged.
        /// </summary>
        private string _acceptRemoteBackground;
        private bool _acceptRemoteEnabled;
        private SvgImageSource _acceptRemoteImage;
        private string _acceptSiteBackground;
        private bool _acceptSiteEnabled;
        private SvgImageSource _acceptSiteImage;
        private string _arrivedBackground;
        private SvgImageSource _arrivedImage;
        private bool _arriveEnabled;
        private string _commencedBackground;
        private bool _commencedEnabled;
        private SvgImageSource _commencedImage;
        private bool _dataChanged;
        private bool _driveEnabled;
        private string _drivingBackground;
        private SvgImageSource _drivingImage;
        private string _pendingBackground;
        private bool _pendingEnabled;
        private SvgImageSource _pendingImage;
        private string _resolvedBackground;
        private bool _resolvedEnabled;
        private SvgImageSource _resolvedImage;

        #endregion
    }
}
