/*
 * Drives the main network settings page through the phone shell and checks what each control shows
 * on screen and what it writes to the phone. Each test seeds the simulated phone with a settings
 * string: newline-separated key=value pairs, where registry entries take the form path;name;value.
 * Covered areas are the Use only 3G switch, SMS encoding, femtocell search, the voice call
 * counter, pinning, SIM information and call settings. Popups are dismissed with a tap before the
 * next action, and femtocell and SIM removal timings are driven by explicit wait commands.
 */
using PhoneApps.Tests;
using Xunit;

namespace NetworkSetting.Tests
{
    public class MainPageTests : NetworkSettingRun
    {
        /// <summary>
        /// Registry key that holds DisableSystemTypeSupport, which the 3G switch backs up and
        /// rewrites.
        /// </summary>
        const string SystemTypes = @"Software\OEM\Cellular\CellularAPI";

        [Fact]
        public void UseOnly3GBacksUpAndMasksTheSystemTypesAndAsksForARestart()
        {
            // Seeds DisableSystemTypeSupport with 31, the starting value the switch must later
            // restore.
            using (PhoneShellRun shell = Start(@"registry=" + SystemTypes + ";DisableSystemTypeSupport;31"))
            {
                Assert.Contains("switch[Force3GSwitch] \"Use only 3G\" off \"Off\"", shell.Screen);
                // Turning the switch on from 31 is expected to store 28 as the backup, write 23 to
                // the live value and set SwitchForce3G to 1, then show the restart popup.
                string screen = shell.Send("toggle Force3GSwitch");
                Assert.Contains("phone: registry Software\\OEM\\Nokia\\NetworkSettings\\SystemTypeBackup = 28", screen);
                Assert.Contains("phone: registry " + SystemTypes + "\\DisableSystemTypeSupport = 23", screen);
                Assert.Contains("phone: registry Software\\OEM\\Nokia\\NetworkSettings\\SwitchForce3G = 1", screen);
                Assert.Contains("text[TextBlockTitle] \"Restart needed\"", screen);
                Assert.Contains("switch[Force3GSwitch] \"Use only 3G\" on \"On\"", screen);

                // The restart popup is dismissed first so that the next toggle reaches the switch.
                shell.Send("tap ok");
                // Turning the switch off writes the original 31 back and clears SwitchForce3G, so
                // a full on-off cycle leaves the system value unchanged.
                screen = shell.Send("toggle Force3GSwitch");
                Assert.Contains("phone: registry " + SystemTypes + "\\DisableSystemTypeSupport = 31", screen);
                Assert.Contains("phone: registry Software\\OEM\\Nokia\\NetworkSettings\\SwitchForce3G = 0", screen);
                Assert.Contains("switch[Force3GSwitch] \"Use only 3G\" off \"Off\"", screen);
            }
        }

        [Fact]
        public void UseOnly3GIsHiddenUnlessTheRegistryShowsIt()
        {
            // HideForce3G set to 1 removes the switch from the page entirely.
            using (PhoneShellRun shell = Start(@"registry=Software\OEM\Nokia\NetworkSettings;HideForce3G;1"))
                Assert.DoesNotContain("Force3GSwitch", shell.Screen);
        }

        [Fact]
        public void PickingAnEncodingWritesItAndAsksForARestart()
        {
            using (PhoneShellRun shell = Start(""))
            {
                // The asterisks mark the selected entry, so Full is the default when nothing is
                // seeded.
                Assert.Contains("picker[SMSEncodingListPicker] \"\" *Full* | Reduced | Turkish", shell.Screen);
                // The index is zero-based, so 2 picks Turkish, and the test expects the encoding
                // value written for it to be 4.
                string screen = shell.Send("select SMSEncodingListPicker 2");
                Assert.Contains("phone: sms encoding = 4", screen);
                Assert.Contains("text[TextBlockNotes] \"Restart your phone for the change to take effect.\"", screen);
            }
        }

        [Fact]
        public void AnEncodingOutsideTheListFallsBackToReducedWithTheRevertPrompt()
        {
            // Seeds an SMS mode of 2, which none of the three picker entries maps to.
            using (PhoneShellRun shell = Start("sms.mode=2"))
            {
                Assert.Contains("picker[SMSEncodingListPicker] \"\" Full | *Reduced* | Turkish", shell.Screen);
                Assert.Contains("The SMS encoding was set back to Reduced.", shell.Screen);
                // Checked against Output, which holds every line printed since start, so the write
                // is found even if it came before the latest screen.
                Assert.Contains("phone: sms encoding = 1", shell.Output);
            }
        }

        [Fact]
        public void AHiddenEncodingPanelShowsNoPicker()
        {
            using (PhoneShellRun shell = Start(@"registry=Software\OEM\Nokia\NetworkSettings;HideSMSEncoding;1"))
                Assert.DoesNotContain("SMSEncodingListPicker", shell.Screen);
        }

        [Fact]
        public void AFemtocellSearchThatCampsEndsConnected()
        {
            // The search is set to succeed after 1500 ms. While it runs, the tray shows progress
            // and the search button is disabled.
            using (PhoneShellRun shell = Start("femtocell=camped\nfemtocell.searchtime=1500"))
            {
                string screen = shell.Send("tap search");
                Assert.Contains("tray progress \"Searching for MicroCell...\"", screen);
                Assert.Contains("button[FemtoCellSearchButton] \"search\" (disabled)", screen);
                // Waiting 2600 ms goes past the search time, so the result popup is up and the
                // tray progress is gone.
                screen = shell.Send("wait 2600");
                Assert.Contains("text[TextBlockTitle] \"Connected\"", screen);
                Assert.DoesNotContain("tray progress", screen);
            }
        }

