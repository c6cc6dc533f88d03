/*
 * Lists the configuration items (assets) linked to a parent record and lets the user open or link
 * them. The constructor builds an AssetViewModel as binding context and starts GetAssets.
 * GetAssets reads locally stored related objects off the UI thread and hands the mapped rows to
 * the view model on the main thread. Opening an asset needs a connection: the customer and CI
 * statuses come from the API singletons and are shown in a ConfigItemPopup. Linking opens a
 * barcode screen, and closing rebuilds the main screen for the same parent record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views.PopupViews;
using static FieldServiceApp.Views.PopupViews.ConfigItemPopup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Assets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssetList : ContentView
    {
        /// <summary>
        /// Parent record whose BusObRecId keys every local lookup here and the close navigation.
        /// </summary>
        private readonly ReadResponse _readResponse;
        /// <summary>
        /// Stored as the base type; Handle_ItemSelected casts it to IncidentViewModel, so any other
        /// view model makes selection fail into its catch.
        /// </summary>
        private readonly ViewModelBase _viewModelBase;
        /// <summary>
        /// Refers to the most recently constructed AssetList; each constructor run overwrites it.
        /// </summary>
        public static AssetList StaticAssetList;
        readonly AssetViewModel _viewModel;

        public AssetList(ReadResponse readResponse, ViewModelBase viewModelBase)
        {
            InitializeComponent();
            // The view model is assigned before GetAssets runs, so the later Assets assignment has
            // a target.
            BindingContext = _viewModel = new AssetViewModel(readResponse, viewModelBase, readResponse.BusObRecId);
            _readResponse = readResponse;
            _viewModelBase = viewModelBase;
            // async void, so the constructor does not wait; the list fills in later, and load
            // errors are caught inside GetAssets.
            GetAssets();
            StaticAssetList = this;
        }

        public async void GetAssets()
        {
            try
            {
                using (var tokenSource = new CancellationTokenSource())
                {
                    var assetList = new List<AssetListItem>();
                    // The background task appends to assetList, which is read only after the task
                    // has finished.
                    var task = Task.Run(() =>
                    {
                        var configurationItemSummary = new SqlSummaries().GetLanneviaSummaryByName("ConfigurationItem");
                        // Each group summary is one business object type; related records of the
                        // parent are fetched per type and concatenated in group order.
                        foreach (var bo in configurationItemSummary.GroupSummaries)
                        {
                            var relatedObjects = new SqlRelatedBusinessObject().GetRelatedBusinessObjectsListByParentBusObRecIdAndBusObId(_readResponse.BusObRecId, bo.BusObId);
                            if (relatedObjects != null && relatedObjects.Any())
                            {
                                assetList.AddRange(CreateAssetList(relatedObjects));
                            }
                        }
                    }, tokenSource.Token);
                    // With a single task, WhenAny completes when the load does;
                    // ConfigureAwait(false) may resume off the UI thread, hence the marshal below.
                    if (await Task.WhenAny(task).ConfigureAwait(false) == task)
                    {
                        // A new collection replaces the old one instead of adding rows, so a
                        // repeat call does not duplicate entries.
                        Device.BeginInvokeOnMainThread(() => _viewModel.Assets = new System.Collections.ObjectModel.ObservableCollection<AssetListItem>(assetList));
                    }
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Assets error", "Unable to retrieve Journals\n"+ ex.Message, "OK");
            }
        }

        private static IEnumerable<AssetListItem> CreateAssetList(IEnumerable<RelatedBusinessResponse> readResponses)
        {
            // Null entries are dropped; each display field is read by name from the record's
            // Fields.
            return readResponses.Where(readResponse => readResponse != null).Select(readResponse => new AssetListItem()
            {
                BusObRecId = readResponse.BusObRecId,
                BusObId = readResponse.BusObId,
                FriendlyName = readResponse.ReadFieldInformation("FriendlyName"),
                ConfigurationItemTypeName = readResponse.ReadFieldInformation("ConfigurationItemTypeName"),
                Barcode = readResponse.ReadFieldInformation("Barcode"),
                AssetTag = readResponse.ReadFieldInformation("AssetTag")
            }).ToList();
        }

        /// <summary>
        /// Needs connectivity because the customer and CI status lookups below go to the API.
        /// </summary>
        private void Handle_ItemSelected(object sender, EventArgs e)
        {
            if (!Connection.IsConnectivity())
            {
                Display.DisplayMessage("Connection error", "Can only view the asset when there is a valid connection", "OK");
                return;
            }
            try
            {
                // Looks up the full stored record from the parent id and the selected row's id;
                // SelectedItem is assumed to be an AssetListItem.
                var associatedBusinessObject = new SqlRelatedBusinessObject().GetRelatedBusinessObjectsByParentBusObRecIdAndBusObRecId(_readResponse.BusObRecId, ((AssetListItem)AssetListView.SelectedItem).BusObRecId);
                ReadResponse readResponse = new ReadResponse()
                {
                    BusObRecId = associatedBusinessObject.BusObRecId,
                    BusObId = associatedBusinessObject.BusObId,
                    BusObPublicId = associatedBusinessObject.BusObPublicId,
                    Fields = associatedBusinessObject.Fields,
                };
                var incidentViewModel = (IncidentViewModel)_viewModelBase;
                var customerSummary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("Customer", false);
                // The owning customer is fetched using the asset's PrimaryUserRecID field as
                // record id.
                var customerReadResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(customerSummary.BusObId, associatedBusinessObject.ReadFieldInformation("PrimaryUserRecID"), false);
                var ciStatuses = GetCiStatus(associatedBusinessObject.ReadFieldInformation("ConfigurationItemTypeName"));
                RootPageViewModel.Instance.InformationScreenVisible = true;
                RootPageViewModel.Instance.InformationScreen = new ConfigItemPopup(readResponse, customerReadResponse, incidentViewModel.Incident, ciStatuses, true);
            }
            catch (Exception exception)
            {
                // Shows the whole exception text, stack included.
                Display.DisplayMessage("Asset Error", string.Format("{0}", exception), "OK");
            }
        }

        /// <summary>
        /// Returns the statuses allowed for one CI type, or an empty list if the CIStatus type or
        /// its schema is missing.
        /// </summary>
        private List<CiStatus> GetCiStatus(string configurationItemTypeName)
        {
            var cIStatusSummary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("CIStatus", true);
            if (cIStatusSummary == null) return new List<CiStatus>();
            var schemaReadResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(cIStatusSummary.BusObId, true, false);
            if (schemaReadResponse == null)
            {
                return new List<CiStatus>();
            }
            // Requests only the Status field of CIStatus rows whose CIType equals the given type
            // name. A missing field name gives a null FieldId, while a duplicate name makes
            // SingleOrDefault throw. For example, passing "Printer" returns one CiStatus per
            // matching row, holding its record id and Status value.
            var searchResultsRequest = new SearchResultsRequest()
            {
                BusObId = cIStatusSummary.BusObId,
                Fields = new List<string>
                {
                    schemaReadResponse?.FieldDefinitions.SingleOrDefault(x => x.Name == "Status")?.FieldId
                },
                Filters = new List<FilterInfo>
                {
                    new FilterInfo
                    {
                        FieldId = schemaReadResponse?.FieldDefinitions.SingleOrDefault(x => x.Name == "CIType")?.FieldId,
                        Operator = "eq",
                        Value = configurationItemTypeName
                    }
                },
                IncludeSchema = false,
                IncludeAllFields = false
            };
            var listCiStatuses = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchResultsRequest, true);
            return listCiStatuses.BusinessObjects.Select(statusListBusinessObject => new CiStatus
            {
                BusObRecId = statusListBusinessObject.BusObRecId,
                Status = statusListBusinessObject.ReadFieldInformation("Status")
            }).ToList();
        }

        /// <summary>
        /// Linking works only online; the barcode screen receives the parent record to link
        /// against.
        /// </summary>
        private void LinkNewAsset(object sender, EventArgs e)
        {
            if (!Connection.IsConnectivity())
            {
                Display.DisplayMessage("Connection error", "Can only add assets when there is a valid connection", "OK");
                return;
            }
            RootPageViewModel.Instance.InformationScreenVisible = true;
            RootPageViewModel.Instance.InformationScreen = new BarcodePageIncident(_readResponse);
        }

        private void CloseAssetScreen(object sender, EventArgs eventArgs)
        {
            // Closing replaces the root ParentPage with a freshly built main screen for the same
            // parent record.
            RootPageViewModel.Instance.ParentPage = SelectedObject.Instance.LanneviaObject.SetUpMainScreen(_readResponse.BusObRecId);
        }
    }
}
