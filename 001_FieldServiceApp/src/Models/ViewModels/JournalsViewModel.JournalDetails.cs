/*
 * Shows the details of one journal entry that is linked to a parent record. The constructor finds
 * the journal as a related business object of that parent. After that, each field property reads a
 * named field from the journal every time it is accessed. Date properties parse with the active
 * service culture and fall back to default values instead of throwing. Idiom-dependent properties
 * size the layout, and the close command puts the shared side panel back to the same parent's
 * journal list.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.Journals;
using FieldServiceApp.Views.Journal;
using Xamarin.Forms;

namespace FieldServiceApp.Models.ViewModels
{
    public partial class JournalsViewModel : ViewModelBase
    {
        /// <summary>
        /// Parent record, kept so that closing can rebuild the journal list for it.
        /// </summary>
        private readonly ReadResponse _parentReadResponse;
        /// <summary>
        /// The journal itself. Every field getter below reads from it, so it must be non-null after
        /// construction.
        /// </summary>
        private readonly RelatedBusinessResponse _readResponse;
        /// <summary>
        /// Owner of the side panel that CloseTapped replaces.
        /// </summary>
        private readonly ViewModelBase _viewModelBase;

        public JournalsViewModel(ReadResponse readResponse, ViewModelBase viewModelBase, string busObRecId)
        {
            _parentReadResponse = readResponse;
            _viewModelBase = viewModelBase;
            // Looks up the journal using the parent's BusObRecId and the journal's own busObRecId.
            // readResponse must be non-null here, because its BusObRecId is read straight away.
            _readResponse = new SqlRelatedBusinessObject().GetRelatedBusinessObjectsByParentBusObRecIdAndBusObRecId(_parentReadResponse.BusObRecId, busObRecId);
        }

        public string Label1 => "Type";
        public string Label2 => "Date";
        public string Label3 => "Create By";
        public string Label4 => "Details";
        
        private ObservableCollection<JournalListItem> _journals;

        public ObservableCollection<JournalListItem> Journals
        {
            get => _journals;
            set
            {
                _journals = value;
                OnPropertyChanged("Journals");
            }
        }

        public string ChatConversation => _readResponse.ReadFieldInformation("ChatConversation");
        public string ChatEventDetails => _readResponse.ReadFieldInformation("ChatEventDetails");
        public string CreatedBy => _readResponse.ReadFieldInformation("CreatedBy");
        public DateTime CreatedDateTime {
            get
            {
                // An empty or missing field gives default(DateTime), the minimum DateTime, instead
                // of a parse error.
                if(string.IsNullOrEmpty(_readResponse.ReadFieldInformation("CreatedDateTime")))
                   return default(DateTime);
                
               // Parses in the culture set for the active service, so day and month order follow
               // that culture. Text that cannot be parsed also falls back to default(DateTime).
               if (!DateTime.TryParse(_readResponse.ReadFieldInformation("CreatedDateTime"), CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var createdDateTime)) 
                   return default(DateTime);
               
               return createdDateTime;
           }
        }
        public string Details {
            get
            {
                // When a quote exists it goes above the details with a blank line between them, so
                // Quote "Q" and Details "D" give "Q\n\nD".
                if (!string.IsNullOrEmpty(Quote))
                    return Quote + "\n\n" + _readResponse.ReadFieldInformation("Details");

                return _readResponse.ReadFieldInformation("Details");
            }
        }

        public double HeaderFontSize => Device.Idiom != TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label));
        public double ImageSize => Device.Idiom != TargetIdiom.Phone ? 35 : 30;
        /// <summary>
        /// Phones get a fixed 9-point column font instead of a named size.
        /// </summary>
        public double ColumnFontSize => Device.Idiom != TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : 9.0;
        public bool PhoneVisibility => Device.Idiom != TargetIdiom.Phone;

        public bool MarkedAsRead {
            get {
                var markedAsRead = _readResponse.ReadFieldInformation("MarkedAsRead");
                // An empty value means false. Any other text goes to bool.Parse, which accepts
                // only true or false (ignoring case and surrounding whitespace) and throws on
                // anything else.
                return !string.IsNullOrEmpty(markedAsRead) && bool.Parse(markedAsRead);
            }
        }
        public string Username => _readResponse.ReadFieldInformation("Username");
        public string ActivityType => _readResponse.ReadFieldInformation("ActivityType");
        public string ActivityCreatedDateTime
        {
            get
            {
                // Joins the two fields as date:time and requires this exact pattern. For example,
                // ActivityTime "0930" is read as hour 09, minute 30. If either part is missing or
                // malformed, the whole parse fails.
                if (!DateTime.TryParseExact(_readResponse.ReadFieldInformation("ActivityDate") + ":" +_readResponse.ReadFieldInformation("ActivityTime"), "yyyy/MM/dd:HHmm", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var createdDateTime))
                {
                    // On failure the minimum DateTime is formatted, so the view shows midnight of
                    // year 1 instead of an error.
                    return new DateTime().ToString("hh:mm tt dd/MM/yyyy", CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));

                }

                // The output pattern puts the time before the date. Its "/" separators are
                // replaced by the service culture's date separator.
                return createdDateTime.ToString("hh:mm tt dd/MM/yyyy", CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));
            }
        }
        public string Notes => _readResponse.ReadFieldInformation("Notes");
        public string Priority  => _readResponse.ReadFieldInformation("Priority");
        public string QuickJournal => _readResponse.ReadFieldInformation("QuickJournal");
        public string Quote => _readResponse.ReadFieldInformation("Quote");
        public string RequestType => _readResponse.ReadFieldInformation("RequestType");
        public bool ShowInSelfService {
            get {
                var showInSelfService = _readResponse.ReadFieldInformation("ShowInSelfService");
                // Uses the same empty-means-false rule as MarkedAsRead.
                return !string.IsNullOrEmpty(showInSelfService) && bool.Parse(showInSelfService);
            }
        }

        public double SmallFontSize => Device.Idiom != TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label));
        
        
        /// <summary>
        /// A new Command is created on each read of this property.
        /// </summary>
        public Command TappedCloseCommand => new Command(CloseTapped);

        private void CloseTapped()
        {
            // Setting SidePanel goes back to the journal list for the same parent record.
            _viewModelBase.SidePanel = new JournalList(_parentReadResponse, _viewModelBase);
        }

    }
}
