/*
 * Describes an option with a display name, a number and a number kind, and ToString returns the
 * name so a list shows it. The two static instances are single shared objects, so changing their
 * properties affects every place they are used; a new instance starts with the generic select text
 * and empty strings.
 */
using NetworkSetting.Resources;

namespace NetworkSetting
{
    public class ForwardingOption
    {
        public ForwardingOption()
        {
            Name = AppResources.NwwpNetworkSelectText;
            Number = string.Empty;
            NumberKind = string.Empty;
        }

        public static ForwardingOption SelectContact = new ForwardingOption
        {
            Name = AppResources.NwwpNetworkForwardCallViewOptionSelectContactText,
            Number = string.Empty,
            NumberKind = string.Empty
        };

        public static ForwardingOption EnterNumber = new ForwardingOption
        {
            Name = AppResources.NwwpNetworkForwardCallViewOptionEnterNumberText,
            Number = string.Empty,
            NumberKind = string.Empty
        };

        public string Number { get; set; }
        public string Name { get; set; }
        public string NumberKind { get; set; }

        public override string ToString() { return Name; }
    }
}
