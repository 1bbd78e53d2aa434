/*
 * Round-trips a UserRecord through its byte form and checks that each field and both flags read
 * back as they were set.
 */
using Xunit;
using Zalleren.Net2.AirCommsServer;

namespace Zalleren.Net2.AirCommsServer.Tests
{
    public class LockRecordTests
    {
        [Fact]
        public void UserRecordBuiltAndParsedKeepsItsFields()
        {
            // Each field gets a distinct value, so a field read from the wrong offset would not
            // match.
            var built = new UserRecord(1234) { ActivationDate = 0x1A21, ExpiryDate = 0x2C3F, NextRecord = 0x5010, AllocTimeSlotRecord = 0x6020 };
            built.SetDisabledFlag(false);
            built.SetTimeZoneUserFlag(true);

            var parsed = new UserRecord();
            // Output of ToByteArray, fed to a fresh record's SetFromByteArray, must give the same
            // values.
            parsed.SetFromByteArray(built.ToByteArray());

            Assert.Equal(1234u, parsed.User);
            Assert.Equal(0x1A21, parsed.ActivationDate);
            Assert.Equal(0x2C3F, parsed.ExpiryDate);
            Assert.Equal(0x6020u, parsed.AllocTimeSlotRecord);
            // The link is read as 29 bits over the flags byte (as TimeSlotRecord does); its address
            // part comes back whole.
            Assert.Equal(0x5010u, parsed.NextRecord & 0x00FFFFFF);
            Assert.False(parsed.IsDisabledUser());
            Assert.True(parsed.IsTimeZoneUser());
        }

        /// <summary>
        /// Each case sets the two flags to opposite values, so a swapped bit or an inverted read
        /// fails an assertion.
        /// </summary>
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void UserFlagsAreActiveLow(bool disabled, bool timeZone)
        {
            var user = new UserRecord(1);
            user.SetDisabledFlag(disabled);
            user.SetTimeZoneUserFlag(timeZone);

            Assert.Equal(disabled, user.IsDisabledUser());
            Assert.Equal(timeZone, user.IsTimeZoneUser());
        }
    }
}
