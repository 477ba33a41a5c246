/*
 * Launches the network settings app through its various entry links and checks, from the printed
 * screens, which page or prompt each link opens. Caller ID registration links open a consent
 * prompt: accepting writes the registration to the registry, while declining writes nothing. A
 * pending service update adds a restart step, and leaving that step sends a reminder toast whose
 * link brings the prompt back. The last test compares the recorded app events against a fixed
 * sequence, so the order of launch, consent, page start and shutdown is part of what is checked.
 */
using System;
using System.IO;
using PhoneApps.Tests;
using Xunit;

namespace NetworkSetting.Tests
{
    public class LaunchTests : NetworkSettingRun
    {
        /// <summary>
        /// Registration id that is offered without any extra list setting, unlike the all-zero-tail
        /// id used in OnlyWhitelistedAppsAreOffered.
        /// </summary>
        const string Whitelisted = "112a2a52-9501-40f2-aee9-7ef585d50844";
        /// <summary>
        /// Launch link carried by the reminder toast; on its own it reopens the restart prompt, and
        /// the mapper test shows a reboot=true query being sent to the Register page.
        /// </summary>
        const string Toast = "app://62f172d1-f552-4749-871c-2afd1c95c245/_default?reboot=true&name=CallerApp";

        /// <summary>
        /// Builds a registration link with a default callstates value of 3; passing an empty tail
        /// drops callstates entirely, which AQueryWithoutNumericCallStatesIsNotOffered relies on.
        /// </summary>
        static string Register(string id, string tail = "&callstates=3") { return "lumiacalllookup:register?id=" + id + "&name=CallerApp" + tail; }

        [Fact]
        public void DualSimSettingsLinkOpensTheSmartDualSettingsAndOtherLinksTheMainPage()
        {
            // Only the dualsimsettings host reaches the dual SIM page with the
            // SmartDualSIMSettings id; any other host falls back to the main page.
            using (PhoneShellRun shell = Start("", launchUri: "nokianetworksettings://dualsimsettings"))
                Assert.Contains("== page /View/DualCallSettingsPage.xaml?id=SmartDualSIMSettings", shell.Screen);
            using (PhoneShellRun shell = Start("", launchUri: "nokianetworksettings://anything"))
                Assert.Contains("== page /View/MainPage.xaml", shell.Screen);
        }

        [Theory]
        [InlineData("lumiacalllookup:register?id=1&name=A%20B", "/View/Register.xaml?id=1&name=A B")]
        [InlineData("/View/MainPage.xaml?reboot=true&name=A", "/View/Register.xaml?reboot=true&name=A")]
        [InlineData("/View/CallSettingsPage.xaml", "/View/CallSettingsPage.xaml")]
        public void TheMapperSendsRegistrationAndRebootLinksToRegisterAndPassesOthersThrough(string uri, string mapped)
        {
            // RelativeOrAbsolute is needed because the inputs mix an absolute registration link
            // with relative page paths. The first case shows the mapper decoding the query, so %20
            // becomes a space in the mapped Register path.
            Assert.Equal(mapped, new NetworkSettingsUriMapper().MapUri(new Uri(uri, UriKind.RelativeOrAbsolute)).OriginalString);
        }

        [Fact]
        public void AcceptingWithoutAnUpdateWritesTheRegistrationAndEndsTheApp()
        {
            using (PhoneShellRun shell = Start("", launchUri: Register(Whitelisted), wait: 0))
            {
                Assert.Contains("text[TextBlockNotes] \"Allow CallerApp to identify your callers?\"", shell.Screen);
                // No restart is pending while the question is open, so leaving sends no reminder.
                Assert.DoesNotContain("phone: toast", shell.Send("deactivate"));
                // Reactivating leaves the same question on screen, so the prompt is not reset by a
                // deactivate and activate pair.
                Assert.Contains("text[TextBlockNotes] \"Allow CallerApp to identify your callers?\"", shell.Send("activate"));
                string screen = shell.Send("tap accept");
                // Accepting writes both values under a key named by the id: Name from the name
                // query and CallStates 3 from the default tail, then the app closes.
                Assert.Contains("phone: registry Software\\OEM\\Nokia\\CallerID\\" + Whitelisted + "\\Name = CallerApp", screen);
                Assert.Contains("phone: registry Software\\OEM\\Nokia\\CallerID\\" + Whitelisted + "\\CallStates = 3", screen);
                Assert.Contains("== app closed", screen);
            }
        }

