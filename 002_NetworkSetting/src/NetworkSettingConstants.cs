namespace NetworkSetting
{
    /// <summary>
    /// Picker indexes. The Smart Dual picker lists Off, Between SIMs, SIM 1 to SIM 2 and SIM 2 to
    /// SIM 1, in the order of SmartDualSettingChoice. INDEX_SIM1_SIM2, INDEX_SIM2 and INDEX_SIM1
    /// name the same Smart Dual indexes by the SIM numbers that each choice needs. The phone
    /// number pickers list no selection, a contact and the keypad.
    /// </summary>
    public static class NetworkSettingConstants
    {
        public const int INDEX_SD_OFF = 0;
        public const int INDEX_SD_BETWEEN_SIMS = 1;
        public const int INDEX_SD_SIM1_TO_SIM2 = 2;
        public const int INDEX_SD_SIM2_TO_SIM1 = 3;

        public const int INDEX_SIM1_SIM2 = INDEX_SD_BETWEEN_SIMS;
        public const int INDEX_SIM2 = INDEX_SD_SIM1_TO_SIM2;
        public const int INDEX_SIM1 = INDEX_SD_SIM2_TO_SIM1;

        public const int INDEX_NO_SELECTION = 0;
        public const int INDEX_CONTACTS = 1;
        public const int INDEX_KEYPAD = 2;
    }

    /// <summary>The SIM numbers that the dual-SIM page passes around.</summary>
    public static class DualSettingConstants
    {
        public const int SIM1 = 1;
        public const int SIM2 = 2;
    }
}
