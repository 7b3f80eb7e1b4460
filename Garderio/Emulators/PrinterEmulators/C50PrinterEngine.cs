using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Garderio.Emulators.PrinterEmulators
{
    /// <summary>
    /// This subclass of PrinterEngine is used to handle OnyxPrinterEmulator
    /// commands, data, etc. and manage the DTC1000mePrinter's hardware state and issue hardware status responses
    /// This printer class has most of the basic generic Onyx emulator functionality AND adds basic specific hardware emulator
    /// functionality.
    /// 
    /// Note: that the external printer emulator is constructed using this name C50PrinterEngine (since the C50 supercedes
    /// the DTC1250e), HOWEVER, the emulator is NOT a C50 Printer Emulator. It is modeled after the DTC1250e.
    /// </summary>
    public class C50PrinterEngine : OnyxPrinterEngine
    {

        #region Constructor
        //example of external style reference for emulator engine source code
        //javadoc->html friendly...
        ///<seealso cref="Garderio.Emulators.PrinterEmulators.DTC1250PrinterEmulator"/>
        /// <summary>
        /// Constructor for PrinterEngine object. This constructor creates/initializes all elements of the PrinterEngine object.
        /// </summary>
        /// <param name="printerInformationSource">The printer information source reference</param>
        /// <param name="printerNumber">This instances printer number (used when sending results back to app.)</param>
        public C50PrinterEngine(IPrinterInfoSourcePublic printerInformationSource, int printerNumber)
            : base(printerInformationSource, printerNumber)

        {
            m_dataProcessor.PrinterJobDataParser.BytesAvailable = BasePrinterEmulator.DEFAULT_MEMORY_REMAINING;
            PrinterEngineTrace.TraceInfo("C50 PrinterEngine.Constructor: initializing state, etc.");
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
            "NONE - Re-Writable",
            "YMCKO - Full Color/Resin Black/Overlay",
            "YMCKO - Full Color - Half Panel"});
    }//C50PrinterEngine
}//Garderio.Emulators.PrinterEmulators
