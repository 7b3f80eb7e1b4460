using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Garderio.Emulators.PrinterEmulators
{
    /// <summary>
    /// This subclass of PrinterEngine is used to handle OnyxPrinterEmulator
    /// commands, data, etc. and manage the DTC4500ePrinter's hardware state and issue hardware status responses
    /// This printer class has most of the basic generic Onyx emulator functionality AND adds basic specific hardware emulator
    /// functionality.
    /// </summary>
    public class DTC4500ePrinterEngine : OnyxPrinterEngine
    {

        #region Constructor
        //example of external style reference for emulator engine source code
        //javadoc->html friendly...
        ///<seealso cref="Garderio.Emulators.PrinterEmulators.DTC250PrinterEmulator"/>
        /// <summary>
        /// Constructor for PrinterEngine object. This constructor creates/initializes all elements of the PrinterEngine object.
        /// </summary>
        /// <param name="printerInformationSource">The printer information source reference</param>
        /// <param name="printerNumber">This instances printer number (used when sending results back to app.)</param>
        public DTC4500ePrinterEngine(IPrinterInfoSourcePublic printerInformationSource, int printerNumber)
            : base(printerInformationSource, printerNumber)

        {
            m_dataProcessor.PrinterJobDataParser.BytesAvailable = BasePrinterEmulator.DEFAULT_MEMORY_REMAINING;
            PrinterEngineTrace.TraceInfo("DTC4500PrinterEngine.Constructor: initializing state, etc.");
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

        /// <summary>
        /// Property accessor for LamList
        /// </summary>
        public static string[] LamList
        {
            get
            {
                return m_lamList;
            }
        }

        private static string[] m_ribbonList = (new string[] {
            "YMCKO - Full Color/Resin Black/Overlay",
            "YMCKO - Full Color - Half Panel",
            "YMCKOK - Full Color/2 Resin Black/Overlay",
            "YMCKK - Full Color/2 Resin Black",
            "YMCFKO - Secure Fluorescing Ribbon",
            "YMCFKOK - Secure Fluorescing Ribbon",
            "K - Standard Resin",
            "K - Premium Resin",
            "Colored Resin",
            "KO - Premium Resin/Overlay",
            "BO - Dye-Sub Black/Overlay",
            "NONE - Re-Writable"});

        private static string[] m_lamList = (new string[] {
           "Clear Film Laminate",
            "0.6 PolyGuard",
            "1.0 PolyGuard",
            "PolyGuard Alternating Patch",
            "Registered Film Lamination",
            "Holographic Film Lamination" });

    }//DTC4500PrinterEngine
}//Garderio.Emulators.PrinterEmulators
