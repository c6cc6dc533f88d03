// Stand-in for Xamarin.Plugin.Calendar: the Calendar view (header, month day cells, footer and the selected day's events built from
// the templates the XAML gives; no drawing) and its event collections
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Enums;
using Xamarin.Plugin.Calendar.Models;

namespace Xamarin.Plugin.Calendar.Enums
{
    public enum EventIndicatorType { BottomDot, TopDot, Background, BackgroundFull }
}

namespace Xamarin.Plugin.Calendar.Models
{
    /// <summary>Events per day; keys are compared by date only.</summary>
    public class EventCollection : Dictionary<DateTime, ICollection>
    {
        public EventCollection() : base(new DateComparer()) { }

        class DateComparer : IEqualityComparer<DateTime>
        {
            public bool Equals(DateTime x, DateTime y) => x.Date == y.Date;
            public int GetHashCode(DateTime obj) => obj.Date.GetHashCode();
        }
    }

    public class DayEventCollection<T> : List<T>
    {
        public DayEventCollection() { }
        public DayEventCollection(IEnumerable<T> collection) : base(collection) { }

        public Color? EventIndicatorColor { get; set; }
        public Color? EventIndicatorSelectedColor { get; set; }
        public Color? EventIndicatorTextColor { get; set; }
        public Color? EventIndicatorSelectedTextColor { get; set; }
    }
}

namespace Xamarin.Plugin.Calendar.Controls
{
    public class Calendar : ContentView
    {
        static BindableProperty P<T>(string name, T defaultValue = default, BindingMode mode = BindingMode.OneWay) =>
            BindableProperty.Create(name, typeof(T), typeof(Calendar), defaultValue, mode, propertyChanged: (b, o, n) => ((Calendar)b).OnChanged(name));

        public static readonly BindableProperty EventsProperty = P<EventCollection>(nameof(Events));
        public static readonly BindableProperty MonthYearProperty = P(nameof(MonthYear), DateTime.Today, BindingMode.TwoWay);
        public static readonly BindableProperty SelectedDateProperty = P<DateTime?>(nameof(SelectedDate), null, BindingMode.TwoWay);
        public static readonly BindableProperty MinimumDateProperty = P(nameof(MinimumDate), DateTime.MinValue);
        public static readonly BindableProperty MaximumDateProperty = P(nameof(MaximumDate), DateTime.MaxValue);
        public static readonly BindableProperty CultureProperty = P(nameof(Culture), CultureInfo.InvariantCulture);
        public static readonly BindableProperty DayTappedCommandProperty = P<ICommand>(nameof(DayTappedCommand));
        public static readonly BindableProperty SwipeLeftCommandProperty = P<ICommand>(nameof(SwipeLeftCommand));
        public static readonly BindableProperty SwipeRightCommandProperty = P<ICommand>(nameof(SwipeRightCommand));
        public static readonly BindableProperty SwipeUpCommandProperty = P<ICommand>(nameof(SwipeUpCommand));
        // what the header and footer templates bind (their binding context is the calendar)
        public static readonly BindableProperty MonthTextProperty = P<string>(nameof(MonthText));
        public static readonly BindableProperty YearProperty = P<int>(nameof(Year));
        public static readonly BindableProperty SelectedDateTextProperty = P<string>(nameof(SelectedDateText));
        public static readonly BindableProperty ShowMonthPickerProperty = P(nameof(ShowMonthPicker), true);
        public static readonly BindableProperty ArrowsColorProperty = P(nameof(ArrowsColor), Color.Black);
        public static readonly BindableProperty CalendarSectionShownProperty = P(nameof(CalendarSectionShown), true);

        readonly ContentView _header = new ContentView(), _footer = new ContentView();
        readonly StackLayout _days = new StackLayout(), _events = new StackLayout();
        DataTemplate _headerTemplate, _footerTemplate, _eventTemplate, _emptyTemplate;

        public Calendar()
        {
            PrevMonthCommand = new Command(() => MonthYear = MonthYear.AddMonths(-1));
            NextMonthCommand = new Command(() => MonthYear = MonthYear.AddMonths(1));
            ShowHideCalendarCommand = new Command(() => CalendarSectionShown = !CalendarSectionShown);
            // Swipe recognizers are added even when DisableSwipeDetection is set, and none is
            // added for upward swipes, so SwipeUpCommand never runs in this stub, unlike the
            // plug-in.
            _days.GestureRecognizers.Add(new SwipeGestureRecognizer { Direction = SwipeDirection.Left, Command = new Command(() => Swiped(SwipeLeftCommand, 1)) });
            _days.GestureRecognizers.Add(new SwipeGestureRecognizer { Direction = SwipeDirection.Right, Command = new Command(() => Swiped(SwipeRightCommand, -1)) });
            Content = new StackLayout { Children = { _header, _days, _footer, _events } };
            OnChanged(nameof(MonthYear));
        }

