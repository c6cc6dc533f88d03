/*
 * These tests drive the app through AppRun: each starts from a copy of a device that has already
 * downloaded the database, plays screen commands and checks two things, the printed output (alerts
 * and screen dumps) and the server's Store afterwards. Tests that change server records wrap their
 * body in Restoring, so later tests in the shared server see the seed data again. The EndSessions
 * action is passed as a step between commands; it runs on the server only once the device has done
 * the commands before it, so the next server call fails at a chosen point. The helpers Asset, Id
 * and LinkedTo read the Store directly, and First throws if a seed record is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using static FieldServiceApp.Tests.AppRun;

namespace FieldServiceApp.Tests
{
    /// <summary>Assets of an incident and of the user, the customer search, Events after Assets and My Profile.</summary>
    [TestClass]
    public class AssetProfileTests
    {
        /// <summary>
        /// Returns the live server record, so reading it after Run shows what the device saved.
        /// </summary>
        static LanneviaServer.Rec Asset(string tag) => Store.Recs.First(r => r["AssetTag"] == tag);

        /// <summary>
        /// Looks a person up by FullName and gives the RecId that assets store in PrimaryUserRecID.
        /// </summary>
        static string Id(string name) => Store.Recs.First(r => r["FullName"] == name).RecId;

        /// <summary>
        /// Sorted so that CollectionAssert.AreEqual, which is order-sensitive, does not depend on
        /// the order links were added or removed in the Store.
        /// </summary>
        static string[] LinkedTo(LanneviaServer.Rec asset) => Store.Links.Where(l => l.Child == asset).Select(l => l.Parent.PublicId).OrderBy(x => x).ToArray();

        /// <summary>The server ends every session: the device's next call is refused (and its lookup fails) before it logs in anew.</summary>
        static readonly Action EndSessions = () => Store.Tokens.ForEach(t => t.Revoked = true);

        /// <summary>
        /// Counts only the cells after the first #CustomerList marker, so cells earlier in the dump
        /// are ignored; if the marker is absent, IndexOf gives -1 and Substring throws, which fails
        /// the test.
        /// </summary>
        static int CustomerRows(string screen) => Regex.Matches(screen.Substring(screen.IndexOf("#CustomerList")), @"\n\s+ViewCell\n").Count;

        [TestMethod]
        public void TheIncidentAssetPopupSavesStatusAndStockForBothIncidentsAndRemovesTheLink() => Restoring(() =>
        {
            // Because the asset has two local rows, the save must reach both incidents while the
            // removal affects only the one opened here.
            var loan = Asset("AT-1006");   // linked to 40101 and 40102: two local rows
            // The first SAVE runs offline and must be refused; the second, after going online,
            // must succeed. The popup is then closed and reopened so the "show" dump reflects
            // saved data rather than unsaved edits.
            var output = Run(Downloaded(), "tap Login", "select ListView Fontaine", "tap Assets", "select AssetListView Loan",
                "tap Move to Stock", "pick Status In Repair", "offline", "tap SAVE", "answer OK", "online", "tap SAVE", "answer OK",
                "tap General.menu_close.svg", "tap General.menu_close.svg", "tap Assets", "select AssetListView Loan", "show",
                "tap Remove Item", "answer YES");

            StringAssert.Contains(output, "[alert] Connection error: Can only change the asset when there is a valid connection");
            StringAssert.Contains(output, "[alert] Save completed: Asset successfully updated");
            // From the last "show" to the end, which covers the reopened popup before Remove Item.
            var reopened = output.Substring(output.LastIndexOf("> show"));
            StringAssert.Contains(reopened, "Select Incident Cause...: In Repair");
            StringAssert.Contains(reopened, "#PrimaryUserName \"Sam Carter\nStock\"");
            Assert.AreEqual("In Repair", loan["Status"]);
            Assert.AreEqual(Id("Stock - Sam Carter"), loan["PrimaryUserRecID"]);
            // Removing the item from Fontaine's incident leaves only the link to 40102.
            CollectionAssert.AreEqual(new[] { "40102" }, LinkedTo(loan));
            // Checks the final screen for a list cell directly followed by the loan printer's
            // label.
            Assert.IsFalse(Regex.IsMatch(Last(output), "AssetListViewCell\n\\s+Label \"Loan receipt printer\""));
        });

        [TestMethod]
        public void AnAssetIsLinkedByBarcodeAndByManualSearchAndAnUnknownCodeIsRefused() => Restoring(() =>
        {
            // Each EndSessions sits just before a step whose server call must fail: the first
            // barcode scan, the AT-9999 search and the confirmation that links AT-1004. In each
            // case the code is scanned or searched again, or the link is left undone.
            var output = Run(Downloaded(), "tap Login", "select ListView Northwind", "tap Assets", "tap General.add.svg",
                "scan 999", "answer OK", EndSessions, "scan 8600100000011", "answer OK", "answer OK", "scan 8600100000011", "answer YES",
                "tap Manual", "type Tag... AT-9999", EndSessions, "tap Search", "answer OK", "answer OK", "answer OK", "type Tag... AT-1003", "tap Search", "answer YES",
                "tap Manual", "type Tag... AT-1004", "tap Search", EndSessions, "answer YES", "answer OK", "tap Cancel");
            // Starts at the first of the two scans of the same barcode.
            var scanned = output.Substring(output.IndexOf("> scan 8600100000011"));
            var searched = output.Substring(output.IndexOf("> type Tag... AT-9999"));

            StringAssert.Contains(output, "[alert] Item not found: Unable to find scanned item 999 in the database");
            StringAssert.Contains(output, "[alert] Item not found: Unable to find item in the database");
            // Searching from index 5 skips the match at index 0, so the slice ends at the second
            // scan and the Lookup Error must come from the first scan, the one after EndSessions.
            StringAssert.Contains(scanned.Substring(0, scanned.IndexOf("> scan 86", 5)), "[alert] Lookup Error");
            // Limits the slice to the refused AT-9999 search, before AT-1003 is typed.
            StringAssert.Contains(searched.Substring(0, searched.IndexOf("> type Tag... AT-1003")), "[alert] Lookup Error");
            StringAssert.Contains(output, "[alert] Error: ");   // AT-1004 could not be linked
            StringAssert.Contains(Last(output), "\"Zebra GK420 spare\"");
            StringAssert.Contains(Last(output), "\"OptiPlex loan unit\"");
            // After the run, the scanned asset and AT-1003 are linked only to Northwind's incident
            // 40102, and AT-1004 has no links because its link call was refused.
            CollectionAssert.AreEqual(new[] { "40102" }, LinkedTo(Asset("AT-1001")));
            CollectionAssert.AreEqual(new[] { "40102" }, LinkedTo(Asset("AT-1003")));
            CollectionAssert.AreEqual(new string[0], LinkedTo(Asset("AT-1004")));
        });

        [TestMethod]
        public void TheAssetsMenuListsMyMobileAssetsAndScanOrManualSearchOpensTheAsset()
        {
            // This test is not wrapped in Restoring. Revoked tokens are not among what KeepServer
            // notes anyway, so Restoring would not undo them.
            var output = Run(Downloaded(), "tap Login", "tap Menu.menu.svg", "select MenuListView Assets",
                "tap NewCIScanActionButton", EndSessions, "scan 123", "answer OK", "answer OK", "scan 8600100000059", "tap General.menu_close.svg",
                "tap NewCIScanActionButton", "tap Manual", "type Tag... AT-1004", "tap Search");
            // Cuts the output down to the Assets list screen, before the first scan button tap.
            var list = output.Substring(output.IndexOf("> select MenuListView Assets"));
            list = list.Substring(0, list.IndexOf("> tap NewCIScanActionButton"));
            var scanned = output.Substring(output.IndexOf("> scan 8600100000059"));

            // Captures the digits of each tag that ends a label; the user's assets must be exactly
            // these four, in this order.
            CollectionAssert.AreEqual(new[] { "AT-1001", "AT-1002", "AT-1003", "AT-1004" }, Regex.Matches(list, "\nAT-(\\d+)\"").Select(m => "AT-" + m.Groups[1].Value).ToArray());
            StringAssert.Contains(output, "[alert] Item not found: Unable to find scanned item 123 in the database");
            StringAssert.Contains(output, "[alert] Lookup Error");
            // Only the screen printed right after the successful scan, up to the next command
            // prompt.
            StringAssert.Contains(scanned.Substring(0, scanned.IndexOf("\n> ")), "#PrimaryUserName \"Santos\nMaria\"");
            StringAssert.Contains(Last(output), "\"Scanner handheld spare\"");
            StringAssert.Contains(Last(output), "Select Incident Cause...: In Repair");
        }

        [TestMethod]
        public void TheCustomerSearchNarrowsByLastNameSortsAndHandsTheCustomerBack() => Restoring(() =>
        {
            // The search is narrowed to external customers with the last name typed in lower case,
            // sorted by tapping the First Name header, and one customer is picked and saved.
            var output = Run(Downloaded(), "tap Login", "tap Menu.menu.svg", "select MenuListView Assets", "select ListView Epson",
                "tap Change User", "pick CustomerTypePicker Customer - External", "type LastNameEntry ndlovu", "tap Search", "tap First Name",
                "select CustomerList Fatima", "tap SAVE", "answer OK");
            var sorted = output.Substring(output.IndexOf("> tap First Name"));
            // Keeps the dump after sorting and before a customer is selected.
            sorted = sorted.Substring(0, sorted.IndexOf("> select CustomerList"));

            Assert.AreEqual(10, CustomerRows(sorted));
            // The first three first names must come in reverse alphabetical order after tapping
            // the header.
            CollectionAssert.AreEqual(new[] { "Thandi", "Sipho", "Ravi" }, Regex.Matches(sorted, "ViewCell\n\\s+Label \"(\\w+)\"").Take(3).Select(m => m.Groups[1].Value).ToArray());
            StringAssert.Contains(output, "#PrimaryUserName \"Ndlovu\nFatima\"");
            // The save must update both the id and the display name on the server record.
            Assert.AreEqual(Id("Fatima Ndlovu"), Asset("AT-1002")["PrimaryUserRecID"]);
            Assert.AreEqual("Fatima Ndlovu", Asset("AT-1002")["PrimaryUserName"]);
        });

        [TestMethod]
        public void TheCustomerSearchPagesTwoPagesAndAnExactMultiple() => Restoring(() =>
        {
            var output = Run(Downloaded(), "tap Login", "tap Menu.menu.svg", "select MenuListView Assets", "select ListView Epson",
                "tap Change User", "pick CustomerTypePicker Customer - External", "tap chevron-right-fill.svg", "tap chevron-right-fill.svg");
            // A second tap on the next-page button, already on the last page, must leave the list
            // on page 2.
            var second = output.Substring(output.LastIndexOf("> tap chevron-right-fill.svg"));

            // 255 customers at 200 per page give 200 + 55, so two pages with 55 rows on the
            // second.
            StringAssert.Contains(output.Substring(output.IndexOf("> pick CustomerTypePicker")), "#PageLabel \"1/2\"");   // 255 customers
            StringAssert.Contains(second, "#PageLabel \"2/2\"");
            Assert.AreEqual(55, CustomerRows(second));

            // Adds 145 customers for a total of 400, an exact multiple of 200: the list must show
            // two pages of 200, not a third empty one. Restoring removes these records afterwards.
            for (var i = 0; i < 145; i++)
                Store.Create(Store.BoByName("CustomerExternal")).V["LastName"] = "Added " + i;
            output = Run(Downloaded(), "tap Login", "tap Menu.menu.svg", "select MenuListView Assets", "select ListView Epson",
                "tap Change User", "pick CustomerTypePicker Customer - External", "tap chevron-right-pipe-fill.svg");

            StringAssert.Contains(output.Substring(output.IndexOf("> pick CustomerTypePicker")), "#PageLabel \"1/2\"");   // 400 customers
            StringAssert.Contains(Last(output), "#PageLabel \"2/2\"");
            Assert.AreEqual(200, CustomerRows(Last(output)));
        });

        [TestMethod]
        public void AnEventOpensItsIncidentAlsoAfterVisitingAssets()
        {
            // Assets is opened first, then Events, so the event must still open its incident after
            // that screen.
            var screen = Last(Run(Downloaded(), "tap Login", "tap Menu.menu.svg", "select MenuListView Assets",
                "tap Menu.menu.svg", "select MenuListView Events", "select EventsList Pharmacy label"));

            Assert.IsFalse(screen.Contains("! "));
            StringAssert.Contains(screen, "#IncidentIdLabel \"40103\"");
        }

        [TestMethod]
        public void MyProfileShowsTheUsersDetailsAndMyStatsFromTheUsersCompletedCalls()
        {
            var output = Run(Downloaded(), "tap Login", "tap Menu.menu.svg", "select MenuListView My Profile", "tap MY STATS");
            var screen = Last(output);

            foreach (var detail in new[] { "Johannesburg North", "+27 82 555 0142", "sam.carter@contoso.example", "Printers and POS terminals" })
                StringAssert.Contains(screen, "\"" + detail + "\"");
            // three resolved or closed calls of the user (not Lerato's), two of them on one day, for two clients
            var stats = new[] { ("TaskCompleted", "3"), ("FastestCompleted", "0:45"), ("LongestTime", "3:15"), ("KmDriven", "0"), ("MostTasks", "2"),
                                ("EventsAttended", "0"), ("StarReviews", "0"), ("ClientServiced", "2"), ("AverageTime", "1:50") };
            foreach (var (name, value) in stats)
                StringAssert.Contains(screen, "#Lbl" + name + "P \"" + value + "\"");
            // On a Tablet the same stat labels appear without the "P" suffix.
            StringAssert.Contains(Last(RunAs("Tablet", Downloaded(), "tap Login", "tap Menu.menu.svg", "select MenuListView My Profile")), "#LblTaskCompleted \"3\"");
        }

        [TestMethod]
        public void ChangePasswordRefusesAnEmptyOrMismatchedPasswordAndTheNewOneLogsIn() => Restoring(() =>
        {
            // Uses a fresh device and the second user, ldube, rather than a Downloaded copy, which
            // is logged in as the seed user. "answer YES" accepts the download.
            var device = NewDevice();
            // Order matters: an empty save, then a mismatch, then a matching pair, then logging
            // out. The old password must fail before the new one succeeds.
            var output = Run(device, "type Company " + CompanyCode, "type Username ldube", "type Password Contoso#2025", "tap Login", "answer YES", "tap Menu.menu.svg", "select MenuListView My Profile", "tap CHANGE PASSWORD",
                "tap SAVE PASSWORD", "answer OK", "type NewPassword Fresh#2026", "type ConfirmPassword Fresh#2027", "tap SAVE PASSWORD", "answer OK",
                "type ConfirmPassword Fresh#2026", "tap SAVE PASSWORD", "answer OK", "tap Menu.menu.svg", "tap Log Out", "answer YES",
                "type Password Contoso#2025", "tap Login", "answer OK", "type Password Fresh#2026", "tap Login");

            StringAssert.Contains(output, "[alert] New Password Empty");
            StringAssert.Contains(output, "[alert] Matching Error");
            StringAssert.Contains(output, "[alert] Success...: Password has successfully been Changed");
            StringAssert.Contains(output, "[alert] Login failed");
            StringAssert.Contains(Last(output), "\"Lerato Dube\"");
            // Restoring puts this password back so other tests can still log ldube in with the old
            // one.
            Assert.AreEqual("Fresh#2026", Store.Users.First(u => u.LoginId == "ldube").Password);
        });

        [TestMethod]
        public void ANewProfilePictureIsUploadedAndBecomesTheUsersAvatar() => Restoring(() =>
        {
            var device = Downloaded();
            var picture = Path.Combine(device, "me.png");
            // Writes a fixed base64-encoded image into the device folder, which is removed at
            // cleanup.
            File.WriteAllBytes(picture, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAFklEQVR42mP8z8Dwn4GBgYGJgYGBAQAYAwMBxZ9U8QAAAABJRU5ErkJggg=="));

            // The "photo" command supplies this file as the picture before the camera button is
            // tapped.
            var output = Run(device, "tap Login", "tap Menu.menu.svg", "select MenuListView My Profile", "tap Edit", "photo " + picture, "tap General.camera.svg");

            StringAssert.Contains(output, "[alert] Upload successful");
            var avatar = Store.Users.First(u => u.LoginId == "scarter").Rec["Avatar"];
            // The avatar must change from the seed value and name an entry stored in the server's
            // Gallery.
            Assert.AreNotEqual("scarter.png", avatar);
            Assert.IsTrue(Store.Gallery.ContainsKey(avatar));
        });

        [TestMethod]
        public void FiveTapsOnTheProfilePictureClearTheDatabase()
        {
            var device = Downloaded();
            var output = Run(device, "tap Login", "tap Menu.menu.svg", "select MenuListView My Profile",
                "tap Profile", "tap Profile", "tap Profile", "tap Profile", "show", "tap Profile", "answer YES");

            // The slice ends at the fifth tap, the first after "show", so four taps must not bring
            // up the reset alert.
            Assert.IsFalse(output.Substring(0, output.IndexOf("> tap Profile\n", output.IndexOf("> show"))).Contains("[alert] Database Reset"));
            StringAssert.Contains(output, "[alert] Database Reset...");
            StringAssert.Contains(Last(output), "(Company Code...)");
            // Runs the same device again to check that the reset really emptied it: the login is
            // treated as a new installation.
            StringAssert.Contains(Last(Run(device, Login())), "[alert] New Installation/User detected...");
        }
    }
}
