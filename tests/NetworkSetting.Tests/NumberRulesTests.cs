/*
 * Checks the call forwarding number helpers directly, without the phone shell: cleanup keeps the
 * digits and only a leading plus, and number comparison ignores formatting.
 */
using Xunit;

namespace NetworkSetting.Tests
{
    public class NumberRulesTests
    {
        [Theory]
        [InlineData("+1 (555) 12-34", "+15551234")]
        [InlineData("12+34", "1234")]
        public void CleanupKeepsDigitsAndALeadingPlus(string number, string cleaned)
        {
            // Spaces, brackets and dashes go, and a plus anywhere but first is dropped too, so
            // "12+34" becomes "1234".
            Assert.Equal(cleaned, CallForwardingControl.CleanupNumber(number));
        }

        [Theory]
        [InlineData(" ", null, true)]
        [InlineData("", "0401234567", false)]
        [InlineData("+358401234567", "+358 40 123 4567", true)]
        [InlineData("0401234567", "0401234568", false)]
        [InlineData("+358401234567", "0401234567", true)]
        [InlineData("+358401234567", "0401234568", false)]
        public void NumbersMatchOnTheirDigitsOrTheirTailWhenOnlyOneIsInternational(string a, string b, bool same)
        {
            // A blank and a null count as the same, while an empty number never matches a real
            // one. When only one number is international, +358401234567 matches 0401234567 but not
            // 0401234568.
            Assert.Equal(same, CallForwardingControl.IsSameNumber(a, b));
        }
    }
}
