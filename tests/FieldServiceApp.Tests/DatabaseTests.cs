/*
 * Drives the app through scripted text commands on simulated devices, then checks the text
 * renderings of its screens against the server's seeded service calls. Each test gets a device
 * from NewDevice or Downloaded and runs commands on it with Run or RunAs. It reads the final
 * screen with Last, and Rows pulls the incident ids out of a screen in display order so lists can
 * be compared. A test that edits a server record puts it back in a finally block, because the
 * Store it reads is static and outlives the test.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using static FieldServiceApp.Tests.AppRun;

namespace FieldServiceApp.Tests
{
    /// <summary>The first download, the Service Calls list, Events, Settings and the back button.</summary>
    [TestClass]
    public class DatabaseTests
    {
        /// <summary>The incident ids of the list rows, top to bottom.</summary>
        static string[] Rows(string screen) => Regex.Matches(screen, "\"(401\\d\\d)\\n").Select(m => m.Groups[1].Value).ToArray();

        [TestMethod]
        public void TheFirstDownloadListsTheUsersOpenServiceCallsAndIsNotAskedAgain()
        {
            // A fresh device has no local database, so its first login raises the new-installation
            // question; answering YES starts the download.
            var device = NewDevice();
            var first = Last(Run(device, Login().Append("answer YES").ToArray()));

            CollectionAssert.AreEqual(new[] { "40101", "40102", "40103", "40104" }, Rows(first));   // not resolved, closed, revoked or others'

            // The same device path is run again, so the stored database is reused: the question
            // must not come back and the list must keep the first run's rows and order.
            var second = Last(Run(device, Login()));
            Assert.IsFalse(second.Contains("New Installation"));
            CollectionAssert.AreEqual(new[] { "40101", "40102", "40103", "40104" }, Rows(second));
        }

        [TestMethod]
        public void TeamServiceCallsAddTheTeamsCalls()
        {
            // Downloaded gives a device that already holds the database, so only the Login tap is
            // needed before picking the team category.
            var screen = Last(Run(Downloaded(), "tap Login", "pick CatPicker Team Service Calls"));

            // AreEquivalent checks only which ids appear, not their order; two ids beyond the
            // user's own four show the team's calls were added.
            CollectionAssert.AreEquivalent(new[] { "40101", "40102", "40103", "40104", "40107", "40108" }, Rows(screen));
        }

        [TestMethod]
        public void TheSearchBoxNarrowsTheList()
        {
            // The search is typed under the Tablet form passed to RunAs, and the text matches only
            // one call's row.
            var screen = Last(RunAs("Tablet", Downloaded(), "tap Login", "type Search... fontaine"));

            CollectionAssert.AreEqual(new[] { "40101" }, Rows(screen));
        }

        [TestMethod]
        public void SearchingOrSortingBeforeTheListIsLoadedDoesNotFail()
        {
            // Logging in without answering the download question leaves the list unloaded, so the
            // search and the header tap act on an empty list.
            var output = RunAs("Tablet", NewDevice(), Login().Concat(new[] { "type Search... fontaine", "tap Incident ID" }).ToArray());

            // Both an unhandled exception text and any output line starting with "! " fail the
            // test.
            Assert.IsFalse(output.Contains("Unhandled exception") || output.Contains("\n! "));   // neither crashes
            // The last screen still shows the download question, so neither command replaced or
            // dismissed it.
            StringAssert.Contains(Last(output), "[alert] New Installation/User detected...");
        }

        [TestMethod]
        public void AColumnHeaderSortsTheList()
        {
            var output = Run(Downloaded(), "tap Login", "tap Incident ID", "tap Deadline");

            // Cutting the output at the first header tap's echo makes Rows read that screen first,
            // and Take(4) keeps only its rows; the Incident ID tap gives the ids in descending
            // order, 40104 down to 40101.
            CollectionAssert.AreEqual(new[] { "40104", "40103", "40102", "40101" }, Rows(output.Substring(output.IndexOf("> tap Incident ID"))).Take(4).ToArray());
            // The Deadline tap reorders the same four calls by their seeded deadlines.
            CollectionAssert.AreEqual(new[] { "40103", "40101", "40104", "40102" }, Rows(Last(output)));
        }

        [TestMethod]
        public void TappingARowOpensThatIncidentsStatus()
        {
            // Selecting the row whose text matches opens that call, here 40102; its status is
            // Assigned, so the accept-on-site tile is the one shown.
            var screen = Last(Run(Downloaded(), "tap Login", "select ListView Northwind"));

            StringAssert.Contains(screen, "#IncidentIdLabel \"40102\"");
            StringAssert.Contains(screen, "#StatusValue \"Assigned\"");
            StringAssert.Contains(screen, "img:Incident.accept_site.svg");
        }

        [TestMethod]
        public void EventsGroupTheCallsByDeadlineAndOpenOne()
        {
            var output = Run(Downloaded(), "tap Login", "tap Menu.menu.svg", "select MenuListView Events", "select EventsList Pharmacy label");
            // The Events screen is cut out between its own command echo and the next one, so later
            // screens cannot satisfy the index checks below.
            var events = output.Substring(output.IndexOf("> select MenuListView Events"));
            events = events.Substring(0, events.IndexOf("> select EventsList"));

            var today = events.IndexOf("\"Today \"");
            var tomorrow = events.IndexOf("\"Tomorrow \"");
            // Index order proves the grouping: the Today header comes before the first call, that
            // call before the Tomorrow header, and that header before the second call.
            Assert.IsTrue(today >= 0 && today < events.IndexOf("Pharmacy label printer") && events.IndexOf("Pharmacy label printer") < tomorrow);
            Assert.IsTrue(tomorrow < events.IndexOf("Receipt printer at till 3"));
            StringAssert.Contains(events, "\"Tailspin Pharmacy\"");
            // Selecting the event opens its call, 40103, on the status screen.
            StringAssert.Contains(Last(output), "#IncidentIdLabel \"40103\"");
        }

        [TestMethod]
        public void UpdateServiceCallsShowsAChangeMadeAtTheServer()
        {
            // The server record is edited directly, as another user would; the finally block puts
            // back the seeded description so other tests see the same data.
            var record = Store.Recs.First(r => r.Bo.Name == "Incident" && r.PublicId == "40102");
            record.V["Description"] = "Install three new POS terminals.";
            try
            {
                var output = Run(Downloaded(), "tap Login", "tap Menu.menu.svg", "select MenuListView Settings", "tap Update Service Calls", "answer YES", "tap Menu.menu.svg", "select MenuListView Service Calls");

                StringAssert.Contains(output, "[alert] Refresh Service Calls");
                StringAssert.Contains(Last(output), "Install three new POS terminals.");
            }
            finally
            {
                record.V["Description"] = "Install two new POS terminals.";
            }
        }

        [TestMethod]
        public void TemplatesAndLookupTablesAreDownloadedAgain()
        {
            // Tokens issued before the run are counted so the check below looks only at tokens
            // created during it.
            var tokens = Store.Tokens.Count;

            var screen = Last(Run(Downloaded(), "tap Login", "tap Menu.menu.svg", "select MenuListView Settings",
                "tap Update templates", "answer YES", "tap Update lookup tables", "answer YES"));

            // No alert means neither update failed, and the screen stays on Database Maintenance
            // afterwards.
            Assert.IsFalse(screen.Contains("[alert]"));
            StringAssert.Contains(screen, "Database Maintenance");
            Assert.IsTrue(Store.Tokens.Skip(tokens).Count(t => t.Revoked) >= 2);   // each update logs out at its end
        }

        [TestMethod]
        public void OfflineAnUpdateSaysSoAndDoesNothing()
        {
            // Going offline after the settings screen is open means the confirmed update finds no
            // network.
            var screen = Last(Run(Downloaded(), "tap Login", "tap Menu.menu.svg", "select MenuListView Settings", "offline", "tap Update Service Calls", "answer YES"));

            StringAssert.Contains(screen, "[alert] No Internet");
            StringAssert.Contains(screen, "Database Maintenance");
        }

        [TestMethod]
        public void ResetDatabaseClearsEverythingAndReturnsToLogin()
        {
            // The device is kept so a later login can show whether the database was really
            // removed.
            var device = Downloaded();
            var screen = Last(Run(device, "tap Login", "tap Menu.menu.svg", "select MenuListView Settings", "tap Reset Database", "answer YES"));

            StringAssert.Contains(screen, "(Company Code...)");
            StringAssert.Contains(screen, "(Password...)");
            // After the reset a login meets the new-installation question again, as on a fresh
            // device.
            StringAssert.Contains(Last(Run(device, Login())), "[alert] New Installation/User detected...");
        }

        [TestMethod]
        public void BackOnTheMenuShowsTheMainScreen()
        {
            var screen = Last(Run(Downloaded(), "tap Login", "tap Menu.menu.svg", "select MenuListView Events", "back"));

            StringAssert.Contains(screen, "#CatPicker");
            Assert.IsFalse(screen.Contains("#EventsList"));
            // Four rows match the user's own calls after a download, so the main list came back
            // unchanged.
            Assert.AreEqual(4, Rows(screen).Length);
        }
    }
}
