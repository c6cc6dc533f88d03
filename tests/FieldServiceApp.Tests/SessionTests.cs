/*
 * Drives the app through scripted commands on a new device directory and checks the printed
 * screens together with the server's token store. Each test builds a command list, usually
 * starting from Login(), runs it with Run, and asserts on the text that Last picks from the
 * output. Tests that check tokens count Store.Tokens before the run, so they look only at tokens
 * this run added. Runs can be repeated on the same device directory to see what survives a
 * restart.
 */
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using static FieldServiceApp.Tests.AppRun;

namespace FieldServiceApp.Tests
{
    /// <summary>Log in against the server stand-in, the side menu, log out and the back button.</summary>
    [TestClass]
    public class SessionTests
    {
        [TestMethod]
        public void LoginShowsTheMenuWithTheUserAndAsksForTheFirstDownload()
        {
            // Counting first lets Skip(tokens) pick out the first token this login issued,
            // whatever tokens earlier tests left in the store.
            var tokens = Store.Tokens.Count;

            var screen = Last(Run(NewDevice(), Login()));

            StringAssert.Contains(screen, "Menu\n");
            StringAssert.Contains(screen, "RootPage");
            StringAssert.Contains(screen, "\"Sam Carter\"");
            StringAssert.Contains(screen, "\"Contoso Field Services\"");
            StringAssert.Contains(screen, "[alert] New Installation/User detected...");
            Assert.AreEqual("scarter", Store.Tokens.Skip(tokens).First().User.LoginId);
        }

        [TestMethod]
        public void AWrongPasswordIsRefusedAndLoginStays()
        {
            var screen = Last(Run(NewDevice(), Login("Wrong#1")));

            StringAssert.Contains(screen, "[alert] Login failed");
            StringAssert.Contains(screen, "Terms And Conditions");
            Assert.IsFalse(screen.Contains("RootPage"));
        }

        [TestMethod]
        public void AnEmptyFieldIsNamedAndNothingIsSent()
        {
            var tokens = Store.Tokens.Count;

            // The first tap on Login has no Username and must name it. After the alert is
            // dismissed, Username is filled and Password is retyped as blank, so the second tap
            // must name the password instead.
            var output = Run(NewDevice(), "type Company " + CompanyCode, "type Password Contoso#2024", "tap Login", "answer OK", "type Username scarter", "type Password  ", "tap Login");

            StringAssert.Contains(output, "[alert] Missing Username.");
            StringAssert.Contains(Last(output), "[alert] Missing Password.");
            // An unchanged count shows that neither refused tap got a token from the server.
            Assert.AreEqual(tokens, Store.Tokens.Count);
        }

        [TestMethod]
        public void TheTermsLinkShowsThePrivacyPolicy()
        {
            var screen = Last(Run(NewDevice(), "tap Terms And Conditions"));

            StringAssert.Contains(screen, "[alert] Privacy Policy: ");
        }

        [TestMethod]
        public void ARememberedPasswordIsShownOnTheNextStart()
        {
            var device = NewDevice();
            // The remember toggle goes after the first three login commands, so it is set before
            // the rest of Login() taps Login. "answer NO" declines the first download.
            Run(device, Login().Take(3).Append("toggle Remember password").Concat(Login().Skip(3)).Append("answer NO").ToArray());

            // A second Run on the same directory starts the app again. ShowPassword reveals the
            // prefilled password so its text can be read.
            var screen = Run(device, "tap ShowPassword");

            StringAssert.Contains(Last(screen), "\"Contoso#2024\"");
            // Exactly one checked box is expected: remember password is on, the other box is not.
            Assert.AreEqual(1, Last(screen).Split('\n').Count(l => l.Contains("CheckBox \"[x]\"")));
            Assert.IsFalse(File.ReadAllText(Path.Combine(device, "preferences.json")).Contains("Contoso#2024"));   // kept in the secure storage
        }

        [TestMethod]
        public void AutoLoginLogsInAtStartUntilLogOut()
        {
            var device = Downloaded();
            Run(device, "toggle Auto Login");

            // Only the part before the first menu tap is the start-up screen of this run. With
            // auto login on, it must already show the main list.
            var output = Run(device, "tap Menu.menu.svg", "tap Log Out", "answer YES");
            var start = output.Substring(0, output.IndexOf("> tap Menu.menu.svg"));

            StringAssert.Contains(start, "RootPage");
            StringAssert.Contains(start, "MainScreenListViewCell");
            // A run with no commands prints only the start screen. After log out it is the login
            // screen again, so auto login no longer applies.
            StringAssert.Contains(Run(device), "Terms And Conditions");
        }

        [TestMethod]
        public void NoToTheFirstDownloadReturnsToLogin()
        {
            var screen = Last(Run(NewDevice(), Login().Append("answer NO").ToArray()));

            StringAssert.Contains(screen, "Login\n");
            StringAssert.Contains(screen, "Terms And Conditions");
        }

        [TestMethod]
        public void LogOutAsksLogsOutAtTheServerAndReturnsToLogin()
        {
            var device = NewDevice();
            // "answer YES" accepts the first download before the menu is opened.
            var output = Run(device, Login().Concat(new[] { "answer YES", "tap Menu.menu.svg", "tap Log Out", "answer YES" }).ToArray());

            StringAssert.Contains(output, "[alert] LOGOUT...: Are you sure you want to log out? (YES | NO)");
            StringAssert.Contains(Last(output), "Terms And Conditions");
            // The user's last token is the one this login created, and log out must have revoked
            // it.
            Assert.IsTrue(Store.Tokens.Last(t => t.User.LoginId == "scarter").Revoked);
        }

        [TestMethod]
        public void TheMenuButtonOpensTheSideMenu()
        {
            var screen = Last(Run(NewDevice(), Login().Append("answer YES").Append("tap Menu.menu.svg").ToArray()));

            StringAssert.Contains(screen, "MasterPage");
            foreach (var item in new[] { "Service Calls", "Assets", "Events", "My Profile", "Settings", "TimeSheets", "Log Out" })
                StringAssert.Contains(screen, item);
        }
    }
}
