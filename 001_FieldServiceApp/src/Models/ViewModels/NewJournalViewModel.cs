/*
 * Holds the editing state for a journal attached to a parent record. Each editable property reads
 * a named field from the journal response and writes back through SetFieldInformation, ignoring
 * its result, then raises change notification, so the journal object itself holds the form's
 * state. Defaults are filled in when first needed: the author comes from the active user on first
 * read, and an empty creation time shows the current time. The parent record supplies the
 * relationship used to link the journal, and closing returns the side panel to the parent's
 * journal list.
 */
using System;
using System.Globalization;
using System.Linq;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Views.Journal;
using Xamarin.Forms;

namespace FieldServiceApp.Models.ViewModels
{
    public class NewJournalViewModel : ViewModelBase
    {
        /// <summary>
        /// The journal being edited; every field property reads and writes it.
        /// </summary>
        public readonly ReadResponse Journal;
        /// <summary>
        /// The parent record the journal belongs to.
        /// </summary>
        public readonly ReadResponse ReadResponse;
        private readonly ViewModelBase _viewModelBase;

        public NewJournalViewModel(ReadResponse readResponse, ReadResponse journal, ViewModelBase viewModelBase)
        {
            Journal = journal;
            _viewModelBase = viewModelBase;
            ReadResponse = readResponse;
        }

        public string CreatedBy
        {
            get
            {
                // Reading this property has a side effect. An empty author is filled with the
                // active user's FullName and written into the journal, so the default is stored as
                // soon as the view first binds.
                if (string.IsNullOrEmpty(Journal.ReadFieldInformation("CreatedBy")))
                    _ = Journal.SetFieldInformation(StaticData.ActiveUser.ReadFieldInformation("FullName"), "CreatedBy", false);
                
                return Journal.ReadFieldInformation("CreatedBy");
            }
            set
            {
                _ = Journal.SetFieldInformation(value, "CreatedBy", false);
                OnPropertyChanged("CreatedBy");
            }
        }
        
        public string CreatedByID
        {
            get => Journal.ReadFieldInformation("CreatedByID");
            set
            {
                _ = Journal.SetFieldInformation(value, "CreatedByID", false);
                OnPropertyChanged("CreatedByID");
            }
        }
        
        public DateTime CreatedDateTime
        {
            get
            {
                string createdDateTime = Journal.ReadFieldInformation("CreatedDateTime");

                // An empty field shows the current time but is not written back, so the journal
                // stays empty until the setter runs. Non-empty text that does not parse in the
                // service culture makes DateTime.Parse throw.
                return !string.IsNullOrEmpty(createdDateTime) ? DateTime.Parse(createdDateTime, CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)) : DateTime.Now;
            }
            set
            {
                // Formats with the same service culture the getter parses with, so a stored value
                // reads back as the same moment, down to the second.
                _ = Journal.SetFieldInformation(value.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "CreatedDateTime", false);
                OnPropertyChanged("CreatedDateTime");
            }
        }

        public string Details
        {
            get => Journal.ReadFieldInformation("Details");
            set
            {
                _ = Journal.SetFieldInformation(value, "Details", false);
                OnPropertyChanged("Details");
            }
        }

