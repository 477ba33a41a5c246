/*
 * Checks the dual-SIM call settings page. It covers the per-SIM sections that expand to read and
 * write one SIM's call waiting and forwarding, and the Smart Dual SIM picker, which sets
 * forwarding between the two SIMs through the phone number page. Tests describe the device in
 * lines for the shell, then check the screen, the shell's phone output of what was written to each
 * SIM and to the registry, and the Record file. Failure paths use network lines that refuse, give
 * no answer or bar one number, and follow the verdict dialog, its retries and the page's own
 * retry.
 */
using System.IO;
using PhoneApps.Tests;
using Xunit;

namespace NetworkSetting.Tests
{
    public class DualCallSettingsPageTests : NetworkSettingRun
    {
        /// <summary>
        /// Opens the page from the call settings button after a short wait; each test taps a SIM
        /// section's arrow to load that section.
        /// </summary>
        PhoneShellRun Open(string deviceLines)
        {
            PhoneShellRun shell = Start(deviceLines);
            shell.Send("tap CallSettingsButton");
            shell.Send("wait 300");
            return shell;
        }

        /// <summary>Picks a Smart Dual mode and gives both own numbers on the phone number page.</summary>
        static string PickWithNumbers(PhoneShellRun shell, int mode)
        {
            // Choosing a mode first navigates to the phone number page. SIM 1's number comes from
            // a contact (index 1) and SIM 2's is typed (index 2).
            Assert.Contains("== page /View/PhoneNumberPage.xaml", shell.Send("select SDListPicker " + mode));
            shell.Send("select PhoneNumber1Selection 1");
            shell.Send("choose Anna Virtanen");
            shell.Send("select PhoneNumber2Selection 2");
            shell.Send("type PhoneNumber2 0409876543");
            shell.Send("tap done");
            // Submitting returns to the dual page, and the wait lets the writes and the verdict
            // dialog finish before the screen is returned.
            Assert.Contains("== page /View/DualCallSettingsPage.xaml", shell.Send("tap PNSubmit"));
            return shell.Send("wait 3000");
        }

        [Fact]
        public void ASimSectionReadsAndWritesThatSimsSettings()
        {
            using (PhoneShellRun shell = Open(""))
            {
                // Expanding SIM 1 starts its reads, and with no device lines the values come from
                // the shell's default device. The page's own check of the no-answer box on reading
                // is not written to Record.
                string screen = shell.Send("tap Sim1ArrowDown");
                Assert.Contains("text[CallWaitingCtrlSIM1/CallWaitingStatus] \"Checking...\"", screen);
                screen = shell.Send("wait 1500");
                Assert.Contains("switch[CallWaitingCtrlSIM1/CallWaitingSwitch] \"\" on \"\"", screen);
                Assert.Contains("picker[ForwardWhenNoAnswerCtrlSIM1/ForwardingChoice] \"\" *+358401110001*", screen);
                Assert.Contains("check[ForwardWhenNoAnswerCtrlSIM1/EnableForwarding] [x]", screen);
                Assert.DoesNotContain("ForwardWhenNoAnswerCtrlSIM1_ForwardingEnabled", File.ReadAllText(Record));
                // SIM 2's controls stay absent until its own section is expanded.
                Assert.DoesNotContain("CallWaitingCtrlSIM2", screen);

                // Toggling changes call waiting for SIM 1 only.
                Assert.Contains("text[CallWaitingCtrlSIM1/CallWaitingStatus] \"Saving...\"", shell.Send("toggle CallWaitingCtrlSIM1/CallWaitingSwitch"));
                screen = shell.Send("wait 1000");
                Assert.Contains("phone: sim1 call waiting = off", shell.Output);
                Assert.Contains("text[CallWaitingCtrlSIM1/CallWaitingStatus] \"Off\"", screen);

                screen = shell.Send("tap Sim2ArrowDown");
                screen = shell.Send("wait 1500");
                Assert.Contains("switch[CallWaitingCtrlSIM2/CallWaitingSwitch] \"\" off \"\"", screen);
            }
        }

