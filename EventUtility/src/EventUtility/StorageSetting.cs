/*
 * Holds the connection settings for one storage target as plain strings: its IP, whether it uses
 * http or https, a URL format version, a session ID and a port. Only the IP setter changes its
 * input: an IPv6 literal is stored in brackets, the form URLs use for IPv6 hosts. Every other
 * property stores and returns its value as given.
 */
using System;

namespace EventUtility
{
    public class StorageSetting
    {
        #region Private members
        /// <summary>
        /// Every field starts as an empty string except the version, which starts as "1.0", so
        /// reading a property that was never set gives "" rather than null.
        /// </summary>
        private String m_ip = ""; //NVR IP
        private String m_httpType = ""; //http or https
        private String m_version = "1.0"; //URL format version
        private String m_sessionId = "";
        private String m_httpPort = "";
        #endregion Private memembers

        #region Constructor and destructor

        public StorageSetting()
        {
        }
        #endregion Constructor and destructor

        #region Public methods

        /// <summary>
        /// storage IP
        /// </summary>
        public String IP
        {
            get
            {
                return m_ip;
            }

            set
            {
                string ip = value;

                System.Net.IPAddress ipAddress;
                // A value that does not parse as an IP address, such as a host name, skips the
                // switch and is stored unchanged.
                if (System.Net.IPAddress.TryParse(ip, out ipAddress))
                {
                    // Succeeded to parse
                    switch (ipAddress.AddressFamily)
                    {
                        case System.Net.Sockets.AddressFamily.InterNetworkV6:
                            // IPv6
                            if (!ip.Contains("["))
                            {
                                // Add a bracket at the both ends
                                ip = "[" + ip + "]";
                            }
                            break;

                        // IPv4 and all other address families are stored exactly as given.
                        case System.Net.Sockets.AddressFamily.InterNetwork:
                        default:
                            break;
                    }
                }

                m_ip = ip;
            }
        }

        public String SessionID
        {
            get
            {
                return m_sessionId;
            }

            set
            {
                m_sessionId = value;
            }
        }

        /// <summary>
        /// HTTP URL format version
        /// </summary>
        public String Version
        {
            get
            {
                return m_version;
            }

            set
            {
                m_version = value;
            }
        }

        /// <summary>
        /// http or https
        /// </summary>
        public String HTTPType
        {
            get
            {
                return m_httpType;
            }

            set
            {
                m_httpType = value;
            }
        }

        /// <summary>
        /// httpPort
        /// </summary>
        public String HTTPPort
        {
            get
            {
                return m_httpPort;
            }

            // The port is kept as text with no numeric or range check.
            set
            {
                m_httpPort = value;
            }
        }
        #endregion Public methods
    }
}
