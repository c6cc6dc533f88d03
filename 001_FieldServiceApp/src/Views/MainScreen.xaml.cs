/*
 * A Xamarin.Forms view that lists the records of the chosen object category, lets the user filter,
 * sort, refresh and open them, and starts or closes time events for the active user. The
 * constructor wires the category picker and the search box. A picker change rebuilds the list
 * through MainScreenList into both a private cache and the view model. Search filters that cache,
 * while Sort re-orders whatever is shown, using the static sort column and direction that all
 * instances share. Tapping the time-event control subscribes once to the "NewTimeEvent" message
 * and shows a popup. That message runs TimeEvent_Changed, which checks incidents, updates the
 * user's fields, stores them locally and uploads them.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using FieldServiceApp.Controls;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Models;
using FieldServiceApp.Models.LanneviaBusinessObjects;
using FieldServiceApp.Models.Enum;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views.PopupViews;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainScreen : ContentView
    {
        /// <summary>
        /// Serves as the BindingContext and carries the displayed list, the refresh spinner flag
        /// and the initial time-event label.
        /// </summary>
        public readonly MainScreenViewModel ViewModel;

        /// <summary>
        /// Static sort direction shared by every instance; GetNewList also receives it, so
        /// reloading a category keeps the direction.
        /// </summary>
        public static bool Descending;
        /// <summary>
        /// Static sort column; each new MainScreen resets it to Label4.
        /// </summary>
        public static SortedItemList SortedItemList;
        /// <summary>
        /// Unfiltered list from the last category load; search filters from it and restores it when
        /// the text is emptied, and Sort leaves it untouched.
        /// </summary>
        private ObservableCollection<MainScreenItemModel> _mainScreenItemModels;
        /// <summary>
        /// Points at the most recently constructed instance.
        /// </summary>
        public static MainScreen StaticMainScreen;

        public MainScreen()
        {
            InitializeComponent();
            StaticMainScreen = this;
            BindingContext = ViewModel = new MainScreenViewModel();
            // The default sort column is Label4, ascending unless Descending was already set.
            SortedItemList = SortedItemList.Label4;
            // On phones the search box is hidden and disabled, so no filtering happens there.
            if (Device.Idiom == TargetIdiom.Phone) SetPhoneScreen();

            // Passing true shows the spinner; because this is wired before SelectedIndex is
            // assigned below, that assignment can load the list when it changes the index.
            CatPicker.Picker.SelectedIndexChanged += (sender, args) => CatPicker_On_IndexChanged(true);
            EntrySearch.SearchText.TextChanged += SearchText_TextChanged;

            //Set the data
            CatPicker.Picker.ItemsSource = SelectedObject.Instance.MasterPageItemType.MenuItems;
            // Restores the category index stored by the last picker change.
            CatPicker.Picker.SelectedIndex = SelectedObject.Instance.LanneviaObjectIndex;
            GeoLocations.SetGeoLocationPermission();

            // With no active time event, or one without a StartEvent, the label shows a grey
            // placeholder; otherwise it shows the event name in dark blue.
            if (string.IsNullOrEmpty(StaticData.ActiveTimeEvents?.StartEvent))
            {
                ViewModel.TimeEventText = "Select TimeEvent...";
                ViewModel.TimeEventColor = Color.FromHex("#757575");
            }
            else
            {
                ViewModel.TimeEventText = StaticData.ActiveTimeEvents?.StartEvent;
                ViewModel.TimeEventColor = Color.FromHex("#142846");
            }

            // Clears the spinner that a picker load started by the index assignment may have
            // turned on.
            ViewModel.IsRefreshing = false;
        }

        /// <summary>
        /// Time event changed
        /// </summary>
        private async Task TimeEvent_Changed(string timeEvent)
        {
            // A change is refused while the user has an incident in progress; otherwise a known
            // start event begins, and any other name closes the current event.
            try
            {
                // A missing "Incident" summary throws here and ends in the catch below.
                var summary = new SqlSummaries().GetLanneviaSummaryByName("Incident");
                var query = SqlDbBase.Instance.DatabaseConnection.Table<Helpers.Swagger.Model.ReadResponse>()
                    .Where(x => x.BusObId == summary.BusObId).ToList();

                // Only incidents assigned to the active user count, for example status "In
                // Progress" with "Travel" is refused, but the same status with "Start Break on
                // Call" goes on; the return still runs the finally logout.
                foreach (var incident in query)
                    if (incident.ReadFieldInformation("AssignedToID") == StaticData.ActiveUser.RecordId)
                    {
                        var status = incident.ReadFieldInformation("Status");
                        if (status != "New" && status != "Assigned" && status != "Pending" && status != "Resolved" &&
                            status != "Closed" && timeEvent != "Start Break on Call" &&
                            timeEvent != "End Break on Call")
                        {
                            Display.DisplayMessage("Attention!!!",
                                "Service Call (" + incident.BusObPublicId + ") is already progress and has the status of " +
                                status + ".\n" +
                                "Before commencing with this incident please complete or pend Service Call " +
                                incident.BusObPublicId + ".", "OK");
                            return;
                        }
                    }

                // Kept so a cancelled close can put the old event back.
                var previousTimeEvent = StaticData.ActiveTimeEvents;
                // A match means timeEvent is a start event; null means it is treated as closing,
                // and more than one match makes SingleOrDefault throw into the catch.
                StaticData.ActiveTimeEvents = SqlDbBase.Instance.DatabaseConnection
                    .Table<Helpers.Sqlite.SqlModels.BusinessObjects.Lookup.TimeEvents>()
                    .SingleOrDefault(x => x.StartEvent == timeEvent);

                if (StaticData.ActiveTimeEvents != null)
                {
                    // The timestamp uses the service's culture, and the user is stored locally
                    // before SaveUser uploads the same fields.
                    StaticData.ActiveUser.SetFieldInformation("StartEvent", timeEvent);
                    StaticData.ActiveUser.SetFieldInformation("EventStartTime",
                        DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)));
                    new SqlApplicationsUser().StoreOrUpdateLanneviaObject(StaticData.ActiveUser);
                    SaveUser();
                }
                else
                {
                    // The comment prompt is prefilled with any existing EventComment and is capped
                    // at 254 characters.
                    var result = await Application.Current.MainPage.DisplayPromptAsync(
                        "Time Event Comments.", " ", "OK", "Cancel",
                        maxLength: 254, initialValue: string.IsNullOrEmpty(
                            StaticData.ActiveUser.ReadFieldInformation("EventComment"))
                        ? string.Empty
                        : StaticData.ActiveUser.ReadFieldInformation("EventComment"));
                    // A cancelled prompt or empty text, or the literal "Cancel", restores the
                    // previous event and leaves the user's fields unchanged.
                    if (string.IsNullOrEmpty(result) || result == "Cancel")
                    {
                        StaticData.ActiveTimeEvents = previousTimeEvent;
                        Display.DisplayMessage("Attention!!!",
                            "Please complete reason for time event.\n" + "Time event has not been closed!", "OK");
                        return;
                    }

                    // The end fields and comment are uploaded by SaveUser first, and only then
                    // cleared.
                    StaticData.ActiveUser.SetFieldInformation("EndEvent", timeEvent);
                    StaticData.ActiveUser.SetFieldInformation("EventEndTime",
                        DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)));
                    StaticData.ActiveUser.SetFieldInformation("EventComment", result);
                    SaveUser();
                    // After the upload the local record keeps EndEvent but empties the times,
                    // comment and StartEvent, so it differs from the uploaded record.
                    StaticData.ActiveUser.SetFieldInformation("StartEvent", string.Empty);
                    StaticData.ActiveUser.SetFieldInformation("EventStartTime", string.Empty);
                    StaticData.ActiveUser.SetFieldInformation("EndEvent", timeEvent);
                    StaticData.ActiveUser.SetFieldInformation("EventEndTime", string.Empty);
                    StaticData.ActiveUser.SetFieldInformation("EventComment", string.Empty);
                    new SqlApplicationsUser().StoreOrUpdateLanneviaObject(StaticData.ActiveUser);
                }

                // After a close ActiveTimeEvents is null and the placeholder returns; after a
                // cancel the restored event's name is shown.
                if (StaticData.ActiveTimeEvents == null)
                {
                    TimeEvent.Text = "Select TimeEvent...";
                    TimeEvent.TextColor = Color.FromHex("#757575");
                }
                else
                {
                    TimeEvent.Text = StaticData.ActiveTimeEvents.StartEvent;
                    TimeEvent.TextColor = Color.FromHex("#142846");
                }
            }
            catch (Exception ex)
            {
                // A null message is shown as an empty string.
                Display.DisplayMessage("TimeSheet Entry error", ex.Message ?? "", "OK");
            }
            finally
            {
                // Runs on every path, including the early returns.
                LanneviaServiceApi.Instance.ServiceLogoutUserV1();
            }
        }

        private static void SaveUser()
        {
            // Sends all of the active user's fields as an update of its UserInfo record, with
            // Persist set and no cache key.
            var summary = new SqlSummaries().GetLanneviaSummaryByName("UserInfo");
            //Save the information
            var saveRequest = new Helpers.Swagger.Model.SaveRequest
            {
                BusObId = summary.BusObId,
                BusObRecId = StaticData.ActiveUser.RecordId,
                CacheKey = string.Empty,
                CacheScope = null,
                Fields = StaticData.ActiveUser.Fields,
                Persist = true
            };

            new LanneviaUpload().ManualBusinessObjectUpload(UploadType.Update, saveRequest);
        }

        private async void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text restores the full cached list instead of filtering.
            if (string.IsNullOrEmpty(EntrySearch.SearchText.Text))
            {
                ViewModel.ItemsListView = _mainScreenItemModels;
                return;
            }

            // Before any category load there is nothing to filter.
            if (_mainScreenItemModels == null) return;

            var sortedList = new ObservableCollection<MainScreenItemModel>();
            // Each item is added at most once, at its first field that contains the text
            // case-insensitively, for example "ab" matches Label1 "CAB-1"; Label2 is formatted
            // with the service culture and is not lowercased before the match.
            await Task.Run(() =>
            {
                foreach (var item in _mainScreenItemModels)
                    if (item.Label1.ToLower().Contains(EntrySearch.SearchText.Text.ToLower()))
                        sortedList.Add(item);
                    else if (item.Label2
                        .ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)).Contains(
                            EntrySearch.SearchText.Text.ToLower()))
                        sortedList.Add(item);
                    else if (item.Label3.ToLower().Contains(EntrySearch.SearchText.Text.ToLower()))
                        sortedList.Add(item);
                    else if (item.Label4.ToLower().Contains(EntrySearch.SearchText.Text.ToLower()))
                        sortedList.Add(item);
                    else if (item.Label5.ToLower().Contains(EntrySearch.SearchText.Text.ToLower()))
                        sortedList.Add(item);
                    else if (item.Status.ToLower().Contains(EntrySearch.SearchText.Text.ToLower())) sortedList.Add(item);
            }).ConfigureAwait(false);

            // ConfigureAwait(false) may resume off the UI thread, so the result is assigned on the
            // main thread.
            Device.BeginInvokeOnMainThread(() => { ViewModel.ItemsListView = sortedList; });
        }

        /// <summary>
        /// Sets the phone screen.
        /// </summary>
        private void SetPhoneScreen()
        {
            EntrySearch.IsEnabled = false;
            EntrySearch.IsVisible = false;
        }

        /// <summary>
        /// Opens the selected item
        /// </summary>
        private async void Handle_ItemSelected(object sender, EventArgs eventArgs)
        {
            // Clearing SelectedItem in the finally raises this handler again with null, which is
            // ignored here.
            if (((ListView)sender).SelectedItem == null) return;
            // Shows the overlay with the selected object's type name, then yields for 200 ms
            // before loading.
            SetMessages(true, $"Fetching {SelectedObject.Instance.LanneviaObject.GetType().Name}");
            await Task.Delay(200);
            try
            {
                using (var tokenSource = new CancellationTokenSource())
                {
                    // The record is built on a worker thread from the row's BusObRecId; a null
                    // view shows "Record not found", except for Asset.
                    var task = new TaskFactory().StartNew(() =>
                    {
                        var contentView =
                            SelectedObject.Instance.LanneviaObject.SetUpMainScreen(((MainScreenItemModel)((ListView)sender)
                                .SelectedItem)
                            .BusObRecId);

                        if (contentView != null)
                            RootPageViewModel.Instance.ParentPage = contentView;
                        else
                            //BusObjects other than Assets
                            if (SelectedObject.Instance.LanneviaObject.GetType() != typeof(Asset))
                            Display.DisplayMessage("Record not found",
                                "Unable to retrieve the record.\nPlease refresh your database and try again.",
                                "OK");
                    }, tokenSource.Token);

                    // WhenAny with one task completes with that same task once it finishes, and
                    // awaiting it passes any exception to the catch.
                    if (await Task.WhenAny(task) == task)
                    {
                        await task;
                        return;
                    }

                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Unexpected error...", ex.Message, "OK");
            }
            finally
            {
                ((ListView)sender).SelectedItem = null;
                // Together with clearing the selection, this hides the overlay on every path.
                SetMessages(false, string.Empty);
            }
        }

        /// <summary>
        /// Activity, message and overlay always switch together.
        /// </summary>
        private static void SetMessages(bool visible, string message)
        {
            RootPageViewModel.Instance.ActivityVisible = visible;
            RootPageViewModel.Instance.MessageVisible = visible;
            RootPageViewModel.Instance.OverlayVisible = visible;
            RootPageViewModel.Instance.MessageValue = message;
        }

        /// <summary>
        /// Changes the overview list to a selected Lannevia object
        /// </summary>
        /// <param name="spinner"></param>
        public async void CatPicker_On_IndexChanged(bool spinner)
        {
            // Does nothing until the local database is ready.
            if (!StaticData.ActiveAuthenticatedUser.DatabaseInitialized) return;
            // Only picker-driven loads show the spinner.
            if (spinner) ViewModel.IsRefreshing = true;
            try
            {
                // Clearing the text raises TextChanged, which briefly restores the old cached list
                // before the new one loads.
                EntrySearch.SearchText.Text = string.Empty;
                // Stored so the next MainScreen reopens on this category.
                SelectedObject.Instance.LanneviaObjectIndex = CatPicker.Picker.SelectedIndex;

                using (var tokenSource = new CancellationTokenSource())
                {
                    var task = new TaskFactory().StartNew(() =>
                    {
                        // The new list uses the current sort column and direction and replaces
                        // both the cache and the displayed list.
                        ViewModel.ItemsListView = _mainScreenItemModels = new MainScreenList().GetNewList(SortedItemList,
                            SelectedObject.Instance.LanneviaObjectIndex, Descending);
                    }, tokenSource.Token);

                    if (await Task.WhenAny(task) == task)
                        return;

                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                // The spinner is cleared on the main thread whether the load succeeded or failed.
                Device.BeginInvokeOnMainThread(() => { ViewModel.IsRefreshing = false; });
            }
        }

        private async void RefreshManual(object sender, EventArgs eventArgs)
        {
            using (var tokenSource = new CancellationTokenSource())
            {
                var task = Task.Run(() =>
                {
                    // The search text is cleared on the main thread because this body runs on a
                    // worker thread.
                    Device.BeginInvokeOnMainThread(() => { EntrySearch.SearchText.Text = string.Empty; });
                    // Online it synchronises the selected object; offline it only shows an alert,
                    // and the list itself is not reloaded here.
                    if (Connection.IsConnectivity())
                        new LanneviaUpload().ManualSynchronise(SelectedObject.Instance.LanneviaObject);
                    else
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Application.Current.MainPage.DisplayAlert("Off-line Mode",
                                "Once you go back on-line the app will synchronize everything", "OK");
                        });
                }, tokenSource.Token);

                if (await Task.WhenAny(task).ConfigureAwait(false) == task)
                    return;

                tokenSource.Cancel();
                task.Wait(tokenSource.Token);
            }
        }

        private void Sort(object sender, EventArgs e)
        {
            // The tap parameter must name a SortedItemList member, for example "Label2", or
            // Enum.Parse throws.
            var tappedColumn = (SortedItemList)Enum.Parse(typeof(SortedItemList),
                ((TappedEventArgs)e).Parameter.ToString());

            // Tapping the current column flips the direction, for example Label4 ascending becomes
            // descending, while a new column starts ascending.
            if (SortedItemList == tappedColumn)
                Descending = !Descending;
            else
            {
                SortedItemList = tappedColumn;
                Descending = false;
            }

            // Sorts only what is displayed, which may be a search result, and leaves the cache in
            // its load order.
            if (ViewModel.ItemsListView == null) return;

            var list = ViewModel.ItemsListView.ToList();

            ViewModel.ItemsListView =
                new ObservableCollection<MainScreenItemModel>(MainScreenList.SortItems(list, SortedItemList, Descending));
        }

        private void TimeEvents_Tapped(object sender, EventArgs e)
        {
            //Create a new time event
            MessagingCenter.Unsubscribe<string>(this, "NewTimeEvent");
            // Unsubscribing first keeps repeated taps from stacking handlers, and the handler
            // removes itself after one message.
            MessagingCenter.Subscribe<string>(this, "NewTimeEvent", async messageSender =>
            {
                await TimeEvent_Changed(messageSender);
                //Delete the subscribe after action
                MessagingCenter.Unsubscribe<string>(this, "NewTimeEvent");
            });

            // The popup is shown through the root view model.
            RootPageViewModel.Instance.PopupVisible = true;
            RootPageViewModel.Instance.PopupScreen = new TimeEventsPopUp();
        }
    }
}