        public double HeaderFontSize => Device.Idiom != TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label));
        public double ImageSize => Device.Idiom != TargetIdiom.Phone ? 35 : 30;

        public string JournalTypeID
        {
            get => Journal.ReadFieldInformation("JournalTypeID");
            set
            {
                _ = Journal.SetFieldInformation(value, "JournalTypeID", false);
                OnPropertyChanged("JournalTypeID");
            }
        }
        
        public string JournalTypeName
        {
            get => Journal.ReadFieldInformation("JournalTypeName");
            set
            {
                _ = Journal.SetFieldInformation(value, "JournalTypeName", false);
                OnPropertyChanged("JournalTypeName");
            }
        }
        
        public bool MarkedAsRead
        {
            get
            {
                string markedAsRead = Journal.ReadFieldInformation("MarkedAsRead");

                // An empty value reads as false. Any other text must be a Boolean string, or
                // bool.Parse throws.
                return !string.IsNullOrEmpty(markedAsRead) && bool.Parse(markedAsRead);
            }
            set
            {
                // bool.ToString writes "True" or "False", both of which the getter's bool.Parse
                // accepts.
                _ = Journal.SetFieldInformation(value.ToString(), "MarkedAsRead", false);
                OnPropertyChanged("MarkedAsRead");
            }
        }

        public string OwnedBy
        {
            get => Journal.ReadFieldInformation("OwnedBy");
            set
            {
                _ = Journal.SetFieldInformation(value, "OwnedBy", false);
                OnPropertyChanged("OwnedBy");
            }
        }
        
        public string OwnedByID
        {
            get => Journal.ReadFieldInformation("OwnedByID");
            set
            {
                _ = Journal.SetFieldInformation(value, "OwnedByID", false);
                OnPropertyChanged("OwnedByID");
            }
        }
        
        public string OwnedByTeam
        {
            get => Journal.ReadFieldInformation("OwnedByTeam");
            set
            {
                _ = Journal.SetFieldInformation(value, "OwnedByTeam", false);
                OnPropertyChanged("OwnedByTeam");
            }
        }
        
        public string OwnedByTeamID
        {
            get => Journal.ReadFieldInformation("OwnedByTeamID");
            set
            {
                _ = Journal.SetFieldInformation(value, "OwnedByTeamID", false);
                OnPropertyChanged("OwnedByTeamID");
            }
        }
        
        public string ParentRecID
        {
            get => Journal.ReadFieldInformation("ParentRecID");
            set
            {
                _ = Journal.SetFieldInformation(value, "ParentRecID", false);
                OnPropertyChanged("ParentRecID");
            }
        }
        
        public string ParentTypeID
        {
            get => Journal.ReadFieldInformation("ParentTypeID");
            set
            {
                _ = Journal.SetFieldInformation(value, "ParentTypeID", false);
                OnPropertyChanged("ParentTypeID");
            }
        }
        
        public string Priority
        {
            get => Journal.ReadFieldInformation("Priority");
            set
            {
                _ = Journal.SetFieldInformation(value, "Priority", false);
                OnPropertyChanged("Priority");
            }
        }
        
        public bool PullDownImageVisible => Device.RuntimePlatform != "UWP";
        
        public string QuickJournal
        {
            get => Journal.ReadFieldInformation("QuickJournal");
            set
            {
                _ = Journal.SetFieldInformation(value, "QuickJournal", false);
                OnPropertyChanged("QuickJournal");
            }
        }

        public string RelationshipId {
            get
            {
                // Gets the parent's type name from its summary, for example "Incident".
                var objectType = new SqlSummaries().GetLanneviaSummaryByBusObId(ReadResponse.BusObId).Name;

                // Picks the single relationship in the parent's schema whose display name matches.
                // More than one match throws, and no match gives null.
                return new SqlSchemaResponse().GetSchemaResponseByBusObId(ReadResponse.BusObId)
                    .Relationships.SingleOrDefault(x => x.DisplayName == RelationshipName(objectType))?.RelationshipId;
            }
        }
        /// <summary>
        /// Maps a parent type name to the display name of its journal relationship. Only "Incident"
        /// is handled: it gives "Incident Owns Journals". Any other type gives an empty string, so
        /// RelationshipId finds a relationship only if one has an empty display name.
        /// </summary>
        public static string RelationshipName( string objectType)
        {
            switch(objectType)
            {
                case "Incident":
                    return "Incident Owns Journals";

                default:
                    return string.Empty;
            }
        }
        
        public bool ShowInSelfService
        {
            get
            {
                string showInSelfService = Journal.ReadFieldInformation("ShowInSelfService");

                // Uses the same empty-means-false rule as MarkedAsRead.
                return !string.IsNullOrEmpty(showInSelfService) && bool.Parse(showInSelfService);
            }
            set
            {
                _ = Journal.SetFieldInformation(value.ToString(), "ShowInSelfService", false);
                OnPropertyChanged("ShowInSelfService");
            }
        }

        public double SmallFontSize => Device.Idiom != TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label));

        /// <summary>
        /// A new Command is created on each read.
        /// </summary>
        public Command TappedCloseCommand => new Command(CloseTapped);

        public void CloseTapped()
        {
            // Rebuilds the journal list for the parent record and shows it in the shared side
            // panel, which leaves this editor.
            _viewModelBase.SidePanel = new JournalList(ReadResponse, _viewModelBase);
        }

    }
}
