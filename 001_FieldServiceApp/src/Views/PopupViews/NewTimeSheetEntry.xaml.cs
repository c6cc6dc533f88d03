/*
 * Code-behind for a popup that records either a leave or a training entry against the local
 * timesheet table. One button swaps the popup between the Leave and Training content and resets
 * the shared view model, and Submit dispatches on whichever content is shown. Each submit path
 * shows a busy overlay through RootPageViewModel.Instance and runs the work on a background task.
 * That work checks the requested times against existing AutomatedTimesheet rows, validates the
 * inputs, stores each entry locally, queues a save request and tries an immediate upload. The
 * overlay is removed again in every outcome.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Major;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;
using FieldServiceApp.Models.Enum;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views.ActionButtons;
using FieldServiceApp.Views.PopupViews.Fragments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.PopupViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewTimeSheetEntry
    {
        /// <summary>
        /// Shared with the XAML through BindingContext; every handler and check below reads the
        /// user's choices from it.
        /// </summary>
        private NewTimeSheetEntryViewModel _viewModel;

        /// <summary>
        /// The same instance becomes the binding context and the field, so values the page's
        /// controls bind to are what the submit logic sees.
        /// </summary>
        public NewTimeSheetEntry(NewTimeSheetEntryViewModel newTimeSheetEntryViewModel)
        {
            InitializeComponent();

            BindingContext = _viewModel = newTimeSheetEntryViewModel;
        }

        /// <summary>
        /// Closes the popup without saving: restores the floating action button that opens a new
        /// entry, clears the popup and returns to the timesheet list.
        /// </summary>
        private void Close_OnClicked(object sender, EventArgs e)
        {
            RootPageViewModel.Instance.ButtonContentVisible = true;
            RootPageViewModel.Instance.ButtonContent = new NewTimeSheetEntryActionButton();
            RootPageViewModel.Instance.PopupVisible = false;
            RootPageViewModel.Instance.PopupScreen = null;

            // A new TimeSheets page is built on each close rather than reusing an earlier one.
            RootPageViewModel.Instance.ParentPage = new TimeSheets();
        }

        /// <summary>
        /// Resets the form, then toggles between Leave and Training content. Both contents are
        /// built on the same view model, so stale input from one form would otherwise carry into
        /// the other.
        /// </summary>
        private void LeaveOrTraining_OnClicked(object sender, EventArgs e)
        {
            // Walks every public property of the view model by reflection; a property that rejects
            // the assignment throws, and the catch below skips it.
            foreach (var prop in typeof(NewTimeSheetEntryViewModel).GetProperties())
            {
                // SelectedContent is kept because the toggle below reads its type to decide which
                // content comes next.
                if (prop.Name == "SelectedContent") continue;

                try
                {
                    // The date properties are reset to now rather than null so the date pickers
                    // keep a usable value.
                    if (prop.Name == "StartDate" || prop.Name == "EndDate")
                    {
                        prop.SetValue(_viewModel, DateTime.Now);
                        continue;
                    }

                    prop.SetValue(_viewModel, null);
                }
                catch (Exception exception)
                {
                    // ignored
                }
            }

            // Toggle: Leave becomes Training, and anything else, including Training, becomes
            // Leave.
            if (_viewModel.SelectedContent.GetType() == typeof(Leave))
            {
                _viewModel.SelectedContent = new Training(_viewModel);
                return;
            }

            _viewModel.SelectedContent = new Leave(_viewModel);
        }

        /// <summary>
        /// Runs the submit path that matches the content type currently shown; if it is neither
        /// Leave nor Training, nothing happens.
        /// </summary>
        private async void Submit_Clicked(object sender, EventArgs e)
        {
            if (_viewModel.SelectedContent.GetType() == typeof(Leave))
            {
                await SubmitLeaveRequest().ConfigureAwait(false);
            }

            if (_viewModel.SelectedContent.GetType() == typeof(Training))
            {
                await SubmitTrainingRequest().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Hides the popup behind a busy overlay, runs the conflict check and upload in the
        /// background and then restores the popup whatever the result.
        /// </summary>
        private async Task SubmitTrainingRequest()
        {
            using (var tokenSource = new CancellationTokenSource())
            {
                // The order matters to the user: the popup is hidden first, then the overlay,
                // message and spinner are shown while the check runs.
                RootPageViewModel.Instance.PopupVisible = false;
                RootPageViewModel.Instance.OverlayVisible = true;
                RootPageViewModel.Instance.MessageVisible = true;
                RootPageViewModel.Instance.MessageValue = "Checking for conflicts";
                RootPageViewModel.Instance.ActivityVisible = true;

                // Pauses 100 ms before the blocking database work starts, giving the overlay a
                // chance to appear. Because of ConfigureAwait(false), later code may continue off
                // the UI thread.
                await Task.Delay(100, tokenSource.Token).ConfigureAwait(false);

                // The database query, validation and upload run on the thread pool so the UI is
                // not blocked during the work.
                var task = Task.Run(() =>
                {
                    try
                    {
                        // A conflict has already been reported inside the check, so this returns
                        // early; the finally block still clears the overlay.
                        if (!CheckTrainingSelectedDays())
                        {
                            return;
                        }

                        UploadTrainingRequest();
                    }
                    catch (Exception e)
                    {
                        Display.DisplayMessage("Calendar Upload failure...", "There was a problem storing or uploading your training request.\n" + e.Message, "OK");
                    }
                    finally
                    {
                        // Runs on success, on a validation failure, on a conflict and on an
                        // exception, so the overlay is never left covering the popup.
                        RootPageViewModel.Instance.ActivityVisible = false;
                        RootPageViewModel.Instance.PopupVisible = true;
                        RootPageViewModel.Instance.OverlayVisible = false;
                        RootPageViewModel.Instance.MessageVisible = false;
                        RootPageViewModel.Instance.MessageValue = string.Empty;
                    }
                }, tokenSource.Token);

                if (await Task.WhenAny(task).ConfigureAwait(false) != task)
                {
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
        }

        /// <summary>
        /// Same overlay and background pattern as the training path, but conflicts are gathered
        /// across all requested days and shown together in one message.
        /// </summary>
        private async Task SubmitLeaveRequest()
        {
            using (var tokenSource = new CancellationTokenSource())
            {
                RootPageViewModel.Instance.PopupVisible = false;
                RootPageViewModel.Instance.OverlayVisible = true;
                RootPageViewModel.Instance.MessageVisible = true;
                RootPageViewModel.Instance.MessageValue = "Checking for conflicts";
                RootPageViewModel.Instance.ActivityVisible = true;

                await Task.Delay(100, tokenSource.Token).ConfigureAwait(false);

                var task = Task.Run(() =>
                {
                    try
                    {
                        // Returns a StringBuilder with one line per date that has a conflict; an
                        // empty builder, Length 0, means no conflicts.
                        var conflicts = CheckLeaveSelectedDays();
                        if (conflicts.Length > 0)
                        {
                            Display.DisplayMessage("Calendar conflicts",
                                $"There are conflicts with existing calendar entries.\nThe below dates have conflicts\nPlease correct the conflicts and try again.\n{conflicts}",
                                "OK");
                            return;
                        }

                        // The overlay text is updated only after the conflict check passes, so the
                        // user sees the step change.
                        RootPageViewModel.Instance.MessageValue = "Uploading Leave request...";
                        UploadLeaveRequest();
                    }
                    catch (Exception e)
                    {
                        Display.DisplayMessage("Calendar Upload failure...", "There was a problem storing or uploading your leave request.\n" + e.Message, "OK");
                    }
                    finally
                    {
                        // Restores the popup whether the request was uploaded, stored only
                        // locally, rejected or failed.
                        RootPageViewModel.Instance.ActivityVisible = false;
                        RootPageViewModel.Instance.PopupVisible = true;
                        RootPageViewModel.Instance.OverlayVisible = false;
                        RootPageViewModel.Instance.MessageVisible = false;
                        RootPageViewModel.Instance.MessageValue = string.Empty;
                    }
                }, tokenSource.Token);

                if (await Task.WhenAny(task).ConfigureAwait(false) != task)
                {
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
        }

        /// <summary>
        /// Returns false, after showing a message, on the first existing timesheet on the same Date
        /// whose times overlap the requested training. It returns true when there are no rows for
        /// that date or none overlap.
        /// </summary>
        private bool CheckTrainingSelectedDays()
        {
            // Matches on exact DateTime equality with the stored Date, so any time component on
            // either side affects which rows are found.
            var listOfTimesheetsOnSameDay = SqlDbBase.Instance.DatabaseConnection.Table<AutomatedTimesheet>()
                .Where(x => x.Date == _viewModel.AutomatedTimesheet.Date).ToList();

            if (listOfTimesheetsOnSameDay != null)
            {
                foreach (var timesheet in listOfTimesheetsOnSameDay)
                {
                    // Each time of day is placed on DateTime.MinValue so that only clock times are
                    // compared. For example, 09:00 on any date and 09:00 from the picker both
                    // become 0001-01-01 09:00.
                    var timesheetStartTime = new DateTime().Add(timesheet.StartTime.TimeOfDay);
                    var timesheetEndTime = new DateTime().Add(timesheet.EndTime.TimeOfDay);

                    var selectedStartTime = new DateTime().Add(_viewModel.AutomatedTimesheet.StartTime.TimeOfDay);
                    var selectedEndTime = new DateTime().Add(_viewModel.AutomatedTimesheet.EndTime.TimeOfDay);

                    if (HasOverlap(timesheetStartTime, timesheetEndTime, selectedStartTime, selectedEndTime))
                    {
                        Display.DisplayMessage("Cannot log training",
                            "There is already an time sheet entry logged\non the selected date and time.\nPlease correct any conflicts or select different day and/or time",
                            "OK");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the leave time window for the start day, checks it against that day's timesheets,
        /// and then, for multi-day leave, checks each later day up to EndDate. Each conflicting
        /// date is added once.
        /// </summary>
        private StringBuilder CheckLeaveSelectedDays()
        {
            var errorWithDate = new StringBuilder();

            DateTime startDate, endDate;

            // Window selection: StartHalfDay without StartFullDay gives 08:00–12:00; StartHalfDay
            // with StartFullDay gives 12:30–16:30; otherwise the full day 08:00–16:30. The upload
            // code below uses the same windows, so the two must change together.
            if (_viewModel.StartHalfDay)
            {
                if (!_viewModel.StartFullDay)
                {
                    startDate = new DateTime(_viewModel.StartDate.Year, _viewModel.StartDate.Month, _viewModel.StartDate.Day, 8, 0, 0);
                    endDate = new DateTime(_viewModel.StartDate.Year, _viewModel.StartDate.Month, _viewModel.StartDate.Day, 12, 0, 0);
                }
                else
                {
                    startDate = new DateTime(_viewModel.StartDate.Year, _viewModel.StartDate.Month, _viewModel.StartDate.Day, 12, 30, 0);
                    endDate = new DateTime(_viewModel.StartDate.Year, _viewModel.StartDate.Month, _viewModel.StartDate.Day, 16, 30, 0);
                }
            }
            else
            {
                startDate = new DateTime(_viewModel.StartDate.Year, _viewModel.StartDate.Month, _viewModel.StartDate.Day, 8, 0, 0);
                endDate = new DateTime(_viewModel.StartDate.Year, _viewModel.StartDate.Month, _viewModel.StartDate.Day, 16, 30, 0);
            }

            // Rows are matched on Date equal to StartDate exactly, the same key the upload stores
            // as Date for the first entry.
            var listOfTimesheetsOnSameDay = SqlDbBase.Instance.DatabaseConnection.Table<AutomatedTimesheet>()
                .Where(x => x.Date == _viewModel.StartDate).ToList();

            if (listOfTimesheetsOnSameDay != null)
            {
                foreach (var timesheet in listOfTimesheetsOnSameDay)
                {
                    var timesheetStartTime = new DateTime().Add(timesheet.StartTime.TimeOfDay);
                    var timesheetEndTime = new DateTime().Add(timesheet.EndTime.TimeOfDay);

                    var selectedStartTime = new DateTime().Add(startDate.TimeOfDay);
                    var selectedEndTime = new DateTime().Add(endDate.TimeOfDay);

                    if (HasOverlap(timesheetStartTime, timesheetEndTime, selectedStartTime, selectedEndTime))
                    {
                        // break stops after the first overlapping timesheet, so a date appears at
                        // most once even if several entries clash.
                        errorWithDate.AppendLine(_viewModel.StartDate.ToShortDateString());
                        break;
                    }
                }
            }

            // For single-day leave only the start day is checked.
            if (!_viewModel.MultipleDays) return errorWithDate;

            var listOfDays = new List<DateTime>();

            // Covers StartDate+1 through EndDate inclusive. For StartDate Fri and EndDate Mon it
            // yields Sat, Sun and Mon; unlike the upload, weekend days are checked here too.
            for (var date = _viewModel.StartDate.AddDays(1); date <= _viewModel.EndDate; date = date.AddDays(1))
            {
                listOfDays.Add(date);
            }

            foreach (var item in listOfDays)
            {
                var overlaps = SqlDbBase.Instance.DatabaseConnection.Table<AutomatedTimesheet>()
                            .Where(x => x.Date == item).ToList();

                // Only the last day may be a half day, and it is always the morning, 08:00–12:00;
                // the days in between are full days.
                if (item == _viewModel.EndDate)
                {
                    if (_viewModel.EndHalfDay)
                    {
                        startDate = new DateTime(item.Year, item.Month, item.Day, 8, 0, 0);
                        endDate = new DateTime(item.Year, item.Month, item.Day, 12, 0, 0);
                    }
                    else
                    {
                        startDate = new DateTime(item.Year, item.Month, item.Day, 8, 0, 0);
                        endDate = new DateTime(item.Year, item.Month, item.Day, 16, 30, 0);
                    }
                }
                else
                {
                    startDate = new DateTime(item.Year, item.Month, item.Day, 8, 0, 0);
                    endDate = new DateTime(item.Year, item.Month, item.Day, 16, 30, 0);
                }

                // Days with no timesheet rows add nothing to the result.
                if (overlaps != null && overlaps.Any())
                {
                    foreach (var timesheet in overlaps)
                    {
                        var timesheetStartTime = new DateTime().Add(timesheet.StartTime.TimeOfDay);
                        var timesheetEndTime = new DateTime().Add(timesheet.EndTime.TimeOfDay);

                        var selectedStartTime = new DateTime().Add(startDate.TimeOfDay);
                        var selectedEndTime = new DateTime().Add(endDate.TimeOfDay);

                        if (HasOverlap(timesheetStartTime, timesheetEndTime, selectedStartTime, selectedEndTime))
                        {
                            errorWithDate.AppendLine(item.Date.ToShortDateString());
                            break;
                        }
                    }
                }
            }

            return errorWithDate;
        }

        /// <summary>
        /// Treats the ranges as half-open, so ranges that only touch do not overlap. For
        /// 08:00–12:00 against 12:00–16:30: 08:00 &lt; 16:30 is true, but 12:00 &gt; 12:00 is
        /// false, so the result is false.
        /// </summary>
        public static bool HasOverlap(
            DateTime start1,
            DateTime end1,
            DateTime start2,
            DateTime end2)
        {
            return start1 < end2 && end1 > start2;
        }

        /// <summary>
        /// Validates the training entry, writes it to the local table, queues a matching save
        /// request and tries to upload at once. It reports whether the entry was uploaded or only
        /// stored locally.
        /// </summary>
        private void UploadTrainingRequest()
        {
            // Equal start and end times are rejected before anything is stored.
            if (_viewModel.AutomatedTimesheet.StartTime ==_viewModel.AutomatedTimesheet.EndTime)
            {
                Display.DisplayMessage("Start and End Time error", "Start and end time cannot be the same.", "OK");
                return;
            }

            if (string.IsNullOrEmpty(_viewModel.AutomatedTimesheet.Notes))
            {
                Display.DisplayMessage("Notes missing", "No leave description given", "OK");
                return;
            }

            // The business object id comes from the locally cached summary named
            // AutomatedTimesheet. The template supplies the field list that SetFieldInformation
            // fills in below.
            var summary = new SqlSummaries().GetLanneviaSummaryByName("AutomatedTimesheet");
            var template = new SqlTemplateResponse().GetTemplateResponseByBusObId(summary.BusObId);

            // The assignment expressions write the business object id and the new GUID record id
            // back onto the view model's AutomatedTimesheet as well as the request, so both share
            // one record id.
            var saveRequest = new SaveRequest
            {
                BusObId = (_viewModel.AutomatedTimesheet.BusObId = summary.BusObId),
                BusObRecId = (_viewModel.AutomatedTimesheet.BusObRecId = Guid.NewGuid().ToString()),
                BusObPublicId = string.Empty,
                Fields = template.Fields
            };

            // The local row reuses the request's ids so that the stored copy and the queued upload
            // refer to the same record.
            var businessObject = new AutomatedTimesheet
            {
                BusObId = saveRequest.BusObId,
                BusObRecId = saveRequest.BusObRecId,
                Notes = _viewModel.AutomatedTimesheet.Notes,
                Date = _viewModel.AutomatedTimesheet.Date,
                ItemName = _viewModel.AutomatedTimesheet.ItemName,
                StartTime = _viewModel.AutomatedTimesheet.StartTime,
                EndTime = _viewModel.AutomatedTimesheet.EndTime,
            };

            saveRequest.SetFieldInformation(_viewModel.AutomatedTimesheet.Notes, "Notes");
            // Dates and times are formatted with the culture configured for the active service
            // rather than the device culture.
            saveRequest.SetFieldInformation(_viewModel.AutomatedTimesheet.Date.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "Date");
            saveRequest.SetFieldInformation(_viewModel.AutomatedTimesheet.StartTime.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "StartTime");
            saveRequest.SetFieldInformation(_viewModel.AutomatedTimesheet.EndTime.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "EndTime");
            saveRequest.SetFieldInformation(_viewModel.AutomatedTimesheet.ItemName, "ItemName");
            // ItemName is written into both the ItemName and DeviceEvent fields.
            saveRequest.SetFieldInformation(_viewModel.AutomatedTimesheet.ItemName, "DeviceEvent");
            saveRequest.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "LastModDateTime");
            saveRequest.SetFieldInformation(StaticData.ActiveUser.ReadFieldInformation("FullName"), "LastModBy");
            saveRequest.SetFieldInformation(StaticData.ActiveUser.RecordId, "LastModByID");
            saveRequest.SetFieldInformation(StaticData.ActiveUser.ReadFieldInformation("EmployeeID"), "EmployeeNr");
            saveRequest.SetFieldInformation(StaticData.ActiveUser.ReadFieldInformation("FullName"), "EmployeeName");

            // The local store happens before the upload attempt, so the entry exists locally even
            // when the upload fails.
            new SqlBusinessObject().StoreOrUpdateLanneviaObject(businessObject);
            LanneviaUpload.StoreSaveRequest(UploadType.New, saveRequest);

            // When UploadNew returns false, the queued request stays stored and the user is told
            // it will upload later.
            if (!new LanneviaUpload().UploadNew())
            {
                Display.DisplayMessage("Leave request stored", "Your leave request have been stored locally and will be uploaded as soon as connectivity is restored", "OK");
                return;
            }

            Display.DisplayMessage("Leave request uploaded", "Your leave request have been uploaded to Lannevia and should be available in your calendar.", "OK");

            return;
        }

        /// <summary>
        /// Validates the leave request, then stores and queues one entry for the start day and, for
        /// multi-day leave, one for each later weekday up to EndDate, before a single upload
        /// attempt.
        /// </summary>
        private void UploadLeaveRequest()
        {
            if (string.IsNullOrEmpty(_viewModel.ItemName))
            {
                Display.DisplayMessage("Leave type missing", "No leave type selected.", "OK");
                return;
            }

            // Notes are optional only when the leave type is exactly "Sick"; every other type
            // needs a description.
            if (string.IsNullOrEmpty(_viewModel.Notes) && _viewModel.ItemName != "Sick")
            {
                Display.DisplayMessage("Notes missing", "No leave description given", "OK");
                return;
            }

            // A range that starts and ends on the same date is forced to single-day, so the
            // multi-day loop below adds nothing.
            if (_viewModel.StartDate == _viewModel.EndDate)
            {
                _viewModel.MultipleDays = false;
            }

            var summary = new SqlSummaries().GetLanneviaSummaryByName("AutomatedTimesheet");
            var template = new SqlTemplateResponse().GetTemplateResponseByBusObId(summary.BusObId);

            // One request object is reused for every day; each stored day gets a fresh GUID and
            // its own Date, StartTime and EndTime before it is queued.
            var saveRequest = new SaveRequest
            {
                BusObId = summary.BusObId,
                BusObRecId = Guid.NewGuid().ToString(),
                BusObPublicId = string.Empty,
                Fields = template.Fields
            };

            saveRequest.SetFieldInformation(_viewModel.Notes, "Notes");
            saveRequest.SetFieldInformation(_viewModel.StartDate.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "Date");
            saveRequest.SetFieldInformation(_viewModel.ItemName, "ItemName");
            saveRequest.SetFieldInformation(_viewModel.ItemName, "DeviceEvent");
            saveRequest.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "LastModDateTime");
            saveRequest.SetFieldInformation(StaticData.ActiveUser.ReadFieldInformation("FullName"), "LastModBy");
            saveRequest.SetFieldInformation(StaticData.ActiveUser.RecordId, "LastModByID");
            saveRequest.SetFieldInformation(StaticData.ActiveUser.ReadFieldInformation("EmployeeID"), "EmployeeNr");
            saveRequest.SetFieldInformation(StaticData.ActiveUser.ReadFieldInformation("FullName"), "EmployeeName");

            // StartTime and EndTime are set below from the same half-day rules used in the
            // conflict check.
            var businessObject = new AutomatedTimesheet
            {
                BusObId = summary.BusObId,
                BusObRecId = saveRequest.BusObRecId,
                Notes = _viewModel.Notes,
                Date = _viewModel.StartDate,
                ItemName = _viewModel.ItemName
            };

            // Same start-day windows as the conflict check: a morning half day, an afternoon half
            // day (StartFullDay set) or a full day.
            if (_viewModel.StartHalfDay)
            {
                if (!_viewModel.StartFullDay)
                {
                    businessObject.StartTime = new DateTime(_viewModel.StartDate.Year, _viewModel.StartDate.Month, _viewModel.StartDate.Day, 8, 0, 0);
                    businessObject.EndTime = new DateTime(_viewModel.StartDate.Year, _viewModel.StartDate.Month, _viewModel.StartDate.Day, 12, 0, 0);
                }
                else
                {
                    businessObject.StartTime = new DateTime(_viewModel.StartDate.Year, _viewModel.StartDate.Month, _viewModel.StartDate.Day, 12, 30, 0);
                    businessObject.EndTime = new DateTime(_viewModel.StartDate.Year, _viewModel.StartDate.Month, _viewModel.StartDate.Day, 16, 30, 0);
                }
            }
            else
            {
                businessObject.StartTime = new DateTime(_viewModel.StartDate.Year, _viewModel.StartDate.Month, _viewModel.StartDate.Day, 8, 0, 0);
                businessObject.EndTime = new DateTime(_viewModel.StartDate.Year, _viewModel.StartDate.Month, _viewModel.StartDate.Day, 16, 30, 0);
            }

            // Times are written after the window is chosen, because the template fields filled
            // above do not yet hold them.
            saveRequest.SetFieldInformation(businessObject.StartTime.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "StartTime");
            saveRequest.SetFieldInformation(businessObject.EndTime.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "EndTime");

            // The start-day entry is stored and queued before any following days.
            new SqlBusinessObject().StoreOrUpdateLanneviaObject(businessObject);
            LanneviaUpload.StoreSaveRequest(UploadType.New, saveRequest);

            // For example, StartDate Fri and EndDate Mon with EndHalfDay set gives a full Friday
            // entry and a Monday entry from 08:00 to 12:00; Saturday and Sunday are skipped.
            if (_viewModel.MultipleDays)
            {
                var listOfDays = new List<DateTime>();

                for (var date = _viewModel.StartDate.AddDays(1); date <= _viewModel.EndDate; date = date.AddDays(1))
                {
                    listOfDays.Add(date);
                }

                foreach (var item in listOfDays)
                {
                    // Weekend days get no leave entry, although the conflict check above still
                    // examined them.
                    if (item.DayOfWeek == DayOfWeek.Saturday || item.DayOfWeek == DayOfWeek.Sunday) continue;

                    // A new record id per day keeps each day's row and request distinct from the
                    // earlier days'.
                    saveRequest.BusObRecId = Guid.NewGuid().ToString();
                    saveRequest.SetFieldInformation(item.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "Date");

                    businessObject.BusObRecId = saveRequest.BusObRecId;
                    businessObject.Date = item;


                    // Only the final day can be a half day, and it is always the morning window;
                    // the days in between are full 08:00–16:30 days.
                    if (item == _viewModel.EndDate)
                    {
                        if (_viewModel.EndHalfDay)
                        {
                            businessObject.StartTime = new DateTime(item.Year, item.Month, item.Day, 8, 0, 0);
                            businessObject.EndTime = new DateTime(item.Year, item.Month, item.Day, 12, 0, 0);
                        }
                        else
                        {
                            businessObject.StartTime = new DateTime(item.Year, item.Month, item.Day, 8, 0, 0);
                            businessObject.EndTime = new DateTime(item.Year, item.Month, item.Day, 16, 30, 0);
                        }
                    }
                    else
                    {
                        businessObject.StartTime = new DateTime(item.Year, item.Month, item.Day, 8, 0, 0);
                        businessObject.EndTime = new DateTime(item.Year, item.Month, item.Day, 16, 30, 0);
                    }

                    saveRequest.SetFieldInformation(businessObject.StartTime.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "StartTime");
                    saveRequest.SetFieldInformation(businessObject.EndTime.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "EndTime");

                    // The same businessObject instance is stored again with the new id, date and
                    // times for this day.
                    new SqlBusinessObject().StoreOrUpdateLanneviaObject(businessObject);
                    LanneviaUpload.StoreSaveRequest(UploadType.New, saveRequest);
                }
            }

            // One upload attempt covers every request queued above; on failure they remain queued
            // for a later upload.
            if (!new LanneviaUpload().UploadNew())
            {
                Display.DisplayMessage("Leave request stored", "Your leave request have been stored locally and will be uploaded as soon as connectivity is restored", "OK");
                return;
            }

            Display.DisplayMessage("Leave request uploaded", "Your leave request have been uploaded to Lannevia and should be available in your calendar.", "OK");

            return;
        }
    }
}
