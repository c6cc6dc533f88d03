/*
 * Loads configuration-item (asset) records from the Lannevia business object service and turns
 * them into main-screen list rows or a detail popup. GetObjects looks up the ConfigurationItem
 * summary and schema, maps field names to field ids, and runs an ad-hoc search limited to the
 * active user's customer record. Each hit is converted through CreateListItem. SetUpMainScreen
 * fetches one configuration item by record id and retypes it to its group's business object id. It
 * then gathers the allowed statuses for its type through GetCiStatus, loads the owning customer,
 * and shows a ConfigItemPopup through the shared RootPageViewModel. Both entry points check
 * connectivity before any service call.
 */
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views.PopupViews;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace FieldServiceApp.Models.LanneviaBusinessObjects
{
    /// <summary>
    /// Lannevia object type for configuration items; it overrides SetUpMainScreen and GetObjects
    /// and keeps the base no-op UpdateObjects.
    /// </summary>
    public class Asset : LanneviaObjects
    {
        public override ContentView SetUpMainScreen(string recId)
        {
            // Without connectivity nothing is fetched and no popup is shown.
            if (!Connection.IsConnectivity()) return null;

            var configItemSummary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("ConfigurationItem", false);
            var configItem = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(configItemSummary.BusObId, recId, false);
            // The record is read with the generic ConfigurationItem id. Its BusObId is then
            // replaced by the id of the group summary whose display name matches the record's
            // ConfigurationItemTypeName, so the popup receives the specific CI type.
            configItem.BusObId = configItemSummary.GroupSummaries.SingleOrDefault(x =>
                x.DisplayName == configItem.ReadFieldInformation("ConfigurationItemTypeName"))!.BusObId;
            var ciStatus = GetCiStatus(configItem.ReadFieldInformation("ConfigurationItemTypeName"));

            var customerSummary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("Customer", false);
            // The customer is found by the item's PrimaryUserRecID, the same field GetObjects
            // filters on.
            var customer =
                LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(customerSummary.BusObId,
                configItem.ReadFieldInformation("PrimaryUserRecID"), false);

            // The popup is shown by setting the shared view model's information screen; the method
            // returns null on this path as well.
            RootPageViewModel.Instance.InformationScreenVisible = true;
            RootPageViewModel.Instance.InformationScreen = new ConfigItemPopup(configItem, customer, null, ciStatus, false);

            return null;
        }

        /// <summary>
        /// Returns the CIStatus records whose CIType equals the given type name, as record id and
        /// Status pairs, or an empty list when the CIStatus summary or schema cannot be read.
        /// </summary>
        private List<ConfigItemPopup.CiStatus> GetCiStatus(string configurationItemTypeName)
        {
            var statusListSummary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("CIStatus", true);
            if (statusListSummary == null) return new List<ConfigItemPopup.CiStatus>();

            var schema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(statusListSummary.BusObId, true);
            if (schema == null) return new List<ConfigItemPopup.CiStatus>();

            // Field and filter ids are resolved by name from the schema, so the request returns
            // only Status and matches CIType with eq against the type name.
            SearchResultsRequest ciStatusSearch = new SearchResultsRequest
            {
                BusObId = statusListSummary.BusObId,
                Fields = new List<string>
                    {
                        schema?.FieldDefinitions.SingleOrDefault(x => x.Name == "Status")?.FieldId
                    },
                Filters = new List<FilterInfo>
                    {
                        new FilterInfo
                        {
                            FieldId = schema?.FieldDefinitions.SingleOrDefault(x => x.Name == "CIType")?.FieldId,
                            Operator = "eq",
                            Value = configurationItemTypeName
                        },
                    },
                IncludeSchema = false,
                IncludeAllFields = false
            };
            var ciStatus = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(ciStatusSearch);

            // Each search hit becomes one CiStatus, in the order the search returns them.
            return ciStatus.BusinessObjects.Select(statusListBusinessObject =>
                new ConfigItemPopup.CiStatus
                {
                    BusObRecId = statusListBusinessObject.BusObRecId,
                    Status = statusListBusinessObject.ReadFieldInformation("Status")
                }).ToList();
        }

        /// <summary>
        /// selectedIndex is not used; the list is built from the current user's assets in every
        /// case.
        /// </summary>
        public override List<MainScreenItemModel> GetObjects(int selectedIndex)
        {
            if (!Connection.IsConnectivity()) {
                Display.DisplayMessage("No connection", "Assets can only been managed with active connectivity", "OK");
                return new List<MainScreenItemModel>();
            }

            var configItemSummary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("ConfigurationItem", false);
            if (configItemSummary == null) return new List<MainScreenItemModel>();

            var schema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(configItemSummary.BusObId);
            // Only configuration items whose PrimaryUserRecID equals the active user's
            // CustomerRecID match.
            List<FilterInfo> filters = new List<FilterInfo>
            {
                new FilterInfo {FieldId = schema?.FieldDefinitions.SingleOrDefault(x => x.Name == "PrimaryUserRecID")?.FieldId, Operator = "eq", Value = StaticData.ActiveUser.ReadFieldInformation("CustomerRecID")},
            };
            // These seven ids name exactly the fields CreateListItem reads, because the search
            // below sets IncludeAllFields to false.
            List<string> fields = new List<string>
                {
                    schema?.FieldDefinitions.SingleOrDefault(x => x.Name == "FriendlyName")?.FieldId,
                    schema?.FieldDefinitions.SingleOrDefault(x => x.Name == "Barcode")?.FieldId,
                    schema?.FieldDefinitions.SingleOrDefault(x => x.Name == "AssetTag")?.FieldId,
                    schema?.FieldDefinitions.SingleOrDefault(x => x.Name == "ConfigurationItemTypeName")?.FieldId,
                    schema?.FieldDefinitions.SingleOrDefault(x => x.Name == "ConfigurationItemTypeID")?.FieldId,
                    schema?.FieldDefinitions.SingleOrDefault(x => x.Name == "Status")?.FieldId,
                    schema?.FieldDefinitions.SingleOrDefault(x => x.Name == "LastModifiedDateTime")?.FieldId
                };

            // One page of at most 500 results is requested, and no further pages are fetched.
            SearchResultsRequest search = new SearchResultsRequest
            {
                BusObId = configItemSummary.BusObId,
                IncludeAllFields = false,
                Filters = filters,
                PageSize = 500,
                IncludeSchema = false,
                Fields = fields
            };
            var assetRequestList = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(search);

            var listItems = new List<MainScreenItemModel>();
            // A null result or a result with no hits leaves the list empty.
            if (assetRequestList != null && assetRequestList.BusinessObjects.Any())
                listItems.AddRange(assetRequestList.BusinessObjects.Select(CreateListItem));

            return listItems;
        }

        /// <summary>
        /// Maps one search row to a list item, with Status used both as text and, through
        /// BusinessObjectStatus.StatusIcon with the "Asset" category, as the icon.
        /// </summary>
        public static MainScreenItemModel CreateListItem(ReadResponse readResponse)
        {
            // LastModifiedDateTime is parsed with the service's CSM culture and RoundtripKind. If
            // parsing fails, Label2 gets DateTime's default value. Barcode and AssetTag are each
            // prefixed with a newline character.
            return new MainScreenItemModel
            {
                Label1 = readResponse.ReadFieldInformation("FriendlyName"),
                Label2 = DateTime.TryParse(readResponse.ReadFieldInformation("LastModifiedDateTime"), CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture),
                    DateTimeStyles.RoundtripKind, out var time) ? time : new DateTime(),
                Label3 = readResponse.ReadFieldInformation("ConfigurationItemTypeName"),
                Label4 = '\n' + readResponse.ReadFieldInformation("Barcode"),
                Label5 = '\n' + readResponse.ReadFieldInformation("AssetTag"),
                Icon = BusinessObjectStatus.StatusIcon(readResponse.ReadFieldInformation("Status"), "Asset"),
                BusObRecId = readResponse.BusObRecId,
                BusObId = readResponse.BusObId,
                Status = readResponse.ReadFieldInformation("Status")
            };
        }
    }
}
