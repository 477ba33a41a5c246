using System;
using System.Collections.Generic;
using System.IO;
using PhoneApps.Tests;
using Xunit;

namespace NetworkSetting.Tests
{
    public class StartTests : IDisposable
    {
        readonly string device = Path.GetTempFileName();

        public void Dispose() { File.Delete(device); }

        [Fact]
        public void MainPageShowsProgressUntilTheSimDataIsRead()
        {
            string sample = Path.Combine(AppContext.BaseDirectory, "two-sim-phone.device");
            using (PhoneShellRun shell = new PhoneShellRun("NetworkSetting", new Dictionary<string, string> { { "PHONE_DEVICE_FILE", sample } }))
            {
                Assert.Contains("== page /View/MainPage.xaml", shell.Screen);
                Assert.Contains("tray progress", shell.Screen);
                string screen = shell.Send("wait 500");
                Assert.DoesNotContain("tray progress", screen);
                Assert.Contains("appbar button \"pin to start\"\n", screen.Replace("\r", ""));
                Assert.Contains("appbar menu \"operator info\"\n", screen.Replace("\r", ""));
            }
        }

        [Fact]
        public void FailedSimReadsShowTheDualSimErrorAndKeepOperatorInfoDisabled()
        {
            File.WriteAllText(device, "sim1.inserted=1\nsim1.state=Active\nsim1.iccid=8935801\nsim2.inserted=1\nsim2.state=Active\nsim2.iccid=8935802\nuicc.info=fail\nuicc.data=fail\n");
            using (PhoneShellRun shell = new PhoneShellRun("NetworkSetting", new Dictionary<string, string> { { "PHONE_DEVICE_FILE", device } }))
            {
                string screen = shell.Send("wait 500");
                Assert.Contains("text[TextBlockTitle] \"Dual SIM error\"", screen);
                screen = shell.Send("tap ok");
                Assert.DoesNotContain("popup:", screen);
                Assert.Contains("appbar menu \"operator info\" (disabled)", screen);
            }
        }
    }
}
