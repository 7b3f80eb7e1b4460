using System.Net;
using System.Net.Sockets;

namespace Garderio.Emulators.NetworkPrinterEmulators
{
    public static class NetworkCommunicationParameters
    {
        public static void DetermineOurIp()
        {
            // The address setting, where given, names the address to use
            m_ipAddress = System.Environment.GetEnvironmentVariable(IP_ADDRESS_SETTING);
            if (!string.IsNullOrEmpty(m_ipAddress))
            {
                return;
            }

            /*-----------------------------------------------------------------------
            // Get the local machine name 
            // Assuming there are at least, and first is valid
            -----------------------------------------------------------------------*/
            string hostName = Dns.GetHostName();
            IPAddress[] ipAddresses = Dns.GetHostAddresses(hostName);
            m_ipAddress = ipAddresses[0].ToString();

            /*-----------------------------------------------------------------------
            // Get the local machine IpAddresses
            // Assuming there are at least, and first is valid
            -----------------------------------------------------------------------*/
            IPHostEntry ipInfo = Dns.GetHostByName(hostName);
            m_ipAddress = ipInfo.AddressList[0].ToString();
        }

        public const string IP_ADDRESS_SETTING = "VIRTUAL_PRINTER_IP";	// Environment variable that gives the address
        private static string m_ipAddress;  // IP address of the local connection
        public const int RECEIVE_TIMEOUT_MS = 250;	// Milliseconds between retries
        public const int STOP_TIMEOUT = 5;	// Seconds before forced shutdown

        public static string IpAddress { get { return m_ipAddress; } }

    }
}
