/*
 * Searches customer records of a chosen type through the Lannevia business-object API and shows
 * them in a paged, sortable list inside a popup. The constructor loads the customer groups into
 * the picker; a change of group, the Search button and the four paging handlers all end in
 * LoadCustomer. LoadCustomer builds filter criteria from the bound text fields, fetches one page
 * of 200 rows off the UI thread, recomputes the page count and hands the rows to the list on the
 * main thread. Column taps re-sort only the page already loaded. Picking a row fetches the full
 * record and broadcasts it under the "CustomerSelected" message.
 */
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.PopupViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerSearch : ContentView
	{
		#region variables

		/// <summary>
		/// Sort direction flags for the three sortable columns; false means the next tap on that
		/// column sorts descending, and each sort flips the flag so the following tap sorts
		/// ascending.
		/// </summary>
		bool _firstNameDescending;
		bool _lastNameDescending;
		bool _departmentDescending;
		/// <summary>
		/// Zero-based index of the page being shown; set to -1 when a search returns no rows.
		/// </summary>
		int _page;
		long _totalItems;
		private const int PageSize = 200;
		/// <summary>
		/// Zero-based index of the last page, so the page count is _pages + 1; 0 means all rows fit
		/// on one page and -1 means there are no results.
		/// </summary>
		long _pages;
		/// <summary>
		/// Set by the paging handlers so that the next LoadCustomer keeps the page they chose
		/// rather than going back to the first one; LoadCustomer clears it once it has read it.
		/// </summary>
		bool _keepPage;

		#endregion

		#region properties

		public double HeaderFontSize => Device.Idiom == TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Medium, typeof(Label));
		public double SmallFontSize => Device.Idiom == TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Micro, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label));
		public bool PullDownImageVisible => Device.RuntimePlatform != "UWP";

		public double ImageSize => Device.Idiom == TargetIdiom.Phone ? 30 : 35;

		public bool PhoneVisibility => Device.Idiom != TargetIdiom.Phone;

		public double ColumnSize => Device.Idiom == TargetIdiom.Phone ? 40 : 50;
		#endregion


		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Phone { get; set; }
		public string Email { get; set; }
		public string Department { get; set; }


		public CustomerSearch()
		{
			InitializeComponent();
			// Binding the view to itself lets the XAML read the size properties and the search
			// fields directly.
			BindingContext = this;
			LoadCustomerType();
		}

		private void LoadCustomerType()
		{
			var customerSummary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("Customer", false);
			CustomerTypePicker.ItemDisplayBinding = new Binding("DisplayName");
			CustomerTypePicker.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<Summary>(customerSummary.GroupSummaries);
			// Setting SelectedIndex raises the picker's SelectedIndexChanged event.
			CustomerTypePicker.SelectedIndex = 0;
		}

		/// <summary>
		/// Runs one page of the search on a background task, then in finally updates the paging
		/// state and pushes the rows, the page label and the refresh flag to the UI through
		/// BeginInvokeOnMainThread.
		/// </summary>
		private async void LoadCustomer()
		{
			if (!_keepPage) _page = 0;
			_keepPage = false;
			var customers = new List<Customer>();
			Device.BeginInvokeOnMainThread(() =>
			{
				CustomerList.ItemsSource = null;
			});

			try
			{
				using (var cancellationTokenSource = new CancellationTokenSource())
				{
					var task = Task.Run(() =>
					{
						// Only the fields the user filled in become criteria; when every field is
						// empty, the search is sent with no field filters.
						var criteria = new List<SearchFilterField>();
						if (!string.IsNullOrEmpty(FirstName))
						{
							criteria.Add(new SearchFilterField
							{
								Name = "FirstName",
								Value = FirstName
							});
						}
						if (!string.IsNullOrEmpty(LastName))
						{
							criteria.Add(new SearchFilterField
							{
								Name = "LastName",
								Value = LastName
							});
						}
						if (!string.IsNullOrEmpty(Phone))
						{
							criteria.Add(new SearchFilterField
							{
								Name = "Phone",
								Value = Phone
							});
						}
						if (!string.IsNullOrEmpty(Email))
						{
							criteria.Add(new SearchFilterField
							{
								Name = "Email",
								Value = Email
							});
						}
						if (!string.IsNullOrEmpty(Department))
						{
							criteria.Add(new SearchFilterField
							{
								Name = "Department",
								Value = Department
							});
						}
						// The start row is one-based: with PageSize 200, page index 0 asks for
						// rows 1 to 200 and index 1 asks for rows 201 to 400.
						var response = LanneviaBusinessObjectApi.Instance.BusinessObjectSearchOnTypeNameV1(CustomerTypePicker.SelectedValue.ToString() ?? "", "", criteria, (_page * PageSize) + 1 , PageSize);
						_totalItems = response.TotalRows;
						// Every result must carry all five named fields; First throws when one is
						// missing, which lands in the catch below.
						customers.AddRange(from busObPublic in response.BusinessObjects let firstName = busObPublic.Fields.First(x => x.Name == "FirstName").Value let lastName = busObPublic.Fields.First(x => x.Name == "LastName").Value let phone = busObPublic.Fields.First(x => x.Name == "Phone").Value let email = busObPublic.Fields.First(x => x.Name == "Email").Value let department = busObPublic.Fields.First(x => x.Name == "Department").Value select new Customer { BusObId = busObPublic.BusObId, BusObRecId = busObPublic.BusObRecId, FirstName = firstName, LastName = lastName, Phone = phone, Email = email, Department = department });
					}, cancellationTokenSource.Token);

					if (await Task.WhenAny(task).ConfigureAwait(false) == task)
					{
						cancellationTokenSource.Cancel();
						task.Wait(cancellationTokenSource.Token);
					}
				}
			}
			catch (Exception e)
			{
				Display.DisplayMessage("Unknown error", e.Message ?? "", "OK");
			}

			finally
			{
				// Worked paging example with PageSize 200: 450 rows leave a remainder of 50, so
				// 400 / 200 gives _pages 2 (three pages). 400 rows leave no remainder, so 400 /
				// 200 - 1 gives 1 (two pages). 150 rows fall into the last branch and give 0.
				if (_totalItems <= 0)
				{
					_pages = -1;
					_page = -1;
				}
				else if (_totalItems > PageSize)
				{
					var remainder = _totalItems % PageSize;
					var itemsOnFullPages = _totalItems - remainder;
					_pages = remainder == 0 ? _totalItems / PageSize - 1 : itemsOnFullPages / PageSize;
				}
				else if(_totalItems <= PageSize)
				{
					_pages = 0;
				}
				// A newly loaded page arrives unsorted, so every column goes back to sorting
				// descending on its next tap.
				_firstNameDescending = false;
				_lastNameDescending = false;
				_departmentDescending = false;
				Device.BeginInvokeOnMainThread(() =>
				{
					CustomerList.ItemsSource = customers;
				});
				Device.BeginInvokeOnMainThread(() =>
				{
					// Shows one-based numbers: _page 0 with _pages 2 reads "1/3", and with no
					// results both values are -1, so it reads "0/0".
					PageLabel.Text = $"{_page + 1}/{_pages + 1}";
				});
				Device.BeginInvokeOnMainThread(() =>
				{
					CustomerList.RefreshAllowed = true;
				});
			}
		}

		void Search_OnClicked(object sender, EventArgs e)
		{
			// A search from the button always starts again from the first page.
			_page = 0;
			LoadCustomer();
		}

		private void CloseButton_OnButtonTapped(object sender, EventArgs e)
		{
			// Closing sends an empty ReadResponse under the same message as a real selection, so
			// listeners receive an empty record when the user leaves without choosing.
			MessagingCenter.Send(new ReadResponse(), "CustomerSelected");
		}

		void CustomerTypePicker_OnSelectedIndexChanged(object sender, EventArgs e)
		{
			LoadCustomer();
		}

		private void CustomerTypePicker_OnTapped(object sender, EventArgs e)
		{
			if (CustomerTypePicker.IsFocused)
				CustomerTypePicker.Unfocus();
			else
				CustomerTypePicker.Focus();
		}

		void Sort_OnTapped(object sender, EventArgs e)
		{

			// The tapped header passes "Label1", "Label2" or "Label3" as its parameter to pick the
			// column.
			var label = ((TappedEventArgs)e).Parameter;
			if (CustomerList.ItemsSource == null) return;
			// Sorting reorders only the rows already loaded, which is the current page and not
			// every matching customer.
			var list = CustomerList.ItemsSource.Cast<Customer>();

			if (label is "Label1")
			{
				CustomerList.ItemsSource = !_firstNameDescending ? list.OrderByDescending(x => x.FirstName) : list.OrderBy(x => x.FirstName);
				_firstNameDescending = !_firstNameDescending;
				_lastNameDescending = false;
				_departmentDescending = false;
			}
			else if (label is "Label2")
			{
				CustomerList.ItemsSource = !_lastNameDescending ? list.OrderByDescending(x => x.LastName).ThenByDescending(x => x.LastName) : list.OrderBy(x => x.LastName).ThenBy(x => x.LastName);
				_lastNameDescending = !_lastNameDescending;
				_firstNameDescending = false;
				_departmentDescending = false;
			}
			else if (label is "Label3")
			{
				CustomerList.ItemsSource = !_departmentDescending ? list.OrderByDescending(x => x.Department) : list.OrderBy(x => x.Department);
				_departmentDescending = !_departmentDescending;
				_firstNameDescending = false;
				_lastNameDescending = false;
			}
			else
			{
				CustomerList.ItemsSource = list.OrderBy(x => x.FirstName);
				_firstNameDescending = false;
				_firstNameDescending = false;
				_lastNameDescending = false;
			}
		}

		/// <summary>
		/// Fetches the full record for the tapped customer in the background while the root overlay
		/// shows progress, then either broadcasts it or brings the popup back.
		/// </summary>
		private async void CustomerList_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// The event also fires when the selection is cleared, and it carries null then.
			if (e.SelectedItem == null) return;
			ReadResponse readResponse = null;
			RootPageViewModel.Instance.OverlayVisible = true;
			RootPageViewModel.Instance.ActivityVisible = true;
			RootPageViewModel.Instance.MessageVisible = true;
			// The popup is hidden while the overlay shows progress, and it returns only if no
			// record comes back.
			RootPageViewModel.Instance.PopupVisible = false;
			RootPageViewModel.Instance.MessageValue = "Fetching customer...";

			try
			{
				var selectedCustomer = (Customer)((ListView)sender).SelectedItem;
				
				using (var cancellationTokenSource = new CancellationTokenSource())
				{
					var task = Task.Run(() =>
					{
						readResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(selectedCustomer.BusObId, selectedCustomer.BusObRecId, true);
					}, cancellationTokenSource.Token);

					if (await Task.WhenAny(task) == task)
					{
						cancellationTokenSource.Cancel();
						task.Wait(cancellationTokenSource.Token);
					}
				}
			}
			catch (Exception exception)
			{
				Display.DisplayMessage("Customer error", "unable to parse the customer\n" + exception.Message, "OK");
			}
			finally
			{
				RootPageViewModel.Instance.OverlayVisible = false;
				RootPageViewModel.Instance.ActivityVisible = false;
				RootPageViewModel.Instance.MessageVisible = false;
				RootPageViewModel.Instance.MessageValue = string.Empty;
				// On success, the record goes to MessagingCenter listeners on the main thread and
				// the popup screen is removed. Otherwise the popup is shown again, so the user can
				// try another row.
				if (readResponse != null)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						MessagingCenter.Send(readResponse, "CustomerSelected");
					});
					RootPageViewModel.Instance.PopupScreen = null;
				}
				else
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						RootPageViewModel.Instance.PopupVisible = true;
					});
				}


			}
		}

		/// <summary>
		/// Each paging handler follows the same pattern: it ignores the tap when there is a single
		/// page or when the target page is already showing, sets _page, and raises _keepPage so
		/// that LoadCustomer fetches that page.
		/// </summary>
		void First_OnTapped(object sender, EventArgs e)
		{
			if (_pages == 0) return;
			if(_page == 0) return;
			_page = 0;
			_keepPage = true;
			LoadCustomer();
		}

		void Previous_OnTapped(object sender, EventArgs e)
		{
			if (_pages == 0) return;
			if (_page <= 0) return;
			_page--;
			_keepPage = true;
			LoadCustomer();
		}

		void Next_OnTapped(object sender, EventArgs e)
		{
			if (_pages == 0) return;
			// _pages is the last valid index, so Next stops there. For example, with _pages 2 the
			// taps move through indexes 0, 1 and 2 only.
			if (_page >= _pages) return;
			_page++;
			_keepPage = true;
			LoadCustomer();
		}

		void Last_OnTapped(object sender, EventArgs e)
		{
			if (_pages == 0) return;
			if (_page == _pages) return;
			_page = (int)_pages;
			_keepPage = true;
			LoadCustomer();
		}
	}
}
