/*
 * Popup page that relays its view model's Closed event to the callback passed in, subscribing
 * while shown and unsubscribing when hidden.
 */
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.PopupViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPickerPopup : PopupPage
    {
        public CalendarPickerPopup(Action<CalendarPickerResult> onClosedPopup)
        {
            _onClosedPopup = onClosedPopup;

            InitializeComponent();
        }

        /// <summary>
        /// Keeping one delegate instance lets the removal in OnDisappearing undo the exact
        /// subscription.
        /// </summary>
        readonly Action<CalendarPickerResult> _onClosedPopup;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A binding context of any other type means no subscription, so the callback never
            // runs.
            if (BindingContext is CalendarPickerPopupViewModel viewModel)
                viewModel.Closed += _onClosedPopup;
        }

        protected override void OnDisappearing()
        {
            if (BindingContext is CalendarPickerPopupViewModel viewModel)
                viewModel.Closed -= _onClosedPopup;

            base.OnDisappearing();
        }
    }
}
