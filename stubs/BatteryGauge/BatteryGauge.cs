// Stand-in for the phone's battery gauge component: reads the gauge's registers as
// "Field=value" lines (BQ_Data's field names) from the file that BATTERY_GAUGE_FILE names,
// anew at each call. Compiled into CareBattery, whose IBatteryInterface is internal.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace CareBattery
{
    internal class BatteryGauge : IBatteryInterface
    {
        /// <summary>The HRESULT for a gauge that can't be found.</summary>
        internal const uint ErrorFileNotFound = 0x80070002;

        readonly string path;

        BatteryGauge(string path) { this.path = path; }

        /// <summary>Opens the gauge: status 0 and the gauge, or an error status and null.</summary>
        internal static uint Open(out IBatteryInterface gauge)
        {
            string path = Environment.GetEnvironmentVariable("BATTERY_GAUGE_FILE");
            gauge = path != null && File.Exists(path) ? new BatteryGauge(path) : null;
            return gauge != null ? 0 : ErrorFileNotFound;
        }

        public void GetSystemPowerStatus(out BQ_Data data)
        {
            object registers = new BQ_Data();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] pair = line.Split('=');
                FieldInfo field = pair.Length == 2 ? typeof(BQ_Data).GetField(pair[0].Trim()) : null;
                if (field != null)
                    field.SetValue(registers, Convert.ChangeType(pair[1].Trim(), field.FieldType, CultureInfo.InvariantCulture));
            }
            data = (BQ_Data)registers;
        }
    }
}
