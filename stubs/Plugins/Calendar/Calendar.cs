// Stand-in for Xamarin.Plugin.Calendar: the Calendar view holding the values the XAML binds (no drawing) and its event collections
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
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
            BindableProperty.Create(name, typeof(T), typeof(Calendar), defaultValue, mode);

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
        public DataTemplate HeaderSectionTemplate { get; set; }
        public DataTemplate FooterSectionTemplate { get; set; }
        public DataTemplate EventTemplate { get; set; }
        public DataTemplate EmptyTemplate { get; set; }
    }
}
