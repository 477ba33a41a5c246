// Stand-in for the phone's cellular hardware and network: one phone with up to two SIM slots,
// read from the device file that PHONE_DEVICE_FILE names. What the apps write (registry values,
// call waiting, call forwarding) is kept in memory and read back for the rest of the run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Cellular
{
    /// <summary>One SIM slot: the card's identity and the network's call settings for it.</summary>
    public class SimSlot
    {
        /// <summary>Sets call waiting as the network keeps it, and notes the change.</summary>
        public void SetWaiting(bool on)
        {
            Waiting = on;
            Device.Log("sim" + Number + " call waiting = " + (on ? "on" : "off"));
        }

        /// <summary>Sets a reason's forwarding number ("" is off) as the network keeps it, and notes the change.</summary>
        public void SetForwarding(string reason, string number)
        {
            Forwarding[reason] = number;
            Device.Log("sim" + Number + " forwarding " + reason + " = " + (number == "" ? "off" : number));
        }

        public int Number;
        public bool Inserted;
        public string State = "Inactive";
        public string Iccid = "", Imsi = "", Mcc = "", Mnc = "", Spn = "", Pnn = "", Gid1 = "", Name = "", Language = "";
        public int Lock;
        /// <summary>Milliseconds after initialisation at which the card leaves the slot; 0 is never.</summary>
        public int RemovedAfter;
        public bool Waiting;
        /// <summary>Forwarding numbers by reason: all, noreply, busy, unreachable; "" is off.</summary>
        public readonly Dictionary<string, string> Forwarding = new Dictionary<string, string>
        {
            { "all", "" }, { "noreply", "" }, { "busy", "" }, { "unreachable", "" }
        };
    }

    public static class Device
    {
        static readonly object gate = new object();
        static bool loaded;

        public static readonly List<SimSlot> Slots = new List<SimSlot>();
        /// <summary>Registry values by "key\name": ints or strings.</summary>
        public static readonly Dictionary<string, object> Registry = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public static readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
        public static readonly List<KeyValuePair<string, string>> Contacts = new List<KeyValuePair<string, string>>();
        public static readonly List<string> Record = new List<string>();

        /// <summary>Reads the device file once; with none, the phone has one empty slot.</summary>
        public static void Load()
        {
            lock (gate)
            {
                if (loaded) return;
                loaded = true;
                string path = Environment.GetEnvironmentVariable("PHONE_DEVICE_FILE");
                string[] lines = path != null && File.Exists(path) ? File.ReadAllLines(path) : new string[0];
                foreach (string raw in lines)
                {
                    string line = raw.Trim();
                    int eq = line.IndexOf('=');
                    if (line.StartsWith("#") || eq < 0) continue;
                    Set(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
                }
                if (Slots.Count == 0) Slot(1);
            }
        }

        static void Set(string key, string value)
        {
            string[] parts = key.Split('.');
            if (parts[0] == "registry")
            {
                // registry=KEY;NAME;VALUE
                string[] reg = value.Split(';');
                int number;
                Registry[reg[0] + "\\" + reg[1]] = int.TryParse(reg[2], out number) ? (object)number : reg[2];
            }
            else if (parts[0] == "contact")
            {
                string[] contact = value.Split(';');
                Contacts.Add(new KeyValuePair<string, string>(contact[0], contact[1]));
            }
            else if (parts[0].StartsWith("sim") && parts.Length > 1)
            {
                SimSlot slot = Slot(int.Parse(parts[0].Substring(3)));
                switch (parts[1])
                {
                    case "inserted": slot.Inserted = value == "1"; break;
                    case "state": slot.State = value; break;
                    case "iccid": slot.Iccid = value; break;
                    case "imsi": slot.Imsi = value; break;
                    case "mcc": slot.Mcc = value; break;
                    case "mnc": slot.Mnc = value; break;
                    case "spn": slot.Spn = value; break;
                    case "pnn": slot.Pnn = value; break;
                    case "gid1": slot.Gid1 = value; break;
                    case "name": slot.Name = value; break;
                    case "language": slot.Language = value; break;
                    case "lock": slot.Lock = int.Parse(value); break;
                    case "removedafter": slot.RemovedAfter = int.Parse(value); break;
                    case "waiting": slot.Waiting = value == "1"; break;
                    case "forward": slot.Forwarding[parts[2]] = value; break;
                }
            }
            else Settings[key] = value;
        }

        public static SimSlot Slot(int number)
        {
            while (Slots.Count < number) Slots.Add(new SimSlot { Number = Slots.Count + 1 });
            return Slots[number - 1];
        }

        public static string Setting(string key, string fallback)
        {
            Load();
            string value;
            lock (gate) return Settings.TryGetValue(key, out value) ? value : fallback;
        }

        /// <summary>
        /// Whether the network answers this call-setting request: network.answers (default 1), not
        /// while network.refusals still counts requests that it turns down, and not for forwarding
        /// to a number of network.barred, nor for a slot (from 1) that holds no card.
        /// </summary>
        public static bool Answers(string forwardTo = null, int slot = 0)
        {
            if (slot > 0 && !Slot(slot).Inserted) return false;
            if (forwardTo != null && Array.IndexOf(Setting("network.barred", "").Split(','), forwardTo) >= 0) return false;
            int refusals = int.Parse(Setting("network.refusals", "0"));
            if (refusals > 0)
            {
                lock (gate) Settings["network.refusals"] = (refusals - 1).ToString();
                return false;
            }
            return Setting("network.answers", "1") == "1";
        }

        public static object ReadRegistry(string key, string name)
        {
            Load();
            object value;
            lock (gate) return Registry.TryGetValue(key + "\\" + name, out value) ? value : null;
        }

        public static void WriteRegistry(string key, string name, object value)
        {
            Load();
            lock (gate) Registry[key + "\\" + name] = value;
            Log("registry " + key + "\\" + name + " = " + value);
        }

        /// <summary>Notes what the apps asked of the device: the shell's screen shows it, and PHONE_DEVICE_LOG may name a file that gets each line.</summary>
        public static void Log(string line)
        {
            Microsoft.Phone.PhoneHost.Report(line);
            lock (gate)
            {
                Record.Add(line);
                string path = Environment.GetEnvironmentVariable("PHONE_DEVICE_LOG");
                if (path != null) File.AppendAllText(path, line + Environment.NewLine);
            }
        }

        /// <summary>The result code a completion carries: "0" when the network answered.</summary>
        public static string Result(bool answers) { return answers ? "0" : "1"; }

        /// <summary>Calls a completion event's handlers, if it has any.</summary>
        public static void Raise<T>(T handler, Action<T> call) where T : class
        {
            if (handler != null) call(handler);
        }

        /// <summary>Answers after the network's delay, off the caller's thread, as the radio does.</summary>
        public static Task Later(Action answer)
        {
            return Task.Run(async () =>
            {
                await Task.Delay(int.Parse(Setting("network.delay", "50")));
                answer();
            });
        }
    }
}
