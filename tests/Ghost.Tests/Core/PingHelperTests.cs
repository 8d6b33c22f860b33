/*
 * Checks that PingHelper.Ping answers true for the loopback address.
 */
using Ghost.Core.Helpers;
using Xunit;

namespace Ghost.Tests.Core
{
    public class PingHelperTests
    {
        [Fact]
        public void Ping_Loopback_Answers()
        {
            Assert.True(PingHelper.Ping("127.0.0.1"));
        }
    }
}