        [Fact]
        public void ARefusingNetworkShowsTheErrorAndThe4GDialog()
        {
            using (PhoneShellRun shell = Open("network.answers=0\ndatasim.mode=RIL_NM_E_MODE_NETWORK_LTE\n" +
                "registry=Software\\OEM\\Nokia\\NetworkSettings;HideCallSettings;0"))
            {
                shell.Send("tap Sim1ArrowDown");
                Assert.Contains("text[CallWaitingCtrlSIM1/CallWaitingStatus] \"Network error\"", shell.Send("wait 1000"));
                // The error status shows within a second, but the dialog only after the longer
                // wait.
                string screen = shell.Send("wait 9000");
                Assert.Contains("text[TextBlockTitle] \"Couldn't read the setting\"", screen);
            }
        }

        [Fact]
        public void SmartDualBetweenSimsForwardsEachSimToTheOtherAndSaysWhatWasSet()
        {
            using (PhoneShellRun shell = Open(""))
            {
                // The picker's indexes are 0 off, 1 between SIMs, 2 SIM 1 to SIM 2 and 3 SIM 2 to
                // SIM 1. Before any failure the page shows no retry button.
                Assert.Contains("picker[SDListPicker] \"Smart Dual SIM\" *off* | between SIMs | SIM 1 to SIM 2 | SIM 2 to SIM 1", shell.Screen);
                Assert.Contains("text[SmartDualInfoText] \"Forward calls between your SIMs when one can't be reached.\"", shell.Screen);
                Assert.DoesNotContain("button[ButtonRetry]", shell.Screen);
                string screen = PickWithNumbers(shell, 1);
                // Between SIMs crosses the numbers: SIM 1 forwards when unreachable to SIM 2's
                // typed number, and SIM 2 to the contact's number given for SIM 1. SIM 2's call
                // waiting is turned on, the registry flag is set to 1, and the verdict dialog
                // lists the result.
                Assert.Contains("phone: registry Software\\OEM\\Nokia\\NetworkPlus\\SmartDualSIM = 1", shell.Output);
                Assert.Contains("phone: sim1 forwarding unreachable = 0409876543", shell.Output);
                Assert.Contains("phone: sim2 forwarding unreachable = +358401234567", shell.Output);
                Assert.Contains("phone: sim2 call waiting = on", shell.Output);
                Assert.Contains("text[FinalSDVerdict] \"Smart Dual SIM\"", screen);
                Assert.Contains("text[CFUnreachableSIM1Status] \"On\"", screen);
                Assert.Contains("button[ButtonOkSingle] \"ok\"", screen);

                // Switching back to off clears both unreachable forwards and sets the flag to 0.
                shell.Send("tap ok");
                shell.Send("select SDListPicker 0");
                shell.Send("wait 3000");
                Assert.Contains("phone: sim1 forwarding unreachable = off", shell.Output);
                Assert.Contains("phone: sim2 forwarding unreachable = off", shell.Output);
                Assert.Contains("phone: registry Software\\OEM\\Nokia\\NetworkPlus\\SmartDualSIM = 0", shell.Output);
            }
        }

        [Fact]
        public void OneWaySmartDualClearsForwardAllAndSetsOnlyWhatTheModeNeeds()
        {
            using (PhoneShellRun shell = Open("sim1.forward.all=+358405550000"))
            {
                // Mode 2 clears SIM 1's preset forward all and sets only SIM 1's unreachable
                // forward and SIM 2's call waiting.
                PickWithNumbers(shell, 2);
                Assert.Contains("phone: sim1 forwarding all = off", shell.Output);
                Assert.Contains("phone: sim1 forwarding unreachable = 0409876543", shell.Output);
                Assert.Contains("phone: sim2 call waiting = on", shell.Output);
                Assert.DoesNotContain("phone: sim2 forwarding unreachable =", shell.Output);
            }
        }