        [Fact]
        public void AnUpdateAsksForARestartThatOpensTheRebootPage()
        {
            // With an update pending, accepting first applies the update and then asks for a
            // restart instead of closing.
            using (PhoneShellRun shell = Start("service.update=pending", launchUri: Register(Whitelisted), wait: 0))
            {
                string screen = shell.Send("tap accept");
                Assert.Contains("phone: service update applied", screen);
                Assert.Contains("text[TextBlockNotes] \"To finish setting up CallerApp, your phone needs to restart.\"", screen);
                screen = shell.Send("tap ok");
                Assert.Contains("phone: phone restart for service update", screen);
                Assert.Contains("== page /View/RebootPage.xaml", screen);
                // Going back from the reboot page keeps it on screen rather than returning to the
                // prompt.
                Assert.Contains("== page /View/RebootPage.xaml", shell.Send("back"));
            }
        }

        [Fact]
        public void RestartingLaterOrLeavingSendsAReminderToastThatBringsThePromptBack()
        {
            foreach (string leave in new[] { "tap cancel", "deactivate" })
                using (PhoneShellRun shell = Start("service.update=pending", launchUri: Register(Whitelisted), wait: 0))
                {
                    shell.Send("tap accept");
                    string screen = shell.Send(leave);
                    Assert.Contains("phone: toast \"Restart needed\" \"Restart your phone to finish caller ID setup.\" " + Toast, screen);
                    Assert.Contains("== app closed", screen);
                }
            // A fresh launch from the toast link alone, with no update setting, goes straight to
            // the restart message.
            using (PhoneShellRun shell = Start("", launchUri: Toast, wait: 0))
                Assert.Contains("text[TextBlockNotes] \"To finish setting up CallerApp, your phone needs to restart.\"", shell.Screen);
        }

        [Fact]
        public void DecliningWritesNothing()
        {
            using (PhoneShellRun shell = Start("", launchUri: Register(Whitelisted), wait: 0))
            {
                string screen = shell.Send("tap decline");
                // No line mentions CallerID, so no registry write happened for the id.
                Assert.DoesNotContain("CallerID", screen);
                Assert.Contains("== app closed", screen);
            }
        }

        [Fact]
        public void OnlyWhitelistedAppsAreOffered()
        {
            using (PhoneShellRun shell = Start("", launchUri: Register("00000000-0000-0000-0000-000000000001"), wait: 0))
                Assert.Contains("text[TextBlockNotes] \"CallerApp isn't on the list of caller ID apps.\"", shell.Screen);
            // Adding the id through the callerid.whitelist setting turns the refusal into the
            // normal consent question.
            using (PhoneShellRun shell = Start("callerid.whitelist=00000000-0000-0000-0000-000000000001", launchUri: Register("00000000-0000-0000-0000-000000000001"), wait: 0))
                Assert.Contains("text[TextBlockNotes] \"Allow CallerApp to identify your callers?\"", shell.Screen);
        }

        [Fact]
        public void AQueryWithoutNumericCallStatesIsNotOffered()
        {
            // Without callstates, the Register page still opens but shows no popup at all.
            using (PhoneShellRun shell = Start("", launchUri: Register(Whitelisted, ""), wait: 0))
            {
                Assert.Contains("== page /View/Register.xaml", shell.Screen);
                Assert.DoesNotContain("popup:", shell.Screen);
            }
            // A non-numeric callstates value ends the run with the shell's crash line, which also
            // ends that screen read.
            using (PhoneShellRun shell = Start("", launchUri: Register(Whitelisted, "&callstates=many"), wait: 0))
                Assert.Contains("app crashed: FormatException", shell.Screen);
        }

        [Fact]
        public void GoingToTheBackgroundAndBackLeavesAndReturnsToThePageAndClosingShutsTheCellularLayer()
        {
            using (PhoneShellRun shell = Start("", wait: 300))
            {
                // Turning on Use only 3G raises a restart popup, which is dismissed with OK before
                // the app is sent to the background.
                shell.Send("toggle Force3GSwitch");
                shell.Send("tap ok");
                shell.Send("deactivate");
                shell.Send("activate");
                // Quitting must shut down both the cellular layer and the femtocell search client.
                string screen = shell.Send("quit");
                Assert.Contains("phone: cellcore shut down", screen);
                Assert.Contains("phone: femtocell search client closed", screen);
            }
            // The expected record shows that reactivation repeats instance creation, consent and
            // page initialization before activate, and that the toggle appears as a single user
            // event.
            Assert.Equal(new[] { "instance network+ 2.0", "consent ConsentResponseYes", "start AppScreen", "domain MainPage: Initialized",
                "user MainPage: Force3G_Enabled", "deactivate AppScreen", "instance network+ 2.0", "consent ConsentResponseYes", "activate AppScreen",
                "domain MainPage: Initialized", "stop AppScreen" }, File.ReadAllLines(Record));
        }
    }
}
