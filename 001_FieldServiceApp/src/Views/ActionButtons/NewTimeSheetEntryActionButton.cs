/*
 * An add button that opens a new time sheet entry in the root page's popup area, starting on the
 * leave form.
 */
using System;
using FFImageLoading.Svg.Forms;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views.PopupViews;
using FieldServiceApp.Views.PopupViews.Fragments;
using Xamarin.Forms;

namespace FieldServiceApp.Views.ActionButtons
{
    /// <summary>
    /// Action button of the time sheets page: opens a new time sheet entry (leave first).
    /// </summary>
    public class NewTimeSheetEntryActionButton : ContentView
    {
        public NewTimeSheetEntryActionButton()
        {
            var button = new ImageButton
            {
                StyleId = nameof(NewTimeSheetEntryActionButton),
                Source = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.General.add.svg"),
                BackgroundColor = Color.Transparent,
                HeightRequest = 60,
                WidthRequest = 60
            };
            button.Clicked += Button_Clicked;
            Content = button;
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // A fresh view model is made on every click, so no values carry over from an earlier
            // entry. Leave gets the same instance, so the fragment and the popup share one state.
            var viewModel = new NewTimeSheetEntryViewModel();
            viewModel.SelectedContent = new Leave(viewModel);

            // The action buttons are hidden and the popup flagged visible before its content is
            // assigned. Nothing here turns ButtonContentVisible back on.
            RootPageViewModel.Instance.ButtonContentVisible = false;
            RootPageViewModel.Instance.PopupVisible = true;
            RootPageViewModel.Instance.PopupScreen = new NewTimeSheetEntry(viewModel);
        }
    }
}
