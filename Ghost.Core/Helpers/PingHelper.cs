/*
 * Sends one ICMP echo with a fixed ASCII payload and reports whether the reply status was Success.
 */
using System.Net.NetworkInformation;
using System.Text;

namespace Ghost.Core.Helpers
{
    public static  class PingHelper
    {
        private static string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
        private static byte[] buffer = Encoding.ASCII.GetBytes(data);
        private static int timeout = 10000;
        public static bool Ping(string ip)
        {
            Ping ping = new Ping();

            // Sets a TTL of 64 hops and the don't-fragment flag; the 10000 timeout passed to Send
            // is in milliseconds.
            PingOptions options = new PingOptions(64, true);

            PingReply reply = ping.Send(ip, timeout, buffer, options);

            if (reply.Status == IPStatus.Success)
            {
                return true;
            }
            else
            {
                return false;
            }          
        }
    }
}
