/*
 * Checks the single-SIM call settings page. Each test describes a device with one active SIM, a
 * contact and a registry value, opens the page from its button, and asserts on the screen, the
 * shell's phone output and the Record file. HideCallSettings decides which panels exist, and
 * network lines make reads go unanswered or be refused so the retry and error paths are reached.
 */
using System.IO;
using PhoneApps.Tests;
using Xunit;

namespace NetworkSetting.Tests
{
    public class CallSettingsPageTests : NetworkSettingRun
    {
        /// <summary>
        /// One inserted, active SIM with call waiting on, plus one contact with a mobile number for
        /// the forwarding tests to pick.
        /// </summary>
        const string OneSim = "sim1.inserted=1\nsim1.state=Active\nsim1.iccid=8935801\nsim1.spn=Elisa\nsim1.waiting=1\n" +
            "contact=Anna Virtanen;+358401234567;Mobile\n";
        /// <summary>
        /// Registry path and value name with a trailing separator; callers append the value itself.
        /// </summary>
        const string Hide = "registry=Software\\OEM\\Nokia\\NetworkSettings;HideCallSettings;";

        /// <summary>
        /// Opens the call settings page and waits for the first reads of the panels to finish, so
        /// callers can assert on shell.Screen straight away.
        /// </summary>
        PhoneShellRun Open(string deviceLines)
        {
            PhoneShellRun shell = Start(OneSim + deviceLines, false);
            shell.Send("tap CallSettingsButton");
            shell.Send("wait 1200");
            return shell;
        }

        [Fact]
        public void HideCallSettingsChoosesThePanels()
        {
            // Value 2 shows call waiting and forwarding, 0 shows call waiting only, and 1 removes
            // the call settings button from the start page.
            using (PhoneShellRun shell = Open(Hide + "2"))
            {
                Assert.Contains("CallWaitingCtrl/CallWaitingSwitch", shell.Screen);
                Assert.Contains("ForwardAllCallsCtrl/EnableForwarding", shell.Screen);
            }
            using (PhoneShellRun shell = Open(Hide + "0"))
            {
                Assert.Contains("CallWaitingCtrl/CallWaitingSwitch", shell.Screen);
                Assert.DoesNotContain("ForwardAllCallsCtrl", shell.Screen);
            }
            using (PhoneShellRun shell = Start(OneSim + Hide + "1", false))
                Assert.DoesNotContain("CallSettingsButton", shell.Screen);
        }

        [Fact]
        public void CallWaitingIsReadAndWritten()
        {
            using (PhoneShellRun shell = Start(OneSim + Hide + "0", false))
            {
                string screen = shell.Send("tap CallSettingsButton");
                // The status reads Checking... as soon as the page opens, and the switch reflects
                // waiting=1 as on once the read completes. Toggling it passes through Saving...
                // before the status reads Off.
                Assert.Contains("text[CallWaitingCtrl/CallWaitingStatus] \"Checking...\"", screen);
                screen = shell.Send("wait 600");
                Assert.Contains("switch[CallWaitingCtrl/CallWaitingSwitch] \"\" on \"\"", screen);
                Assert.Contains("text[CallWaitingCtrl/CallWaitingStatus] \"On\"", screen);
                screen = shell.Send("toggle CallWaitingCtrl/CallWaitingSwitch");
                Assert.Contains("text[CallWaitingCtrl/CallWaitingStatus] \"Saving...\"", screen);
                screen = shell.Send("wait 800");
                Assert.Contains("switch[CallWaitingCtrl/CallWaitingSwitch] \"\" off \"\"", screen);
                Assert.Contains("text[CallWaitingCtrl/CallWaitingStatus] \"Off\"", screen);
            }
        }

        [Fact]
        public void ARefusingNetworkShowsTheErrorAfterThreeTriesAndThe4GDialog()
        {
            // With network.answers=0 no read is ever answered, and the data SIM is in LTE mode.
            // The status shows the error and the switch stays disabled while no dialog has
            // appeared yet.
            using (PhoneShellRun shell = Open(Hide + "0\nnetwork.answers=0\ndatasim.mode=RIL_NM_E_MODE_NETWORK_LTE"))
            {
                Assert.Contains("text[CallWaitingCtrl/CallWaitingStatus] \"Network error\"", shell.Screen);
                Assert.Contains("switch[CallWaitingCtrl/CallWaitingSwitch] \"\" off \"\" (disabled)", shell.Screen);
                Assert.DoesNotContain("popup:", shell.Screen);
                // The dialog appears only after a further wait, and its use only 3G link opens the
                // cellular settings.
                string screen = shell.Send("wait 8000");
                Assert.Contains("text[TextBlockTitle] \"Couldn't read the setting\"", screen);
                Assert.Contains("Turn on [use only 3G] and try again.", screen);
                Assert.Contains("phone: launched ms-settings-cellular:", shell.Send("tap use only 3G"));
            }
        }

