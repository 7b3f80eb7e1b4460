using System.Runtime.CompilerServices;

namespace Garderio.Emulators.PrinterEmulators
{
    /// <summary>
    /// This subclass of PrinterEngine is used to handle OnyxPrinterEmulator
    /// commands, data, etc. and manage the DTC1000mePrinter's hardware state and issue hardware status responses
    /// This printer class has most of the basic generic Onyx emulator functionality AND adds basic specific hardware emulator
    /// functionality.
    /// </summary>
    public class DTC1000MePrinterEngine : OnyxPrinterEngine
    {

        #region Constructor
        //example of external style reference for emulator engine source code
        //javadoc->html friendly...
        ///<seealso cref="Garderio.Emulators.PrinterEmulators.DTC1000MePrinterEmulator"/>
        /// <summary>
        /// Constructor for PrinterEngine object. This constructor creates/initializes all elements of the PrinterEngine object.
        /// </summary>
        /// <param name="printerInformationSource">The printer information source reference</param>
        /// <param name="printerNumber">This instances printer number (used when sending results back to app.)</param>
        public DTC1000MePrinterEngine(IPrinterInfoSourcePublic printerInformationSource, int printerNumber)
            : base(printerInformationSource, printerNumber)
        {
            m_dataProcessor.PrinterJobDataParser.BytesAvailable = BasePrinterEmulator.DEFAULT_MEMORY_REMAINING;
            PrinterEngineTrace.TraceInfo("DTC1000MePrinterEngine.Constructor: initializing state, etc.");
        }//Constructor
        #endregion

        /// <summary>
        /// Property accessor for RibbonList
        /// </summary>
        public static string[] RibbonList
        {
            get
            {
                return m_ribbonList;
            }
        }

        private static string[] m_ribbonList = (new string[] {
            "K - Standard Resin",
            "K - Premium Resin",
            "Colored Resin",
            "KO - Premium Resin/Overlay",
            "BO - Dye-Sub Black/Overlay",
            "NONE - Re-Writable"});
    }//DTC1000MePrinterEngine
}//Garderio.Emulators.PrinterEmulators