        [Fact]
        public void AFailedSettingOffersRetryThreeTimesThenOnlyOkAndThePageKeepsItsRetry()
        {
            using (PhoneShellRun shell = Open("network.barred=0409876543"))
            {
                // The network bars SIM 2's typed number, so SIM 1's forward fails and the verdict
                // reports an error.
                string screen = PickWithNumbers(shell, 1);
                Assert.Contains("text[FinalSDVerdict] \"Dual SIM error\"", screen);
                Assert.Contains("text[CFUnreachableSIM1Status] \"Not set\"", screen);
                // The dialog offers retry on each of its first three showings, and after the third
                // retry only ok remains. The two leading spaces keep the match on the dialog's
                // retry, apart from the page's own retry button that is asserted after ok.
                for (int retry = 0; retry < 3; retry++)
                {
                    Assert.Contains("  button[ButtonRetry] \"retry\"", screen);
                    shell.Send("tap ButtonRetry");
                    screen = shell.Send("wait 3000");
                }
                Assert.Contains("button[ButtonOkSingle] \"ok\"", screen);
                Assert.DoesNotContain("  button[ButtonRetry]", screen);

                screen = shell.Send("tap ok");
                Assert.Contains("text[SmartDualInfoText] \"Forwarding couldn't be set.\"", screen);
                Assert.Contains("button[ButtonRetry] \"retry\"", screen);

                // A number that the network takes, then the page's retry.
                shell.Send("tap Sim2ArrowDown");
                shell.Send("wait 1500");
                shell.Send("select PhoneNumber2Selection 2");
                shell.Send("type PhoneNumber2 0401112222");
                shell.Send("tap done");
                // The page's retry uses the number now given for SIM 2, which the network accepts.
                // Success restores the info text and removes the button.
                shell.Send("tap ButtonRetry");
                screen = shell.Send("wait 3000");
                Assert.Contains("phone: sim1 forwarding unreachable = 0401112222", shell.Output);
                Assert.Contains("text[SmartDualInfoText] \"Forward calls between your SIMs when one can't be reached.\"", screen);
                Assert.DoesNotContain("button[ButtonRetry]", screen);
            }
        }

        [Fact]
        public void AFailedRemovalSaysSoAndItsRetryRemovesTheRest()
        {
            // Both SIMs forward to each other with the flag on, and three refusals make the
            // removal fail. The ok of its dialog leads to the page-level message and retry.
            using (PhoneShellRun shell = Open("registry=Software\\OEM\\Nokia\\NetworkPlus;SmartDualSIM;1\n" +
                "sim1.forward.unreachable=+358409876543\nsim2.forward.unreachable=+358401234567\nnetwork.refusals=3"))
            {
                shell.Send("select SDListPicker 0");
                shell.Send("wait 3000");
                string screen = shell.Send("tap ok");
                Assert.Contains("text[SmartDualInfoText] \"Old forwarding couldn't be removed.\"", screen);
                Assert.Contains("button[ButtonRetry] \"retry\"", screen);

                // The page's retry carries the removal on, and SIM 1's call waiting is written
                // off.
                shell.Send("tap ButtonRetry");
                screen = shell.Send("wait 3000");
                Assert.Contains("phone: sim1 call waiting = off", shell.Output);
                Assert.Contains("text[SmartDualInfoText] \"Forward calls between your SIMs when one can't be reached.\"", screen);
                Assert.DoesNotContain("button[ButtonRetry]", screen);
            }
        }

        [Fact]
        public void AFailedPreparationRevertsToThePreviousChoice()
        {
            // With no network answers the preparation fails. The notes show the message, the
            // picker returns to off, and the registry write of 0 appears on the screen.
            using (PhoneShellRun shell = Open("network.answers=0"))
            {
                string screen = PickWithNumbers(shell, 2);
                Assert.Contains("text[TextBlockNotes] \"Smart Dual SIM couldn't be prepared.\"", screen);
                Assert.Contains("picker[SDListPicker] \"Smart Dual SIM\" *off*", screen);
                Assert.Contains("phone: registry Software\\OEM\\Nokia\\NetworkPlus\\SmartDualSIM = 0", screen);
            }
        }

