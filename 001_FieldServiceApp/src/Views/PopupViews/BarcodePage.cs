/*
 * Shows a full-screen camera barcode scanner with Manual, Cancel and torch buttons, and turns a
 * scanned code into a configuration item record id. A scan pauses analysis and calls
 * ProcessingCode. ProcessingCode shows a busy overlay and runs three Lannevia calls on a worker
 * thread: summary, schema, then a search on the Barcode field. It returns the first matching
 * record id, or null. A found id goes to SelectedObject's main screen setup. A miss or an error
 * shows a message and turns analysis back on, so the user can scan again.
 */
using System.Linq;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace FieldServiceApp.Views.PopupViews
{
	public class BarcodePage : ContentView
	{
		readonly ZXingScannerView _zXing;
		readonly ImageButton _flash;

		public BarcodePage()
		{
			// TryHarder and AutoRotate give up some decoding speed so that rotated or hard-to-read
			// codes still decode.
			var options = new MobileBarcodeScanningOptions
			{
				AutoRotate = true,
				TryHarder = true
			};

			_zXing = new ZXingScannerView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				AutomationId = "zxingScannerView",
				IsScanning = true,
				Options = options
			};

			_zXing.OnScanResult += OnScanResult;

			var overlay = new ZXingDefaultOverlay
			{
				TopText = "Hold your phone up to the barcode",
				BottomText = "Scanning will happen automatically",
				ShowFlashButton = _zXing.IsTorchOn,
				AutomationId = "zxingDefaultOverlay",
			};
			overlay.FlashButtonClicked += (sender, e) =>
			{
				_zXing.IsTorchOn = !_zXing.IsTorchOn;
			};

			var manualButton = new Button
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

			var cancelButton = new Button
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

			_flash = new ImageButton
			{
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness(0, 0, 10, 0),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HeightRequest = 45,
				WidthRequest = 45,
				BackgroundColor = Color.Transparent,
				Aspect = Aspect.AspectFit,
				Source = new Helpers.SvgImageResourceExtension
				{
					Source = "FieldServiceApp.Resources.Images.General.flash_off.svg"
				}.ProvideValue() as ImageSource,
			};

			manualButton.Clicked += Manual_Clicked;
			cancelButton.Clicked += Cancel_Clicked;
			_flash.Clicked += Flash_Clicked;

			// The scanner and the overlay share the grid's single cell, so the overlay draws over
			// the camera feed. The button row added later also sits in that cell, and its End
			// option keeps it at the bottom.
			var grid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = { _zXing, overlay }
			};

			// One row of three equal star columns gives Manual, Cancel and flash a third of the
			// width each.
			var buttonLayout = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End,
				RowDefinitions = { new RowDefinition() },
				ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() }

			};

			buttonLayout.Children.Add(manualButton, 0, 0);
			buttonLayout.Children.Add(cancelButton, 1, 0);
			buttonLayout.Children.Add(_flash, 2, 0);

			grid.Children.Add(buttonLayout);

			Content = grid;
		}

		void Manual_Clicked(object sender, System.EventArgs e)
		{
			RootPageViewModel.Instance.PopupVisible = true;
			RootPageViewModel.Instance.PopupScreen = new ManualSearchCI(false);
			RootPageViewModel.Instance.InformationScreenVisible = false;
		}

		async void OnScanResult(ZXing.Result result)
		{
			try
			{
				// Turning analysis off here stops later frames from raising more results while
				// this barcode is being looked up.
				_zXing.IsAnalyzing = false;

				// ConfigureAwait(false) lets the rest of this method run off the UI thread. For
				// that reason analysis is turned back on through BeginInvokeOnMainThread.
				var recordId = await ProcessingCode(result.Text).ConfigureAwait(false);

				// Null comes back both when nothing matches and when ProcessingCode caught an
				// error. In the error case the user sees "Lookup Error" and then "Item not found".
				if (string.IsNullOrEmpty(recordId))
				{
					Display.DisplayMessage("Item not found", $"Unable to find scanned item {result.Text} in the database", "OK");

					Device.BeginInvokeOnMainThread(() =>
					{
						_zXing.IsAnalyzing = true;
					});
				}
				else
				{
					// Analysis stays off after a match, so no further scans are handled.
					SelectedObject.Instance.LanneviaObject.SetUpMainScreen(recordId);
				}
			}
			catch (System.Exception ex)
			{
				Display.DisplayMessage("Scanning Error", ex.Message ?? "", "OK");

				Device.BeginInvokeOnMainThread(() =>
				{
					_zXing.IsAnalyzing = true;
				});
			}
		}

		void Flash_Clicked(object sender, System.EventArgs e)
		{
			_zXing.IsTorchOn = !_zXing.IsTorchOn;

			// The icon follows the new IsTorchOn value: flash_on when lit, flash_off otherwise.
			_flash.Source = _zXing.IsTorchOn ? new Helpers.SvgImageResourceExtension
			{
				Source = "FieldServiceApp.Resources.Images.General.flash_on.svg"
			}.ProvideValue() as ImageSource :
			new Helpers.SvgImageResourceExtension
			{
				Source = "FieldServiceApp.Resources.Images.General.flash_off.svg"
			}.ProvideValue() as ImageSource;
		}

		void Cancel_Clicked(object sender, System.EventArgs e)
		{
			_zXing.IsScanning = false;
			MessagingCenter.Send(new ReadResponse(), "ScanConfigurationItem");
			RootPageViewModel.Instance.InformationScreenVisible = false;
			RootPageViewModel.Instance.InformationScreen = null;
		}

		static async System.Threading.Tasks.Task<string> ProcessingCode(string barcode)
		{
			string id = null;

			RootPageViewModel.Instance.OverlayVisible = true;
			RootPageViewModel.Instance.ActivityVisible = true;
			RootPageViewModel.Instance.MessageVisible = true;
			RootPageViewModel.Instance.MessageValue = "Finding asset....";

			try
			{
				using var tokenSource = new System.Threading.CancellationTokenSource();
				// The Lannevia calls are synchronous, so they run on a thread-pool task. The
				// lambda captures id and sets it there, and id is read only after the task has
				// finished.
				var run = System.Threading.Tasks.Task.Run(() =>
				{
					// First get the summary
					var summary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("ConfigurationItem", false);

					// Now find the correct field id
					var schema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(summary.BusObId, true, false);

					var request = new SearchResultsRequest
					{
						BusObId = summary.BusObId,
						IncludeAllFields = false,
						Filters = new System.Collections.Generic.List<FilterInfo>()
						{
							new FilterInfo
							{
								// SingleOrDefault throws if the schema has more than one field
								// named Barcode, and gives a null FieldId if it has none.
								FieldId = schema.FieldDefinitions.SingleOrDefault(x=> x.Name == "Barcode")?.FieldId,
								Operator = "eq",
								Value = barcode
							}
						}
					};

					// now search the database with post search
					var results = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(request, false);
					// If several records share the barcode, only the first one returned is used.
					if (results != null && results.BusinessObjects.Any())
					{
						id = results.BusinessObjects[0].BusObRecId;
					}
				}, tokenSource.Token);

				var checkTask = await System.Threading.Tasks.Task.WhenAny(run).ConfigureAwait(false);
				if (checkTask != run)
				{
					tokenSource.Cancel();
					run.Wait(tokenSource.Token);
				}
				// Awaiting the finished task rethrows any exception raised inside the lookup, so
				// the catch below reports it.
				await checkTask;
			}
			catch (System.Exception ex)
			{
				Display.DisplayMessage("Lookup Error", ex.Message ?? "", "OK");
			}
			finally
			{
				// This runs after success and after failure, so the busy overlay never stays up
				// once a lookup ends.
				RootPageViewModel.Instance.MessageValue = string.Empty;
				RootPageViewModel.Instance.OverlayVisible = false;
				RootPageViewModel.Instance.ActivityVisible = false;
				RootPageViewModel.Instance.MessageVisible = false;
			}

			return id;
		}
	}
}
