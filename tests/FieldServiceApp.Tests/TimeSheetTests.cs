/*
 * Exercises the TimeSheets screens by building one long command list, running it once, and reading
 * the screen printed after chosen commands. Entries are checked both on screen and as records in
 * Store. The helpers put dates relative to today, so each test works in its own future week.
 * Monday picks the week. Day turns a date into month-arrow taps plus a day tap. Screens splits the
 * output so that screens[i] follows the i-th command. Entry writes a record straight into the
 * store before a run. Entries reads records back by their notes, so each test uses notes text of
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using static FieldServiceApp.Tests.AppRun;

namespace FieldServiceApp.Tests
{
    /// <summary>TimeSheets: the calendar, new leave and training, changing and deleting an entry, the change popup's overlap rule.</summary>
    [TestClass]
    public class TimeSheetTests
    {
        const string Prev = "tap \uF060", Next = "tap \uF061";   // the calendar header's arrows
        /// <summary>
        /// A fixed culture makes Time produce the same text as the records' date fields, whatever
        /// the culture of the machine running the tests.
        /// </summary>
        static readonly CultureInfo Us = CultureInfo.GetCultureInfo("en-US");
        static readonly string[] OpenTimeSheets = { "tap Menu.menu.svg", "select MenuListView TimeSheets" };

        /// <summary>Monday of the week that is weeks after the coming one (never today).</summary>
        static DateTime Monday(int weeks)
        {
            // Days until the next Monday. Sunday (0) gives (8-0)%7 = 1 and Saturday (6) gives 2.
            // Monday gives 0, which the next line turns into 7, so the result never falls on
            // today.
            var ahead = (8 - (int)DateTime.Today.DayOfWeek) % 7;
            // weeks = 0 gives the coming Monday, and weeks = 2 lands 14 days after it.
            return DateTime.Today.AddDays(7 * weeks + (ahead == 0 ? 7 : ahead));
        }

        /// <summary>The arrow taps from the month shown to the day's month, then the tap on the day; the day's month is then shown.</summary>
        static IEnumerable<string> Day(ref DateTime shown, DateTime day)
        {
            // The month difference counts across years. Shown March 2024 and day January 2025 give
            // 12 + 1 - 3 = 10 Next taps. A negative difference gives that many Prev taps.
            var months = (day.Year - shown.Year) * 12 + day.Month - shown.Month;
            // Updates the caller's month, so the next Day call starts from the month the calendar
            // will then show.
            shown = day;
            return Enumerable.Repeat(months < 0 ? Prev : Next, Math.Abs(months)).Append("tap " + day.Day).ToList();
        }

        static IEnumerable<string> Day(DateTime day)
        {
            // Starts from the month of today, as when TimeSheets has just been opened.
            var shown = DateTime.Today;
            return Day(ref shown, day);
        }

        /// <summary>The screens printed: [0] at the start, [i] after the i-th command.</summary>
        static string[] Screens(string output) => output.Split("\n> ");

        static string Time(DateTime d) => d.ToString(Us);

        /// <summary>
        /// Ordered by the parsed date, so an entry uploaded for several days compares in calendar
        /// order and not in store order.
        /// </summary>
        static IEnumerable<LanneviaServer.Rec> Entries(string notes) =>
            Store.Recs.Where(r => r.Bo.Name == "AutomatedTimesheet" && r["Notes"] == notes).OrderBy(r => DateTime.Parse(r["Date"], Us));

        /// <summary>A time sheet entry of the seed user, as entered at the server.</summary>
        static LanneviaServer.Rec Entry(string item, DateTime start, DateTime end, string notes)
        {
            // The record goes into the store before the app runs, so a later login and download
            // can find it.
            var r = Store.Create(Store.BoByName("AutomatedTimesheet"));
            // CallID "0" and the seed employee number and name tie the entry to the seed user.
            // LastModDateTime is set to Store.Now.
            foreach (var (field, value) in new[] { ("Date", Time(start.Date)), ("StartTime", Time(start)), ("EndTime", Time(end)), ("ItemName", item), ("Notes", notes),
                         ("CallID", "0"), ("EmployeeNr", "E1042"), ("EmployeeName", "Sam Carter"), ("DeviceEvent", item), ("LastModDateTime", Store.Now) })
                r.V[field] = value;
            return r;
        }


        [TestMethod]
        public void TheCalendarShowsTheUsersEntriesByMonthAndDayAndServerChangesAfterTheNextStart()
        {
            var today = DateTime.Today;
            // A Thursday, three days after the Monday picked by Monday(5).
            var later = Monday(5).AddDays(3);
            var entry = Entry("Training", later.AddHours(9), later.AddHours(12), "Safety induction");
            var device = NewDevice();
            var shown = today;
            var commands = Login().Append("answer YES").Concat(OpenTimeSheets).ToList();
            // Each index is commands.Count after a block, so screens[index] is the screen printed
            // after that block's day tap.
            var opened = commands.Count;
            commands.AddRange(Day(ref shown, today.AddDays(-7)));
            var annual = commands.Count;
            commands.AddRange(Day(ref shown, today.AddDays(-22)));
            var training = commands.Count;
            var none = new List<int>();
            foreach (var day in new[] { -20, -2, -120 })   // deleted, another user's, older than three months
            {
                commands.AddRange(Day(ref shown, today.AddDays(day)));
                none.Add(commands.Count);
            }
            // A single month step forward from the -120 day's month. Day did not make this tap, so
            // shown is moved by hand to keep the next Day call in step.
            commands.Add(Next);
            var next = commands.Count;
            shown = shown.AddMonths(1);
            commands.AddRange(Day(ref shown, later));

            var screens = Screens(Run(device, commands.ToArray()));

            StringAssert.Contains(screens[opened], "\"" + today.ToString("MMMM, yyyy", Us) + "\"");
            StringAssert.Contains(screens[opened], "\"" + today.ToString("ddd, dd MMM yyyy", Us) + "\"");
            // The entries on the -7 and -22 days are not written by this test, so they must
            // already be in the user's data.
            StringAssert.Contains(screens[annual], "\"08:00 - Annual\"\n");
            StringAssert.Contains(screens[annual], "\"Family visit\"");
            StringAssert.Contains(screens[training], "\"09:00 - Training\"");
            StringAssert.Contains(screens[training], "\"Zebra printer certification\"");
            foreach (var i in none)
                StringAssert.Contains(screens[i], "NO EVENTS FOR THE SELECTED DATE");
            StringAssert.Contains(screens[none.Last()], "\"" + today.AddDays(-120).ToString("MMMM, yyyy", Us) + "\"");
            StringAssert.Contains(screens[next], "\"" + today.AddDays(-120).AddMonths(1).ToString("MMMM, yyyy", Us) + "\"");
            StringAssert.Contains(screens.Last(), "\"09:00 - Training\"");

            // The server record is changed after the first run, with a new LastModDateTime. The
            // second run logs in again and must show the new start time and notes.
            entry.V["StartTime"] = Time(later.AddHours(10));
            entry.V["Notes"] = "Safety induction, room 4";
            entry.V["LastModDateTime"] = Store.Now;
            // Day(later) counts from today's month, because the second run opens the calendar
            // anew.
            var screen = Last(Run(device, Login().Concat(OpenTimeSheets).Concat(Day(later)).ToArray()));

            StringAssert.Contains(screen, "\"10:00 - Training\"");
            StringAssert.Contains(screen, "\"Safety induction, room 4\"");
        }

        [TestMethod]
        public void ALeaveRequestUploadsEachWeekdayOfItsRangeWithItsHalfDays()
        {
            var monday = Monday(0);
            string D(int days) => monday.AddDays(days).ToString("yyyy-MM-dd");
            var today = DateTime.Today.ToString("yyyy-MM-dd");
            // The first range ends on D(5), a Saturday, and is refused. Today to D(0) is then
            // submitted, and submitting it a second time is refused. After that comes a multi-day
            // Leave in Lieu. The records expected below show it running from D(2) to D(7),
            // afternoon only on the first day and morning only on the last.
            var commands = Login().Append("answer YES").Concat(OpenTimeSheets).Concat(new[]
            {
                "tap NewTimeSheetEntryActionButton", "pick LeavePicker Annual", "type Notes Dentist T2",
                $"date {today} {D(5)}", "answer OK",
                $"date {today} {D(0)}", "tap Submit", "answer OK",
                "tap Submit", "answer OK",
                "pick LeavePicker Leave in Lieu", "type Notes Course prep T2", "toggle Multiple days",
                $"date {D(0)} {D(7)}", $"date {D(7)} {D(2)}", "toggle Half day", "toggle [ ]", "tap Submit", "answer OK",
                "tap menu_close.svg",
            }).Concat(Day(monday.AddDays(2))).ToList();
            // IndexOf finds the first Submit, and +1 is the screen after it. submit + 2 is the
            // screen after the second Submit, with "answer OK" between the two.
            var submit = commands.IndexOf("tap Submit") + 1;

            var screens = Screens(Run(NewDevice(), commands.ToArray()));

            StringAssert.Contains(screens[commands.IndexOf($"date {today} {D(5)}") + 1], "[alert] Attention!: Selected day is in the weekend.");
            StringAssert.Contains(screens[submit], "[alert] Leave request uploaded");
            StringAssert.Contains(screens[submit + 2], "[alert] Calendar conflicts: There are conflicts with existing calendar entries.");
            StringAssert.Contains(screens[commands.LastIndexOf("tap Submit") + 1], "[alert] Leave request uploaded");
            // Single also proves that the refused second submit uploaded nothing.
            var single = Entries("Dentist T2").Single();
            // A full leave day runs from 08:00 to 16:30 (16.5 hours) and is stored with status
            // Submitted.
            Assert.AreEqual((Time(monday), Time(monday.AddHours(8)), Time(monday.AddHours(16.5)), "Annual", "Annual", "E1042", "Submitted"),
                (single["Date"], single["StartTime"], single["EndTime"], single["ItemName"], single["DeviceEvent"], single["EmployeeNr"], single["Status"]));
            // 12.5 is 12:30, the start of the afternoon half, and 12 is noon, the end of the
            // morning half. Days 5 and 6 are missing.
            CollectionAssert.AreEqual(new[] { (2, 12.5, 16.5), (3, 8, 16.5), (4, 8, 16.5), (7, 8, 12) }   // the weekend left out
                .Select(d => $"{Time(monday.AddDays(d.Item1))} {Time(monday.AddDays(d.Item1).AddHours(d.Item2))} {Time(monday.AddDays(d.Item1).AddHours(d.Item3))} Leave in Lieu").ToArray(),
                Entries("Course prep T2").Select(r => $"{r["Date"]} {r["StartTime"]} {r["EndTime"]} {r["DeviceEvent"]}").ToArray());
            // The tapped day is monday + 2, the range's first day, so its entry starts at 12:30.
            StringAssert.Contains(screens.Last(), "\"12:30 - Leave in Lieu\"");
        }

        [TestMethod]
        public void ATrainingEntryIsRefusedWithoutTimeOrOnATakenTimeAndUploadsWithItsDate()
        {
            var tuesday = Monday(2).AddDays(1);
            // The first Submit has no times picked and fails on equal start and end. 9 to 11 then
            // uploads. Moving the start to 10 falls inside that 9 to 11 entry and is refused.
            var commands = Login().Append("answer YES").Concat(OpenTimeSheets).Concat(new[]
            {
                "tap NewTimeSheetEntryActionButton", "tap Training", $"date TrainingDate {tuesday:yyyy-MM-dd}", "tap Submit", "answer OK",
                "pick StartTime 9", "pick EndTime 11", "type Notes Forklift course T3", "tap Submit", "answer OK",
                "pick StartTime 10", "tap Submit", "answer OK", "tap menu_close.svg",
            }).Concat(Day(tuesday)).ToList();

            var screens = Screens(Run(NewDevice(), commands.ToArray()));

            // Pairs each Submit, in order, with the screen printed right after it.
            var submits = commands.Select((c, i) => (c, i)).Where(x => x.c == "tap Submit").Select(x => screens[x.i + 1]).ToList();
            StringAssert.Contains(submits[0], "[alert] Start and End Time error: Start and end time cannot be the same.");
            StringAssert.Contains(submits[1], "[alert] Leave request uploaded");
            StringAssert.Contains(submits[2], "[alert] Cannot log training: There is already an time sheet entry logged");
            // Single shows that the refused third submit added no record.
            var entry = Entries("Forklift course T3").Single();
            Assert.AreEqual((Time(tuesday), Time(tuesday.AddHours(9)), Time(tuesday.AddHours(11)), "Training", "Training"),
                (entry["Date"], entry["StartTime"], entry["EndTime"], entry["ItemName"], entry["DeviceEvent"]));
            StringAssert.Contains(screens.Last(), "\"09:00 - Training\"");
            StringAssert.Contains(screens.Last(), "\"Forklift course T3\"");
        }

        [TestMethod]
        public void AnEntryTappedInTheCalendarIsChangedOrDeletedAtTheServer()
        {
            var monday = Monday(3);
            var thursday = monday.AddDays(3);
            // Three entries in one week: leave on Monday, training on Tuesday, and leave on
            // Wednesday that will be deleted. The two leaves share notes, so the test checks them
            // through these references and not through Entries.
            var leave = Entry("Annual", monday.AddHours(8), monday.AddHours(16.5), "Holiday T4");
            var training = Entry("Training", monday.AddDays(1).AddHours(9), monday.AddDays(1).AddHours(11), "Course T4");
            var deleted = Entry("Annual", monday.AddDays(2).AddHours(8), monday.AddDays(2).AddHours(16.5), "Holiday T4");
            // The Monday leave is made a half day, and the Tuesday training is moved to Thursday
            // from 13 to 15. The Wednesday leave is deleted, and its day is tapped again to see it
            // empty.
            var commands = Login().Append("answer YES").Concat(OpenTimeSheets)
                .Concat(Day(monday)).Concat(new[] { "tap 08:00 - Annual", "answer YES", "toggle Full Day", "toggle [off]", "tap Change", "answer YES" })
                .Concat(Day(monday.AddDays(1))).Concat(new[] { "tap 09:00 - Training", "answer YES", $"date TrainingDate {thursday:yyyy-MM-dd}", "pick StartTime 13", "pick EndTime 15", "type Notes Course T4, part two", "tap Change", "answer YES" })
                .Concat(Day(monday.AddDays(2))).Concat(new[] { "tap 08:00 - Annual", "answer YES", "tap Delete", "answer YES" })
                .Concat(Day(monday.AddDays(2))).ToList();

            var screens = Screens(Run(NewDevice(), commands.ToArray()));

            // + 2 is the screen after "answer YES", the one that opens the change popup.
            StringAssert.Contains(screens[commands.IndexOf("tap 08:00 - Annual") + 2], "DatePicker \"" + monday.ToString("yyyy-MM-dd") + "\"");   // the entry's own date
            StringAssert.Contains(screens[commands.IndexOf("tap 09:00 - Training") + 2], "BorderlessDatePicker \"" + monday.AddDays(1).ToString("yyyy-MM-dd") + "\"");
            // leave and training are the records Entry returned, so they show the server-side
            // changes directly. The half day became 12:30 to 16:30.
            Assert.AreEqual((Time(monday.AddHours(12.5)), Time(monday.AddHours(16.5)), "Submitted"), (leave["StartTime"], leave["EndTime"], leave["Status"]));
            Assert.AreEqual((Time(thursday), Time(thursday.AddHours(13)), Time(thursday.AddHours(15)), "Course T4, part two"),
                (training["Date"], training["StartTime"], training["EndTime"], training["Notes"]));
            Assert.AreEqual("Deleted", deleted["Status"]);
            StringAssert.Contains(screens.Last(), "NO EVENTS FOR THE SELECTED DATE");
        }

        [TestMethod]
        public void TheChangePopupRefusesATimeTakenThatDayButNotOneThatOnlyTouchesIt()
        {
            var tuesday = Monday(4).AddDays(1);
            Entry("Training", tuesday.AddHours(9), tuesday.AddHours(11), "Morning course T5");
            // Two trainings on one day, 9 to 11 and 13 to 15. open taps the afternoon one.
            var afternoon = Entry("Training", tuesday.AddHours(13), tuesday.AddHours(15), "Afternoon course T5");
            var open = Day(tuesday).Concat(new[] { "tap 13:00 - Training", "answer YES" }).ToArray();

            // The first change to 10 to 12 overlaps the morning 9 to 11 entry and is refused, and
            // "answer OK" dismisses the alert. The second change to 11 to 14 starts exactly when
            // the morning entry ends, so it only touches it and is accepted.
            var output = Run(NewDevice(), Login().Append("answer YES").Concat(OpenTimeSheets)
                .Concat(open).Concat(new[] { "pick StartTime 10", "pick EndTime 12", "tap Change", "answer YES", "answer OK" })
                .Concat(open).Concat(new[] { "pick StartTime 11", "pick EndTime 14", "tap Change", "answer YES" }).Concat(Day(tuesday)).ToArray());

            // Splitting on the alert text gives one more part than there are alerts, so the length
            // minus 1 must be exactly 1.
            Assert.AreEqual(1, output.Split("[alert] Update not possible: There is already an logged item at the request day part").Length - 1);
            Assert.AreEqual((Time(tuesday.AddHours(11)), Time(tuesday.AddHours(14))), (afternoon["StartTime"], afternoon["EndTime"]));
            StringAssert.Contains(Last(output), "\"11:00 - Training\"");
        }
    }
}
