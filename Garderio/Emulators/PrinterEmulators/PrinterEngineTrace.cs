namespace Garderio.Emulators.PrinterEmulators
{
    using System.Diagnostics;

    /// <summary>
    /// ParallelPrinterEngine TraceSource wrapper class.
    /// </summary>
    internal static class PrinterEngineTrace
    {
        private static TraceSource ts = new TraceSource("ParallelPrinter");
        private const TraceEventType m_levelDefault = TraceEventType.Verbose;
        private static TraceEventType m_level = TraceEventType.Verbose;

        /// <summary>
        /// Wrapper function for TraceEvent.
        /// </summary>
        /// <param name="message">Trace message.</param>
        public static void TraceInfo(string message)
        {
            TraceInfo(message, new object[0]);
        }

        /// <summary>
        /// Wrapper function for TraceEvent.
        /// </summary>
        /// <param name="format">Trace message formatting string.</param>
        /// <param name="args">Message formatting parameters.</param>
        public static void TraceInfo(string format, params object[] args)
        {
            ts.TraceEvent(m_level, 0 /* trace id */, format, args);
            // Falls back to Verbose after each event, so a value set through Level applies to the
            // next TraceInfo call only.
            m_level = m_levelDefault;
        }

        /// <summary>
        /// Sets trace event level.
        /// </summary>
        public static TraceEventType Level
        {
            // Set-only, and kept for one call. Set it right before the TraceInfo call it should
            // affect.
            set { m_level = value; }
        }
    }
}
