using System;
using System.Collections.Generic;
using System.IO;
using PhoneApps.Tests;

namespace NetworkSetting.Tests
{
    /// <summary>Starts NetworkSetting on the sample two-SIM phone, with device lines of the test's own after it.</summary>
    public abstract class NetworkSettingRun : IDisposable
    {
        protected readonly string Device = Path.GetTempFileName();
        protected readonly string Sample = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "two-sim-phone.device"));
        /// <summary>What the app reported to analytics.</summary>
        protected readonly string Record = Path.GetTempFileName();

        public void Dispose() { File.Delete(Device); File.Delete(Record); }

        /// <summary>The phone: the sample's lines and the given ones (a later line wins), or only the given ones.</summary>
        protected PhoneShellRun Start(string deviceLines, bool onSample = true, string launchUri = null, int wait = 400)
        {
            File.WriteAllText(Device, (onSample ? Sample + "\n" : "") + deviceLines);
            PhoneShellRun shell = new PhoneShellRun("NetworkSetting", new Dictionary<string, string> { { "PHONE_DEVICE_FILE", Device }, { "ANALYTICS_RECORD", Record } }, launchUri);
            if (wait > 0) shell.Send("wait " + wait);
            return shell;
        }
    }
}
