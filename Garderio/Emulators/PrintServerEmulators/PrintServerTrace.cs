/*
 * Static trace helper that writes every message to one TraceSource named "PrintServer". A level
 * set through Level applies to the next message only.
 */
using System.Diagnostics;

namespace Garderio.Emulators.PrintServerEmulators
{
    static class PrintServerTrace
    {
        static TraceSource ts;
        static TraceEventType m_level = TraceEventType.Verbose;
        const TraceEventType m_levelDefault = TraceEventType.Verbose;

        public static void TraceInfo(string message)
        {
            TraceInfo(message, new object[0] );
        }

        public static void TraceInfo(string format, params object[] args)
        {
            ts.TraceEvent(m_level, 0, format, args);

            // Resets the level after each call, so raising the level with Level affects exactly
            // one message.
            m_level = m_levelDefault;
        }

        public static TraceEventType Level
        {
            set { m_level = value; }
        }

        static PrintServerTrace()
        {
            ts = new TraceSource("PrintServer");
        }
    }
}
