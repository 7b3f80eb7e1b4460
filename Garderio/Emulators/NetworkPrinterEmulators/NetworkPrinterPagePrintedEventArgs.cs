using System;

using Garderio.Emulators.PrinterInstanceConfiguration;
using Garderio.Emulators.PrintJobDataParsers;

namespace Garderio.Emulators.NetworkPrinterEmulators
{
    // The event arguments for the event that gets fired when a page is printed
    public class NetworkPrinterPagePrintedEventArgs : EventArgs
    {
        /// <summary>
        /// Both fields are set only in the constructor and have no setters, so handlers see exactly
        /// the values passed in.
        /// </summary>
        PrinterInstanceConfig m_printerInstanceInfo;
        IParallelPrinterPagePublic m_parallelPrinterPage;

        /// <summary>
        /// Neither argument is checked, so a null is stored and returned as given.
        /// </summary>
        public NetworkPrinterPagePrintedEventArgs(PrinterInstanceConfig printerInstanceInfo,  IParallelPrinterPagePublic printerPage)
        {
            m_printerInstanceInfo = printerInstanceInfo;
            m_parallelPrinterPage = printerPage;
        }

        // Return the printer page parsed by the Garderio printer.
        public PrinterInstanceConfig PrinterInstanceInfo { get { return m_printerInstanceInfo; } }
        public IParallelPrinterPagePublic PrinterPage { get { return m_parallelPrinterPage; } }
    }
}