        public EventCollection Events { get => (EventCollection)GetValue(EventsProperty); set => SetValue(EventsProperty, value); }
        public DateTime MonthYear { get => (DateTime)GetValue(MonthYearProperty); set => SetValue(MonthYearProperty, value); }
        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
        public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
        public CultureInfo Culture { get => (CultureInfo)GetValue(CultureProperty); set => SetValue(CultureProperty, value); }
        public ICommand DayTappedCommand { get => (ICommand)GetValue(DayTappedCommandProperty); set => SetValue(DayTappedCommandProperty, value); }
        public ICommand SwipeLeftCommand { get => (ICommand)GetValue(SwipeLeftCommandProperty); set => SetValue(SwipeLeftCommandProperty, value); }
        public ICommand SwipeRightCommand { get => (ICommand)GetValue(SwipeRightCommandProperty); set => SetValue(SwipeRightCommandProperty, value); }
        public ICommand SwipeUpCommand { get => (ICommand)GetValue(SwipeUpCommandProperty); set => SetValue(SwipeUpCommandProperty, value); }
        public string MonthText { get => (string)GetValue(MonthTextProperty); set => SetValue(MonthTextProperty, value); }
        public int Year { get => (int)GetValue(YearProperty); set => SetValue(YearProperty, value); }
        public string SelectedDateText { get => (string)GetValue(SelectedDateTextProperty); set => SetValue(SelectedDateTextProperty, value); }
        public bool ShowMonthPicker { get => (bool)GetValue(ShowMonthPickerProperty); set => SetValue(ShowMonthPickerProperty, value); }
        public Color ArrowsColor { get => (Color)GetValue(ArrowsColorProperty); set => SetValue(ArrowsColorProperty, value); }
        public bool CalendarSectionShown { get => (bool)GetValue(CalendarSectionShownProperty); set => SetValue(CalendarSectionShownProperty, value); }
        public ICommand PrevMonthCommand { get; }
        public ICommand NextMonthCommand { get; }
        public ICommand ShowHideCalendarCommand { get; }
        /// <summary>
        /// AnimateCalendar, DisableSwipeDetection, SwipeUpToHideEnabled and FooterSectionVisible
        /// are only stored here. The plug-in uses them to animate month changes, turn off swipes,
        /// hide the days on an upward swipe and hide the footer.
        /// </summary>
        public bool AnimateCalendar { get; set; } = true;
        public bool DisableSwipeDetection { get; set; }
        public bool SwipeToChangeMonthEnabled { get; set; } = true;
        public bool SwipeUpToHideEnabled { get; set; } = true;
        public bool FooterSectionVisible { get; set; } = true;
        public float DayViewCornerRadius { get; set; } = 50f;
        public double DayViewSize { get; set; } = 40.0;
        public double DaysTitleHeight { get; set; } = 30.0;
        public Style DaysLabelStyle { get; set; }
        public Style DaysTitleLabelStyle { get; set; }
        public string SelectedDateTextFormat { get; set; } = "d MMM yyyy";
        public EventIndicatorType EventIndicatorType { get; set; } = EventIndicatorType.BottomDot;
        public Color DaysTitleColor { get; set; } = Color.Black;
        public Color DeselectedDayTextColor { get; set; } = Color.Black;
        public Color EventIndicatorColor { get; set; } = Color.Default;
        public Color EventIndicatorSelectedColor { get; set; } = Color.Default;
        public Color EventIndicatorTextColor { get; set; } = Color.Default;
        public Color EventIndicatorSelectedTextColor { get; set; } = Color.Default;
        public Color MonthLabelColor { get; set; } = Color.Black;
        public Color YearLabelColor { get; set; } = Color.Black;
        public Color OtherMonthDayColor { get; set; } = Color.Silver;
        public Color SelectedDateColor { get; set; } = Color.Black;
        public Color SelectedDayBackgroundColor { get; set; } = Color.Default;
        public Color SelectedDayTextColor { get; set; } = Color.White;
        public Color TodayFillColor { get; set; } = Color.Transparent;
        public Color TodayOutlineColor { get; set; } = Color.Default;
        public DataTemplate HeaderSectionTemplate { get => _headerTemplate; set { _headerTemplate = value; _header.Content = Section(value); } }
        public DataTemplate FooterSectionTemplate { get => _footerTemplate; set { _footerTemplate = value; _footer.Content = Section(value); } }
        public DataTemplate EventTemplate { get => _eventTemplate; set { _eventTemplate = value; ShowEvents(); } }
        public DataTemplate EmptyTemplate { get => _emptyTemplate; set { _emptyTemplate = value; ShowEvents(); } }

