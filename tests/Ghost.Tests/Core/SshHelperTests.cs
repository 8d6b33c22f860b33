/*
 * Uses the static SSHHelper, connected with a semicolon-separated key=value string, against an
 * sshd on port 2222. The connection is static state, so Dispose runs in finally. The second test
 * checks that a refused login leaves no connection behind.
 */
using Ghost.Core.Helpers;
using Renci.SshNet.Common;
using Xunit;

namespace Ghost.Tests.Core
{
    /// <summary>Against the sshd of .ci/servers.sh.</summary>
    public class SshHelperTests
    {
        [Fact]
        public void RunCommandAndShellCommand_AnswerFromSshd()
        {
            SSHHelper.Connect("sshhost=127.0.0.1;sshport=2222;sshusername=ghosttest;sshpassword=ghosttest");
            try
            {
                // RunCommand returns the raw output, including the trailing newline.
                Assert.Equal("ghosttest\n", SSHHelper.RunCommand("whoami"));
                // What comes up to the expected value is consumed; the rest is read after it.
                string output = SSHHelper.RunShellCommand("echo ghost-$((6*7)); sleep 0.3; pwd", 1000, 10000, "ghost-42");
                // The echo line up to "ghost-42" has already been consumed, so after trimming only
                // the pwd output remains.
                Assert.Equal("/home/ghosttest", output.Trim());
            }
            finally
            {
                SSHHelper.Dispose();
            }
        }

        [Fact]
        public void WrongPassword_IsRefused()
        {
            // A wrong password makes Connect throw SshAuthenticationException instead of
            // returning.
            Assert.Throws<SshAuthenticationException>(() => SSHHelper.Connect("sshhost=127.0.0.1;sshport=2222;sshusername=ghosttest;sshpassword=wrong"));
            Assert.False(SSHHelper.IsConnected());
        }
    }
}
