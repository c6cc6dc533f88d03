/*
 * Shows a manual search form for configuration items. The user enters any of barcode, asset tag or
 * serial number, and Search checks connectivity, builds one "eq" filter per non-empty value and
 * runs an ad hoc search against the ConfigurationItem business object on a background task. While
 * it runs, the root view model hides the popup and shows an overlay with a busy message, which is
 * cleared afterwards on the main thread. The first matching record decides the result: for an
 * incident it is sent through MessagingCenter as "CiFound", otherwise its record id sets up the
 * main screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.PopupViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualSearchCI : ContentView
    {
        /// <summary>
        /// Set once by the constructor; chooses between publishing the found record as "CiFound"
        /// and loading it as the main object.
        /// </summary>
        private bool _forIncident;

        public string Barcode
        {
            get;
            set;
        }

        public string AssetTag
        {
            get;
            set;
        }

        public string Serial
        {
            get;
            set;
        }

        public ManualSearchCI(bool forIncident)
        {
            InitializeComponent();
            // Binding the view to itself lets the view's markup bindings resolve against Barcode,
            // AssetTag and Serial.
            this.BindingContext = this;
            _forIncident = forIncident;
        }

        private async void Search_OnClicked(object sender, EventArgs e)
        {
            if (!Connection.IsConnectivity())
            {
                Display.DisplayMessage("Connectivity Error", "Please reconnect to the internet and try again", "OK");
                return;
            }

            await ProcessingCode();
        }

        private async Task ProcessingCode()
        {
            // All three values must be checked here, because each filter below is added only for a
            // non-empty value, and an empty filter list would reach the search.
            if (string.IsNullOrEmpty(this.Barcode) && string.IsNullOrEmpty(this.AssetTag) &&
                string.IsNullOrEmpty(this.Serial))
            {
                Display.DisplayMessage("Search values", "No search values provided. Please provided at least one value to search!", "OK");
                return;
            }

            string objectId = null;
            FieldServiceApp.Helpers.Swagger.Model.SearchResultsResponse searchResults = null;
            // The popup is hidden for the duration of the search and is shown again only on the
            // not-found path below.
            RootPageViewModel.Instance.PopupVisible = false;
            RootPageViewModel.Instance.OverlayVisible = true;
            RootPageViewModel.Instance.ActivityVisible = true;
            RootPageViewModel.Instance.MessageVisible = true;
            RootPageViewModel.Instance.MessageValue = "Finding asset....";
            try
            {
                using (CancellationTokenSource tokenSource = new CancellationTokenSource())
                {
                    // The API calls run off the UI thread. They write objectId and searchResults,
                    // which are captured locals read after the task has been awaited.
                    Task t = Task.Run(() =>
                    {
                        var busObSummary =
                            LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("ConfigurationItem");

                        var schema =
                            LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(busObSummary.BusObId, true);

                        // Each field id comes from the schema by field name. SingleOrDefault
                        // yields null when no field has that name, and throws if several do. For
                        // example, if only Barcode is filled, the list holds one filter.
                        List<FieldServiceApp.Helpers.Swagger.Model.FilterInfo> filters =
                            new List<FieldServiceApp.Helpers.Swagger.Model.FilterInfo>();
                        if (!string.IsNullOrEmpty(this.Barcode))
                        {
                            filters.Add(new FieldServiceApp.Helpers.Swagger.Model.FilterInfo()
                            {
                                FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "Barcode")?.FieldId,
                                Operator = "eq",
                                Value = this.Barcode
                            });
                        }
                        if (!string.IsNullOrEmpty(this.AssetTag))
                        {
                            filters.Add(new FieldServiceApp.Helpers.Swagger.Model.FilterInfo()
                            {
                                FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "AssetTag")?.FieldId,
                                Operator = "eq",
                                Value = this.AssetTag
                            });
                        }
                        if (!string.IsNullOrEmpty(this.Serial))
                        {
                            filters.Add(new FieldServiceApp.Helpers.Swagger.Model.FilterInfo()
                            {
                                FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "SerialNumber")?.FieldId,
                                Operator = "eq",
                                Value = this.Serial
                            });
                        }

                        FieldServiceApp.Helpers.Swagger.Model.SearchResultsRequest request =
                            new FieldServiceApp.Helpers.Swagger.Model.SearchResultsRequest()
                            {
                                BusObId = busObSummary.BusObId,
                                IncludeAllFields = true,
                                IncludeSchema = false,
                                Filters = filters
                            };

                        searchResults =
                            LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(request);

                        // When several records match, only the first one's BusObRecId is kept and
                        // the rest are ignored.
                        if (searchResults != null && searchResults.BusinessObjects.Any())
                        {
                            objectId = searchResults.BusinessObjects[0].BusObRecId;
                        }
                    }, tokenSource.Token);

                    if (await Task.WhenAny(t).ConfigureAwait(false) != t)
                    {
                        tokenSource.Cancel();
                        t.Wait(tokenSource.Token);
                    }
                    // Awaiting the task rethrows any exception from the background work, so the
                    // catch below reports it.
                    await t;
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Lookup Error", ex.Message, "OK");
            }
            finally
            {
                // ConfigureAwait(false) above means this code may not resume on the UI thread, so
                // UI state changes are marshalled back to the main thread. Running them in finally
                // clears the overlay after both success and failure.
                Device.BeginInvokeOnMainThread(() =>
                {
                    RootPageViewModel.Instance.MessageValue = string.Empty;
                    RootPageViewModel.Instance.OverlayVisible = false;
                    RootPageViewModel.Instance.ActivityVisible = false;
                    RootPageViewModel.Instance.MessageVisible = false;
                });
            }

            // objectId stays null both when nothing matched and when the lookup threw. After an
            // error, the user therefore sees "Lookup Error" and then "Item not found".
            if (objectId == null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    RootPageViewModel.Instance.PopupVisible = true;
                });
                Display.DisplayMessage("Item not found", "Unable to find item in the database", "OK");
                return;
            }

            if (_forIncident)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (searchResults == null)
                    {
                        MessagingCenter.Send(searchResults, "CiFound");
                        return;
                    }

                    // Sends the first business object as the "CiFound" message, or null if there
                    // are no business objects.
                    MessagingCenter.Send(searchResults.BusinessObjects.Any()
                        ? searchResults.BusinessObjects[0]
                        : null, "CiFound");
                });

            }
            else
            {
                // Setting CI to main object
                SelectedObject.Instance.LanneviaObject.SetUpMainScreen(objectId);
            }

            // Clearing PopupScreen closes the search view after either branch has handed off the
            // record.
            Device.BeginInvokeOnMainThread(() =>
            {
                RootPageViewModel.Instance.PopupScreen = null;
            });
        }

        /// <summary>
        /// Dismisses the search without running it and switches the root page to the information
        /// screen.
        /// </summary>
        private void Close_OnTapped(object sender, EventArgs e)
        {
            RootPageViewModel.Instance.PopupVisible = false;
            RootPageViewModel.Instance.PopupScreen = null;
            RootPageViewModel.Instance.InformationScreenVisible = true;
        }
    }
}
