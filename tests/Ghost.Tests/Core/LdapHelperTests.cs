using Ghost.Core.Security;
using Xunit;

namespace Ghost.Tests.Core
{
    /// <summary>
    /// Against the slapd of .ci/servers.sh. Mono's DirectoryServices makes a simple bind with the
    /// user name as given, and slapd takes only a DN there.
    /// </summary>
    public class LdapHelperTests
    {
        private const string UserDn = "uid=ghosttest,dc=ghost,dc=test";

        [Fact]
        public void IsAuthenticated_TriesTheNextServer_WhenOneIsDown()
        {
            Assert.True(LdapHelper.IsAuthenticated("127.0.0.1:1;127.0.0.1", UserDn, "ghosttest"));
        }

        [Fact]
        public void GetLdapUser_WritesTheAskedProperties()
        {
            string user = LdapHelper.GetLdapUser("LDAP://127.0.0.1", UserDn, "ghosttest", new[] { "mail", "cn" }, "\n");

            Assert.Equal("mail=ghosttest@ghost.test\ncn=Ghost Test\n", user);
        }
    }
}