        [Fact]
        public void ANetworkThatAnswersOnTheThirdTryShowsTheValue()
        {
            // After two refusals the network answers, so the value is shown once the retries are
            // done and no error dialog is raised.
            using (PhoneShellRun shell = Open(Hide + "0\nnetwork.refusals=2\ndatasim.mode=RIL_NM_E_MODE_NETWORK_LTE"))
            {
                string screen = shell.Send("wait 6500");
                Assert.Contains("text[CallWaitingCtrl/CallWaitingStatus] \"On\"", screen);
                Assert.DoesNotContain("popup:", screen);
            }
        }

        [Fact]
        public void AContactsNumberForwardsAllCallsAndCollapsesTheOthers()
        {
            // A preset busy forward shows its number in the busy picker, while forward all starts
            // at the select placeholder.
            using (PhoneShellRun shell = Open(Hide + "2\nsim1.forward.busy=+358409998888"))
            {
                Assert.Contains("picker[ForwardAllCallsCtrl/ForwardingChoice] \"\" *select* | Select contact | Enter number", shell.Screen);
                Assert.Contains("picker[ForwardWhenBusyCtrl/ForwardingChoice] \"\" *+358409998888* | Select contact | Enter number", shell.Screen);
                // Index 1 opens the phone number chooser. Picking a contact fills the picker but
                // leaves the box unchecked, and the trailing newline proves nothing follows the
                // label.
                Assert.Contains("chooser phone number open", shell.Send("select ForwardAllCallsCtrl/ForwardingChoice 1"));
                string screen = shell.Send("choose Anna Virtanen");
                Assert.Contains("picker[ForwardAllCallsCtrl/ForwardingChoice] \"\" *Anna Virtanen*", screen);
                Assert.Contains("check[ForwardAllCallsCtrl/EnableForwarding] [ ] \"Forward all calls\"\n", screen.Replace("\r", ""));

                // Turning the box on writes the contact's number, not the name, for SIM 1, and
                // hides the busy panel once forward all is set.
                Assert.Contains("text[ForwardAllCallsCtrl/StatusInfoText] \"Saving...\"", shell.Send("toggle ForwardAllCallsCtrl/EnableForwarding"));
                screen = shell.Send("wait 800");
                Assert.Contains("phone: sim1 forwarding all = +358401234567", shell.Output);
                Assert.Contains("check[ForwardAllCallsCtrl/EnableForwarding] [x] \"Forward all calls\"", screen);
                Assert.DoesNotContain("ForwardWhenBusyCtrl/ForwardingChoice", screen);
                // Only the user's turn of a box is reported, not the page's own on reading or collapsing.
                Assert.Contains("ForwardAllCallsCtrl_ForwardingEnabled", File.ReadAllText(Record));
                Assert.DoesNotContain("ForwardWhenBusyCtrl_Forwarding", File.ReadAllText(Record));

                // Turning it off writes off, keeps the chosen contact in the picker and brings the
                // busy panel back.
                shell.Send("toggle ForwardAllCallsCtrl/EnableForwarding");
                screen = shell.Send("wait 2500");
                Assert.Contains("phone: sim1 forwarding all = off", shell.Output);
                Assert.Contains("check[ForwardAllCallsCtrl/EnableForwarding] [ ] \"Forward all calls\"", screen);
                Assert.Contains("picker[ForwardAllCallsCtrl/ForwardingChoice] \"\" *Anna Virtanen*", screen);
                Assert.Contains("picker[ForwardWhenBusyCtrl/ForwardingChoice]", screen);
            }
        }

        [Fact]
        public void ATypedNumberIsForwardedToAndRememberedForTheNextVisit()
        {
            using (PhoneShellRun shell = Open(Hide + "2"))
            {
                // Index 2 turns the picker into a number box in typing mode, with a done button in
                // the app bar. The typed spaces are dropped when the number is shown.
                string screen = shell.Send("select ForwardWhenNoAnswerCtrl/ForwardingChoice 2");
                Assert.Contains("textbox[ForwardWhenNoAnswerCtrl/PhoneNumber] \"\" (typing)", screen);
                Assert.Contains("appbar button \"done\"", screen);
                shell.Send("type ForwardWhenNoAnswerCtrl/PhoneNumber 040 765 4321");
                screen = shell.Send("tap done");
                Assert.Contains("picker[ForwardWhenNoAnswerCtrl/ForwardingChoice] \"\" *0407654321*", screen);
                // The box is turned on and then off, and the page is left and reopened. The
                // unchecked box with the typed number still in its picker shows that the number
                // outlives the visit.
                shell.Send("toggle ForwardWhenNoAnswerCtrl/EnableForwarding");
                shell.Send("wait 800");
                shell.Send("toggle ForwardWhenNoAnswerCtrl/EnableForwarding");
                shell.Send("wait 800");
                shell.Send("back");
                shell.Send("tap CallSettingsButton");
                screen = shell.Send("wait 1200");
                Assert.Contains("check[ForwardWhenNoAnswerCtrl/EnableForwarding] [ ] \"When I don't answer\"\n", screen.Replace("\r", ""));
                Assert.Contains("picker[ForwardWhenNoAnswerCtrl/ForwardingChoice] \"\" *0407654321*", screen);
            }
        }
    }
}
