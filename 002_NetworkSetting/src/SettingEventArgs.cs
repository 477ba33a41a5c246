/*
 * Pairs a SettingKind with an optional string value in one object whose properties stay settable
 * after construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;

using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;



namespace NetworkSetting
{
    public class SettingEventArgs
    {
        public SettingKind Setting { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Value defaults to null when omitted, so a setting can be named without a value.
        /// </summary>
        public SettingEventArgs(SettingKind setting, string value = null)
        {
            this.Setting = setting;
            this.Value = value;
        }

    }
}
