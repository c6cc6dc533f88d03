using System;
using System.Linq;
using System.Text.RegularExpressions;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Behaviors;
using FieldServiceApp.Helpers.DebugOutput;
using FieldServiceApp.Interface.RestClient;
using FieldServiceApp.Interface.WCF.TransferObjects;
using FieldServiceApp.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static FieldServiceApp.Models.Enums.EnumReference;
using AndroidService = FieldServiceApp.Helpers.Hardware.Services.Android;
using ActivityEvent = FieldServiceApp.Models.DatabaseModel.ActivityEvent;

namespace FieldServiceApp.Views.Popups.Background
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuoteQuantityPopupPage : PopupPage
	{
		EventHandler ButtonClicked;
		MaterialUsageUpdateRTO materialUsage;
		MaterialRequestUpdateRTO materialRequest;

		public event EventHandler<object> OnHardwareTriggered;

		public QuoteQuantityPopupPage(string title, EventHandler buttonClicked, Tuple<MaterialRequestUpdateRTO, MaterialUsageUpdateRTO> info)
		{
			InitializeComponent();
			btnSubmit.OnButtonTapped += buttonClicked;
			btnSubmit.OnButtonTapped += (s, evt) => ButtonClicked?.Invoke(s, evt);
			txtQuantity.Behaviors.Add(new DecimalValidatorBehavior());
			if(ProcessType.Equals(ProcessTypes.Jobsite))
			{
				materialUsage = info.Item2;
				BindingContext = materialUsage;
				materialUsage.QuantityUsed = 0;
				lblUnitType.TextTransform = TextTransform.Uppercase;
			}
			else
			{
				materialRequest = info.Item1;
				BindingContext = materialRequest;
				materialRequest.QuantityRequested = 0;
			}
			txtQuantity.TextChanged += (s, args) => 
				 FormatCheck(args.NewTextValue);

			ValidateBarcode();
			OnViewBarcodeValidation();
		}

		void ValidateBarcode()
        {
			Barcode.RxData += (s, e) => {
				if (OnHardwareTriggered is null) return;
				Device.BeginInvokeOnMainThread(() =>
				{
					OnHardwareTriggered.Invoke(this, e);
				});
			};
		}

		void FormatCheck(string value)
        {
			try
			{
				if (value.StartsWith("0"))
				{
					var digitReduction = Regex.Match(value, @"^[^-^\d.]*([\-]?(?=[.\d]|\d)(?:\d+)?(?:\.?\d*))(?:[eE]([+-]?\d+))?").NextMatch();
					txtQuantity.Text = ((double)(int.Parse(digitReduction.ToString())) / 100).ToString();
				}
				else if (value.Contains("."))
				{
					string[] valCut = value.Split('.');
					long firstVal  = long.Parse(valCut[0]);
					string decimalVal = string.Empty;
					if (valCut.Length > 1) { decimalVal = valCut[1]; }
					string finalVal = firstVal + "." + decimalVal;
					txtQuantity.Text = finalVal;
				}
				if (value.Contains("-"))
				{
					txtQuantity.Text = value.Replace("-", string.Empty);
				}
				else
				{
					int.TryParse(value, out int val);
					if (val < 0)
					{
						txtQuantity.Text = "0";
					}
				}
			}
			catch (Exception exception)
			{
				DebugOutputLogger.WriteLine(exception);
			}
		}

		void OnViewBarcodeValidation()
        {
			btnViewBarcodenfo.Clicked += async (s, e) => {
				Uri barcodeInfo = new Uri(Constants.BarcodeInfo);
				await Launcher.OpenAsync(barcodeInfo);
			};
        }

		async void Cancel_OnClicked(object sender, EventArgs e)
		{
			btnSubmit.IsEnabled = false;
			try
			{
				await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				DebugOutputLogger.WriteLine(exception);
				Helpers.Display.DisplayMessage("Popup Navigation error", exception.Message, "OK");
			}
		}

		void CheckBoxBarcode_OnCheckChanged(object sender, bool value)
		{
			string caller = ProcessType.Equals(ProcessTypes.Jobsite)
			  ? "CompleteMaterialUsed"
			  : "CompleteMaterialRequest";
			MaterialUsageUpdateRTO activeUsage = materialUsage ?? StaticData.ActiveActivityProcess.UsageList.FirstOrDefault();
			MaterialRequestUpdateRTO activeRequest= materialRequest ?? StaticData.ActiveActivityProcess.RequestList.FirstOrDefault();

			ActivityEvent job = new();

			if (StaticData.ActiveActivityProcess != null && !string.IsNullOrEmpty(StaticData.ActiveActivityProcess.ActivityID))
			{
				job = StaticData.ActiveActivityProcess;
			}
			else
			{
				StaticData.ActiveActivityProcess = job;
			}

			if (activeUsage != null)
			{
				activeUsage.ActivityId = int.Parse(StaticData.ActiveActivityProcess.ActivityID);
			}
			if (activeRequest != null)
			{
				activeRequest.ActivityId = int.Parse(StaticData.ActiveActivityProcess.ActivityID);
			}

			AsyncExecutor asyncExecutor = new AsyncExecutor()
							.SetMaterialUsageUpdate(activeUsage)
							.SetActivityBarcodePreference(true)
							.SetMaterialUsageUpdate(caller, true);
			_ = asyncExecutor.ExecuteAsync();

			Cancel_OnClicked(this, EventArgs.Empty);

			var androidService = new AndroidService();
			switch (caller)
			{
				case "CompleteMaterialUsed":
					{
						androidService.LaunchAndroidInputMethodUsed();
					}
					break;
				default:
					{
						androidService.LaunchAndroidInputMethodRequest();
					}
					break;
			}
		}

		void CheckBoxBarcodeActivity_OnCheckChanged(object sender, bool value)
		{
			ActivityEvent job = StaticData.ActiveActivityProcess != null && !string.IsNullOrEmpty(StaticData.ActiveActivityProcess.ActivityID)
							  ? StaticData.ActiveActivityProcess
							  : new ActivityEvent();
			string callerType = job.IsUsageRequired ? "CompleteMaterialUsed" : "CompleteMaterialRequest";

			var update = new ActivityUpdateRTO
			{
				ActivityID = job.ActivityID,
				JobNumber = job.JobID,
				ScheduleID = job.ScheduleID,
				UpdateType = (int)ActivityUpdateType.BarCodePrefrence,
				CaboodleID = job.JobID,
				ProductionUnitID = StaticData.CabAPIAccess.ProductionId,
				DeviceID = Device.OnPlatform("0", "1", "1"),
				ActivityTaskItems = new ActivityTaskRTO[] { new ActivityTaskRTO
			    {
			       Type = ActivityTaskBarCodeTypes.ServiceCall
			    }
			    }
			};

            AsyncExecutor asyncExecutor = new AsyncExecutor(true, false, false, false, false, false, false, false, false, false)
							.SetActivityUpdate(update)
							.SetActivityBarcodePreference(true)
							.SetMaterialUsageUpdate(callerType, true);
			_ = asyncExecutor.ExecuteAsync();

			Cancel_OnClicked(this, EventArgs.Empty);

			var androidService = new AndroidService();
			switch (callerType)
			{
				case "CompleteMaterialUsed":
					{
						androidService.LaunchAndroidInputMethodUsed();
					}
					break;
				default:
					{
						androidService.LaunchAndroidInputMethodRequest();
					}
					break;
			}
		}
	}
}