        /// <summary>The header and footer are bound to the calendar itself.</summary>
        View Section(DataTemplate template)
        {
            var view = (View)template?.CreateContent();
            if (view != null) view.BindingContext = this;
            return view;
        }

        void OnChanged(string name)
        {
            switch (name)
            {
                case nameof(MonthYear):
                case nameof(SelectedDate):
                case nameof(Events):
                case nameof(Culture):
                    var culture = Culture ?? CultureInfo.InvariantCulture;
                    MonthText = culture.TextInfo.ToTitleCase(culture.DateTimeFormat.MonthNames[MonthYear.Month - 1]);
                    Year = MonthYear.Year;
                    SelectedDateText = SelectedDate?.ToString(SelectedDateTextFormat, culture);
                    ShowDays();
                    ShowEvents();
                    break;
                case nameof(CalendarSectionShown):
                    _days.IsVisible = CalendarSectionShown;
                    break;
            }
        }

        void Swiped(ICommand command, int months)
        {
            if (SwipeToChangeMonthEnabled) MonthYear = MonthYear.AddMonths(months);
            command?.Execute(null);
        }

        /// <summary>The day titles, then the month's days a week a row; a tap on a day selects it and runs DayTappedCommand.</summary>
        void ShowDays()
        {
            var culture = Culture ?? CultureInfo.InvariantCulture;
            var first = culture.DateTimeFormat.FirstDayOfWeek;
            _days.Children.Clear();
            var titles = new StackLayout { Orientation = StackOrientation.Horizontal };
            for (var i = 0; i < 7; i++)
                titles.Children.Add(new Label { Text = culture.DateTimeFormat.AbbreviatedDayNames[((int)first + i) % 7], TextColor = DaysTitleColor, Style = DaysTitleLabelStyle });
            _days.Children.Add(titles);
            var month = new DateTime(MonthYear.Year, MonthYear.Month, 1);
            StackLayout week = null;
            for (var day = month.AddDays(-(((int)month.DayOfWeek - (int)first + 7) % 7)); day < month.AddMonths(1) || day.DayOfWeek != first; day = day.AddDays(1))
            {
                if (day.DayOfWeek == first) _days.Children.Add(week = new StackLayout { Orientation = StackOrientation.Horizontal });
                week.Children.Add(DayView(day, day.Month == month.Month));
            }
        }

        /// <summary>
        /// Cells are plain labels, so DayViewCornerRadius, TodayOutlineColor and the dot indicator
        /// types draw nothing. Days of the months around are left blank rather than shown in
        /// OtherMonthDayColor as in the plug-in.
        /// </summary>
        View DayView(DateTime day, bool inMonth)
        {
            // days of the months around are blank cells
            if (!inMonth) return new Label { WidthRequest = DayViewSize, HeightRequest = DayViewSize };
            var selected = SelectedDate?.Date == day;
            var events = Events != null && Events.TryGetValue(day, out var e) ? e : null;
            var background = events != null && EventIndicatorType >= EventIndicatorType.Background;
            var label = new Label
            {
                Text = day.Day.ToString(CultureInfo.InvariantCulture),
                Style = DaysLabelStyle,
                WidthRequest = DayViewSize,
                HeightRequest = DayViewSize,
                TextColor = background ? (selected ? EventIndicatorSelectedTextColor : EventIndicatorTextColor) : selected ? SelectedDayTextColor : DeselectedDayTextColor,
                BackgroundColor = background ? DayColor(events, selected) : selected ? SelectedDayBackgroundColor : day == DateTime.Today ? TodayFillColor : Color.Transparent,
            };
            label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => DayTapped(day)) });
            return label;
        }

        /// <summary>The day's own indicator colour (DayEventCollection) or the calendar's.</summary>
        Color DayColor(ICollection events, bool selected)
        {
            var own = events.GetType().GetProperty(selected ? "EventIndicatorSelectedColor" : "EventIndicatorColor")?.GetValue(events) as Color?;
            return own ?? (selected ? EventIndicatorSelectedColor : EventIndicatorColor);
        }

        void DayTapped(DateTime day)
        {
            if (day < MinimumDate || day > MaximumDate) return;
            SelectedDate = day;
            if (DayTappedCommand?.CanExecute(day) ?? false) DayTappedCommand.Execute(day);
        }

        /// <summary>The selected day's events through EventTemplate, or EmptyTemplate when it has none.</summary>
        void ShowEvents()
        {
            _events.Children.Clear();
            var events = SelectedDate != null && Events != null && Events.TryGetValue(SelectedDate.Value, out var e) ? e : null;
            if (events == null || events.Count == 0)
            {
                if (EmptyTemplate?.CreateContent() is View empty) _events.Children.Add(empty);
                return;
            }
            foreach (var item in events)
                if (EventTemplate?.CreateContent() is View view)
                {
                    view.BindingContext = item;
                    _events.Children.Add(view);
                }
        }
    }
}
