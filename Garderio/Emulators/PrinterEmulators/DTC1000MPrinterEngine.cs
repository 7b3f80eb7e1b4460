/*
 * Emulates a card printer model on top of NeoPrinterEngine. It adds a static list of six ribbon
 * names, readable without an instance, and sets the job parser's starting byte count when built.
 */
using System;
using System.Drawing.Printing;


namespace Garderio.Emulators.PrinterEmulators
{
    public class DTC1000MPrinterEngine : NeoPrinterEngine, IPrinterEmulatorInternal
    {
        static string[] m_ribbonList = new string[]
			{
				"K - Standard Resin",
                "K - Premium Resin",
                "Colored Resin",
                "KO - Premium Resin/Overlay",
				"BO - Dye-Sub Black/Overlay",
                "NONE - Re-Writable",
            };

        public static string[] RibbonList { get { return m_ribbonList; } }

        public DTC1000MPrinterEngine(IPrinterInfoSourcePublic printerInformationSource, Int32 printerNumber) : base(printerInformationSource, printerNumber)
        {
            // The base constructor runs before this body, so this value replaces any count the
            // base set for the parser.
            m_dataProcessor.PrinterJobDataParser.BytesAvailable = DEFAULT_MEMORY_REMAINING;
            PrinterEngineTrace.TraceInfo("DTC1000PrinterEngine.Constructor: initializing state, etc.");
        }
    }
}
