/*
 * Drives the battery app through a shell run and feeds it readings by rewriting a temporary gauge
 * file, whose path is passed in the BATTERY_GAUGE_FILE variable. After each rewrite a test sends a
 * wait so the page picks up the new values, then asserts on the screen text the shell returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PhoneApps.Tests;
using Xunit;

namespace CareBattery.Tests
{
    public class BatteryScreenTests : IDisposable
    {
        /// <summary>
        /// Path.GetTempFileName creates the file empty. xUnit builds a new instance for each test,
        /// so every test gets its own file, which Dispose removes.
        /// </summary>
        readonly string gauge = Path.GetTempFileName();

        /// <summary>
        /// File.Delete does nothing when the file is already gone, so this still works after the
        /// missing-gauge test has deleted it.
        /// </summary>
        public void Dispose() { File.Delete(gauge); }

        PhoneShellRun Start() { return new PhoneShellRun("CareBattery", new Dictionary<string, string> { { "BATTERY_GAUGE_FILE", gauge } }); }

        [Fact]
        public void ReadingsFollowTheGaugeAndBackLeavesTheApp()
        {
            // Voltage 3850 is shown as 3.85 V. The negative current -350 is shown as 350 mA and
            // marked Discharging, and 72 percent selects the level 4 image.
            File.WriteAllText(gauge, "Voltage=3850\nAvgCurr=-350\nStateOfChg=72\n");
            using (PhoneShellRun shell = Start())
            {
                string screen = shell.Send("wait 1500");
                Assert.Contains("text[CurrentVoltage] \"3.85 V\"", screen);
                Assert.Contains("text[CurrentCurrent] \"350 mA\"", screen);
                Assert.Contains("text[ChargeStaus] \" (Discharging)\"", screen);
                Assert.Contains("text[ChargePercentage] \"Charged  72%\"", screen);
                Assert.Contains("image[ChargeImg] /CareBattery;component/qgn_charging_large4.png", screen);
                Assert.DoesNotContain("(missing)", screen);

                // A positive current of 500 switches the status to Charging, and 95 percent moves
                // the image to level 5.
                File.WriteAllText(gauge, "Voltage=3850\nAvgCurr=500\nStateOfChg=95\n");
                screen = shell.Send("wait 1500");
                Assert.Contains("text[CurrentCurrent] \"500 mA\"", screen);
                Assert.Contains("text[ChargeStaus] \" (Charging)\"", screen);
                Assert.Contains("text[ChargePercentage] \"Charged  95%\"", screen);
                Assert.Contains("qgn_charging_large5.png", screen);
                Assert.DoesNotContain("(missing)", screen);

                Assert.Contains("== app closed", shell.Send("back"));
                Assert.True(shell.HasExited(5000));
                Assert.Equal(0, shell.ExitCode);
            }
        }

        [Fact]
        public void WithoutAGaugeThePageOpensEmptyAndReadsNothing()
        {
            // With no file, the fields stay empty and no image is set, both at start and after a
            // refresh, and reading must not surface a null reference error.
            File.Delete(gauge);
            using (PhoneShellRun shell = Start())
            {
                Assert.Contains("text[CurrentVoltage] \"\"", shell.Screen);
                string screen = shell.Send("wait 1500");
                Assert.DoesNotContain("Object reference not set to an instance of an object.", screen);
                Assert.Contains("text[ChargePercentage] \"\"", screen);
                Assert.Contains("image[ChargeImg] (none)", screen);
            }
        }

        [Fact]
        public void ZeroCurrentIsDischargingAndImagesChangeAtTheirThresholds()
        {
            File.WriteAllText(gauge, "AvgCurr=0\nStateOfChg=14\n");
            using (PhoneShellRun shell = Start())
            {
                string screen = shell.Send("wait 1100");
                Assert.Contains("text[CurrentCurrent] \"0 mA\"", screen);
                Assert.Contains("text[ChargeStaus] \" (Discharging)\"", screen);
                Assert.Contains("qgn_charging_large1.png", screen);

                // Each pair is a charge percentage and the image level it expects: below 15 gives
                // level 1 (the starting 14), 15 to 39 gives level 2, 40 to 64 level 3, 65 to 89
                // level 4, and 90 or more level 5. Each edge is written with a current of 1, so
                // the last screen also shows Charging.
                int[][] edges = { new[] { 15, 2 }, new[] { 39, 2 }, new[] { 40, 3 }, new[] { 64, 3 }, new[] { 65, 4 }, new[] { 89, 4 }, new[] { 90, 5 } };
                foreach (int[] edge in edges)
                {
                    File.WriteAllText(gauge, "AvgCurr=1\nStateOfChg=" + edge[0] + "\n");
                    screen = shell.Send("wait 1100");
                    Assert.Contains("qgn_charging_large" + edge[1] + ".png", screen);
                }
                Assert.Contains("text[ChargeStaus] \" (Charging)\"", screen);
            }
        }
    }
}
