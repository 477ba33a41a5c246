/*
 * Carries the setting operation whose initialization failed, set by the constructor.
 */
namespace NetworkSetting
{
    public class InitializationFailedEventArgs
    {
        public SettingOperation settingOperation { get; set; }

        public InitializationFailedEventArgs(SettingOperation operation)
        {
            this.settingOperation = operation;
        }
    }
}
