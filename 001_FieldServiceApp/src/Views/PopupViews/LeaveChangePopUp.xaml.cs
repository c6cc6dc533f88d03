/*
 * A popup for one automated timesheet entry that lets the user change its start and end times or
 * delete it. Each action asks for confirmation, covers the screen with a busy overlay through
 * SetScreenMessages and does its work on a background task. That work reads the entry back from
 * the LeaveChangePopUpViewModel in BindingContext, builds a SaveRequest of dirty template fields,
 * uploads it, and then updates or deletes the local SQLite row. Both actions share a finally block
 * that clears the overlay on the main thread, discards the popup and reloads the TimeSheets page,
 * whether the work finished, returned early or failed.
 */
namespace FieldServiceApp.Views.PopupViews
{
    #region Using Directives

    using System;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Helpers;
    using Helpers.Sqlite.SqlClasses;
    using Helpers.Sqlite.SqlModels.BusinessObjects.Major;
    using Helpers.Swagger.Model;
    using Models;
    using Models.Enum;
    using Models.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    #endregion

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeaveChangePopUp
    {
        #region Construct

        /// <summary>
        /// Wraps the given entry in a LeaveChangePopUpViewModel; both action handlers later recover
        /// it by casting BindingContext, so that cast relies on the view model type set here.
        /// </summary>
        public LeaveChangePopUp(AutomatedTimesheet automatedTimesheet)
        {
            InitializeComponent();
            // The view model's AutomatedTimesheet is the copy whose times are compared with the
            // stored row and sent to the server, and it is the object passed to the local Update.
            BindingContext = new LeaveChangePopUpViewModel(automatedTimesheet);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Dismisses without saving: hiding the popup and clearing PopupScreen drops this popup
        /// from the root page.
        /// </summary>
        private void Close_OnClicked(object sender, EventArgs e)
        {
            // close
            RootPageViewModel.Instance.PopupVisible = false;
            RootPageViewModel.Instance.PopupScreen = null;
        }

        private async void Changed_OnClicked(object sender, EventArgs e)
        {
            // DisplayAlert returns true only for the YES button, so any other answer leaves the
            // entry untouched.
            var confirm = await Application.Current.MainPage.DisplayAlert("Change entry", "Are you sure you want to change the calendar entry?", "YES", "NO");
            if (!confirm)
            {
                return;
            }

            // set screen
            SetScreenMessages(true, "Processing timesheet change", string.Empty);

            // set cancellation token
            using (var tokenSource = new CancellationTokenSource())
            {
                // run task
                var task = Task.Run(
                    () =>
                    {
                        // Everything in this try runs off the UI thread; any early return below
                        // still runs the finally block, so the screen is reset and the TimeSheets
                        // page reloaded even when nothing is saved.
                        try
                        {
                            // get bo
                            var bo = SqlDbBase.Instance.DatabaseConnection.Table<AutomatedTimesheet>().SingleOrDefault(x => x.BusObRecId == ((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet.BusObRecId);
                            // The stored row is looked up by BusObRecId; SingleOrDefault yields
                            // null when no row matches and throws if several do, which the catch
                            // turns into a message.
                            if (bo == null)
                            {
                                return;
                            }
                            
                            // check start and end time
                            if (bo.StartTime == ((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet.StartTime && bo.EndTime == ((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet.EndTime)
                            {
                                // The stored row's times are compared with the view model's; if
                                // both match there is nothing to upload, so the user is told and
                                // no request is built.
                                Helpers.Display.DisplayMessage("Update nor required", "Start-Time and End-Time the same. No change required", "OK");
                                return;
                            }

                            // get all ots for the day
                            var all = SqlDbBase.Instance.DatabaseConnection.Table<AutomatedTimesheet>().Where(x => x.Date == ((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet.Date).ToList();
                            
                            // lopp entries to check for overlaps
                            foreach (var it in all)
                            {
                                // check id
                                if (it.BusObRecId == ((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet.BusObRecId)
                                {
                                    // The entry being edited is skipped because it would always
                                    // overlap its own range. Every other entry with the same Date
                                    // is compared by time of day only, since each time is reduced
                                    // to TimeOfDay added to default(DateTime).
                                    continue;
                                }

                                // check overlays
                                if (HasOverlap(default(DateTime).Add(it.StartTime.TimeOfDay), default(DateTime).Add(it.EndTime.TimeOfDay), default(DateTime).Add(((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet.StartTime.TimeOfDay), default(DateTime).Add(((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet.EndTime.TimeOfDay)))
                                {
                                    // inform user
                                    Helpers.Display.DisplayMessage("Update not possible", "There is already an logged item at the request day part\nPlease update your time sheet to accomodate for the change\nTime entry not update.", "OK");
                                    // A single overlap with another entry that day stops the whole
                                    // change, before anything is uploaded or written locally.
                                    return;
                                }
                            }

                            // get bo
                            var summary = new SqlSummaries().GetLanneviaSummaryByName("AutomatedTimesheet");
                            // The summary named AutomatedTimesheet supplies the BusObId used to
                            // find the field template; without either there is nothing to build
                            // the request from, so the change is dropped.
                            if (summary == null)
                            {
                                return;
                            }

                            // get template
                            var template = new SqlTemplateResponse().GetTemplateResponseByBusObId(summary.BusObId);
                            if (template == null)
                            {
                                // From here a field absent from the template leaves a null in the
                                // list, and setting its Value throws, which ends in the catch
                                // below with nothing saved.
                                return;
                            }

                            // build items
                            var items = new System.Collections.Generic.List<FieldTemplateItem>
                                            {
                                                template.Fields.SingleOrDefault(x => x.Name == "LastModDateTime"),
                                                template.Fields.SingleOrDefault(x => x.Name == "LastModBy"),
                                                template.Fields.SingleOrDefault(x => x.Name == "LastModByID"),
                                                template.Fields.SingleOrDefault(x => x.Name == "StartTime"),
                                                template.Fields.SingleOrDefault(x => x.Name == "EndTime")
                                            };

                            // mod datetime
                            items.SingleOrDefault(x => x.Name == "LastModDateTime").Value = DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));
                            // The timestamp is written in the culture named by the active
                            // service's CsmCulture, the same culture used for the start and end
                            // times below; each changed field is flagged Dirty.
                            items.SingleOrDefault(x => x.Name == "LastModDateTime").Dirty = true;

                            // mod by
                            items.SingleOrDefault(x => x.Name == "LastModBy").Value = StaticData.ActiveUser.Fields.SingleOrDefault(x => x.Name == "FullName")?.Value;
                            // If the active user has no FullName field the null-conditional yields
                            // null, so LastModBy is sent with a null Value rather than failing.
                            items.SingleOrDefault(x => x.Name == "LastModBy").Dirty = true;

                            //mod by id
                            items.SingleOrDefault(x => x.Name == "LastModByID").Value = StaticData.ActiveUser.RecordId;
                            items.SingleOrDefault(x => x.Name == "LastModByID").Dirty = true;

                            // start time
                            items.SingleOrDefault(x => x.Name == "StartTime").Value = ((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet.StartTime.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));
                            // The full DateTime of the view model's StartTime is sent, formatted
                            // in the service culture, not just its time of day.
                            items.SingleOrDefault(x => x.Name == "StartTime").Dirty = true;

                            // end time
                            items.SingleOrDefault(x => x.Name == "EndTime").Value = ((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet.EndTime.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));
                            // Only these five fields go into the request, so other template fields
                            // are not part of the update.
                            items.SingleOrDefault(x => x.Name == "EndTime").Dirty = true;

                            // build save request
                            var req = new SaveRequest
                                          {
                                              BusObRecId = ((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet.BusObRecId,
                                              BusObId = ((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet.BusObId,
                                              CacheKey = string.Empty,
                                              CacheScope = null,
                                              Persist = true,
                                              Fields = items
                                          };

                            // update
                            new LanneviaUpload().ManualBusinessObjectUpload(UploadType.Update, req);
                            // The local row is written only after the upload call returns; if the
                            // upload throws, the local copy keeps its old times.
                            SqlDbBase.Instance.DatabaseConnection.Update(((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet);
                        }
                        catch (Exception ex)
                        {
                            // Any exception from the lookups, the field setup or the upload is
                            // shown by its message, with an empty string used when Message is
                            // null.
                            Helpers.Display.DisplayMessage("TimeSheet Delete error", ex.Message ?? "", "OK");
                        }
                        finally
                        {
                            // reset screen
                            Device.BeginInvokeOnMainThread(() =>
                                                               {
                                                                   // screen switch
                                                                   RootPageViewModel.Instance.ProgressVisible = false;
                                                                   // This block runs on every path out of the try and
                                                                   // is marshalled to the main thread because it sets
                                                                   // the root page's bound properties.
                                                                   RootPageViewModel.Instance.ActivityVisible = false;
                                                                   RootPageViewModel.Instance.OverlayVisible = false;
                                                                   RootPageViewModel.Instance.ProgressValue = string.Empty;
                                                                   RootPageViewModel.Instance.MessageValue = string.Empty;
                                                                   RootPageViewModel.Instance.MessageVisible = false;
                                                                   RootPageViewModel.Instance.ButtonContentVisible = true;
                                                                   // The new-entry action button is restored here,
                                                                   // since SetScreenMessages never touches
                                                                   // ButtonContent.
                                                                   RootPageViewModel.Instance.ButtonContent = new ActionButtons.NewTimeSheetEntryActionButton();

                                                                   // close
                                                                   RootPageViewModel.Instance.PopupVisible = false;
                                                                   // Clearing PopupScreen, not just hiding it, discards
                                                                   // this popup so it cannot reappear with stale data.
                                                                   RootPageViewModel.Instance.PopupScreen = null;

                                                                   // return
                                                                   RootPageViewModel.Instance.ParentPage = new TimeSheets();
                                                               });
                        }
                    }, tokenSource.Token);

                // if task has completed return
                if (await Task.WhenAny(task).ConfigureAwait(false) == task)
                {
                    // Awaiting the task waits for the background work, which has already reset the
                    // screen in its finally block; ConfigureAwait(false) lets the rest of the
                    // method resume off the UI thread.
                    return;
                }

                // reset screen
                SetScreenMessages(false, string.Empty, string.Empty);

                // canceling the long running task and finishing the else part.
                tokenSource.Cancel();

                // wait for the long running task to finish
                task.Wait(tokenSource.Token);
            }
        }

        /// <summary>
        /// Two ranges overlap when each starts before the other ends; the strict comparisons let
        /// ranges that only touch pass.
        /// </summary>
        public static bool HasOverlap(DateTime start1, DateTime end1, DateTime start2, DateTime end2)
        {
            // Example: 09:00 to 12:00 against 12:00 to 14:00 gives 09:00 < 14:00 true but 12:00 >
            // 12:00 false, so no overlap; against 11:00 to 13:00 both tests hold and it overlaps.
            return start1 < end2 && end1 > start2;
        }

        /// <summary>
        /// Removes the entry: the server record is updated with Status set to Deleted, while the
        /// local row is removed outright.
        /// </summary>
        private async void Delete_OnClicked(object sender, EventArgs e)
        {
            // As with a change, nothing happens unless the user answers YES.
            var confirm = await Application.Current.MainPage.DisplayAlert("Delete entry", "Are you sure you want to delete the calendar entry?", "YES", "NO");
            if (!confirm)
            {
                return;
            }

            // set screen
            SetScreenMessages(true, "Processing timesheet change", string.Empty);

            // set cancellation token
            using (var tokenSource = new CancellationTokenSource())
            {
                // run task
                var task = Task.Run(
                    () =>
                    {
                        // The same background flow as a change, without the time or overlap
                        // checks; an early return here still reaches the finally block.
                        try
                        {
                            // get bo
                            var summary = new SqlSummaries().GetLanneviaSummaryByName("AutomatedTimesheet");
                            if (summary == null)
                            {
                                return;
                            }

                            // get template
                            var template = new SqlTemplateResponse().GetTemplateResponseByBusObId(summary.BusObId);
                            // With no template for the summary's BusObId the delete is dropped and
                            // the local row is kept.
                            if (template == null)
                            {
                                return;
                            }

                            // build items
                            var items = new System.Collections.Generic.List<FieldTemplateItem>
                                            {
                                                template.Fields.SingleOrDefault(x => x.Name == "Status"),
                                                template.Fields.SingleOrDefault(x => x.Name == "LastModDateTime"),
                                                template.Fields.SingleOrDefault(x => x.Name == "LastModBy"),
                                                template.Fields.SingleOrDefault(x => x.Name == "LastModByID")
                                            };

                            // The server record is sent as an update with Status set to Deleted
                            // rather than being removed, so only these four fields are sent.
                            items.SingleOrDefault(x => x.Name == "Status").Value = "Deleted";
                            items.SingleOrDefault(x => x.Name == "Status").Dirty = true;

                            // mod datetime
                            items.SingleOrDefault(x => x.Name == "LastModDateTime").Value = DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));
                            // The modification stamp uses the service's CsmCulture, as in the
                            // change flow.
                            items.SingleOrDefault(x => x.Name == "LastModDateTime").Dirty = true;

                            // mod by
                            items.SingleOrDefault(x => x.Name == "LastModBy").Value = StaticData.ActiveUser.Fields.SingleOrDefault(x => x.Name == "FullName")?.Value;
                            // A missing FullName field on the active user sends a null LastModBy
                            // instead of throwing.
                            items.SingleOrDefault(x => x.Name == "LastModBy").Dirty = true;

                            //mod by id
                            items.SingleOrDefault(x => x.Name == "LastModByID").Value = StaticData.ActiveUser.RecordId;
                            items.SingleOrDefault(x => x.Name == "LastModByID").Dirty = true;

                            // build save request
                            var req = new SaveRequest
                                          {
                                              BusObRecId = ((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet.BusObRecId,
                                              BusObId = ((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet.BusObId,
                                              CacheKey = string.Empty,
                                              CacheScope = null,
                                              Persist = true,
                                              Fields = items
                                          };

                            // update
                            new LanneviaUpload().ManualBusinessObjectUpload(UploadType.Update, req);
                            // The local row is removed by its primary key only after the upload
                            // call returns, so a failed upload leaves the entry on the device.
                            SqlDbBase.Instance.DatabaseConnection.Delete<AutomatedTimesheet>(((LeaveChangePopUpViewModel)BindingContext).AutomatedTimesheet.BusObRecId);
                        }
                        catch (Exception ex)
                        {
                            // Failures anywhere in the delete flow are shown by their message
                            // text, empty when Message is null.
                            Helpers.Display.DisplayMessage("TimeSheet Delete error", ex.Message ?? "", "OK");
                        }
                        finally
                        {
                            // reset screen
                            Device.BeginInvokeOnMainThread(() =>
                                                               {
                                                                   // screen switch
                                                                   RootPageViewModel.Instance.ProgressVisible = false;
                                                                   // Runs on the main thread on every exit from the
                                                                   // delete work, including early returns and
                                                                   // exceptions.
                                                                   RootPageViewModel.Instance.ActivityVisible = false;
                                                                   RootPageViewModel.Instance.OverlayVisible = false;
                                                                   RootPageViewModel.Instance.ProgressValue = string.Empty;
                                                                   RootPageViewModel.Instance.MessageValue = string.Empty;
                                                                   RootPageViewModel.Instance.MessageVisible = false;
                                                                   RootPageViewModel.Instance.ButtonContentVisible = true;
                                                                   // Restores the new-entry button, which
                                                                   // SetScreenMessages leaves alone.
                                                                   RootPageViewModel.Instance.ButtonContent = new ActionButtons.NewTimeSheetEntryActionButton();

                                                                   // close
                                                                   RootPageViewModel.Instance.PopupVisible = false;
                                                                   // The popup is discarded, not just hidden, before
                                                                   // the timesheet list is rebuilt.
                                                                   RootPageViewModel.Instance.PopupScreen = null;

                                                                   // return
                                                                   RootPageViewModel.Instance.ParentPage = new TimeSheets();
                                                               });
                        }
                    }, tokenSource.Token);

                // if task has completed return
                if (await Task.WhenAny(task).ConfigureAwait(false) == task)
                {
                    // The busy overlay has already been cleared by the task's finally block when
                    // this return is taken.
                    return;
                }

                // reset screen
                SetScreenMessages(false, string.Empty, string.Empty);

                // canceling the long running task and finishing the else part.
                tokenSource.Cancel();

                // wait for the long running task to finish
                task.Wait(tokenSource.Token);
            }
        }

        /// <summary>
        /// Toggles between the popup and a busy overlay: true hides the popup and shows the
        /// progress, activity, overlay and message with the given texts; false reverses each flag.
        /// </summary>
        private static void SetScreenMessages(bool display, string message, string progress)
        {
            // Only PopupVisible is flipped; PopupScreen is kept, so calling this with false shows
            // the same popup again.
            RootPageViewModel.Instance.PopupVisible = !display;
            RootPageViewModel.Instance.ProgressVisible = display;
            RootPageViewModel.Instance.ActivityVisible = display;
            RootPageViewModel.Instance.OverlayVisible = display;
            RootPageViewModel.Instance.ProgressValue = progress;
            RootPageViewModel.Instance.MessageValue = message;
            RootPageViewModel.Instance.MessageVisible = display;
        }

        #endregion
    }
}
