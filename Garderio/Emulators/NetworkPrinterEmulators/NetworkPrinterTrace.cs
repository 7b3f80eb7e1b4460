/*
 * Writes emulator trace messages to the NetworkPrinter trace source, at Verbose unless Level was
 * set just before the call.
 */
using System.Diagnostics;

namespace Garderio.Emulators.NetworkPrinterEmulators
{
    internal static class NetworkPrinterTrace
    {
        private static TraceSource ts = new TraceSource("NetworkPrinter");

        private const TraceEventType m_levelDefault = TraceEventType.Verbose;
        private static TraceEventType m_level = TraceEventType.Verbose;

        public static void TraceInfo(string message)
        {
            TraceInfo(message, new object[] { } );
        }

        public static void TraceInfo(string format, params object[] args)
        {
            ts.TraceEvent(m_level, 0, format, args);
            // Level applies to one message only. After Level = Error, the next call traces at
            // Error and the calls after it trace at Verbose.
            m_level = m_levelDefault;
        }

        public static TraceEventType Level
        {
            set
            {
                m_level = value;
            }
        }
    }
}
