/*
 * Wraps NetworkPlusCellUtilLogger in a lazily created single instance; if obtaining the underlying
 * logger throws, the error is swallowed and every write becomes a no-op.
 */
using System;
using NetworkPlusCellularPRT;

namespace NetworkSetting.Utils
{
    public class EtwLogger
    {
        private static EtwLogger m_inst;
        public static EtwLogger Instance()
        {
            if (m_inst == null)
            {
                m_inst = new EtwLogger();
            }

            return m_inst;
        }
        private EtwLogger()  // constructor
        {
            try
            {
                etwLogger = NetworkPlusCellUtilLogger.GetInstance();
            }
            catch (Exception)
            {
            }
        }

        private NetworkPlusCellularPRT.NetworkPlusCellUtilLogger etwLogger;

        /// <summary>
        /// Static check that asks the underlying logger directly, so it works without creating an
        /// instance.
        /// </summary>
        public static bool LoggingEnabled()
        {
            return NetworkPlusCellUtilLogger.InfoPrintEnabled();
        }

        public void WriteLogLine(string entry)
        {
            WriteLogInternal(entry);
        }

        /// <summary>
        /// Writes are dropped silently when the underlying logger was never obtained.
        /// </summary>
        private void WriteLogInternal(string entry)
        {
            if (etwLogger != null)
                etwLogger.InfoPrint(entry);
        }
    }
}