        [Fact]
        public void AFailedFemtocellSearchOffersRetryAndCancel()
        {
            using (PhoneShellRun shell = Start("femtocell=failed\nfemtocell.searchtime=1000"))
            {
                shell.Send("tap search");
                string screen = shell.Send("wait 3200");
                Assert.Contains("text[TextBlockTitle] \"Not connected\"", screen);
                // Retry starts a fresh search with progress shown again, before the second failure
                // is dismissed with Cancel.
                screen = shell.Send("tap Retry");
                Assert.Contains("phone: femtocell search started", screen);
                Assert.Contains("tray progress \"Searching for MicroCell...\"", screen);
                shell.Send("wait 3200");
                screen = shell.Send("tap Cancel");
                Assert.DoesNotContain("popup:", screen);
                // The carriage returns are removed because the screen text uses platform line
                // endings. A newline right after "search" proves that no disabled marker follows,
                // so the button is usable again.
                Assert.Contains("button[FemtoCellSearchButton] \"search\"\n", screen.Replace("\r", ""));
            }
        }

        [Fact]
        public void ALongFemtocellSearchAlternatesItsText()
        {
            // A 20000 ms search is still running at 11500 ms, when the tray text has switched to
            // its alternate wording.
            using (PhoneShellRun shell = Start("femtocell=failed\nfemtocell.searchtime=20000"))
            {
                shell.Send("tap search");
                Assert.Contains("tray progress \"Still searching...\"", shell.Send("wait 11500"));
            }
        }

        [Fact]
        public void TheVoiceCallCounterShowsTheRegistryCounterInHours()
        {
            using (PhoneShellRun shell = Start(""))
                Assert.Contains("text[VoiceCallCounterInfoText] \"25:01:01\"", shell.Screen);
            // Enabled set to 0 under lifetimecounter hides the counter row.
            using (PhoneShellRun shell = Start(@"registry=Software\OEM\Nokia\lifetimecounter;Enabled;0"))
                Assert.DoesNotContain("VoiceCallCounter", shell.Screen);
        }

        [Fact]
        public void PinningCreatesTheTileAndDisablesPinOnTheNextVisit()
        {
            using (PhoneShellRun shell = Start(""))
            {
                string screen = shell.Send("tap pin to start");
                // The tile points back to the main page with id NetworkSetting and is titled
                // network+.
                Assert.Contains("phone: pinned tile /View/MainPage.xaml?id=NetworkSetting \"network+\"", screen);
                shell.Send("tap operator info");
                // Returning from operator info makes the page re-check the tile, so the pin button
                // comes back disabled.
                screen = shell.Send("back");
                Assert.Contains("appbar button \"pin to start\" (disabled)", screen);
            }
        }

        [Fact]
        public void SimInformationOpensTheInsertedUnlockedSims()
        {
            // SIM 2 is locked and SIM 1 is removed 1500 ms into the run, so each SIM item tests a
            // different reason for staying on or leaving a page.
            using (PhoneShellRun shell = Start("sim2.lock=1\nsim1.removedafter=1500"))
            {
                string screen = shell.Send("tap operator info");
                Assert.Contains("text[Sim1Info] \"Work\"", screen);
                Assert.Contains("text[Sim2Info] \"Telia\"", screen);
                // Tapping the locked SIM 2 leaves the user on the SIM list.
                Assert.Contains("== page /View/MainSIMPage.xaml", shell.Send("tap SIM2Item"));
                screen = shell.Send("tap SIM1Item");
                Assert.Contains("== page /View/Sim1Page.xaml", screen);
                Assert.Contains("text[SimTitle] \"Work\"", screen);
                Assert.Contains("text[ProfLang] \"Profile language: en\"", screen);
                // Once SIM 1 is removed, its page closes by itself and the list shows it as not
                // inserted.
                screen = shell.Send("wait 1500");
                Assert.Contains("== page /View/MainSIMPage.xaml", screen);
                Assert.Contains("text[Sim1Info] \"not inserted\"", screen);
            }
        }

        [Fact]
        public void ASmartDualSimRemovedAfterAVisitElsewhereIsPrompted()
        {
            // Smart dual SIM is switched on in the registry, and SIM 2 is removed after 2000 ms.
            using (PhoneShellRun shell = Start("registry=Software\\OEM\\Nokia\\NetworkPlus;SmartDualSIM;1\nsim2.removedafter=2000"))
            {
                shell.Send("tap operator info");
                // Coming back early, before the removal, shows no popup; the SIM removed prompt
                // appears only once the wait passes the removal time.
                Assert.DoesNotContain("popup:", shell.Send("back"));
                Assert.Contains("text[TextBlockTitle] \"SIM removed\"", shell.Send("wait 2000"));
            }
        }

        [Fact]
        public void CallSettingsOpenTheSingleOrDualSimPage()
        {
            // With default settings the call settings button opens the dual SIM page.
            using (PhoneShellRun shell = Start(""))
                Assert.Contains("== page /View/DualCallSettingsPage.xaml", shell.Send("tap CallSettingsButton"));
            // With a single active SIM seeded and HideCallSettings at 0, the same button opens the
            // single SIM call settings page.
            using (PhoneShellRun shell = Start("sim1.inserted=1\nsim1.state=Active\nsim1.iccid=8935801\nregistry=Software\\OEM\\Nokia\\NetworkSettings;HideCallSettings;0", false))
                Assert.Contains("== page /View/CallSettingsPage.xaml", shell.Send("tap CallSettingsButton"));
        }
    }
}
