/*
 * Drives the app through whole service-call jobs, then checks the server's records as well as the
 * screens. A command array can hold Action delegates between its strings, and Run executes them in
 * place, so a test can change the server mid-run, for example revoke every token or change the
 * password, and let the app meet that change on its next sync. KeepServer takes a restore action
 * before each test and RestoreServer calls it after, so edits made through Change, Touch and
 * direct writes do not leak. The upload-queue tests go offline or make the server refuse, then
 * check that the queued work arrives exactly once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Rec = LanneviaServer.Rec;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using static FieldServiceApp.Tests.AppRun;

namespace FieldServiceApp.Tests
{
    /// <summary>
    /// The work on a service call: sync, time events, status tiles, initial save, pend, resolve, survey, signature, photo,
    /// customer popup, journals and notes; then the rules of the upload queue. Each test puts the server back as it was.
    /// </summary>
    [TestClass]
    public class ServiceCallWorkTests
    {
        /// <summary>
        /// Restore action returned by AppRun.KeepServer in TestInitialize and called in
        /// TestCleanup.
        /// </summary>
        Action _restoreServer;

        #region Helpers
        /// <summary>A device on which the seed user has logged in (password not remembered) and downloaded the database.</summary>
        static string Downloaded() => AppRun.Downloaded(rememberPassword: false);

        /// <summary>Log in, then open the service call whose row holds this text, then the commands.</summary>
        static string[] On(string row, params string[] commands) => Login().Append("select ListView " + row).Concat(commands).ToArray();

        /// <summary>
        /// The server's Incident record with that public id; First throws if there is none.
        /// </summary>
        static Rec Incident(string id) => Store.Recs.First(r => r.Bo.Name == "Incident" && r.PublicId == id);

        /// <summary>
        /// The seed user's own record, where the app's time events and their comment end up.
        /// </summary>
        static Rec UserRecord => Store.Users.First(u => u.LoginId == "scarter").Rec;

        /// <summary>Changes a call at the server as someone else would; its new modification time makes the device fetch it again.</summary>
        static void Change(string id, string field, string value)
        {
            Incident(id).V[field] = value;
            // Touch follows the edit so the call's modification time is newer than the device's
            // last update.
            Touch(id);
        }

        /// <summary>A new modification time, a second after the device's last update: the app asks for what changed after it, to the second.</summary>
        static void Touch(string id)
        {
            // If the last update ran at 10:00:05.300 and this edit at 10:00:05.900, both read as
            // 10:00:05 to the second and the call would not be fetched; sleeping a full second
            // gives 10:00:06 or later.
            Thread.Sleep(1000);
            Incident(id).V["LastModifiedDateTime"] = Store.Now;
        }

        /// <summary>
        /// Journal children of the call, matched by link parent, by a child whose Bo.Top is named
        /// Journal, and by exact Details text; tests count them to prove a single upload.
        /// </summary>
        static List<Rec> Journals(string id, string details) =>
            Store.Links.Where(l => l.Parent == Incident(id) && l.Child.Bo.Top.Name == "Journal" && l.Child["Details"] == details).Select(l => l.Child).ToList();

        /// <summary>
        /// The quick entry fills Details, for example Follow Up gives "A follow-up visit is
        /// needed.", which Journals then matches.
        /// </summary>
        static string[] NewNote(string quickJournal) =>
            new[] { "tap Journals", "tap General.add.svg", "pick Priority High", "pick QuickEntry " + quickJournal, "tap Save" };

        /// <summary>
        /// Runs before every test, so each test restores to its own snapshot.
        /// </summary>
        [TestInitialize]
        public void KeepServer() => _restoreServer = AppRun.KeepServer();

        [TestCleanup]
        public void RestoreServer() => _restoreServer();
        #endregion

        #region Jobs
        [TestMethod]
        public void RefreshShowsChangesMadeAtTheServerAndOfflineSaysSo()
        {
            // Login runs first, then the Action changes two calls at the server while the app
            // shows the list; the first refresh fetches them and the second, made offline, must
            // warn.
            var output = Run(Downloaded(), Login().Cast<object>().Append((Action)(() =>
            {
                Change("40101", "Description", "Receipt printer at till 3 prints blank slips.");
                Change("40102", "Description", "Install three new POS terminals.");
            })).Concat(new object[] { "tap General.refresh.svg", "offline", "tap General.refresh.svg" }).ToArray());

            // Only output after the first refresh's echo is searched, so the new texts cannot come
            // from the download.
            var refreshed = output.Substring(output.IndexOf("> tap General.refresh.svg", StringComparison.Ordinal));
            StringAssert.Contains(refreshed, "prints blank slips.");
            StringAssert.Contains(refreshed, "Install three new POS terminals.");
            StringAssert.Contains(Last(output), "[alert] Off-line Mode: Once you go back on-line the app will synchronize everything");
        }

        [TestMethod]
        public void ARefreshEndsWhenTheServerRefusesTheSearchOrACallIsGoneWhenFetched()
        {
            var user = Store.Users.First(u => u.LoginId == "scarter");
            var output = Run(Downloaded(), Login().Cast<object>().Append((Action)(() =>
            {
                // A changed password with every token revoked makes the server refuse the first
                // refresh's search.
                user.Password = "Changed#1";
                Store.Tokens.ForEach(t => t.Revoked = true);
            })).Append("tap General.refresh.svg").Append((Action)(() =>
            {
                // The password is put back before the second refresh so it can log in; the two
                // changes give it calls to fetch.
                user.Password = "Contoso#2024";
                Change("40101", "Description", "Receipt printer at till 3 prints blank slips.");
                Change("40102", "Description", "Install three new POS terminals.");
                // 40102 is gone when the device fetches it: the server finds another record under its id
                Store.Recs.Insert(0, new Rec { Bo = Store.BoByName("Journal"), RecId = Incident("40102").RecId });
            })).Append("tap General.refresh.svg").ToArray());

            var refused = output.Substring(output.IndexOf("> tap General.refresh.svg", StringComparison.Ordinal));
            // The refused refresh's output runs up to the next command echo; IndexOf starts at 1
            // to skip its own echo at 0. It must show no spinner, so the refusal ended the
            // refresh.
            Assert.IsFalse(refused.Substring(0, refused.IndexOf("\n> ", 1, StringComparison.Ordinal)).Contains("img:General.spinner.gif"));
            // The second refresh still shows 40101's new text although 40102 resolves to a Journal
            // record, and it also ends without a spinner.
            StringAssert.Contains(Last(output), "prints blank slips.");
            Assert.IsFalse(Last(output).Contains("img:General.spinner.gif"));
        }

        [TestMethod]
        public void TimeEventsStartAndEndWithACommentAtTheServerOnceEvenAfterAPopupClosedWithoutAChoice()
        {
            // Start Break is refused while 40103 is in progress and its alert is answered. Start
            // Break on Call is accepted; the popup is then closed without a choice, and End Break
            // on Call takes the comment.
            var output = Run(Downloaded(), Login().Concat(new[]
            {
                "tap TimeEvent", "select TimeEventListView Start Break", "answer OK",
                "tap TimeEvent", "select TimeEventListView Start Break on Call",
                "tap TimeEvent", "tap General.menu_close.svg", "tap TimeEvent", "select TimeEventListView End Break on Call", "answer Tea with the customer",
            }).ToArray());

            StringAssert.Contains(output, "[alert] Attention!!!: Service Call (40103) is already progress");   // a call in progress refuses a break
            Assert.IsFalse(Last(output).Contains("[prompt]"));   // one comment prompt
            StringAssert.Contains(Last(output), "#TimeEvent \"Select TimeEvent...\"");
            // The user record holds the last start event, end event and comment, so all three
            // reached the server.
            Assert.AreEqual("Start Break on Call", UserRecord["StartEvent"]);
            Assert.AreEqual("End Break on Call", UserRecord["EndEvent"]);
            Assert.AreEqual("Tea with the customer", UserRecord["EventComment"]);
        }

        [TestMethod]
        public void StatusTilesStepACallForwardAndAGreyedTileOrASecondCallIsRefused()
        {
            // With 40103 pending, 40102 can become the call in progress.
            Change("40103", "Status", "Pending");

            // Accept, drive (answering No), arrive and in progress are tapped in turn on 40102,
            // then the greyed accept tile; finally 40101's accept is tried while 40102 is in
            // progress.
            var output = Run(Downloaded(), On("Northwind", "tap Incident.accept_site.svg", "tap Incident.drive_to_site.svg", "answer No",
                "tap Incident.arrived_on_site.svg", "tap Incident.in_progress.svg", "tap Incident.accept_site_selected.svg",
                "tap Menu.menu.svg", "select MenuListView Service Calls", "select ListView Fontaine", "tap Incident.accept_site.svg"));

            Assert.AreEqual("In Progress", Incident("40102")["Status"]);   // the greyed accept tile did nothing
            // Each step stamped its own time on the server record, so none of these stays empty.
            Assert.AreNotEqual("", Incident("40102")["Stat_DateTimeAcceptOnSite"]);
            Assert.AreNotEqual("", Incident("40102")["Stat_DateTimeDriveToSite"]);
            Assert.AreNotEqual("", Incident("40102")["Stat_DateTimeArriveOnSite"]);
            Assert.AreNotEqual("", Incident("40102")["Stat_DateTimeArrived"]);
            Assert.AreNotEqual("", Incident("40102")["Stat_DateTimeInProgress"]);
            StringAssert.Contains(Last(output), "[alert] Attention!!!: Incident (40102) is already progress");
            // 40101 keeps its seeded status because the second call was refused.
            Assert.AreEqual("Assigned", Incident("40101")["Status"]);
        }

        [TestMethod]
        public void TheInitialPanelSavesBillableWhenLeftWithUnsavedChanges()
        {
            // Leaving the panel with Billable toggled but unsaved raises the alert; YES saves it
            // before the next panel, PEND TASK, shows.
            var output = Run(Downloaded(), On("Northwind", "toggle BillableCheck", "tap btnForward", "answer YES"));

            StringAssert.Contains(output, "[alert] Unsaved Changes!");
            StringAssert.Contains(Last(output), "PEND TASK");
            Assert.AreEqual("True", Incident("40102")["Billable"]);
        }

        [TestMethod]
        public void PendAsksForAReasonAndUploadsReasonAndDescription()
        {
            // The first PEND has no reason and draws the missing-reason alert; after a reason and
            // description are entered, the second PEND goes through.
            var output = Run(Downloaded(), On("Tailspin", "tap Incident.pend_call.svg", "tap PEND", "answer OK", "tap PendingReason",
                "select ResolutionListView Awaiting Parts", "type PendingDescription Waiting for a new platen roller", "tap PEND"));

            StringAssert.Contains(output, "[alert] Missing Pending reason");
            StringAssert.Contains(Last(output), "[alert] Pending: The call has been successfully suspended");
            StringAssert.Contains(Last(output), "#StatusValue \"Pending\"");
            Assert.AreEqual("Pending", Incident("40103")["Status"]);
            Assert.AreEqual("Awaiting Parts", Incident("40103")["PendingReason"]);
            Assert.AreEqual("Waiting for a new platen roller", Incident("40103")["PendingDescription"]);
        }

        [TestMethod]
        public void ResolveAsksForCodesJobCardAndPartsOfABillableCall()
        {
            // COMPLETE is tapped after each gap to draw its alert in turn: the codes, then the job
            // card, then the parts text once Parts used? is ticked.
            var output = Run(Downloaded(), On("Tailspin", "tap Incident.resolve_call.svg", "tap COMPLETE", "answer OK",
                "tap Resolution1", "select ResolutionListView Hardware", "tap Resolution2", "select ResolutionListView Replaced",
                "tap Resolution3", "select ResolutionListView Printer", "tap Resolution4", "select ResolutionListView Under Warranty",
                "tap Resolution5", "select ResolutionListView First Visit Fix", "type CloseDescription Platen roller replaced",
                "tap COMPLETE", "answer OK", "type Jobcard JC-5501", "toggle Parts used?", "tap COMPLETE", "answer OK",
                "type Parts.... Platen roller", "tap COMPLETE"));

            foreach (var alert in new[] { "Resolution code 1 missing", "Job-card Nr. missing", "Parts missing" })
                StringAssert.Contains(output, "[alert] " + alert);
            StringAssert.Contains(Last(output), "[alert] Resolved: The call has been successfully Resolved");
            var call = Incident("40103");
            // Codes 1 and 5 stand for the five codes, alongside the other uploaded fields.
            CollectionAssert.AreEqual(new[] { "Resolved", "Hardware", "First Visit Fix", "Platen roller replaced", "JC-5501", "Platen roller" },
                new[] { call["Status"], call["ResolutionCode01"], call["ResolutionCode05"], call["CloseDescription"], call["JobcardNumber"], call["Parts"] });
        }

        [TestMethod]
        public void TheSurveyAfterResolveMailsTheResults()
        {
            // 40102 starts in progress, so it can be resolved straight away.
            Change("40102", "Status", "In Progress");
            Change("40103", "Status", "Pending");   // one call in progress at a time

            var output = Run(Downloaded(), On("Northwind", "tap Incident.resolve_call.svg",
                "tap Resolution1", "select ResolutionListView Software", "tap Resolution2", "select ResolutionListView Reinstalled",
                "tap Resolution3", "select ResolutionListView POS Terminal", "tap Resolution4", "select ResolutionListView Service Contract",
                "tap Resolution5", "select ResolutionListView First Visit Fix", "tap COMPLETE", "answer OK",
                "tap img:survey4.png", "tap img:survey4.png", "tap img:survey4.png", "tap Submit", "answer No"));

            StringAssert.Contains(output, "[alert] Your Surveying Results: Question 1 = 5\nQuestion 2 = 5\nQuestion 3 = 5\nQuestion 4 = 0");   // the last not answered
            // The mail body carries the same scores as the alert, with the newlines escaped.
            StringAssert.Contains(Last(output), "[opened] mailto:support@survey-desk.example?subject=Client Surveying Results&body=Sam Carter's Surveying Results: Question 1 = 5\\nQuestion 2 = 5\\nQuestion 3 = 5\\nQuestion 4 = 0");
            StringAssert.Contains(Last(output), "Thank you for taking the survey");
            Assert.AreEqual("Resolved", Incident("40102")["Status"]);
        }

        [TestMethod]
        public void TheSignatureNeedsAStrokeAndIsUploadedWithTheSignatory()
        {
            // The count before the run lets Skip find only the attachments this run added.
            var attachments = Store.Attachments.Count;
            // Save before any stroke draws the missing-signature alert; sign adds a stroke, and
            // the name and designation go up with it.
            var output = Run(Downloaded(), On("Tailspin", "tap Incident.pend_call.svg", "tap SIGNATURE", "tap Save", "answer OK",
                "sign", "type Name Maria Santos", "type Designation Pharmacist", "tap Save"));

            StringAssert.Contains(output, "[alert] Missing Signature...");
            StringAssert.Contains(Last(output), "[alert] Attachment uploaded...");
            Assert.AreEqual("Maria Santos", Incident("40103")["SignName"]);
            Assert.AreEqual("Pharmacist", Incident("40103")["SignDesignation"]);
            // Single fails if the run uploaded none or more than one; the file name starts with
            // SIGN_ and the call id.
            Assert.IsTrue(Store.Attachments.Skip(attachments).Single().FileName.StartsWith("SIGN_40103_"));
        }

        [TestMethod]
        public void TheSignatureWithLocationServicesOffAsksToTurnThemOnAndIsNotUploaded()
        {
            var attachments = Store.Attachments.Count;
            var device = Downloaded();
            // FSA_LOCATION set to off makes location services read as off; the finally clears it
            // so later tests run with them on.
            Environment.SetEnvironmentVariable("FSA_LOCATION", "off");
            string output;
            try
            {
                output = Run(device, On("Tailspin", "tap btnForward", "tap SIGNATURE",
                    "sign", "type Name Maria Santos", "type Designation Pharmacist", "tap Save"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("FSA_LOCATION", null);
            }

            Assert.IsFalse(output.Contains("Unhandled exception"), "the app crashed");
            StringAssert.Contains(Last(output), "Turn on location service");
            // No new attachment reached the server.
            Assert.AreEqual(attachments, Store.Attachments.Count);
        }

        [TestMethod]
        public void APhotoFromTheCameraIsUploadedAsTheChosenType()
        {
            var attachments = Store.Attachments.Count;
            var device = Downloaded();
            // The file is written into the device folder so the photo command can hand it to the
            // camera.
            var photo = Path.Combine(device, "till3.jpg");
            File.WriteAllBytes(photo, Encoding.ASCII.GetBytes("a photo of till 3"));

            // The first camera use is cancelled at the type choice, so nothing uploads; the photo
            // command then supplies the file, and the second use picks Photo, which names the
            // upload Photo_40101_.
            var output = Run(device, On("Fontaine", "tap btnForward", "tap ADD IMAGE",
                "tap Use Camera", "answer Cancel", "photo " + photo, "tap Use Camera", "answer Photo"));

            StringAssert.Contains(Last(output), "[alert] Attachment uploaded...");
            var attachment = Store.Attachments.Skip(attachments).Single();
            StringAssert.StartsWith(attachment.FileName, "Photo_40101_");
            // The uploaded bytes must equal the bytes written to the file.
            Assert.AreEqual("a photo of till 3", Encoding.ASCII.GetString(attachment.Data));
            Assert.AreNotEqual("", Incident("40101")["Stat_DateTimePhoto"]);
        }

        [TestMethod]
        public void TheCustomerPopupHandsMailAndPhoneToThePhone()
        {
            // Mail opens a mail link filled from the call; Phone lists the contact's numbers in an
            // action sheet, and the chosen one opens as a tel link.
            var output = Run(Downloaded(), On("Tailspin", "tap Customer", "tap Mail", "tap Phone", "answer +27 12 555 2003"));

            StringAssert.Contains(output, "[opened] mailto:maria@tailspin.example?subject=40103 TP-0042&body=Dear Tailspin Pharmacy/Maria Santos");
            StringAssert.Contains(output, "[actionsheet] Select a number:  (+27 82 555 3021 | +27 12 555 2003 | Cancel)");
            StringAssert.Contains(Last(output), "[opened] tel:+27 12 555 2003");
        }

        [TestMethod]
        public void JournalDetailsHaveTheirOwnTitleAndActivitiesTheirTime()
        {
            // ActivityTime is HHmm text, so 1450 must show as 02:50 PM; Touch makes the device
            // fetch the call and its activities again.
            Store.Recs.First(r => r.Bo.Name == "ServiceCallActivity" && r["Notes"].StartsWith("Inspected")).V["ActivityTime"] = "1450";
            Touch("40103");   // the device fetches the call and its activities again

            // Each journal detail is opened and closed in turn, and the activity row is found by
            // its notes text.
            var output = Run(Downloaded(), On("Tailspin", "tap Journals", "select JournalListView Queue History", "tap General.menu_close.svg",
                "select JournalListView SLM History", "tap General.menu_close.svg", "select JournalListView Inspected"));

            StringAssert.Contains(output, "Label \"JOURNAL - QUEUE HISTORY\"");
            StringAssert.Contains(output, "Label \"JOURNAL - SLM HISTORY\"");
            StringAssert.Contains(Last(output), "Label \"SERVICE CALL ACTIVITY\"");
            StringAssert.Contains(Last(output), "02:50 PM");
        }

        [TestMethod]
        public void JournalTimesAreReadInTheServerFormatsOnADeviceInAnotherCulture()
        {
            var thai = System.Globalization.CultureInfo.GetCultureInfo("th-TH");   // day first, Buddhist years
            var activity = Store.Recs.First(r => r.Bo.Name == "ServiceCallActivity" && r["Notes"].StartsWith("Inspected"));
            // Activity date and time are separate text fields; joined, they parse as
            // yyyy/MM/ddHHmm in the invariant culture.
            var activityTime = DateTime.ParseExact(activity["ActivityDate"] + activity["ActivityTime"], "yyyy/MM/ddHHmm", System.Globalization.CultureInfo.InvariantCulture);
            // The journal's CreatedDateTime is parsed in the server's culture, Store.Culture.
            var journalTime = DateTime.Parse(Journals("40103", "Label roll changed; jam persists after 5 labels.").Single()["CreatedDateTime"], Store.Culture);
            var device = Downloaded();
            // The current LC_ALL is saved so the finally can restore it; a null value removes the
            // variable again.
            var culture = Environment.GetEnvironmentVariable("LC_ALL");
            string output;
            Environment.SetEnvironmentVariable("LC_ALL", "th_TH.UTF-8");   // the device's culture
            try { output = Run(device, On("Tailspin", "tap Journals", "select JournalListView Inspected", "tap General.menu_close.svg", "tap General.add.svg")); }
            finally { Environment.SetEnvironmentVariable("LC_ALL", culture); }

            // Expected labels are built with the same format strings the screens use, so the
            // checks hold whatever times the records carry.
            StringAssert.Contains(output, "Label \"" + activityTime.ToString("hh:mm tt\ndd/MM/yy", thai) + "\"");   // the list, in the device's culture
            StringAssert.Contains(output, "Label \"" + journalTime.ToString("hh:mm tt\ndd/MM/yy", thai) + "\"");
            StringAssert.Contains(output, "Label \"" + activityTime.ToString("hh:mm tt dd/MM/yyyy", Store.Culture) + "\"");   // the activity, in the server's culture
            // The new note's label starts with today's short date in the Thai culture, followed by
            // a space.
            StringAssert.Contains(Last(output), "Label \"" + DateTime.Now.ToString("d", thai) + " ");   // the new note's time
        }

        [TestMethod]
        public void ANewNoteNeedsPriorityAndDetailsAndIsUploadedStoredAndListed()
        {
            // Save is tapped first with nothing and then with only the priority, drawing each
            // missing alert; after the quick entry the save uploads, and leaving for the customer
            // popup and returning re-opens the journal list.
            var output = Run(Downloaded(), On("Tailspin", "tap Journals", "tap General.add.svg", "tap Save", "answer OK", "pick Priority High",
                "tap Save", "answer OK", "pick QuickEntry Parts Ordered", "tap Save", "answer OK", "tap Customer", "tap Journals"));

            StringAssert.Contains(output, "[alert] Priority missing");
            StringAssert.Contains(output, "[alert] Details missing");
            StringAssert.Contains(output, "[alert] New JournalNote uploaded...");
            StringAssert.Contains(Last(output), "Label \"Parts have been ordered from the central warehouse.\"");
            // Single proves the note reached the server exactly once and kept its priority.
            Assert.AreEqual("High", Journals("40103", "Parts have been ordered from the central warehouse.").Single()["Priority"]);
        }
        #endregion

        #region Upload queue
        [TestMethod]
        public void WorkDoneOfflineReachesTheServerOnceAlsoAfterALogOutAndANewLogin()
        {
            // 40103 is set pending so 40102 can be accepted.
            Change("40103", "Status", "Pending");

            // The user logs in and out, logs in again, then goes offline to accept 40102, add a
            // note and start a break on call, all of which is queued until going online sends it.
            var output = Run(Downloaded(), Login().Concat(new[] { "tap Menu.menu.svg", "tap Log Out", "answer YES" })
                .Concat(On("Northwind", "offline", "tap Incident.accept_site.svg")).Concat(NewNote("Follow Up"))
                .Concat(new[] { "answer OK", "tap Menu.menu.svg", "select MenuListView Service Calls", "tap TimeEvent", "select TimeEventListView Start Break on Call", "online" }).ToArray());

            // The screen right after the logout answer must show the empty password placeholder.
            var loggedOut = output.Substring(output.IndexOf("> answer YES", StringComparison.Ordinal));
            StringAssert.Contains(loggedOut.Substring(0, loggedOut.IndexOf("\n> ", 1, StringComparison.Ordinal)), "(Password...)");   // not remembered
            StringAssert.Contains(output, "[alert] New JournalNote stored...");
            // The count must be exactly 1, not at least 1, so the queued note is not sent twice.
            Assert.AreEqual(1, Journals("40102", "A follow-up visit is needed.").Count);
            Assert.AreEqual("Accept on Site", Incident("40102")["Status"]);
            Assert.AreEqual("Start Break on Call", UserRecord["StartEvent"]);
        }

        [TestMethod]
        public void AFailedUploadKeepsTheQueuedNoteUntilTheServerTakesIt()
        {
            var user = Store.Users.First(u => u.LoginId == "scarter");
            try
            {
                // The note is queued offline, then the server starts refusing. Going online and
                // opening the list tries the upload and fails; the next Action checks nothing
                // arrived and restores the password, so the refresh sends it.
                Run(Downloaded(), On("Tailspin", "offline").Concat(NewNote("Follow Up")).Append("answer OK").Cast<object>()
                    .Append((Action)(() =>
                    {
                        // the server refuses the device from now on
                        user.Password = "Changed#1";
                        Store.Tokens.ForEach(t => t.Revoked = true);
                    }))
                    .Concat(new object[] { "online", "tap Menu.menu.svg", "select MenuListView Service Calls" })
                    .Append((Action)(() =>
                    {
                        // The failed attempt must not have created the journal.
                        Assert.AreEqual(0, Journals("40103", "A follow-up visit is needed.").Count);
                        user.Password = "Contoso#2024";
                    }))
                    .Append("tap General.refresh.svg").ToArray());
            }
            finally
            {
                // The password is put back even when an assert inside the run throws.
                user.Password = "Contoso#2024";
            }

            // Exactly one: the failed attempt kept the note queued and the later sync sent it
            // once.
            Assert.AreEqual(1, Journals("40103", "A follow-up visit is needed.").Count);
        }

        [TestMethod]
        public void APhotoAndANoteTheServerRefusesAreNotShownAsUploadedAndGoUpWithTheNextSync()
        {
            var user = Store.Users.First(u => u.LoginId == "scarter");
            var attachments = Store.Attachments.Count;
            var device = Downloaded();
            var photo = Path.Combine(device, "till3.jpg");
            File.WriteAllBytes(photo, Encoding.ASCII.GetBytes("a photo of till 3"));
            string output;
            try
            {
                // The refusal starts right after the call opens, so both the photo and the note
                // fail to upload.
                output = Run(device, On("Fontaine").Cast<object>()
                    .Append((Action)(() =>
                    {
                        // the server refuses the device from now on
                        user.Password = "Changed#1";
                        Store.Tokens.ForEach(t => t.Revoked = true);
                    }))
                    .Concat(new object[] { "tap btnForward", "tap ADD IMAGE", "photo " + photo, "tap Use Camera", "answer Photo",
                        "tap Menu.menu.svg", "select MenuListView Service Calls", "select ListView Tailspin" }).Concat(NewNote("Follow Up"))
                    .Append((Action)(() =>
                    {
                        // No attachment reached the server while it was refusing.
                        Assert.AreEqual(attachments, Store.Attachments.Count);
                        user.Password = "Contoso#2024";
                    }))
                    .Concat(new object[] { "tap Menu.menu.svg", "select MenuListView Service Calls", "tap General.refresh.svg" }).ToArray());
            }
            finally
            {
                user.Password = "Contoso#2024";
            }

            // Single with the Photo_40101_ prefix picks this call's photo among the attachments
            // the run added, and its bytes must match the file.
            Assert.AreEqual("a photo of till 3", Encoding.ASCII.GetString(Store.Attachments.Skip(attachments).Single(a => a.FileName.StartsWith("Photo_40101_")).Data));
            Assert.AreEqual(1, Journals("40103", "A follow-up visit is needed.").Count);
            // Neither success alert appears anywhere in the output, so refused items were not
            // reported as uploaded, and the later sync sent them without these alerts.
            Assert.IsFalse(output.Contains("[alert] Attachment uploaded..."));
            Assert.IsFalse(output.Contains("[alert] New JournalNote uploaded..."));
        }
        #endregion
    }
}
