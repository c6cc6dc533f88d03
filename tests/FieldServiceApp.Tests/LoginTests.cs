/*
 * Checks the Login screen of a fresh device and what it keeps between starts. Each Run on the same
 * device path starts the app again, so a value stored by one run shows up in the next; Run with no
 * commands only renders the start screen.
 */
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using static FieldServiceApp.Tests.AppRun;

namespace FieldServiceApp.Tests
{
    /// <summary>Start, the Login screen and its settings (issue: build, stand-ins and start).</summary>
    [TestClass]
    public class LoginTests
    {
        [TestMethod]
        public void StartShowsTheLoginScreen()
        {
            var screen = Run(NewDevice());

            StringAssert.Contains(screen, "Login\n");
            foreach (var part in new[] { "(Company Code...)", "(Username....)", "(Password...)", "Remember password", "Auto Login", "\"Login\"", "Terms And Conditions" })
                StringAssert.Contains(screen, part);
        }

        [TestMethod]
        public void TypedValuesAndBoxesAreKeptForTheNextStart()
        {
            var device = NewDevice();
            // Nothing is submitted here; whatever the second run shows must have been stored
            // locally.
            Run(device, "type Company devcode", "type Username scarter", "type Password secret1", "toggle Remember password", "toggle Auto Login");

            // The eye is tapped so the password shows in clear text instead of masked.
            var screen = Last(Run(device, "tap ShowPassword"));

            StringAssert.Contains(screen, "\"DEVCODE\"");   // the company code is kept upper case
            StringAssert.Contains(screen, "\"scarter\"");
            StringAssert.Contains(screen, "\"secret1\"");
            // Both boxes were toggled once, so exactly two CheckBox lines must show [x].
            Assert.AreEqual(2, screen.Split('\n').Count(l => l.Contains("CheckBox \"[x]\"")));
        }

        [TestMethod]
        public void PasswordIsForgottenWithoutRememberPassword()
        {
            var device = NewDevice();
            Run(device, "type Username scarter", "type Password secret1");

            // Without Remember password the username survives the restart, but the password field
            // shows only its placeholder.
            var screen = Run(device);

            StringAssert.Contains(screen, "\"scarter\"");
            StringAssert.Contains(screen, "(Password...)");
        }

        [TestMethod]
        public void TheEyeShowsAndHidesThePassword()
        {
            var output = Run(NewDevice(), "type Password secret1", "tap ShowPassword");
            // Only the output before the eye tap is checked for the mask: seven asterisks for the
            // seven typed characters.
            var typed = output.Substring(0, output.IndexOf("> tap ShowPassword"));

            StringAssert.Contains(typed, "\"*******\"");
            StringAssert.Contains(Last(output), "\"secret1\"");
        }
    }
}
