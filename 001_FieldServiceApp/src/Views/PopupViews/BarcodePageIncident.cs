/*
 * Lets the user attach a configuration item to an incident, either by scanning its barcode or by
 * picking it through a manual search popup. A scan triggers OnScanResult, which pauses analysis
 * and looks the barcode up remotely in ProcessingCode. If an item is found, the user confirms, and
 * Add links it to the incident remotely and records the link in the local SQLite store.
 * ProcessingCode and Add share the overlay flags on RootPageViewModel.Instance: each shows the
 * busy overlay before its work and clears it in a finally block.
 */
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;
using System.Text;
using System.Threading.Tasks;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading;

namespace FieldServiceApp.Views.PopupViews
{
    /// <summary>
    /// Camera scanner view that is bound to one incident for its whole lifetime; every item found
    /// or picked is linked to that incident.
    /// </summary>
    public class BarcodePageIncident : ContentView
    {
        /// <summary>
        /// Scanner control; its IsAnalyzing flag is switched off during a lookup so the same
        /// barcode does not fire OnScanResult repeatedly.
        /// </summary>
        private readonly ZXingScannerView _zXing;
        private readonly ImageButton _flash;
        /// <summary>
        /// Incident supplied by the caller; its BusObId and BusObRecId identify the parent side of
        /// the link created in Add.
        /// </summary>
        private readonly ReadResponse _incident;

        public BarcodePageIncident(ReadResponse incident)
        {
            _incident = incident;

            // TryHarder makes the decoder spend more effort per frame, and AutoRotate lets it read
            // barcodes that are not held upright.
            var options = new MobileBarcodeScanningOptions()
            {
                AutoRotate = true,
                TryHarder = true
            };

            _zXing = new ZXingScannerView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "zxingScannerView",
                IsScanning = true,
                Options = options
            };

            // Scan results arrive through this handler, which starts the lookup-and-confirm flow.
            _zXing.OnScanResult += OnScanResult;

            var overlay = new ZXingDefaultOverlay
            {
                TopText = "Hold your phone up to the barcode",
                BottomText = "Scanning will happen automatically",
                ShowFlashButton = _zXing.IsTorchOn,
                AutomationId = "zxingDefaultOverlay",
            };

            // The overlay's own flash button toggles the torch directly and does not update the
            // _flash icon, unlike Flash_Clicked.
            overlay.FlashButtonClicked += (sender, e) =>
            {
                _zXing.IsTorchOn = !_zXing.IsTorchOn;
            };

            var manualEntry = new Button()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 50,
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                BorderColor = Color.White,
                CornerRadius = 25,
                BorderWidth = 1,
                Text = "Manual",
                WidthRequest = 100,
                Margin = new Thickness(0, 0, 0, 10)
            };

