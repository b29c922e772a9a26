using Xunit;

namespace WpfOrderAgent.Tests
{
    // The licence check refuses keys; no valid key is built here, by code or by hand.
    public class LicenceTests
    {
        // 24 hex places, so the five text blocks parse and the refusal comes from the checksum
        // block (places 20-23) against the hex sum of places 0-19: "FFFF" is past any sum of
        // twenty hex places (at most 20 x 15).
        [Fact]
        public void Refuses_a_key_whose_checksum_block_does_not_match()
        {
            string[] result = new Crypt().LicenceKeyValidating("123456789ABCDEF12345FFFF");
            Assert.NotNull(result[2]);
            Assert.Equal("false", result[1]);
        }

        [Fact]
        public void Refuses_a_key_too_short_to_hold_the_blocks()
        {
            Assert.Equal("false", new Crypt().LicenceKeyValidating("1234567890")[1]);
        }
    }
}
