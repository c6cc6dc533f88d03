/*
 * Lets the user edit or remove one automated timesheet entry in a popup. The constructor copies
 * the entry's date, times and notes into the controls, and the change handlers write every edit
 * straight back into the shared AutomatedTimesheet object. The Change and Delete buttons ask for
 * confirmation and show a progress overlay through SetScreenMessages. They then run a background
 * task that reads the local SQLite table, builds a field list from the stored template, uploads it
 * as an update and mirrors the result in the local database. Whatever the outcome, each task ends
 * by clearing the overlay on the main thread and reopening the TimeSheets page.
 */
#nullable enable
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Major;
using FieldServiceApp.Models;
using FieldServiceApp.Models.Enum;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.PopupViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TrainingChangePopup : ContentView
	{
		/// <summary>
		/// Shared with the caller: the pickers and editor change this instance directly, so it
		/// already holds the edits before Change is pressed, and Close does not restore the earlier
		/// values.
		/// </summary>
		private readonly AutomatedTimesheet _automatedTimesheet;

		public TrainingChangePopup(AutomatedTimesheet automatedTimeSheet)
		{
			InitializeComponent();
			_automatedTimesheet = automatedTimeSheet;

			TrainingDate.DatePicker.Date = _automatedTimesheet.Date;
			Notes.Text = _automatedTimesheet.Notes;

			// Hours are selected as int items but minutes as strings. A zero minute becomes "00"
			// so it matches the padded item, while other minutes use their plain ToString, e.g. 30
			// becomes "30".
			StartTime.HourPicker.SelectedItem = _automatedTimesheet.StartTime.Hour;
			StartTime.MinutePicker.SelectedItem = _automatedTimesheet.StartTime.Minute == 0 ? "00" : _automatedTimesheet.StartTime.Minute.ToString();

			EndTime.HourPicker.SelectedItem = _automatedTimesheet.EndTime.Hour;
			EndTime.MinutePicker.SelectedItem = _automatedTimesheet.EndTime.Minute == 0 ? "00" : _automatedTimesheet.EndTime.Minute.ToString();

			// Handlers are attached only after the initial values are set, so loading the entry
			// does not fire Picker_SelectedIndexChanged and rewrite the times.
			TrainingDate.DatePicker.DateSelected += DatePicker_DateSelected;
			Notes.Editor.TextChanged += Editor_TextChanged;

			StartTime.HourPicker.SelectedIndexChanged += Picker_SelectedIndexChanged;
			StartTime.MinutePicker.SelectedIndexChanged += Picker_SelectedIndexChanged;

			EndTime.HourPicker.SelectedIndexChanged += Picker_SelectedIndexChanged;
			EndTime.MinutePicker.SelectedIndexChanged += Picker_SelectedIndexChanged;
		}

		private void Picker_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// Rebuilds both times on the currently picked date, so a date change moves the
				// entry without altering its hours. The minute item is parsed back from its string
				// form.
				_automatedTimesheet.StartTime = new DateTime(TrainingDate.DatePicker.Date.Year, TrainingDate.DatePicker.Date.Month, TrainingDate.DatePicker.Date.Day,
					(int)StartTime.HourPicker.SelectedItem, int.Parse(StartTime.MinutePicker.SelectedItem.ToString()), 0);

				_automatedTimesheet.EndTime = new DateTime(TrainingDate.DatePicker.Date.Year, TrainingDate.DatePicker.Date.Month, TrainingDate.DatePicker.Date.Day,
					(int)EndTime.HourPicker.SelectedItem, int.Parse(EndTime.MinutePicker.SelectedItem.ToString()), 0);

				// When the end falls before the start, the end pickers are copied from the start
				// ones. That change raises this handler again, which then stores an EndTime equal
				// to StartTime: start 14:30 and end 13:00 leaves both at 14:30.
				if (_automatedTimesheet.EndTime < _automatedTimesheet.StartTime)
				{
					EndTime.HourPicker.SelectedItem = StartTime.HourPicker.SelectedItem;
					EndTime.MinutePicker.SelectedItem = StartTime.MinutePicker.SelectedItem;
				}
			}
			catch (Exception exception)
			{
				// Logs and rethrows, so a cast or parse failure still propagates out of the event
				// handler.
				Console.WriteLine(exception);
				throw;
			}
		}

		private void Editor_TextChanged(object sender, TextChangedEventArgs e)
		{
			_automatedTimesheet.Notes = Notes.Editor.Text;
		}

		private void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
		{
			// Stores the new date first, then reuses the picker handler so StartTime and EndTime
			// are rebuilt on that date.
			_automatedTimesheet.Date = TrainingDate.DatePicker.Date;
			Picker_SelectedIndexChanged(sender, e);
		}

		private void Close_OnClicked(object sender, EventArgs e)
		{
			// Only hides the popup; edits already written into the shared entry stay on it.
			RootPageViewModel.Instance.PopupVisible = false;
			RootPageViewModel.Instance.PopupScreen = null;
		}

		private async void Changed_OnClicked(object sender, EventArgs e)
		{
			// Returns without any change unless the user confirms with YES.
			var response = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Change entry", "Are you sure you want to change the calendar entry?", "YES", "NO").ConfigureAwait(false);

			if (response is false)
				return;

			// Hides the popup and shows the progress overlay; the finally block in the task is
			// what clears it again.
			SetScreenMessages(true, "Processing time sheet change", string.Empty);

			using var tokenSource = new CancellationTokenSource();

			var task = Task.Run(() =>
			{
				try
				{
					// Reads the stored copy by record id. SingleOrDefault throws if more than one
					// row shares the id, and a missing row ends the task with no message.
					var existing = SqlDbBase.Instance.DatabaseConnection.Table<AutomatedTimesheet>().SingleOrDefault(x => x.BusObRecId == _automatedTimesheet.BusObRecId);

					if (existing == null)
						return;

					// Compares against the edited object, which already carries the picker values,
					// so an unchanged start, end and notes skip the upload.
					if (existing.StartTime == _automatedTimesheet.StartTime && existing.EndTime == _automatedTimesheet.EndTime && existing.Notes == _automatedTimesheet.Notes)
					{
						Display.DisplayMessage("Update not required", "Start-Time and End-Time the same. No change required", "OK");
						return;
					}

					// Checks every other entry on the same date for a time clash; the first
					// overlapping one stops the update.
					foreach (var item in SqlDbBase.Instance.DatabaseConnection.Table<AutomatedTimesheet>().Where(x => x.Date == _automatedTimesheet.Date)) //request the same day entries
					{
						if (item.BusObRecId == _automatedTimesheet.BusObRecId)
							continue; //skip the item we are trying to update...

						// Each time is moved onto DateTime.MinValue so only the time of day is
						// compared, whatever date part the stored values carry.
						var start1 = DateTime.MinValue.Add(item.StartTime.TimeOfDay);
						var end1 = DateTime.MinValue.Add(item.EndTime.TimeOfDay);
						var start2 = DateTime.MinValue.Add(_automatedTimesheet.StartTime.TimeOfDay);
						var end2 = DateTime.MinValue.Add(_automatedTimesheet.EndTime.TimeOfDay);

						if (HasOverlap(start1, end1, start2, end2) == false)
							continue;

						Display.DisplayMessage("Update not possible", "There is already an logged item at the request day part\nPlease update your time sheet to accomodate for the change\nTime entry not update.", "OK");
						return;
					}

					// The field template for the timesheet business object is looked up by summary
					// name. If either lookup finds nothing, the task ends silently and the local
					// row is left unchanged.
					var summary = new SqlSummaries().GetLanneviaSummaryByName("AutomatedTimesheet");

					if (summary == null)
						return;

					var template = new SqlTemplateResponse().GetTemplateResponseByBusObId(summary.BusObId);

					if (template == null)
						return;

					// Each entry is the template field with that name or null. A missing field
					// makes the later property assignments throw, which the catch below reports.
					var fields = new System.Collections.Generic.List<Helpers.Swagger.Model.FieldTemplateItem>
					{
						template.Fields.SingleOrDefault(x => x.Name == "LastModDateTime"),
						template.Fields.SingleOrDefault(x => x.Name == "LastModBy"),
						template.Fields.SingleOrDefault(x => x.Name == "LastModByID"),
						template.Fields.SingleOrDefault(x => x.Name == "StartTime"),
						template.Fields.SingleOrDefault(x => x.Name == "EndTime"),
						template.Fields.SingleOrDefault(x => x.Name == "Date"),
						template.Fields.SingleOrDefault(x => x.Name == "Notes")
					};

					// Dates and times are formatted in the culture named by the active service
					// info, and each field is flagged Dirty so it is sent as changed.
					fields.SingleOrDefault(x => x.Name == "LastModDateTime").Value = DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));
					fields.SingleOrDefault(x => x.Name == "LastModDateTime").Dirty = true;

					fields.SingleOrDefault(x => x.Name == "LastModBy").Value = StaticData.ActiveUser.Fields.SingleOrDefault(x => x.Name == "FullName")?.Value;
					fields.SingleOrDefault(x => x.Name == "LastModBy").Dirty = true;

					fields.SingleOrDefault(x => x.Name == "LastModByID").Value = StaticData.ActiveUser.RecordId;
					fields.SingleOrDefault(x => x.Name == "LastModByID").Dirty = true;

					fields.SingleOrDefault(x => x.Name == "StartTime").Value = _automatedTimesheet.StartTime.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));
					fields.SingleOrDefault(x => x.Name == "StartTime").Dirty = true;

					fields.SingleOrDefault(x => x.Name == "EndTime").Value = _automatedTimesheet.EndTime.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));
					fields.SingleOrDefault(x => x.Name == "EndTime").Dirty = true;

					fields.SingleOrDefault(x => x.Name == "Date").Value = _automatedTimesheet.Date.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));
					fields.SingleOrDefault(x => x.Name == "Date").Dirty = true;

					fields.SingleOrDefault(x => x.Name == "Notes").Value = _automatedTimesheet.Notes;
					fields.SingleOrDefault(x => x.Name == "Notes").Dirty = true;

					var saveRequest = new Helpers.Swagger.Model.SaveRequest
					{
						BusObRecId = _automatedTimesheet.BusObRecId,
						BusObId = _automatedTimesheet.BusObId,
						CacheKey = string.Empty,
						CacheScope = null,
						Persist = true,
						Fields = fields
					};

					// The remote update is sent before the local row is written, so a throw during
					// upload leaves the local table as it was.
					new LanneviaUpload().ManualBusinessObjectUpload(UploadType.Update, saveRequest); //template save upload, response not required

					// Writes the edited object over the local row with the same key.
					SqlDbBase.Instance.DatabaseConnection.Update(_automatedTimesheet);
				}
				catch (Exception exception)
				{
					Display.DisplayMessage("TimeSheet Delete error", $"{exception.Message}", "OK");
				}
				finally
				{
					// Runs on both success and failure, on the main thread because it changes
					// UI-bound view model state. It clears the overlay, hides the popup and
					// replaces the parent page with a new TimeSheets page.
					Device.BeginInvokeOnMainThread(() =>
					{
						RootPageViewModel.Instance.ProgressVisible = false;
						RootPageViewModel.Instance.ActivityVisible = false;
						RootPageViewModel.Instance.OverlayVisible = false;
						RootPageViewModel.Instance.ProgressValue = string.Empty;
						RootPageViewModel.Instance.MessageValue = string.Empty;
						RootPageViewModel.Instance.MessageVisible = false;
						RootPageViewModel.Instance.ButtonContentVisible = true;
						RootPageViewModel.Instance.ButtonContent = new ActionButtons.NewTimeSheetEntryActionButton();
						RootPageViewModel.Instance.PopupVisible = false;
						RootPageViewModel.Instance.PopupScreen = null;
						RootPageViewModel.Instance.ParentPage = new TimeSheets();
					});
				}
			}, tokenSource.Token);

			if (await Task.WhenAny(task).ConfigureAwait(false) != task)
			{
				SetScreenMessages(false, string.Empty, string.Empty);
				tokenSource.Cancel();
				task.Wait(tokenSource.Token);
			}
		}

		/// <summary>
		/// True when two ranges share any time, with ends exclusive. 09:00-11:00 against
		/// 10:30-12:00 overlaps (09:00 &lt; 12:00 and 11:00 &gt; 10:30). 09:00-11:00 against
		/// 11:00-12:00 does not, since 11:00 &gt; 11:00 is false, so back-to-back entries are
		/// allowed.
		/// </summary>
		public static bool HasOverlap(DateTime start1, DateTime end1, DateTime start2, DateTime end2)
		{
			return start1 < end2 && end1 > start2;
		}


		/// <summary>
		/// Deletes by sending a Status of Deleted as a remote update, then removing the row from
		/// the local table. Unlike Change, it runs no equality or overlap checks.
		/// </summary>
		private async void Delete_OnClicked(object sender, EventArgs e)
		{
			var response = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Delete entry", "Are you sure you want to delete the calendar entry?", "YES", "NO").ConfigureAwait(false);

			if (response == false)
				return;

			SetScreenMessages(true, "Processing timesheet change", string.Empty);

			using var tokenSource = new CancellationTokenSource();

			var task = Task.Run(() =>
			{
				try
				{
					var summary = new SqlSummaries().GetLanneviaSummaryByName("AutomatedTimesheet");

					if (summary == null)
						return;

					var template = new SqlTemplateResponse().GetTemplateResponseByBusObId(summary.BusObId);

					if (template == null)
						return;

					var fields = new System.Collections.Generic.List<Helpers.Swagger.Model.FieldTemplateItem>
					{
						template.Fields.SingleOrDefault(x => x.Name == "Status"),
						template.Fields.SingleOrDefault(x => x.Name == "LastModDateTime"),
						template.Fields.SingleOrDefault(x => x.Name == "LastModBy"),
						template.Fields.SingleOrDefault(x => x.Name == "LastModByID")
					};

					// The remote record is not removed; only its Status field is set, alongside
					// the last-modified audit fields.
					fields.SingleOrDefault(x => x.Name == "Status").Value = "Deleted";
					fields.SingleOrDefault(x => x.Name == "Status").Dirty = true;

					fields.SingleOrDefault(x => x.Name == "LastModDateTime").Value = DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));
					fields.SingleOrDefault(x => x.Name == "LastModDateTime").Dirty = true;

					// Falls back to null when the active user has no FullName field.
					fields.SingleOrDefault(x => x.Name == "LastModBy").Value = StaticData.ActiveUser.Fields.SingleOrDefault(x => x.Name == "FullName")?.Value;
					fields.SingleOrDefault(x => x.Name == "LastModBy").Dirty = true;

					fields.SingleOrDefault(x => x.Name == "LastModByID").Value = StaticData.ActiveUser.RecordId;
					fields.SingleOrDefault(x => x.Name == "LastModByID").Dirty = true;

					var saveRequest = new Helpers.Swagger.Model.SaveRequest
					{
						BusObRecId = _automatedTimesheet.BusObRecId,
						BusObId = _automatedTimesheet.BusObId,
						CacheKey = string.Empty,
						CacheScope = null,
						Persist = true,
						Fields = fields
					};

					new LanneviaUpload().ManualBusinessObjectUpload(UploadType.Update, saveRequest);//template save upload, response not required

					// Removes the local row by record id only after the upload call returns
					// without throwing.
					SqlDbBase.Instance.DatabaseConnection.Delete<AutomatedTimesheet>(_automatedTimesheet.BusObRecId);
				}
				catch (Exception exception)
				{
					// Any failure in lookup, field assignment or upload lands here, and the
					// finally block still resets the screen.
					Display.DisplayMessage("TimeSheet Delete error", $"{exception.Message}", "OK");
				}
				finally
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						RootPageViewModel.Instance.ProgressVisible = false;
						RootPageViewModel.Instance.ActivityVisible = false;
						RootPageViewModel.Instance.OverlayVisible = false;
						RootPageViewModel.Instance.ProgressValue = string.Empty;
						RootPageViewModel.Instance.MessageValue = string.Empty;
						RootPageViewModel.Instance.MessageVisible = false;
						RootPageViewModel.Instance.ButtonContentVisible = true;
						RootPageViewModel.Instance.ButtonContent = new ActionButtons.NewTimeSheetEntryActionButton();
						RootPageViewModel.Instance.PopupVisible = false;
						RootPageViewModel.Instance.PopupScreen = null;
						RootPageViewModel.Instance.ParentPage = new TimeSheets();
					});
				}
			}, tokenSource.Token);

			if (await Task.WhenAny(task).ConfigureAwait(false) != task)
			{
				SetScreenMessages(false, string.Empty, string.Empty);
				tokenSource.Cancel();
				task.Wait(tokenSource.Token);
			}
		}

		/// <summary>
		/// Switches between popup and progress overlay. Passing true hides the popup and shows the
		/// activity indicator and message; passing false shows the popup again and hides the
		/// overlay items.
		/// </summary>
		private static void SetScreenMessages(bool display, string message, string progress)
		{
			RootPageViewModel.Instance.PopupVisible = !display;
			RootPageViewModel.Instance.ProgressVisible = display;
			RootPageViewModel.Instance.ActivityVisible = display;
			RootPageViewModel.Instance.OverlayVisible = display;
			RootPageViewModel.Instance.ProgressValue = progress;
			RootPageViewModel.Instance.MessageValue = message;
			RootPageViewModel.Instance.MessageVisible = display;
		}
	}
}
