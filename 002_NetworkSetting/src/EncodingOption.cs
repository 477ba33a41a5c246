/*
 * Pairs an integer mode with a name and a label; ToString returns the label, so a list displays
 * that text.
 */
namespace NetworkSetting
{
    internal class EncodingOption
    {
        public int Mode { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }

        public EncodingOption(int mode, string name, string label)
        {
            Mode = mode;
            Name = name;
            Label = label;
        }

        public override string ToString() { return Label; }
    }
}
