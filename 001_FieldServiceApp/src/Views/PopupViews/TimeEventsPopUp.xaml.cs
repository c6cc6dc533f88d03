/*
 * Loads time event names from the local SQLite lookup table on a background task and shows them in
 * a popup list. With no active time event, the start name of every visible event is listed;
 * otherwise only the end name paired with the active event's start. Picking an item or pressing
 * close hides the popup through the shared root view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.PopupViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeEventsPopUp : ContentView
    {
        public TimeEventsPopUp()
        {
            InitializeComponent();

            // GetTimeEvents is async void, so the constructor returns before the list is filled.
            GetTimeEvents();
        }

        private async void GetTimeEvents()
        {
            var timeEvents = new List<string>();
            try
            {
                using (var tokenSource = new CancellationTokenSource())
                {
                    var mainTask = Task.Run(() =>
                    {
                        var bo = SqlDbBase.Instance.DatabaseConnection.Table<Helpers.Sqlite.SqlModels.BusinessObjects.Lookup.TimeEvents>()
                            .Where(x => x.IsVisible)
                            .ToList();

                        if (StaticData.ActiveTimeEvents == null)
                        {
                            timeEvents.AddRange(bo.Select(item => item.StartEvent));

                            return;
                        }

                        // Single throws if the active start matches zero or several visible rows;
                        // the catch then reports it and the list stays empty.
                        timeEvents.Add(bo.Single(x => x.StartEvent == StaticData.ActiveTimeEvents.StartEvent).EndEvent);
                    }, tokenSource.Token);

                    if (await Task.WhenAny(mainTask).ConfigureAwait(false) == mainTask)
                    {
                        // Awaiting rethrows any query exception so the catch block can show it.
                        await mainTask;
                        return;
                    }

                    tokenSource.Cancel();
                    mainTask.Wait(tokenSource.Token);
                }
            }
            catch (Exception e)
            {
                Display.DisplayMessage("Time Events error", $"Unable to retrieve TimeEvents.\nError:\n{e.Message}", "OK");
            }
            finally
            {
                // Runs even after an error. It is marshalled to the main thread because
                // ConfigureAwait(false) may resume elsewhere.
                Device.BeginInvokeOnMainThread(() =>
                {
                    TimeEventListView.ItemsSource = new ObservableCollection<string>(timeEvents);
                });
            }
        }

		private void Close_OnClicked(object sender, EventArgs e)
        {
            RootPageViewModel.Instance.PopupVisible = false;
            RootPageViewModel.Instance.PopupScreen = null;
        }

        private void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The chosen text travels as the message sender under the "NewTimeEvent" key.
            MessagingCenter.Send(((ListView)sender).SelectedItem.ToString(), "NewTimeEvent");
            RootPageViewModel.Instance.PopupVisible = false;
            RootPageViewModel.Instance.PopupScreen = null;
        }
    }
}
