/*
 * A calendar event view that, when tapped, lets the user edit leave and training entries. The tap
 * handler reads the bound AdvancedEventModel, continues only for five named event types, and asks
 * the user to confirm. It then looks up the matching AutomatedTimesheet row by BusObRecId in the
 * SQLite connection. Finally it shows an edit popup through the shared RootPageViewModel instance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Major;
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views.PopupViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// ReSharper disable ClassNeverInstantiated.Global - xaml
// ReSharper disable InconsistentNaming
// ReSharper disable PartialTypeWithSinglePart

namespace FieldServiceApp.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalenderEvent : ContentView
    {
        /// <summary>
        /// Bindable command with a null default that flows one way from the binding source into
        /// this view.
        /// </summary>
        public static BindableProperty CalenderEventCommandProperty = BindableProperty.Create(nameof(CalenderEventCommand), typeof(ICommand), typeof(CalenderEvent), null, BindingMode.OneWay);

        public CalenderEvent()
        {
            InitializeComponent();
        }

        public ICommand CalenderEventCommand
        {
            get => (ICommand)GetValue(CalenderEventCommandProperty);
            set => SetValue(CalenderEventCommandProperty, value);
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (!(BindingContext is AdvancedEventModel eventModel))
            {
                return;
            }

            // Only these five exact names go on. Any other name, including null, returns without
            // prompting.
            if (eventModel.Name != "Sick" &&
                eventModel.Name != "Annual" &&
                eventModel.Name != "Leave in Lieu" &&
                eventModel.Name != "Compassionate" &&
                eventModel.Name != "Training")
            {
                return;
            }

            // ConfigureAwait(false) lets the rest run off the UI thread, so the popup changes
            // below are sent back to the main thread.
            bool result = await Application.Current.MainPage.DisplayAlert("Change item", "Do you want update the selected item?", "YES", "NO").ConfigureAwait(false);
            if (!result)
            {
                return;
            }

            // AsEnumerable switches to in-memory LINQ filtering. SingleOrDefault gives null when
            // no row matches and throws if two rows share the id.
            AutomatedTimesheet timesheet = SqlDbBase.Instance.DatabaseConnection.Table<AutomatedTimesheet>().AsEnumerable().SingleOrDefault(x => x.BusObRecId == eventModel.BusObRecId);
            if (timesheet == null)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                RootPageViewModel.Instance.PopupVisible = true;

                // Training opens the training popup, and each of the four leave names opens the
                // leave popup.
                if (eventModel.Name == "Training")
                {
                    RootPageViewModel.Instance.PopupScreen = new TrainingChangePopup(timesheet);
                }
                else
                {
                    RootPageViewModel.Instance.PopupScreen = new LeaveChangePopUp(timesheet);
                }
            });
        }
    }
}
