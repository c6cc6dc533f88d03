/*
 * Builds the calendar events for a timesheet page from the AutomatedTimesheet rows in the local
 * SQLite database. The constructor makes a new AdvancedPageViewModel the page's binding context
 * and the shared static Instance. It then shows the stored rows at once and, if internet access is
 * reported, runs an update call and rebuilds the collection afterwards. Both builders group rows
 * by Date, turn each row into an AdvancedEventModel and colour each day by its leave type. They
 * then publish the collection to Instance.Events on the main thread.
 */
using System;
using System.Globalization;
using System.Linq;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Database;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Major;
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Plugin.Calendar.Models;

namespace FieldServiceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeSheets
    {
        /// <summary>
        /// Points to the view model of the most recently constructed page; each new TimeSheets
        /// replaces it, and both builders write their results through it.
        /// </summary>
        public static AdvancedPageViewModel Instance;

        /// <summary>
        /// Collection built straight from the stored rows; a new one is created on every
        /// LoadTimeSheetEvents call.
        /// </summary>
        private EventCollection _eventCollectionLocal;
        /// <summary>
        /// Collection built after the update call in UpdateTimeSheets; only that method fills and
        /// publishes it.
        /// </summary>
        private EventCollection _eventCollectionRemote;

        public TimeSheets()
        {
            InitializeComponent();

            // Instance has to be set before the loaders start, because their main-thread callbacks
            // assign Instance.Events.
            BindingContext = Instance = new AdvancedPageViewModel();

            LoadTimeSheetEvents();

            // Connectivity is checked only once, at construction; a page opened offline shows only
            // the stored rows.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                UpdateTimeSheets();
            }
        }

        public async void LoadTimeSheetEvents()
        {
            _eventCollectionLocal = new EventCollection();

            using (var tokenSource = new System.Threading.CancellationTokenSource())
            {
                // The database read and grouping run on the thread pool so the page is not blocked
                // while rows are loaded. The token only matters before the task starts.
                var task = System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        // Reads every row into memory once, so the grouping and per-date filtering
                        // below work on this list rather than on the database.
                        var timesheetList = SqlDbBase.Instance.DatabaseConnection.Table<AutomatedTimesheet>().ToList();

                        // One calendar entry per distinct Date; for example, five rows spread over
                        // three dates give three day entries.
                        foreach (var date in timesheetList.Select(timesheet => timesheet.Date).Distinct().ToList())
                        {
                            var timesheetForDates = timesheetList.Where(x => x.Date == date).ToList();
                            if (!timesheetForDates.Any()) continue;

                            // Builds one event per row. CallIDVisible hides a CallID of 0, and
                            // EndingVisible hides the end time when it equals the start time, for
                            // example 09:00 to 09:00.
                            var events = timesheetForDates.Select(timesheet => new AdvancedEventModel
                            {
                                Name = timesheet.ItemName,
                                Description = timesheet.Notes,
                                DescriptionVisible = !string.IsNullOrEmpty(timesheet.Notes),
                                Starting = timesheet.StartTime,
                                BusObRecId = timesheet.BusObRecId,
                                CallID = timesheet.CallID.ToString(),
                                CallIDVisible = timesheet.CallID != 0,
                                Ending = timesheet.EndTime,
                                EndingVisible = timesheet.EndTime != timesheet.StartTime,
                                Customer = timesheet.CustomerName,
                                CustomerVisible = !string.IsNullOrEmpty(timesheet.CustomerName)
                            }).ToList();

                            // The colour checks run in a fixed priority order with exact,
                            // case-sensitive name matches. A day that has both a "Sick" and an
                            // "Annual" entry is red, and a day with none of the four leave names
                            // is blue.
                            if (events.Exists(x => x.Name == "Sick"))
                            {
                                _eventCollectionLocal.Add(date, new DayEventCollection<AdvancedEventModel>(events)
                                {
                                    EventIndicatorColor = Color.DarkRed,
                                    EventIndicatorSelectedColor = Color.Red
                                });
                            }
                            else if (events.Exists(x => x.Name == "Annual"))
                            {
                                _eventCollectionLocal.Add(date, new DayEventCollection<AdvancedEventModel>(events)
                                {
                                    EventIndicatorColor = Color.DarkGreen,
                                    EventIndicatorSelectedColor = Color.Green
                                });
                            }
                            else if (events.Exists(x => x.Name == "Compassionate"))
                            {
                                _eventCollectionLocal.Add(date, new DayEventCollection<AdvancedEventModel>(events)
                                {
                                    EventIndicatorColor = Color.DarkOrange,
                                    EventIndicatorSelectedColor = Color.Orange
                                });
                            }
                            else if (events.Exists(x => x.Name == "Leave in Lieu"))
                            {
                                _eventCollectionLocal.Add(date, new DayEventCollection<AdvancedEventModel>(events)
                                {
                                    EventIndicatorColor = Color.DarkMagenta,
                                    EventIndicatorSelectedColor = Color.Magenta
                                });
                            }
                            else
                            {
                                _eventCollectionLocal.Add(date, new DayEventCollection<AdvancedEventModel>(events)
                                {
                                    EventIndicatorColor = Color.DarkBlue,
                                    EventIndicatorSelectedColor = Color.Blue
                                });
                            }
                        }

                        // Instance.Events is bound to the UI, so it is assigned on the main
                        // thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Instance.Events = _eventCollectionLocal;
                        });
                    }
                    catch (Exception ex)
                    {
                        // Any failure is shown to the user as a message; days added before the
                        // failure stay in the collection.
                        Display.DisplayMessage("TimeSheet Error", ex.Message, "OK");
                    }
                }, tokenSource.Token);

                // WhenAny over a single task completes when that task finishes, so this branch
                // runs after the work ends and assigns the same collection again.
                if (await System.Threading.Tasks.Task.WhenAny(task).ConfigureAwait(false) == task)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Instance.Events = _eventCollectionLocal;
                    });
                }

                // By this point the task has finished, so cancelling and waiting only close out
                // the token before the using block disposes it.
                tokenSource.Cancel();
                task.Wait(tokenSource.Token);
            }
        }

        /// <summary>
        /// Same day-building and colour rules as LoadTimeSheetEvents. Here the update call runs
        /// first, and the result is published only after the task completes.
        /// </summary>
        private async void UpdateTimeSheets()
        {
            _eventCollectionRemote = new EventCollection();

            using (var tokenSource = new System.Threading.CancellationTokenSource())
            {
                var task = System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        // Runs before the table is read, so the rows grouped below are read after
                        // the update call has returned.
                        new LanneviaTimeSheets().UpdateTimeSheets();

                        // The table query is not copied to a list here. The Where filter below is
                        // applied to it again for each date, not to an in-memory list.
                        var timesheets = SqlDbBase.Instance.DatabaseConnection.Table<AutomatedTimesheet>();

                        foreach (var date in timesheets.Select(timesheet => timesheet.Date).Distinct().ToList())
                        {
                            var timesheetForDates = timesheets.Where(x => x.Date == date);
                            if (!timesheetForDates.Any()) continue;

                            // Differs from the local mapping only in EndingVisible: the end time
                            // must also format to a non-empty string with the invariant culture
                            // and differ from the start time.
                            var events = timesheetForDates.Select(timesheet => new AdvancedEventModel
                            {
                                Name = timesheet.ItemName,
                                Description = timesheet.Notes,
                                DescriptionVisible = !string.IsNullOrEmpty(timesheet.Notes),
                                Starting = timesheet.StartTime,
                                BusObRecId = timesheet.BusObRecId,
                                CallID = timesheet.CallID.ToString(),
                                CallIDVisible = timesheet.CallID != 0,
                                Ending = timesheet.EndTime,
                                EndingVisible = !string.IsNullOrEmpty(timesheet.EndTime
                                    .ToString(CultureInfo.InvariantCulture)) &&
                                                timesheet.EndTime != timesheet.StartTime,
                                Customer = timesheet.CustomerName,
                                CustomerVisible = !string.IsNullOrEmpty(timesheet.CustomerName)
                            }).ToList();

                            // The priority order matches the local builder: Sick is red, then
                            // Annual green, Compassionate orange and Leave in Lieu magenta, with
                            // every other day blue.
                            if (events.Exists(x => x.Name == "Sick"))
                            {
                                _eventCollectionRemote.Add(date, new DayEventCollection<AdvancedEventModel>(events)
                                {
                                    EventIndicatorColor = Color.DarkRed,
                                    EventIndicatorSelectedColor = Color.Red
                                });
                            }
                            else if (events.Exists(x => x.Name == "Annual"))
                            {
                                _eventCollectionRemote.Add(date, new DayEventCollection<AdvancedEventModel>(events)
                                {
                                    EventIndicatorColor = Color.DarkGreen,
                                    EventIndicatorSelectedColor = Color.Green
                                });
                            }
                            else if (events.Exists(x => x.Name == "Compassionate"))
                            {
                                _eventCollectionRemote.Add(date, new DayEventCollection<AdvancedEventModel>(events)
                                {
                                    EventIndicatorColor = Color.DarkOrange,
                                    EventIndicatorSelectedColor = Color.Orange
                                });
                            }
                            else if (events.Exists(x => x.Name == "Leave in Lieu"))
                            {
                                _eventCollectionRemote.Add(date, new DayEventCollection<AdvancedEventModel>(events)
                                {
                                    EventIndicatorColor = Color.DarkMagenta,
                                    EventIndicatorSelectedColor = Color.Magenta
                                });
                            }
                            else
                            {
                                _eventCollectionRemote.Add(date, new DayEventCollection<AdvancedEventModel>(events)
                                {
                                    EventIndicatorColor = Color.DarkBlue,
                                    EventIndicatorSelectedColor = Color.Blue
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown as a message; the partly built collection is still
                        // published by the code after the task.
                        Display.DisplayMessage("TimeSheet Error", ex.Message, "OK");
                    }

                }, tokenSource.Token);

                // This is the only place the post-update collection reaches the view model,
                // replacing whatever LoadTimeSheetEvents assigned earlier.
                if (await System.Threading.Tasks.Task.WhenAny(task).ConfigureAwait(false) == task)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Instance.Events = _eventCollectionRemote;
                    });
                }

                // The task has completed by now; cancel and wait run just before the token source
                // is disposed.
                tokenSource.Cancel();
                task.Wait(tokenSource.Token);
            }
        }
    }
}