        [Fact]
        public void OwnNumbersAreKeptForTheNextVisitAndCancelRestoresThem()
        {
            using (PhoneShellRun shell = Open(""))
            {
                // A contact chosen for SIM 1's number is still shown after the page is left and
                // reopened.
                shell.Send("tap Sim1ArrowDown");
                shell.Send("wait 1500");
                shell.Send("select PhoneNumber1Selection 1");
                Assert.Contains("picker[PhoneNumber1Selection] \"Phone number\" *Anna Virtanen*", shell.Send("choose Anna Virtanen"));
                shell.Send("back");
                shell.Send("tap CallSettingsButton");
                shell.Send("tap Sim1ArrowDown");
                Assert.Contains("picker[PhoneNumber1Selection] \"Phone number\" *Anna Virtanen*", shell.Send("wait 1500"));

                // Choosing mode 2 opens the phone number page with SIM 1's number already filled
                // in. A typed number replaces it, and cancel puts the contact back.
                shell.Send("select SDListPicker 2");
                shell.Send("select PhoneNumber1Selection 2");
                shell.Send("type PhoneNumber1 0401112222");
                Assert.Contains("picker[PhoneNumber1Selection] \"Work\" *0401112222*", shell.Send("tap done"));
                Assert.Contains("picker[PhoneNumber1Selection] \"Work\" *Anna Virtanen*", shell.Send("tap PNCancel"));
            }
        }

        [Fact]
        public void AChangedSimPromptsAndClearsWhatSmartDualLeftOnTheOtherSim()
        {
            // A stored ICCID1 together with Smart Dual on makes the app open with the SIM changed
            // dialog. Its ok opens the dual page with id=SIMChanged, which clears SIM 2's
            // unreachable forward and sets the flag to 0.
            using (PhoneShellRun shell = Start("registry=Software\\OEM\\Nokia\\NetworkPlus;ICCID1;89358099999999999999\n" +
                "registry=Software\\OEM\\Nokia\\NetworkPlus;SmartDualSIM;1\nsim2.forward.unreachable=+358401110001"))
            {
                Assert.Contains("text[TextBlockTitle] \"SIM changed\"", shell.Screen);
                Assert.Contains("== page /View/DualCallSettingsPage.xaml?id=SIMChanged", shell.Send("tap ok"));
                shell.Send("wait 2500");
                Assert.Contains("phone: sim2 forwarding unreachable = off", shell.Output);
                Assert.Contains("phone: registry Software\\OEM\\Nokia\\NetworkPlus\\SmartDualSIM = 0", shell.Output);
            }
        }

        [Fact]
        public void RemovingSim1TurnsTheSmartDualPickerOff()
        {
            // SIM 1 is removed after 1500. The picker is enabled at first, with the trailing
            // newline proving nothing follows it, and disabled after the wait.
            using (PhoneShellRun shell = Open("sim1.removedafter=1500"))
            {
                Assert.Contains("picker[SDListPicker] \"Smart Dual SIM\" *off* | between SIMs | SIM 1 to SIM 2 | SIM 2 to SIM 1\n", shell.Screen.Replace("\r", ""));
                Assert.Contains("picker[SDListPicker] \"Smart Dual SIM\" *off* | between SIMs | SIM 1 to SIM 2 | SIM 2 to SIM 1 (disabled)", shell.Send("wait 1500"));
            }
        }

        [Fact]
        public void PinAndLinksReachThePhone()
        {
            using (PhoneShellRun shell = Open(""))
            {
                // Pinning creates a tile that reopens the page with id=SmartDualSIMSettings, with
                // the feature name on both sides and off on its back. Learn more opens the
                // browser, and additional settings opens the cellular settings.
                Assert.Contains("phone: pinned tile /View/DualCallSettingsPage.xaml?id=SmartDualSIMSettings \"Smart Dual SIM\" back \"Smart Dual SIM\" \"off\"", shell.Send("tap pin to start"));
                Assert.Contains("phone: browser http://terms.example/privacy/services/terms/service", shell.Send("tap learn more"));
                Assert.Contains("phone: launched ms-settings-cellular:", shell.Send("tap additional settings"));
            }
        }
    }
}
