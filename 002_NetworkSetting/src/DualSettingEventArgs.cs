/*
 * Carries which dual setting changed plus an optional string value.
 */
namespace NetworkSetting
{
    public class DualSettingEventArgs
    {
        public DualSettingKind DualSetting { get; set; }
        public string DualSettingValue { get; set; }

        /// <summary>
        /// The value defaults to null when omitted.
        /// </summary>
        public DualSettingEventArgs(DualSettingKind setting, string value = null)
        {
            this.DualSetting = setting;
            this.DualSettingValue = value;
        }
    }
}
