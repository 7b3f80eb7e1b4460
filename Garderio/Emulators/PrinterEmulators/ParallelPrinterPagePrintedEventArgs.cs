namespace Garderio.Emulators.PrinterEmulators
{
    using System;
    using System.Drawing.Imaging;
    using Garderio.Emulators.PrintJobDataParsers;

    /// <summary>
    /// ParallelPrinterPagePrinted event arguments class.
    /// </summary>
    public class ParallelPrinterPagePrintedEventArgs : EventArgs
    {
        /// <summary>
        /// No null check is made, so PrinterPage returns exactly what the constructor received,
        /// null included.
        /// </summary>
        private IParallelPrinterPagePublic m_printerPage;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="printerPage">Printed page.</param>
        public ParallelPrinterPagePrintedEventArgs(IParallelPrinterPagePublic printerPage)
        {
            m_printerPage = printerPage;
        }

        /// <summary>
        /// Gets printer page.
        /// </summary>
        public IParallelPrinterPagePublic PrinterPage
        {
            get { return m_printerPage; }
        }
    }
}
