/*
 * Holds audit, online and close-packet flags and combines them in IsClosePacket.
 */
using Qarth;
using UnityEngine;

namespace SydaTia.Game
{
    public class HttpOnOff : TSingleton<HttpOnOff>
    {
        private bool m_IsAuditVersion = false;
        private bool m_IsOnLineVersion = false;
        private bool m_IsClosePacket = false;

        public bool IsAuditVersion
        {
            set
            {
                m_IsAuditVersion = value;
            }
            get
            {
                return m_IsAuditVersion;
            }
        }

        /// <summary>
        /// For a non-online version the result is the audit flag; for an online version it is
        /// m_IsClosePacket, whatever the audit flag says.
        /// </summary>
        public bool IsClosePacket()
        {
            if (m_IsOnLineVersion != true)
            {
                if (m_IsAuditVersion)
                {
                    return true;
                }
            }
            else
            {
                return m_IsClosePacket;
            }
            return false;
        }
    }
}
