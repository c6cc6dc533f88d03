/*
 * Builds an hour picker and a minute picker, separated by a colon label, inside a RoundedControl.
 * Both pickers are public fields, so callers set and read the time through their own selections.
 * Nothing here links the two: each picker keeps its own selection, and either may be left
 * unselected.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    /// <summary>
    /// A rounded time picker: hours 0-23 (int items) and quarter hours ("00", "15", "30", "45").
    /// </summary>
    public class RoundedTimePicker : ContentView
    {
        public readonly BorderlessPicker HourPicker;
        public readonly BorderlessPicker MinutePicker;

        public RoundedTimePicker()
        {
            // The items are the ints 0 to 23, so SelectedIndex equals the hour, e.g. index 14 is
            // 14.
            HourPicker = new BorderlessPicker
            {
                ItemsSource = Enumerable.Range(0, 24).ToList(),
                FontSize = 14,
                TextColor = Color.FromHex("#142846"),
                VerticalOptions = LayoutOptions.Center
            };
            // Only quarter hours as strings, so a minute is index times 15, e.g. index 2 is "30";
            // a time such as 10:20 has no matching item.
            MinutePicker = new BorderlessPicker
            {
                ItemsSource = new List<string> { "00", "15", "30", "45" },
                FontSize = 14,
                TextColor = Color.FromHex("#142846"),
                VerticalOptions = LayoutOptions.Center
            };

            Content = new RoundedControl
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(10, 0),
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { HourPicker, new Label { Text = ":", VerticalOptions = LayoutOptions.Center }, MinutePicker }
                }
            };
        }
    }
}
