/*
 * Checks the main page's start-up while SIM data is being read: progress shows until the read
 * ends, and failed reads leave an error and a disabled operator info item.
 */
using PhoneApps.Tests;
using Xunit;

namespace NetworkSetting.Tests
{
    public class StartTests : NetworkSettingRun
    {
        [Fact]
        public void MainPageShowsProgressUntilTheSimDataIsRead()
        {
            // SIM data is delayed by 400 ms, so the first screen still has tray progress; after an
            // 800 ms wait it is gone.
            using (PhoneShellRun shell = Start("network.delay=400", wait: 0))
            {
                Assert.Contains("== page /View/MainPage.xaml", shell.Screen);
                Assert.Contains("tray progress", shell.Screen);
                string screen = shell.Send("wait 800");
                Assert.DoesNotContain("tray progress", screen);
                // Carriage returns are removed so that a newline directly after each label proves
                // the item has no disabled marker.
                Assert.Contains("appbar button \"pin to start\"\n", screen.Replace("\r", ""));
                Assert.Contains("appbar menu \"operator info\"\n", screen.Replace("\r", ""));
            }
        }

        [Fact]
        public void FailedSimReadsShowTheDualSimErrorAndKeepOperatorInfoDisabled()
        {
            // Both UICC reads fail, which raises the dual SIM error popup at start.
            using (PhoneShellRun shell = Start("uicc.info=fail\nuicc.data=fail\n"))
            {
                string screen = shell.Screen;
                Assert.Contains("text[TextBlockTitle] \"Dual SIM error\"", screen);
                screen = shell.Send("tap ok");
                Assert.DoesNotContain("popup:", screen);
                // Operator info stays disabled even after the popup is closed.
                Assert.Contains("appbar menu \"operator info\" (disabled)", screen);
            }
        }
    }
}