            var close = new Button()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 50,
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                BorderColor = Color.White,
                CornerRadius = 25,
                BorderWidth = 1,
                Text = "Cancel",
                WidthRequest = 100,
                Margin = new Thickness(0, 0, 0, 10)
            };

            // Starts with the flash-off icon; Flash_Clicked swaps it whenever the torch state
            // changes.
            _flash = new ImageButton()
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 45,
                WidthRequest = 45,
                BackgroundColor = Color.Transparent,
                Aspect = Aspect.AspectFit,
                Source = (ImageSource)new SvgImageResourceExtension { Source = "FieldServiceApp.Resources.Images.General.flash_off.svg" }.ProvideValue()
            };

            manualEntry.Clicked += Manual_Clicked;
            close.Clicked += Cancel_Clicked;
            _flash.Clicked += Flash_Clicked;

            // The scanner and the overlay share the grid's single cell, so the overlay draws on
            // top of the camera. The inner grid sits at the bottom and places Manual, Cancel and
            // flash in three equal columns.
            var barcodeScanner = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    _zXing,
                    overlay,
                    (new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.End,
                        RowDefinitions =
                        {
                            new RowDefinition()
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition(),
                            new ColumnDefinition(),
                            new ColumnDefinition()
                        },
                        Children =
                        {
                            { manualEntry, 0, 0 },
                            { close, 1, 0 },
                            { _flash, 2, 0 }
                        }
                    })
                }
            };

            BackgroundColor = Color.Black;
            Content = barcodeScanner;
        }

        private void Manual_Clicked(object sender, EventArgs e)
        {
            // Shows ManualSearchCI in the popup slot and hides the information screen behind it;
            // the lambda below reverses these three settings.
            RootPageViewModel.Instance.PopupVisible = true;
            RootPageViewModel.Instance.PopupScreen = new ManualSearchCI(true);
            RootPageViewModel.Instance.InformationScreenVisible = false;

            // ManualSearchCI is expected to send a ReadResponse with the message "CiFound"; a null
            // ReadResponse counts as no selection and only closes the popup.
            MessagingCenter.Subscribe<ReadResponse>(this, "CiFound", async (messageSender) =>
            {
                // Unsubscribes on the first delivery, so each Manual click handles exactly one
                // result and repeated clicks do not stack handlers.
                MessagingCenter.Unsubscribe<ReadResponse>(this, "CiFound");
                if (messageSender != null)
                {
                    var assetDetails = new StringBuilder();
                    assetDetails.AppendLine("Name: " + messageSender.Fields.SingleOrDefault(x => x.DisplayName == "FriendlyName")?.Value);
                    assetDetails.AppendLine("Type: " + messageSender.Fields.SingleOrDefault(x => x.DisplayName == "ConfigurationItemTypeName")?.Value);
                    assetDetails.AppendLine("Asset Tag: " + messageSender.Fields.SingleOrDefault(x => x.DisplayName == "AssetTag")?.Value);
                    assetDetails.AppendLine("Barcode: " + messageSender.Fields.SingleOrDefault(x => x.DisplayName == "Barcode")?.Value);

                    // Only a YES answer links the item; with NO, nothing is linked and execution
                    // falls through to restore the screens.
                    if (await Application.Current.MainPage.DisplayAlert($"Add item...", $"You want to add this asset to Service call: {_incident.BusObPublicId}", "YES", "NO"))
                    {
                        await Add(messageSender);
                    }
                }
                RootPageViewModel.Instance.PopupVisible = false;
                RootPageViewModel.Instance.PopupScreen = null;
                RootPageViewModel.Instance.InformationScreenVisible = true;
            });
        }

        /// <summary>
        /// Handles each decoded barcode. Analysis is resumed only when no item is found or an error
        /// occurs. After a successful lookup it stays paused, whether or not the user confirms.
        /// </summary>
        private async void OnScanResult(Result result)
        {
            try
            {
                _zXing.IsAnalyzing = false;

                // ConfigureAwait(false) lets the code after this await run off the UI thread, so
                // later UI changes are marshalled through Device.BeginInvokeOnMainThread.
                var configItem = await ProcessingCode(result.Text).ConfigureAwait(false);

                // Null covers both "no match" and a lookup that threw, because ProcessingCode
                // catches its own errors. After a failed lookup, the user sees "Lookup Error" and
                // then "Item not found".
                if (configItem == null)
                {
                    Display.DisplayMessage("Item not found", $"Unable to find scanned item {result.Text} in the database", "OK");
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _zXing.IsAnalyzing = true;
                    });
                    return;
                }

                // SingleOrDefault throws if two fields share a display name; that exception lands
                // in the catch below, which also resumes scanning.
                var assetDetails = new StringBuilder();
                assetDetails.AppendLine("Name: " + configItem.Fields.SingleOrDefault(x => x.DisplayName == "FriendlyName")?.Value);
                assetDetails.AppendLine("Type: " + configItem.Fields.SingleOrDefault(x => x.DisplayName == "ConfigurationItemTypeName")?.Value);
                assetDetails.AppendLine("Asset Tag: " + configItem.Fields.SingleOrDefault(x => x.DisplayName == "AssetTag")?.Value);
                assetDetails.AppendLine("Barcode: " + configItem.Fields.SingleOrDefault(x => x.DisplayName == "Barcode")?.Value);

                // The confirmation alert must be shown on the main thread because this code may be
                // running on a pool thread after the await.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (await Application.Current.MainPage.DisplayAlert($"Add item...", $"You want to add this asset to incident: {_incident.BusObPublicId}", "YES", "NO"))
                    {
                        await Add(configItem);
                    }
                });
            }
            catch (Exception ex)
            {
                // An empty message is shown if the exception carries none; scanning is then
                // re-enabled on the main thread so the user can try again.
                Display.DisplayMessage("Scanning Error", ex.Message ?? "", "OK");
                Device.BeginInvokeOnMainThread(() =>
                {
                    _zXing.IsAnalyzing = true;
                });
            }
        }

        /// <summary>
        /// Toggles the torch and picks the icon that matches the new state, so _flash always
        /// reflects IsTorchOn after a click.
        /// </summary>
        private void Flash_Clicked(object sender, EventArgs e)
        {
            _zXing.IsTorchOn = !_zXing.IsTorchOn;
            _flash.Source = (ImageSource)(_zXing.IsTorchOn ? new SvgImageResourceExtension { Source = "FieldServiceApp.Resources.Images.General.flash_on.svg" }.ProvideValue() : new SvgImageResourceExtension { Source = "FieldServiceApp.Resources.Images.General.flash_off.svg" }.ProvideValue());
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
            // Stops the camera before leaving, then refreshes the shared asset list and removes
            // this view from the information screen slot.
            _zXing.IsScanning = false;

            FieldServiceApp.Views.Assets.AssetList.StaticAssetList.GetAssets();
            RootPageViewModel.Instance.InformationScreenVisible = false;
            RootPageViewModel.Instance.InformationScreen = null;
        }

        /// <summary>
        /// Returns the first ConfigurationItem whose Barcode field equals the scanned text exactly,
        /// or null if there is no match or the lookup fails. The failure has already been shown to
        /// the user by then.
        /// </summary>
        private async Task<ReadResponse> ProcessingCode(string barcode)
        {
            // The result is set from inside the Task.Run lambda; it is read only after the task
            // has been awaited.
            ReadResponse result = null;
            RootPageViewModel.Instance.OverlayVisible = true;
            RootPageViewModel.Instance.ActivityVisible = true;
            RootPageViewModel.Instance.MessageVisible = true;
            RootPageViewModel.Instance.MessageValue = "Finding asset....";
            try
            {
                using (CancellationTokenSource tokenSource = new CancellationTokenSource())
                {
                    // The three API calls below are synchronous, so they run on a pool thread to
                    // keep the UI responsive while the busy overlay is shown.
                    var t = Task.Run(() =>
                    {
                        // The type id and schema are fetched on every scan. The schema supplies
                        // the FieldId of the field named "Barcode", which is needed to build the
                        // equality filter.
                        var summary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("ConfigurationItem", false);
                        var schema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(summary.BusObId, true, false);
                        var searchRequest = new SearchResultsRequest
                        {
                            BusObId = summary.BusObId,
                            IncludeAllFields = false,
                            IncludeSchema = false,
                            Filters = new List<FilterInfo>
                            {
                                new FilterInfo
                                {
                                    // If the schema has no field named "Barcode", FieldId is null
                                    // and the filter is sent with a null field id.
                                    FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "Barcode")?.FieldId,
                                    Operator = "eq",
                                    Value = barcode
                                }
                            }
                        };

                        var response = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchRequest, false);

                        // When several objects share the barcode, only the first one returned by
                        // the search is used.
                        if (response != null && response.BusinessObjects.Any())
                        {
                            result = response.BusinessObjects[0];
                        }
                    }, tokenSource.Token);

                    if (await Task.WhenAny(t).ConfigureAwait(false) != t)
                    {
                        tokenSource.Cancel();
                        t.Wait(tokenSource.Token);
                    }
                    // Awaiting t rethrows any exception from the lambda, so it reaches the catch
                    // below.
                    await t;
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Lookup Error", ex.Message ?? "", "OK");
            }
            finally
            {
                // Runs on success, failure and no match alike, so the busy overlay never stays on
                // screen after a lookup.
                RootPageViewModel.Instance.MessageValue = string.Empty;
                RootPageViewModel.Instance.OverlayVisible = false;
                RootPageViewModel.Instance.ActivityVisible = false;
                RootPageViewModel.Instance.MessageVisible = false;
            }

            return result;
        }

        /// <summary>
        /// Links ci to _incident on the server and then mirrors the link locally. Errors are shown
        /// as an alert and are not rethrown to the caller.
        /// </summary>
        private async Task Add(ReadResponse ci)
        {
            RootPageViewModel.Instance.OverlayVisible = true;
            RootPageViewModel.Instance.ActivityVisible = true;
            RootPageViewModel.Instance.MessageVisible = true;
            RootPageViewModel.Instance.MessageValue = "Adding asset....";

            try
            {
                using (CancellationTokenSource tokenSource = new CancellationTokenSource())
                {
                    var t = Task.Run(() =>
                    {
                        // The schema of the incident's business object type is needed to find the
                        // relationship id for the link.
                        var schema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(_incident.BusObId, true, false);
                        // The relationship is found by its display name. If it is missing, a null
                        // RelationshipId is passed to the link call.
                        var link = schema.Relationships.SingleOrDefault(x => x.DisplayName == "Incident Links Configuration Items");

                        // Links by record ids: the incident is the parent, and ci is the related
                        // object.
                        LanneviaBusinessObjectApi.Instance.BusinessObjectLinkRelatedBusinessObjectByRecIdV1(_incident.BusObId,
                            _incident.BusObRecId, link?.RelationshipId,
                            ci.BusObId, ci.BusObRecId, true);

                        // Runs only after the remote link call returns without throwing, so a
                        // server failure leaves the local store unchanged.
                        new SqlRelatedBusinessObject().StoreOrUpdateRelatedBusinessObject(_incident, ci);
                    }, tokenSource.Token);

                    if (await Task.WhenAny(t) != t)
                    {
                        tokenSource.Cancel();
                        t.Wait(tokenSource.Token);
                    }
                    await t;
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Error", ex.Message ?? "", "OK");
            }
            finally
            {
                // Clears the "Adding asset...." message and the busy overlay whether the link
                // succeeded or failed.
                RootPageViewModel.Instance.MessageValue = string.Empty;
                RootPageViewModel.Instance.OverlayVisible = false;
                RootPageViewModel.Instance.ActivityVisible = false;
                RootPageViewModel.Instance.MessageVisible = false;
            }
        }
    }
}
