using System;
using System.Collections.Generic;
using System.Linq;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Behaviors;
using FieldServiceApp.Helpers.DebugOutput;
using FieldServiceApp.Models;
using FieldServiceApp.Models.DatabaseModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static FieldServiceApp.Models.Enums.EnumReference;

namespace FieldServiceApp.Views.Popups.Background
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuotePartsPopupPage : PopupPage
	{
		object Passed;
		public QuotePartsPopupPage(List<PartItemModel> quotes, object caller)
		{
			InitializeComponent();
			lstPart.ItemsSource = quotes;
			lstPart.BindingContext = caller;
			Passed = caller;
			if(Device.RuntimePlatform.Equals(Device.iOS))
			{
				txtStockQuantity.Behaviors.Add(new DecimalValidatorBehavior());
			}
			Helpers.EventHandlers.EntryChanged = (TextChangedEventArgs args) =>
			{
				try
                {
					StaticData.NumberBuilder = args.NewTextValue;
                }
				catch (Exception)
                {
					//ignore
                }
			};
		}

		async void Cancel_OnClicked(object sender, EventArgs e)
		{
			try
			{
				await PopupNavigation.Instance.PopAllAsync(true).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				DebugOutputLogger.WriteLine(exception);
				Helpers.Display.DisplayMessage("Popup Navigation error", exception.Message, "OK");
			}
		}

		void PlusStock_OnTapped(object sender, EventArgs e)
		{
			try
			{
				if(string.IsNullOrEmpty(txtStockQuantity.Text))
                {
					return;
                }
					decimal.TryParse(txtStockQuantity.Text, out decimal decimalNumberVerification);
					int.TryParse(txtStockQuantity.Text, out int intNumberVerification);
				if (Passed is PartItemModel partinformation)
				{
					AddOrRemovePart(ref intNumberVerification, ref decimalNumberVerification, partinformation);
				}
			}
			catch (Exception exception)
			{
				DebugOutputLogger.WriteLine(exception);
			}
		}

		void MinusStock_OnTapped(object sender, EventArgs e)
		{
			try
			{
				if (string.IsNullOrEmpty(txtStockQuantity.Text))
				{
					return;
				}
				decimal.TryParse(txtStockQuantity.Text, out decimal decimalNumberVerification);
				int.TryParse(txtStockQuantity.Text, out int intNumberVerification);
				if (Passed is PartItemModel partinformation)
				{
					AddOrRemovePart(ref intNumberVerification, ref decimalNumberVerification, partinformation, false);
				}
            }
			catch (Exception exception)
			{
				DebugOutputLogger.WriteLine(exception);
			}
		}

		static void AddOrRemovePart(ref int intNumberVerification, ref decimal decimalNumberVerification, PartItemModel partinformation, bool isAdding = true)
		{

			switch (partinformation.UnitType)
			{ 
				case (int)UnitOfMeasurementType.Inch:
					if (decimalNumberVerification < 0.5M) { return; }
					string fraction = decimalNumberVerification - decimal.Round(decimalNumberVerification) == 0 ? "0" : 
					((decimalNumberVerification - decimal.Round(decimalNumberVerification)) == 0.5M ? "1/2" : "1/4");

					StaticData.NumberBuilder = string.Format($"{decimal.Floor(decimalNumberVerification)}" + (decimal.Floor(decimalNumberVerification) == 0 ?
						$"{fraction}" : $" {fraction}"));
					partinformation.QuantityAmount = StaticData.NumberBuilder;
					break;
				case (int)UnitOfMeasurementType.Hour:
					if (decimalNumberVerification < 0.0001M) { return; }
					string units = partinformation.UnitType == 3 ? "hr" : "";
					if (isAdding)
					{
						foreach (var quote in StaticData.CompanySettings[0].QuoteDurations)
						{
							if (decimalNumberVerification < quote.From || decimalNumberVerification > quote.To)
							{
								continue;
							}

							decimalNumberVerification += quote.Step;
							StaticData.NumberBuilder = decimalNumberVerification.ToString("0.00");
							if (decimalNumberVerification > quote.To)
							{
								decimalNumberVerification = quote.To;
								StaticData.NumberBuilder = decimalNumberVerification.ToString("0.00");
							}

							break;
						}
					}
					else
					{
						var changed = false;
						foreach (var quote in StaticData.CompanySettings[0].QuoteDurations)
						{
							if (decimalNumberVerification < quote.To || decimalNumberVerification > quote.To)
							{
								continue;
							}

							changed = true;
							decimalNumberVerification -= quote.Step;
							StaticData.NumberBuilder = decimalNumberVerification.ToString("0.00");
							break;
						}

						if (!changed)
						{
							decimalNumberVerification -= StaticData.CompanySettings[0].QuoteDurations.Last().Step;
							StaticData.NumberBuilder = decimalNumberVerification.ToString("0.00");
						}
					}
					partinformation.QuantityAmount = $"{StaticData.NumberBuilder}{units}";
					break;
				case (int)UnitOfMeasurementType.Mile:
        			if (isAdding)
        			{
        				intNumberVerification += 100;
        				StaticData.NumberBuilder = intNumberVerification.ToString();
        			}
        			else
        			{
        				intNumberVerification -= 100;
        				StaticData.NumberBuilder = intNumberVerification.ToString();
        			}
					partinformation.QuantityAmount = $"{StaticData.NumberBuilder}mi";
					break;
				default:
			        if (isAdding)
			        {
			        	intNumberVerification += 1;
				        StaticData.NumberBuilder = intNumberVerification.ToString();
			        }
			        else
			        {
				        intNumberVerification -= 1;
				        StaticData.NumberBuilder = intNumberVerification.ToString();
			        }
			        partinformation.QuantityAmount = StaticData.NumberBuilder;
			        break;
			}
		}
	}
}
