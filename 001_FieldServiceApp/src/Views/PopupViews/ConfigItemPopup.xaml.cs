/*
 * Shows a configuration item (asset) attached to an incident and lets the user change its status
 * or primary user, then save those edits or unlink the asset from the incident. The constructor
 * builds the nested view model and fills the status picker, and only then attaches the picker
 * handler. The view model's setters write into the asset's ReadResponse fields, and SaveVisible
 * decides which action buttons appear. Save sends only fields flagged Dirty to the business-object
 * API and copies them into matching local SQLite rows; Remove unlinks through the API and deletes
 * the cached row. Both run on a background task behind the RootPageViewModel overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Swagger.Model;
using static FieldServiceApp.Models.StaticData;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views.Assets;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.PopupViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfigItemPopup : ContentView
	{
		private readonly ConfigItemPopupViewModel _viewModel;

		private readonly List<CiStatus> _ciStatusList;

		/// <summary>
		/// Set only after a successful save; Close_OnClicked reads it to decide whether the main
		/// screen reloads its list.
		/// </summary>
		private bool _changed;

		public ConfigItemPopup(ReadResponse configItem, ReadResponse customer, ReadResponse incident, List<CiStatus> ciStatusList, bool removeVisible)
		{
			InitializeComponent();

			BindingContext = _viewModel = new ConfigItemPopupViewModel(configItem, customer, incident, removeVisible);

			_ciStatusList = ciStatusList;

			LoadStatus();

			// Attached after LoadStatus, so preselecting the saved status does not fire this
			// handler or show the Save button; only a user pick does.
			Status.Picker.SelectedIndexChanged += (sender, args) =>
			{
				_viewModel.Status = ((CiStatus)((Picker)sender).SelectedItem).Status;

				_viewModel.SaveVisible = true;
			};
		}

		/// <summary>
		/// Binds the shared status list, shows each entry's Status text and preselects the entry
		/// equal to the asset's current status. With an empty status nothing is selected and the
		/// title shows; if several entries match, the last one stays selected.
		/// </summary>
		private void LoadStatus()
		{
			try
			{
				Status.Picker.Title = "Select Incident Cause...";

				Status.Picker.ItemDisplayBinding = new Binding("Status");

				Status.Picker.ItemsSource = _ciStatusList;

				if (string.IsNullOrEmpty(_viewModel.Status))
				{
					return;
				}

				foreach (var item in Status.Picker.ItemsSource)
				{
					if (((CiStatus)item).Status == _viewModel.Status)
					{
						Status.Picker.SelectedItem = item;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void Close_OnClicked(object sender, EventArgs e)
		{
			if (_changed)
			{
				MainScreen.StaticMainScreen.CatPicker_On_IndexChanged(true);
			}

			RootPageViewModel.Instance.InformationScreenVisible = false;

			RootPageViewModel.Instance.InformationScreen = null;
		}

		/// <summary>
		/// Makes the active user's customer record the asset's primary user: it finds the
		/// "Customer" business object id, then reads the record by the active user's CustomerRecID.
		/// Both calls run on the UI thread.
		/// </summary>
		private void Stock_OnButtonTapped(object sender, EventArgs e)
		{
			var customerSummary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("Customer");

			_viewModel.Customer = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(customerSummary.BusObId, ActiveUser.ReadFieldInformation("CustomerRecID"));

			PrimaryUserName.Text = _viewModel.PrimaryUserNameString;

			_viewModel.SaveVisible = true;
		}

		private void User_OnButtonTapped(object sender, EventArgs e)
		{
			// Subscribes before opening the search so the choice comes back by message. A result
			// with an empty BusObRecId only restores the screens and changes nothing. The handler
			// unsubscribes after the first message, so later messages do not reach this popup.
			MessagingCenter.Subscribe<ReadResponse>(this, "CustomerSelected", messageSender =>
			{
				RootPageViewModel.Instance.PopupVisible = false;

				RootPageViewModel.Instance.PopupScreen = null;

				RootPageViewModel.Instance.InformationScreenVisible = true;

				if (!string.IsNullOrEmpty(messageSender.BusObRecId))
				{
					_viewModel.Customer = messageSender;

					PrimaryUserName.Text = _viewModel.PrimaryUserNameString;

					_viewModel.SaveVisible = true;
				}

				MessagingCenter.Unsubscribe<ReadResponse>(this, "CustomerSelected");
			});

			RootPageViewModel.Instance.InformationScreenVisible = false;

			RootPageViewModel.Instance.PopupVisible = true;

			RootPageViewModel.Instance.PopupScreen = new CustomerSearch();
		}

		/// <summary>
		/// Needs a connection, and hides this popup while the overlay is up. If no field is dirty,
		/// no API call is made and saveResponse stays null, so no success message appears and Save
		/// stays visible.
		/// </summary>
		private async void Save_OnButtonTapped(object sender, EventArgs e)
		{
			if (!Connection.IsConnectivity())
			{
				Display.DisplayMessage("Connection error", "Can only change the asset when there is a valid connection", "OK");

				return;
			}

			SaveResponse saveResponse = null;

			try
			{
				IsVisible = false;

				RootPageViewModel.Instance.OverlayVisible = true;

				RootPageViewModel.Instance.ActivityVisible = true;

				RootPageViewModel.Instance.MessageVisible = true;

				RootPageViewModel.Instance.MessageValue = "Saving asset..";

				using (var tokenSource = new System.Threading.CancellationTokenSource())
				{
					var task = new TaskFactory().StartNew(() =>
					{
						var saveRequest = new SaveRequest
						{
							BusObId = _viewModel.ConfigItem.BusObId,

							BusObRecId = _viewModel.ConfigItem.BusObRecId,

							Fields = _viewModel.ConfigItem.Fields.Where(x => x.Dirty == true).ToList()
						};

						if (saveRequest.Fields.Any())
						{
							saveResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(saveRequest, true);
						}

						// Every cached related-object row with the saved record id is updated, so
						// the same asset cached under other parents also gets the new values.
						if (saveResponse != null && saveResponse.HasError != true)
						{
							foreach (var item in SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>().Where(x => x.BusObRecId == saveResponse.BusObRecId).ToList())
							{
								item.Fields = _viewModel.ConfigItem.Fields;

								item.Fields = new ReadResponseReset(_viewModel.ConfigItem.Fields).UpdateOnlyFields();

								SqlDbBase.Instance.DatabaseConnection.Update(item, typeof(RelatedBusinessResponse));
							}
						}
					}, tokenSource.Token);

					// Awaiting keeps the UI thread free while the background work runs; the
					// finally block then clears the overlay and shows the popup again.
					if (await Task.WhenAny(task) != task)
					{
						tokenSource.Cancel();

						task.Wait(tokenSource.Token);
					}

				}
			}
			catch (Exception exception)
			{
				Display.DisplayMessage("Saving error", exception.Message, "OK");
			}
			finally
			{
				RootPageViewModel.Instance.OverlayVisible = false;

				RootPageViewModel.Instance.ActivityVisible = false;

				RootPageViewModel.Instance.MessageVisible = false;

				RootPageViewModel.Instance.MessageValue = string.Empty;

				IsVisible = true;
			}

			// A null HasError counts as success, because only an explicit true is treated as
			// failure.
			if (saveResponse == null || saveResponse.HasError == true)
			{
				return;
			}

			Display.DisplayMessage("Save completed", "Asset successfully updated", "OK");

			_viewModel.SaveVisible = false;

			_changed = true;
		}

		/// <summary>
		/// Unlike Save, this asks for confirmation and leaves the popup visible under the overlay.
		/// </summary>
		private async void Remove_OnButtonTapped(object sender, EventArgs e)
		{
			if (!Connection.IsConnectivity())
			{
				Display.DisplayMessage("Connection error", "Can only change the asset when there is a valid connection", "OK");

				return;
			}

			if (!await Application.Current.MainPage.DisplayAlert("Remove asset..", "Are you sure you want to remove the asset from the list?", "YES", "NO"))
			{
				return;
			}

			try
			{
				RootPageViewModel.Instance.OverlayVisible = true;

				RootPageViewModel.Instance.ActivityVisible = true;

				RootPageViewModel.Instance.MessageVisible = true;

				RootPageViewModel.Instance.MessageValue = "Removing item..";

				using (var tokenSource = new System.Threading.CancellationTokenSource())
				{
					var task = new TaskFactory().StartNew(() =>
					{
						var sql = new SqlSchemaResponse();

						var schema = sql.GetSchemaResponseByBusObId(_viewModel.Incident.BusObId);

						// Finds the link type by its display name in the locally cached schema of
						// the incident's business object. SingleOrDefault throws on more than one
						// match, and no match passes a null id to the unlink call.
						var relationshipId = schema.Relationships.SingleOrDefault(x => x.DisplayName == "Incident Links Configuration Items")?.RelationshipId;

						LanneviaBusinessObjectApi.Instance.BusinessObjectUnLinkRelatedBusinessObjectByRecIdV1(_viewModel.Incident.BusObId, _viewModel.Incident.BusObRecId, relationshipId, _viewModel.ConfigItem.BusObId, _viewModel.ConfigItem.BusObRecId, true);

						// Matching on both the asset and the incident id deletes only this
						// incident's link row, so the same asset cached under other incidents is
						// kept.
						var text = "DELETE FROM RelatedBusinessResponse WHERE BusObRecId = ? AND ParentBusObRecId = ?";

						SqlDbBase.Instance.DatabaseConnection.Execute(text, _viewModel.ConfigItem.BusObRecId, _viewModel.Incident.BusObRecId);

						AssetList.StaticAssetList.GetAssets();
					}, tokenSource.Token);

					if (await Task.WhenAny(task) != task)
					{
						tokenSource.Cancel();

						task.Wait(tokenSource.Token);
					}

				}
			}
			catch (Exception exception)
			{
				Display.DisplayMessage("Saving error", exception.Message, "OK");
			}
			finally
			{
				RootPageViewModel.Instance.OverlayVisible = false;

				RootPageViewModel.Instance.ActivityVisible = false;

				RootPageViewModel.Instance.MessageVisible = false;

				RootPageViewModel.Instance.MessageValue = string.Empty;
			}
		}

		/// <summary>
		/// Wraps the asset's ReadResponse: read-only properties read named fields, and setters
		/// write straight back into ConfigItem.Fields, which Save later sends.
		/// </summary>
		public class ConfigItemPopupViewModel : ViewModelBase
		{
			public readonly ReadResponse ConfigItem;

			private bool _saveVisible;

			private ReadResponse _customer;

			public readonly ReadResponse Incident;

			public ConfigItemPopupViewModel(ReadResponse configItem, ReadResponse customer, ReadResponse incident, bool removeVisible)
			{
				ConfigItem = configItem;

				_customer = customer;

				Incident = incident;

				RemoveVisible = removeVisible;
			}

			public string FriendlyName => ConfigItem.ReadFieldInformation("FriendlyName");

			public string ConfigurationItemTypeName => ConfigItem.ReadFieldInformation("ConfigurationItemTypeName");

			public string AssetTag => ConfigItem.ReadFieldInformation("AssetTag");

			public string PrimaryUserRecID
			{
				get
				{
					return ConfigItem.ReadFieldInformation("PrimaryUserRecID");
				}

				set
				{
					ConfigItem.SetFieldInformation(value, "PrimaryUserRecID");
				}
			}

			public string PrimaryUserName
			{
				get
				{
					return ConfigItem.ReadFieldInformation("PrimaryUserName");
				}

				set
				{
					ConfigItem.SetFieldInformation(value, "PrimaryUserName");
				}
			}

			/// <summary>
			/// Built from the selected customer, not the asset: last name, a line break, then first
			/// name.
			/// </summary>
			public string PrimaryUserNameString => _customer.ReadFieldInformation("LastName") + "\n" + _customer.ReadFieldInformation("FirstName");

			public ReadResponse Customer
			{
				get
				{
					return _customer;
				}

				// Copies the customer's record id and FullName into the asset's fields. Only
				// PrimaryUserNameString raises a change here, and the value must not be null.
				set
				{
					_customer = value;

					PrimaryUserRecID = _customer.BusObRecId;

					PrimaryUserName = _customer.ReadFieldInformation("FullName");

					OnPropertyChanged(nameof(PrimaryUserNameString));
				}
			}

			public string Barcode => ConfigItem.ReadFieldInformation("Barcode");

			public string ConfigurationItemTypeID => ConfigItem.BusObId;

			public string Status
			{
				get
				{
					return ConfigItem.ReadFieldInformation("Status");
				}

				set
				{
					ConfigItem.SetFieldInformation(value, "Status");
				}
			}

			public bool SaveVisible
			{
				get
				{
					return _saveVisible;
				}

				// Also notifies UserVisible and StockVisible, because both depend on this flag.
				set
				{
					_saveVisible = value;

					OnPropertyChanged(nameof(SaveVisible));

					OnPropertyChanged(nameof(UserVisible));

					OnPropertyChanged(nameof(StockVisible));
				}
			}

			/// <summary>
			/// Example: if PrimaryUserRecID and the active user's CustomerRecID are both "A" and
			/// nothing is unsaved, User shows and Stock hides. After the Stock tap SaveVisible is
			/// true, so both hide until the save succeeds.
			/// </summary>
			public bool UserVisible
			{
				get
				{
					if (SaveVisible)
					{
						return false;
					}

					return PrimaryUserRecID == ActiveUser.ReadFieldInformation("CustomerRecID");
				}
			}

			public bool StockVisible
			{
				get
				{
					if (SaveVisible)
					{
						return false;
					}

					return PrimaryUserRecID != ActiveUser.ReadFieldInformation("CustomerRecID");
				}
			}

			/// <summary>
			/// Set once from the constructor and never notified, so later changes do not reach the
			/// view.
			/// </summary>
			public bool RemoveVisible { get; set; }
		}

		/// <summary>
		/// Picker item for a status choice; the display binding uses only Status, and BusObRecId is
		/// not read here.
		/// </summary>
		public class CiStatus
		{
			public string BusObRecId { get; set; }

			public string Status { get; set; }
		}
	}
}
