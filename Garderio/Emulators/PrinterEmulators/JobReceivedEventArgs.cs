/*
 * Carries the printer instance config and the print job passed to a job-received event. Both are
 * fixed at construction and are readable only through getters.
 */
using System;
using Garderio.Emulators.PrinterInstanceConfiguration;

namespace Garderio.Emulators.PrinterEmulators
{
    public class JobReceivedEventArgs : EventArgs
    {
        private PrinterInstanceConfig m_printerInstanceInfo;
        private PrintJobInfo m_job;

        public JobReceivedEventArgs(PrinterInstanceConfig printerInstanceInfo, PrintJobInfo job)
        {
            m_printerInstanceInfo = printerInstanceInfo;
            m_job = job;
        }

        public PrinterInstanceConfig PrinterInstanceInfo
        {
            get { return m_printerInstanceInfo; }
        }

        public PrintJobInfo Job
        {
            get { return m_job; }
        }
    }
}
